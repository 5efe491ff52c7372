using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;


namespace SkaiTopas
{
  /// <summary>
  /// Represents the id points and annotations what are in the dwg.
  /// </summary>
  public class IdPointsAnnotations
  {
    /// <summary>
    /// Keyed by block name. Lists shrink as GetIdPoints2020 consumes matched points.
    /// </summary>
    public Dictionary<string, List<IdPoint2020>> GKTR2020IdPoints { get; set; }

    private Dictionary<string, List<Annotation2014>> GKTR2014Annotations { get; set; }

    private Dictionary<string, List<DirPoint2020>> GKTR2020DirPoints { get; set; }

    private Dictionary<string, ObjectId> WellCovers { get; set; }

    public Dictionary<string, ObjectIdCollection> LineObjects { get; set; }

    private Dictionary<string, ObjectId> NetworkPolylines { get; set; }

    /// <summary>
    /// Line object GUIDs seen more than once. GetIdPoints2020 removes entries as it relinks them.
    /// </summary>
    private HashSet<string> SameLinkGUIDs { get; set; }

    private HashSet<string> LinkGUIDs { get; set; }

    private HashSet<string> CardLinkGUIDs { get; set; }

    private HashSet<string> SameCardLinkGUIDs { get; set; }

    /// <summary>
    /// Constructs the object from the model space of the active drawing.
    /// </summary> 
    public IdPointsAnnotations()
    {
      this.CardLinkGUIDs = new HashSet<string>();
      this.SameCardLinkGUIDs = new HashSet<string>();
      this.SameLinkGUIDs = new HashSet<string>();
      this.LinkGUIDs = new HashSet<string>();
      this.GKTR2020IdPoints = new Dictionary<string, List<IdPoint2020>>();
      this.GKTR2014Annotations = new Dictionary<string, List<Annotation2014>>();
      this.GKTR2020DirPoints = new Dictionary<string, List<DirPoint2020>>();
      this.NetworkPolylines = new Dictionary<string, ObjectId>();
      this.WellCovers = new Dictionary<string, ObjectId>();
      this.LineObjects = new Dictionary<string, ObjectIdCollection>();

      Database m_db = Application.DocumentManager.MdiActiveDocument.Database;

      using (Transaction acTrans = m_db.TransactionManager.StartTransaction())
      {
        // Open the Block table record Model space
        BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(m_db.BlockTableId, OpenMode.ForRead);
        BlockTableRecord acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead);

        string code;
        string linkGUID;
        string pipeLinkGUID;

        foreach (ObjectId objId in acBlkTblRec)
        {
          // Entities are classified by DXF class name, so only one entity is opened per object and
          // the rest are never opened.
          string dxfName = objId.ObjectClass.DxfName;

          switch (dxfName)
          {
            case "INSERT":
              {
                // Open the Block Reference
                BlockReference bref = (BlockReference)acTrans.GetObject(objId, OpenMode.ForRead);

                code = bref.OriginName();
                linkGUID = bref.GetLinkGuidGKTR2020(acTrans);

                if (MyCommands.DataSet.TIO.IdPointNamesList.Contains(code))
                {
                  IdPoint2020 idPoint = new IdPoint2020(objId, linkGUID);

                  if (!this.GKTR2020IdPoints.ContainsKey(code))
                  {
                    this.GKTR2020IdPoints.Add(code, new List<IdPoint2020>());
                  }

                  this.GKTR2020IdPoints[code].Add(idPoint);
                }
                else if (MyCommands.DataSet.TIO.DirPointNamesList.Contains(code))
                {
                  pipeLinkGUID = bref.GetDirPointPipeLinkGuidGKTR2020(acTrans);
                  DirPoint2020 dirPoint = new DirPoint2020(objId, linkGUID, pipeLinkGUID);

                  if (!this.GKTR2020DirPoints.ContainsKey(code))
                  {
                    this.GKTR2020DirPoints.Add(code, new List<DirPoint2020>());
                  }

                  this.GKTR2020DirPoints[code].Add(dirPoint);
                }
                else if (MyCommands.DataSet.TIO.CoverNamesList.Contains(code))
                {
                  // Covers with an empty GUID are skipped. Only the first cover per GUID is kept.
                  if ((linkGUID.Length > 0) && !this.WellCovers.ContainsKey(linkGUID))
                  {
                    this.WellCovers.Add(linkGUID, objId);
                  }
                }
                else if (MyCommands.DataSet.TIO.CardNamesList.Contains(code))
                {
                  // Card GUIDs are recorded without a length check. A GUID seen a second time goes
                  // to the duplicate set, whatever its length.
                  if (!this.CardLinkGUIDs.Contains(linkGUID))
                  {
                    this.CardLinkGUIDs.Add(linkGUID);
                  }
                  else
                  {
                    this.SameCardLinkGUIDs.Add(linkGUID);
                  }
                }

                break;
              }

            case "TEXT":
              {
                // Open the Text reference
                DBText dbText = (DBText)acTrans.GetObject(objId, OpenMode.ForRead);

                // Annotations are grouped by the text's linetype, which is used as the code.
                code = dbText.Linetype;
                linkGUID = dbText.GetLinkGuidGKTR2014(acTrans);
                Annotation2014 annotation = new Annotation2014(objId, linkGUID, dbText.TextStyleName);

                if (!this.GKTR2014Annotations.ContainsKey(code))
                {
                  this.GKTR2014Annotations.Add(code, new List<Annotation2014>());
                }

                this.GKTR2014Annotations[code].Add(annotation);

                break;
              }

            case "LWPOLYLINE":
            case "MLINE":
            case "HATCH":
              {
                // Objects with no TIO row are ignored entirely.
                SkaiTopasDataSet.TIO_Row pipeMarkRow = objId.GetTIOrow(acTrans);
                
                // If not a "pipeline" object.
                if (pipeMarkRow == null)
                {
                  break;
                }

                // Open the object (reference).
                Entity pipeObject = (Entity)acTrans.GetObject(objId, OpenMode.ForRead);

                // Get the link guid.
                linkGUID = pipeObject.GetLinkGuidGKTR2020(acTrans);
                pipeLinkGUID = linkGUID;

                // Get the code.
                code = pipeMarkRow.Kodas;

                if (!this.LineObjects.ContainsKey(code))
                {
                  this.LineObjects.Add(code, new ObjectIdCollection());
                }

                // Every pipeline object is listed under its code, including objects without a link
                // GUID.
                this.LineObjects[code].Add(objId);

                // Save the network polyline object and it's pipeline link guid.
                if (linkGUID.Length > 0)
                {
                  // Only codes starting with "3" become network polylines for direction point
                  // lookup. The first object per GUID wins.
                  if (code.StartsWith("3"))
                  {
                    if (!this.NetworkPolylines.ContainsKey(pipeLinkGUID))
                    {
                      this.NetworkPolylines.Add(pipeLinkGUID, objId);
                    }
                  }
                  
                  // The first object with a GUID goes to LinkGUIDs and any repeat goes to
                  // SameLinkGUIDs. GetIdPoints2020 relies on this split.
                  if (!this.LinkGUIDs.Contains(linkGUID))
                  {
                    this.LinkGUIDs.Add(linkGUID);
                  }
                  else
                  {
                    this.SameLinkGUIDs.Add(linkGUID);
                  }
                }

                break;
              }
          }
        }

        acTrans.Commit();
      }
    }

    public List<Annotation2014> GetAnnotations2014(string code, Entity ent, Transaction acTrans)
    {
      // If there are annotations of this code the drawing.
      List<Annotation2014> annotations = new List<Annotation2014>();
      if (this.GKTR2014Annotations.ContainsKey(code))
      {
        // Then get the annotations for this code.
        List<Annotation2014> allAnnotations = this.GKTR2014Annotations[code];

        // Copy all annotation items to a seperate list, so that they can be removed from the orginal list, without running into errors.
        // Otherwise we get an error when we remove an item from the list while iterating over it in a for loop.
        List<Annotation2014> tempAnnotationsList = new List<Annotation2014>();

        // Get the link guid of the entity.
        string linkGUID = ent.GetLinkGuidGKTR2014(acTrans);

        // An entity without a GUID gets no annotations. Matched annotations leave the pool, so
        // each one is returned at most once.
        if (linkGUID.Length > 0)
        {
          for (int i = 0; i < allAnnotations.Count; i++)
          {
            // If they are the same, then this entity is linked with said annotation.
            if (allAnnotations[i].LinkGUID == linkGUID)
            {
              annotations.Add(allAnnotations[i]);
              tempAnnotationsList.Add(allAnnotations[i]);
            }
          }
          
          // Remove annotations from the dictionary list, what were found, so they won't be searched next time.
          foreach (Annotation2014 item in tempAnnotationsList)
          {
            allAnnotations.Remove(item);
          }
        }
      }

      return annotations;
    }

    public List<IdPoint2020> GetIdPoints2020(string code, Entity ent, Transaction acTrans, bool RemoveFromInternalDictionary = true)
    {
      // If there are id points of this code the drawing.
      List<IdPoint2020> idPoints = new List<IdPoint2020>();
      
      string linkGUID = ent.GetLinkGuidGKTR2020(acTrans);
      
      // A link GUID carried by more than one line object is handed out once as if it were absent:
      // the first entity asked about gets a fresh GUID, and the GUID leaves the duplicate set. For
      // two polylines both holding "abc", the first gets a new GUID and the second keeps "abc".
      if (this.SameLinkGUIDs.Contains(linkGUID))
      {
        this.SameLinkGUIDs.Remove(linkGUID);
        linkGUID = "";
      }

      if (this.GKTR2020IdPoints.ContainsKey(code))
      {
        // Then get the id points for this code.
        List<IdPoint2020> allIdPoints = this.GKTR2020IdPoints[code];

        // Copy all id point items to a seperate list, so that they can be removed from the orginal list, without running into errors.
        // Otherwise we get an error when we remove an item from the list while iterating over it in a for loop.
        List<IdPoint2020> tempIdPointsList = new List<IdPoint2020>();

        if (linkGUID.Length > 0)
        {
          for (int i = 0; i < allIdPoints.Count; i++)
          {
            // If they are the same, then this entity is linked with said id point.
            if (allIdPoints[i].LinkGUID == linkGUID)
            {
              idPoints.Add(allIdPoints[i]);

              // With RemoveFromInternalDictionary false, matched points stay in the pool, so a
              // later call can return them again.
              if (RemoveFromInternalDictionary)
              {
                tempIdPointsList.Add(allIdPoints[i]);
              }
            }
          }
        }
        else
        {
          // A new GUID is created and saved only when the drawing has id points of this code. It
          // is then written onto every id point found on the entity's geometry below.
          linkGUID = System.Guid.NewGuid().ToString("N");
          ent.SaveLinkGuidGKTR2020(acTrans, linkGUID);
        }
        
        // Geometric matching runs even after a GUID match. Id points that lie on the entity within
        // tolerance are added and stamped with the entity's GUID. Points already matched by GUID
        // are not stamped again.
        for (int i = 0; i < allIdPoints.Count; i++)
        {
            // Open the Block Reference
            BlockReference bref = (BlockReference)acTrans.GetObject(allIdPoints[i].ObjectId, OpenMode.ForRead);

            // Get the position.
            Point3d position = bref.Position;
            
            bool isOnEntity = false;
            
            // Check if the id point and the entity intersect.
            ObjectId entId = ent.ObjectId;

            switch (entId.ObjectClass.DxfName)
            {
              case "LWPOLYLINE":
                isOnEntity = position.IsOnPolyline((Polyline)ent, MyConstants.TopologyTolerance);
                break;
              case "MLINE":
                isOnEntity = position.IsOnMultiLine((Mline)ent, MyConstants.TopologyTolerance);
                break;
              case "HATCH":
                // Hatches use the id point tolerance. Polylines and multilines use the topology
                // tolerance. Any other entity class never matches geometrically.
                isOnEntity = position.IsOnHatch((Hatch)ent, MyConstants.IDpointTolerance);
                break;
            }

            if (isOnEntity && !idPoints.Contains(allIdPoints[i]))
            {
              idPoints.Add(allIdPoints[i]);
              bref.SaveLinkGuidGKTR2020(acTrans, linkGUID);

              if (RemoveFromInternalDictionary)
              {
                tempIdPointsList.Add(allIdPoints[i]);
              }
            }
        }

        // Remove id points from the dictionary list, what were found, so they won't be searched next time.
        foreach (IdPoint2020 item in tempIdPointsList)
        {
          allIdPoints.Remove(item);
        }

      }

      return idPoints;
    }

    public void AddIdPoint2020(string code, ObjectId objectid, string linkguid)
    {
      if (!this.GKTR2020IdPoints.ContainsKey(code))
      {
        this.GKTR2020IdPoints.Add(code, new List<IdPoint2020>());
      }

      // No duplicate check is made, so adding an existing object twice lists it twice.
      this.GKTR2020IdPoints[code].Add(new IdPoint2020(objectid, linkguid));
    }

    public DirPoint2020[] GetDirPoints2020(string code, Entity ent, Transaction acTrans)
    {
      // If there are direction id points of this code the drawing.
      DirPoint2020[] dirPoints = new DirPoint2020[12];

      if (this.GKTR2020DirPoints.ContainsKey(code))
      {
        // Then get the id points for this code.
        List<DirPoint2020> allDirPoints = this.GKTR2020DirPoints[code];

        // Copy all direction id point items to a seperate list, so that they can be removed from the orginal list, without running into errors.
        // Otherwise we get an error when we remove an item from the list while iterating over it in a for loop.
        List<DirPoint2020> tempDirPointsList = new List<DirPoint2020>();

        // Get the link guid of the entity.
        string linkGUID = ent.GetLinkGuidGKTR2020(acTrans);
        
        if (linkGUID.Length > 0)
        {
          for (int i = 0; i < allDirPoints.Count; i++)
          {
            // If they are the same, then this entity is linked with said id point.
            if (allDirPoints[i].CardGUID == linkGUID)
            {
              BlockReference bref = (BlockReference)acTrans.GetObject(allDirPoints[i].ObjectId, OpenMode.ForRead);
              int dirPointNumber = bref.GetDirPointNumber(acTrans);

              // Slot index is the direction number minus one, so number 3 fills dirPoints[2].
              // Numbers outside 1..12, or points whose pipe GUID has no network polyline, leave no
              // slot filled. They are still removed from the pool below.
              if ((dirPointNumber >= 1) && (dirPointNumber <= 12))
              {
                string pipeLinkGUID = allDirPoints[i].PipeGUID;

                if (this.NetworkPolylines.ContainsKey(pipeLinkGUID))
                {
                  allDirPoints[i].PipeObjectId = this.NetworkPolylines[pipeLinkGUID];
                  // When two points share a direction number, the last one matched wins the slot.
                  dirPoints[dirPointNumber - 1] = allDirPoints[i];
                }
              }

              tempDirPointsList.Add(allDirPoints[i]);
            }
          }
          
          // Remove direction id points from the dictionary list, what were found, so they won't be searched next time.
          foreach (DirPoint2020 item in tempDirPointsList)
          {
            allDirPoints.Remove(item);
          }
        }
      }

      return dirPoints;
    }

    public DirPoint2020[] GetDirPoints2020(Entity ent, Transaction acTrans)
    {
      // If there are direction id points of this code the drawing.
      DirPoint2020[] dirPoints = new DirPoint2020[12];

      string code = "";
      
      // Only codes 3155 through 3955 are searched, in that order. A later code's point with the
      // same direction number overwrites the slot filled by an earlier code.
      for (int dirPointCode = 1; dirPointCode <= 9; dirPointCode++)
      {
        code = "3" + dirPointCode.ToString() + "55";
        
        if (this.GKTR2020DirPoints.ContainsKey(code))
        {
          // Then get the id points for this code.
          List<DirPoint2020> allDirPoints = this.GKTR2020DirPoints[code];

          // Copy all direction id point items to a seperate list, so that they can be removed from the orginal list, without running into errors.
          // Otherwise we get an error when we remove an item from the list while iterating over it in a for loop.
          List<DirPoint2020> tempDirPointsList = new List<DirPoint2020>();

          // Get the link guid of the entity.
          string linkGUID = ent.GetLinkGuidGKTR2020(acTrans);

          if (linkGUID.Length > 0)
          {
            for (int i = 0; i < allDirPoints.Count; i++)
            {
              // If they are the same, then this entity is linked with said id point.
              if (allDirPoints[i].CardGUID == linkGUID)
              {
                BlockReference bref = (BlockReference)acTrans.GetObject(allDirPoints[i].ObjectId, OpenMode.ForRead);
                int dirPointNumber = bref.GetDirPointNumber(acTrans);

                if ((dirPointNumber >= 1) && (dirPointNumber <= 12))
                {
                  string pipeLinkGUID = allDirPoints[i].PipeGUID;

                  if (this.NetworkPolylines.ContainsKey(pipeLinkGUID))
                  {
                    allDirPoints[i].PipeObjectId = this.NetworkPolylines[pipeLinkGUID];
                    dirPoints[dirPointNumber - 1] = allDirPoints[i];
                  }
                }

                tempDirPointsList.Add(allDirPoints[i]);
              }
            }
            
            // Remove direction id points from the dictionary list, what were found, so they won't be searched next time.
            foreach (DirPoint2020 item in tempDirPointsList)
            {
              allDirPoints.Remove(item);
            }
          }
        }
      }

      return dirPoints;
    }

    public ObjectId GetCardWellCover(string cardGUID)
    {
      // Search for a well cover with the card ID and return it's object id.
      if (this.WellCovers.ContainsKey(cardGUID))
      {
        return this.WellCovers[cardGUID];
      }

      // If not return null.
      return ObjectId.Null;
    }

    // If there are 2 cards with the same CARDID link guid.
    public bool HasSameCardLinkGuid(string LinkGUID)
    {
      return this.SameCardLinkGUIDs.Contains(LinkGUID);
    }

    public ObjectIdCollection GetOrphanLineObjectIdPoints2020()
    {
      ObjectIdCollection objIds = new ObjectIdCollection();

      // Find all id points what are tied to specific link objects.
      // Those objects are very important, as they tie the avilable sewerage and pipline links together.
      foreach (string code in MyCommands.DataSet.TIO.LineObjectIdPointNamesList)
      {
        if (!this.GKTR2020IdPoints.ContainsKey(code))
        {
          continue;
        }

        List<IdPoint2020> allIdPoints = this.GKTR2020IdPoints[code];

        foreach (IdPoint2020 idPoint in allIdPoints)
        {
          // An id point is an orphan when its GUID is empty or is carried by no line object.
          // Points already consumed by GetIdPoints2020 are no longer in the pool, so the result
          // depends on what was matched before this call.
          if ((idPoint.LinkGUID.Length > 0) && this.LinkGUIDs.Contains(idPoint.LinkGUID))
          {
            continue;
          }

          // Add id points what were not found to said ObjectIdCollection.
          objIds.Add(idPoint.ObjectId);
        }
      }

      return objIds;
    }

    public class IdPoint2020 : IEquatable<IdPoint2020>
    {
      /// <summary>
      /// Constructs the object from some values.
      /// </summary> 
      public IdPoint2020(ObjectId objectid, string linkguid)
      {
        this.ObjectId = objectid;
        this.LinkGUID = linkguid;
      }

      public ObjectId ObjectId { get; set; }

      public string LinkGUID { get; set; }

      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }
        
        IdPoint2020 objAsPart = obj as IdPoint2020;
        
        if (objAsPart == default(IdPoint2020))
        {
          return false;
        }
        else
        {
          return this.Equals(objAsPart);
        }
      }

      public override int GetHashCode()
      {
        // Equality and hash use only ObjectId, so List.Contains and List.Remove match entries by
        // drawing object and not by GUID.
        return this.ObjectId.GetHashCode();
      }

      public bool Equals(IdPoint2020 other)
      {
        if (other == default(IdPoint2020))
        {
          return false;
        }

        return this.ObjectId.Equals(other.ObjectId);
      }

      // Should also override == and != operators.
      public static bool operator ==(IdPoint2020 obj1, IdPoint2020 obj2)
      {
        if (object.ReferenceEquals(obj1, obj2))
        {
          return true;
        }
        if (object.ReferenceEquals(obj1, null))
        {
          return false;
        }
        if (object.ReferenceEquals(obj2, null))
        {
          return false;
        }

        return obj1.Equals(obj2);
      }

      public static bool operator !=(IdPoint2020 obj1, IdPoint2020 obj2)
      {
        return !(obj1 == obj2);
      }
    }

    public class Annotation2014 : IEquatable<Annotation2014>
    {
      /// <summary>
      /// Constructs the object from some values.
      /// </summary> 
      public Annotation2014(ObjectId objectid, string linkguid, string textstylename)
      {
        this.ObjectId = objectid;
        this.LinkGUID = linkguid;
        this.TextStyleName = textstylename;
      }

      public ObjectId ObjectId { get; set; }

      public string LinkGUID { get; set; }

      public string TextStyleName { get; set; }

      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }

        Annotation2014 objAsPart = obj as Annotation2014;

        if (objAsPart == default(Annotation2014))
        {
          return false;
        }
        else
        {
          return this.Equals(objAsPart);
        }
      }

      public override int GetHashCode()
      {
        // Equality and hash use only ObjectId, consistent with Equals.
        return this.ObjectId.GetHashCode();
      }

      public bool Equals(Annotation2014 other)
      {
        if (other == default(Annotation2014))
        {
          return false;
        }

        return this.ObjectId.Equals(other.ObjectId);
      }

      // Should also override == and != operators.
      public static bool operator ==(Annotation2014 obj1, Annotation2014 obj2)
      {
        if (object.ReferenceEquals(obj1, obj2))
        {
          return true;
        }
        if (object.ReferenceEquals(obj1, null))
        {
          return false;
        }
        if (object.ReferenceEquals(obj2, null))
        {
          return false;
        }

        return obj1.Equals(obj2);
      }

      public static bool operator !=(Annotation2014 obj1, Annotation2014 obj2)
      {
        return !(obj1 == obj2);
      }
    }

    /// <summary>
    /// Represents the direction id point of the DWG drawing.
    /// </summary>
    public class DirPoint2020 : IEquatable<DirPoint2020>
    {
      /// <summary>
      /// Constructs the object from some values.
      /// </summary> 
      public DirPoint2020(ObjectId objectid, string cardguid, string pipeguid)
      {
        this.ObjectId = objectid;
        this.CardGUID = cardguid;
        this.PipeGUID = pipeguid;
        this.PipeObjectId = ObjectId.Null;
      }

      /// <summary>
      /// Constructs the object from some values.
      /// </summary> 
      public DirPoint2020(ObjectId objectid, string cardguid, string pipeguid, ObjectId pipeobjectid)
      {
        this.ObjectId = objectid;
        this.CardGUID = cardguid;
        this.PipeGUID = pipeguid;
        this.PipeObjectId = pipeobjectid;
      }

      public ObjectId ObjectId { get; set; }

      public string CardGUID { get; set; }

      public string PipeGUID { get; set; }

      // We find it.
      public ObjectId PipeObjectId { get; set; }

      public override bool Equals(object obj)
      {
        if (obj == null)
        {
          return false;
        }

        DirPoint2020 objAsPart = obj as DirPoint2020;

        if (objAsPart == default(DirPoint2020))
        {
          return false;
        }
        else
        {
          return this.Equals(objAsPart);
        }
      }

      public override int GetHashCode()
      {
        // Equality and hash use only ObjectId. CardGUID, PipeGUID and PipeObjectId are ignored.
        return this.ObjectId.GetHashCode();
      }

      public bool Equals(DirPoint2020 other)
      {
        if (other == default(DirPoint2020))
        {
          return false;
        }

        return this.ObjectId.Equals(other.ObjectId);
      }

      // Should also override == and != operators.
      public static bool operator ==(DirPoint2020 obj1, DirPoint2020 obj2)
      {
        if (object.ReferenceEquals(obj1, obj2))
        {
          return true;
        }
        if (object.ReferenceEquals(obj1, null))
        {
          return false;
        }
        if (object.ReferenceEquals(obj2, null))
        {
          return false;
        }

        return obj1.Equals(obj2);
      }

      public static bool operator !=(DirPoint2020 obj1, DirPoint2020 obj2)
      {
        return !(obj1 == obj2);
      }

      /// <summary>
      /// Syncs one direction point with its card, keyed by the point's Imones_nr. It also syncs the
      /// linked pipe's material and diameters when PipeObjectId was resolved by GetDirPoints2020.
      /// </summary>
      public void SyncCard(Dictionary<string, string> CardXDATAValueCollection, Transaction acTrans, ref IdPointsAnnotations m_DwgIdPointsAnnotations, bool DirectionToCard = true)
      {
        // Direction point.
        TIOentity directionPoint = new TIOentity(this.ObjectId, acTrans, ref m_DwgIdPointsAnnotations, null, true);
        string dirpointNumber = directionPoint.XDATAValueCollection["Imones_nr"];

        if (DirectionToCard)
        {
          string altitude = directionPoint.XDATAValueCollection["Altitude"];
          string altSource = directionPoint.XDATAValueCollection["Atskaita"];

          // And update it's linked card.
          if (altitude.Length > 0)
          {
            if (altSource.EndsWith("v"))
            {
              CardXDATAValueCollection["H_vv" + dirpointNumber] = altitude;
            }
            else if (altSource.EndsWith("a"))
            {
              CardXDATAValueCollection["H_va" + dirpointNumber] = altitude;
            }
          }
        }
        else
        {
          // Clear values.
          directionPoint.XDATAValueCollection["Altitude"] = "";
          directionPoint.XDATAValueCollection["Atskaita"] = "";
          
          // Get card values.
          string vvAlt = CardXDATAValueCollection["H_vv" + dirpointNumber];
          string vaAlt = CardXDATAValueCollection["H_va" + dirpointNumber];

          string altSource = "vv";
          string pipeCode = "";

          // Get the pipeline type code.
          if (this.PipeObjectId != ObjectId.Null)
          {
            SkaiTopasDataSet.TIO_Row row = this.PipeObjectId.GetTIOrow(acTrans);
            if (row != null)
            {
              pipeCode = row.Kodas;
            }
          }
          
          // Move card vidines altitude to direction point's altitude.
          if (vvAlt.Length > 0)
          {
            directionPoint.XDATAValueCollection["Altitude"] = vvAlt;

            if (pipeCode.EndsWith("54"))
            {
              altSource = "avv";
            }
            else if ((pipeCode == "3101") || (pipeCode == "3102") || (pipeCode == "3108") || (pipeCode == "3801"))
            {
              altSource = "kbv";
            }
            else
            {
              altSource = "vv";
            }
          }
          // Or card savavalii altitude to direction point's altitude.
          else if (vaAlt.Length > 0)
          {
            directionPoint.XDATAValueCollection["Altitude"] = vaAlt;

            if (pipeCode.EndsWith("54"))
            {
              altSource = "ava";
            }
            else if ((pipeCode == "3101") || (pipeCode == "3102") || (pipeCode == "3108") || (pipeCode == "3801"))
            {
              altSource = "kbv";
            }
            else
            {
              altSource = "va";
            }
          }

          directionPoint.XDATAValueCollection["Atskaita"] = altSource;
          // The direction point is renewed only in card-to-point direction. In the other direction
          // it is read and not written.
          directionPoint.Renew(false);
        }

        if (this.PipeObjectId != ObjectId.Null)
        {
          TIOentity pipeLine = new TIOentity(this.PipeObjectId, acTrans, ref m_DwgIdPointsAnnotations, null, false);

          string diamVid = "";
          string diamIsor = "";
          // The diameters are read only when present and otherwise stay empty.
          if (pipeLine.XDATAValueCollection.ContainsKey("Diam_vid"))
          {
             diamVid = pipeLine.XDATAValueCollection["Diam_vid"];
          }
          if (pipeLine.XDATAValueCollection.ContainsKey("Diam_isor"))
          {
             diamIsor = pipeLine.XDATAValueCollection["Diam_isor"];
          }
          
          string kiekis = pipeLine.XDATAValueCollection["Kiekis"];

          string diamQuantity = "";

          if (DirectionToCard)
          {
            // Sync card 'Medziaga' value from PipeObjectId.
            string medz = pipeLine.XDATAValueCollection["Medziaga"];
            // This direction only writes into the caller's dictionary. The caller decides when the
            // card is renewed.
            CardXDATAValueCollection["Medz" + dirpointNumber] = medz;

            // Sync card 'Diamtreis ir kiekis' value from PipeObjectId.
            CardXDATAValueCollection["Diam_v" + dirpointNumber] = MyFunctions.CardDiameter(diamVid, kiekis);
            CardXDATAValueCollection["Diam_i" + dirpointNumber] = MyFunctions.CardDiameter(diamIsor, kiekis);
          }
          else
          {
            // Sync from card to pipeline.
            // Sync 'Medziaga' value here!
            pipeLine.XDATAValueCollection["Medziaga"] = CardXDATAValueCollection["Medz" + dirpointNumber];

            // Sync 'Diametras' and 'Kiekis' value here.
            MyFunctions.PipeDiameterQuantity(CardXDATAValueCollection["Diam_v" + dirpointNumber], out diamVid, out diamQuantity);
            pipeLine.XDATAValueCollection["Diam_vid"] = diamVid;
            string diamQuantity2;
            MyFunctions.PipeDiameterQuantity(CardXDATAValueCollection["Diam_i" + dirpointNumber], out diamIsor, out diamQuantity2);
            pipeLine.XDATAValueCollection["Diam_isor"] = diamIsor;
            
            // The quantity parsed from the inner diameter takes priority over the outer one. If
            // both are empty, Kiekis keeps its old value.
            if (diamQuantity.Length > 0)
            {
              pipeLine.XDATAValueCollection["Kiekis"] = diamQuantity;
            }
            else if (diamQuantity2.Length > 0)
            {
              pipeLine.XDATAValueCollection["Kiekis"] = diamQuantity2;
            }

            // The pipe is renewed only when values flow from card to pipe.
            pipeLine.Renew(false);
          }
        }

      }

    }
  }

}
