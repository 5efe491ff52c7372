/*
 * Loads drawing-rule entries once from GKTR_Objects.txt beside the assembly and answers lookups by
 * layer name and drawing type. The constructor fills a private set that Find and GetLayerColor
 * scan one entry at a time. A missing file leaves the set empty, so every lookup then returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Colors;

namespace SkaiTopas
{
    public class GeoMapGKTRobjects
    {
        public GeoMapGKTRobjects()
        {
            GeoMapGKTRObjectsCollection = new HashSet<GeoMapGKTRobject>();

            string filename = MyCommands.MyAssemblyPath + @"\GKTR_Objects.txt";

            if (File.Exists(filename))
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    sr.BaseStream.Position = 0;

                    string txt;

                    do
                    {
                        txt = sr.ReadLine();   // Nuskaitome duomenis
                        if (txt != null && txt.Length > 0 && !txt.StartsWith("&"))  //Ignoruojame eilutes, prasidedancias "&" ir tuščias
                        {
                            string[] txtColl = txt.Split(';');   //Paskirstymas pagal ";"               
                            // Lines with fewer than four fields are dropped, so the entry
                            // constructor can index fields 0 to 3.
                            if (txtColl.Length > 3)
                            {
                                GeoMapGKTRobject GeoMapGKTRobjectItem = new GeoMapGKTRobject(txtColl);  //sukuriamas naujas pagalbinis objektas...               
                                // The entry class keeps reference equality, so duplicate lines are
                                // all kept as separate entries.
                                GeoMapGKTRObjectsCollection.Add(GeoMapGKTRobjectItem);  //... kuris įrašomas į rinkinį
                            }

                        }

                    } while (txt != null);
                }
            }

        }

        private HashSet<GeoMapGKTRobject> GeoMapGKTRObjectsCollection { get; }
        public GeoMapGKTRobject Find(string LayerName, GeoMapGKTRobjectType ObjectType)
        {
            GeoMapGKTRobject MyGeoMapGKTRobject = null;

            foreach (GeoMapGKTRobject o in GeoMapGKTRObjectsCollection)
            {
                // Returns the first match in the set's enumeration order, or null when none
                // matches.
                if (o.Layer == LayerName && ObjectType == o.ObjectType) { MyGeoMapGKTRobject = o; break; }
            }
            return MyGeoMapGKTRobject;
        }

        public Color GetLayerColor(string LayerName)
        {
            Color MyColor = null;

            foreach (GeoMapGKTRobject o in GeoMapGKTRObjectsCollection)
            {
                // Matches on layer only, whatever the drawing type; null when the layer has no
                // entry.
                if (o.Layer == LayerName) { MyColor = o.Color; break; }
            }

            return MyColor;
        }



    }



}
