/*
 * Captures the placement and attribute state of AutoCAD block references so it can be reapplied
 * elsewhere. AttribRefParameters snapshots one attribute reference and can write it back onto
 * another attribute or turn it into a standalone DBText. BlockRefParameters reads every attribute
 * of a block reference inside the caller's transaction and keys the snapshots by tag. Later it
 * copies text, height and visibility onto attributes with matching tags in another block
 * reference. CADSystemVariables is a plain value holder for current-drawing settings such as
 * layer, linetype, colour and hatch options.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace SkaiTopas
{
    /// <summary>
    /// Layer and linetype are kept as ObjectIds, so they only resolve within the database they came
    /// from; the hatch settings are kept as plain strings and numbers.
    /// </summary>
    public struct CADSystemVariables
    {
        public ObjectId CLayer { get; set; }
        public ObjectId Celtype { get; set; }
        public double Celtscale { get; set; }
        public Autodesk.AutoCAD.DatabaseServices.LineWeight Celweight { get; set; }
        public Autodesk.AutoCAD.Colors.Color Cecolor { get; set; }
        public Autodesk.AutoCAD.Colors.Transparency Cetransparency { get; set; }
        public double Thickness { get; set; }
        public string Hpname { get; set; }
        public double Hpang { get; set; }
        public short Hpassoc { get; set; }
        public double Hpscale { get; set; }
        public short Hpseparate { get; set; }
        public string Hptransparency { get; set; }
        public string Hplayer { get; set; }
        public string Hpcolor { get; set; }
        public string Hpbackgroundcolor { get; set; }
    }
    public struct AttribRefParameters
    {
        /// <summary>
        /// Reads every value once at construction, so later edits to the source attribute do not
        /// reach this snapshot.
        /// </summary>
        public AttribRefParameters(AttributeReference AttribRef)
        {
            Position = AttribRef.Position;
            AlignmentPoint = AttribRef.AlignmentPoint;
            Rotation = AttribRef.Rotation;
            Height = AttribRef.Height;
            Justify = AttribRef.Justify;
            Invisible = AttribRef.Invisible;
            TextString = AttribRef.TextString;
            WidthFactor = AttribRef.WidthFactor;
        }
        public Point3d Position { get; }
        public Point3d AlignmentPoint { get; }
        public double Rotation { get; }
        public double Height { get; }
        public AttachmentPoint Justify { get; }
        public bool Invisible { get; }
        public string TextString { get; }
        public double WidthFactor { get; }
        /// <summary>
        /// Geometry is restored only when the target is not locked in position in its block;
        /// visibility and text are always copied. Justify is set before the alignment point because
        /// the check below reads the justification just assigned.
        /// </summary>
        public void SetAttributeReferenceParameters(AttributeReference ar)
        {
            if (!ar.LockPositionInBlock)
            {
                ar.WidthFactor = WidthFactor;
                ar.Height = Height;
                ar.Rotation = Rotation;
                ar.Position = Position;
                ar.Justify = Justify;
                // With BaseLeft the text is placed by Position alone, so the alignment point is
                // copied only for the other justifications.
                if (ar.Justify != AttachmentPoint.BaseLeft)
                { ar.AlignmentPoint = AlignmentPoint; }
            }
            ar.Invisible = Invisible;
            ar.TextString = TextString;
        }
        /// <summary>
        /// Returns a DBText that is not yet in any database; the caller must append it to a block
        /// table record through a transaction or dispose it. As in SetAttributeReferenceParameters,
        /// Position places BaseLeft text and AlignmentPoint places every other justification.
        /// </summary>
        public DBText NewDBText()
        {
            DBText newtxt = new DBText();
            newtxt.Justify = Justify;
            if (newtxt.Justify == AttachmentPoint.BaseLeft)
            {
                newtxt.Position = Position;
            }
            else
            {
                newtxt.AlignmentPoint = AlignmentPoint;
            }
            newtxt.TextString = TextString;
            newtxt.Height = Height;
            newtxt.WidthFactor = WidthFactor;
            newtxt.Rotation = Rotation;
            return newtxt;
        }
    }
    public struct BlockRefParameters
    {
        /// <summary>
        /// Opens each attribute reference for read through acTrans, so the call must run inside an
        /// active transaction on the block reference's database.
        /// </summary>
        public BlockRefParameters(BlockReference BlockRef, Transaction acTrans)
        {
            BlockTransform = BlockRef.BlockTransform;
            AttribRefParams = new Dictionary<string, AttribRefParameters>();
            for (int i = 0; i < BlockRef.AttributeCollection.Count; i++)
            {
                ObjectId obid = BlockRef.AttributeCollection[i];
                AttributeReference ar = acTrans.GetObject(obid, OpenMode.ForRead) as AttributeReference;
                AttribRefParameters attributereferenceParameters = new AttribRefParameters(ar);
                string reftag = ar.Tag;
                // When two attributes share a tag, the later one in the collection overwrites the
                // earlier, so each tag keeps exactly one snapshot.
                if (!AttribRefParams.ContainsKey(reftag))
                {
                    AttribRefParams.Add(reftag, attributereferenceParameters);
                }
                else
                {
                    AttribRefParams[reftag] = attributereferenceParameters;
                }
            }
            BlockRefDynPropColl = BlockRef.DynamicBlockReferencePropertyCollection;
            IsDynamicBlock = BlockRef.IsDynamicBlock;
        }
        public Matrix3d BlockTransform { get; }
        public Dictionary<string, AttribRefParameters> AttribRefParams { get; }
        public bool IsDynamicBlock { get; }
        public DynamicBlockReferencePropertyCollection BlockRefDynPropColl { get; }
        /// <summary>
        /// Target attributes are opened for write, so the caller's transaction must be committed
        /// for the changes to persist. Tags on the target that are absent from the snapshot are
        /// left untouched. A tag that occurs several times on the target gets the same values on
        /// every occurrence. Position, rotation and justification are not copied here.
        /// </summary>
        public void CopyAttribRefsValueHeightVisibility(BlockReference PasteBlkRef, Transaction acTrans)
        {
            // Die Dictionary mit den Keys als Attribut-Tags(deutsch Kennung, nicht Text) und den Values als ObjectId Collection aller Werte dieses Tags.
            Dictionary<string, ObjectIdCollection> btrefAttribTagsValuesIDs = PasteBlkRef.GetAllAttribRefs(acTrans);
            // Operation im Falle eines im Block selbst vorhandenen Attributs mit dem gleichen Tag
            foreach (string reftag in btrefAttribTagsValuesIDs.Keys)
            {
                if (AttribRefParams.ContainsKey(reftag))
                {
                    AttribRefParameters blkattribwerte = AttribRefParams[reftag];
                    foreach (ObjectId obid in btrefAttribTagsValuesIDs[reftag])  //Wertschleife für den selben Tag
                    {
                        AttributeReference clone = acTrans.GetObject(obid, OpenMode.ForWrite) as AttributeReference;
                        clone.TextString = blkattribwerte.TextString;
                        clone.Height = blkattribwerte.Height;
                        clone.Invisible = blkattribwerte.Invisible;
                    }
                }
            }
        }
    }
}
