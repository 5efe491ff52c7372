/*
 * Loads a semicolon-separated definition table from GKTR_Objects.txt in the assembly folder and
 * answers lookups against it. GeoMapGKTRobjects reads the file once, in its constructor. Each
 * usable line becomes a GeoMapGKTRobject, which parses the split fields into a layer, an object
 * kind, a property name, a colour and an optional code. Callers then search the loaded set by
 * layer and kind with Find, or by layer alone with GetLayerColor. Both searches scan linearly and
 * return null when nothing matches, and if the file is absent the set stays empty, so every lookup
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZwSoft.ZwCAD.DatabaseServices;

using ZCADST = ZwSoft.ZwCAD.DatabaseServices.TransactionManager;
using ZCADDS = ZwSoft.ZwCAD.DatabaseServices;

using SkaiTopas;

using ClipperLib;

using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;


namespace SkaiTopas
{
    public class GeoMapGKTRobjects
    {
        public GeoMapGKTRobjects()
        {
            // The set is created before the file check, so lookups run safely over an empty
            // collection when the file is missing.
            GeoMapGKTRObjectsCollection = new HashSet<GeoMapGKTRobject>();

            string fn = MyCommands.MyAssemblyPath + "\\GKTR_Objects.txt";
            if (File.Exists(fn))
            {
                using (StreamReader str = new StreamReader(fn))
                {
                    str.BaseStream.Position = 0;
                    string ReadLine;

                    // Reading stops when ReadLine returns null at end of file. Empty lines and
                    // lines starting with & are skipped.
                    do
                    {
                        ReadLine = str.ReadLine();

                        if (ReadLine != null)
                        {
                            if (ReadLine.Length > 0)
                            {
                                if (!ReadLine.StartsWith("&"))
                                {
                                    string[] coll = ReadLine.Split(';');
                                    // A line needs at least four fields (layer, kind, property,
                                    // colour), and a fifth field, if present, becomes GCode. For
                                    // example "Roads;linija;Name;255,0,0;G1" splits into five
                                    // fields and is kept, while "Roads;linija;Name" gives three
                                    // and is dropped.
                                    if (coll.Length > 3)
                                    {
                                        // A malformed RGB colour field makes byte.Parse throw
                                        // inside this constructor call. The exception leaves the
                                        // loader, and the rest of the file is not read.
                                        GeoMapGKTRobject GMGKTRobj = new GeoMapGKTRobject(coll);
                                        GeoMapGKTRObjectsCollection.Add(GMGKTRobj);
                                    }
                                }
                            }
                        }
                    }
                    while (ReadLine != null);
                }
            }
        }

        private HashSet<GeoMapGKTRobject> GeoMapGKTRObjectsCollection
        {
            get;
        }

        /// <summary>
        /// Returns the first entry whose layer name and kind both match exactly, with a
        /// case-sensitive layer comparison. If several entries match, the one returned depends on
        /// the set's enumeration order, and the result is null when none match.
        /// </summary>
        public GeoMapGKTRobject Find(string LayerName, GeoMapGKTRobjectType ObjectType)
        {
            GeoMapGKTRobject Result = null;
            foreach (GeoMapGKTRobject GMGKTRobj in GeoMapGKTRObjectsCollection)
            {
                if (GMGKTRobj.Layer == LayerName)
                {
                    if (ObjectType == GMGKTRobj.ObjectType)
                    {
                        Result = GMGKTRobj;
                        break;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Matches on layer alone and ignores kind, so when one layer has several entries the
        /// colour comes from whichever is enumerated first. Returns null when the layer is not
        /// listed.
        /// </summary>
        public Color GetLayerColor(string LayerName)
        {
            Color Result = null;
            foreach (GeoMapGKTRobject GMGKTRobj in GeoMapGKTRObjectsCollection)
            {
                if (GMGKTRobj.Layer == LayerName)
                {
                    Result = GMGKTRobj.Color;
                    break;
                }
            }
            return Result;
        }

    }

    public class GeoMapGKTRobject
    {
        /// <summary>
        /// Expects at least four fields; the loader checks this before calling.
        /// </summary>
        public GeoMapGKTRobject(string[] txtColl)
        {
            Layer = txtColl[0];

            var TextObjectType = txtColl[1];
            // The kind word is lower-cased first, so matching is case-insensitive. An unrecognised
            // word leaves ObjectType at the enum's default value.
            TextObjectType = TextObjectType.ToLower();
            switch (TextObjectType)
            {
                case "tekstas":
                    ObjectType = GeoMapGKTRobjectType.Tekstas;
                    break;
                case "blokas":
                    ObjectType = GeoMapGKTRobjectType.Blokas;
                    break;
                case "linija":
                    ObjectType = GeoMapGKTRobjectType.Linija;
                    break;
                case "linija_plotas":
                    ObjectType = GeoMapGKTRobjectType.Linija_plotas;
                    break;
                case "strichas":
                    ObjectType = GeoMapGKTRobjectType.Strichas;
                    break;
            }

            PropertyName = txtColl[2];

            // Colour
            var ColourPart = txtColl[3].Split(',');
            // Exactly three comma-separated parts are read as R, G and B bytes, for example
            // "255,128,0". Each part must parse as a number from 0 to 255, otherwise byte.Parse
            // throws.
            if (ColourPart.Length == 3)   // Jei tai spalva RGB formatu
            {
                byte R = byte.Parse(ColourPart[0]);
                byte G = byte.Parse(ColourPart[1]);
                byte B = byte.Parse(ColourPart[2]);
                Color = Color.FromRgb(R, G, B);
            }
            else    // Jei tai spalva pagal indeksa
            {
                // Any other shape uses only the first part as an ACI index, so "3" and "3,x" both
                // give index 3. Text that is not a valid short falls back to index 256.
                string PartOfString = ColourPart[0];
                bool CouldBeParsed = short.TryParse(PartOfString, out short ColorIndex);
                if (CouldBeParsed)
                {
                    Color = Color.FromColorIndex(ZwSoft.ZwCAD.Colors.ColorMethod.ByAci, ColorIndex);
                }
                else
                {
                    Color = Color.FromColorIndex(ZwSoft.ZwCAD.Colors.ColorMethod.ByAci, 256);
                }
            }

            // GCode
            if (txtColl.Length > 4)
            {
                // GCode is an empty string when the line has only four fields.
                GCode = txtColl[4];
            }
            else
            {
                GCode = "";
            }
        }

        public string Layer
        {
            get;
        }

        // Tekstas, Blokas, Linija, Linija_plotas, Strichas
        public GeoMapGKTRobjectType ObjectType
        {
            get;
        }

        public string PropertyName
        {
            get;
        }

        public Color Color
        {
            get;
        }

        public string GCode
        {
            get;
        }
    }
}
