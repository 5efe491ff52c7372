/*
 * Builds one drawing-rule entry from a line already split on semicolons: field 0 is the layer, 1
 * the drawing type, 2 the attribute name, 3 the colour, and an optional fifth field the GCode.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.Colors;


namespace SkaiTopas
{
    //Braižymo taisyklių pagalbinis objektas
    public class GeoMapGKTRobject
    {

        /// <summary>
        /// The array needs at least four fields, which the loader checks before calling; a fifth
        /// field is optional.
        /// </summary>
        public GeoMapGKTRobject(String[] txtColl)
        {
            Layer = txtColl[0];   //Pavadinimas

            //Braižymo tipas: Tekstas, Blokas, Linija, Linija_plotas, Strichas

            string typestr = txtColl[1];

            // Lowercasing makes the type match case-insensitive, so "Blokas" and "BLOKAS" both
            // pick Blokas; a word not listed below leaves ObjectType at its enum default value.
            typestr = typestr.ToLower();

            switch (typestr)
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

            PropertyName = txtColl[2];  //Atributo vardas

            string[] colortxt = txtColl[3].Split(',');   // Braižymo spalvos apibrėžimas, RGB

            // Three comma parts are read as RGB, e.g. "255,0,0" gives pure red; byte.Parse throws
            // on a part that is not a whole number from 0 to 255.
            if (colortxt.Length == 3)
            {
                byte Rc = byte.Parse(colortxt[0]);
                byte Gc = byte.Parse(colortxt[1]);
                byte Bc = byte.Parse(colortxt[2]);

                Color = Color.FromRgb(Rc, Gc, Bc);
            }
            else
            {
                String MyValueString = colortxt[0];

                Int16 myValue;

                // Otherwise only the first part is used, as a colour index, e.g. "7" gives index
                // 7.
                if (Int16.TryParse(MyValueString, out myValue)) { Color = Color.FromColorIndex(ColorMethod.ByAci, myValue); }
                else
                {
                    Color = Color.FromColorIndex(ColorMethod.ByAci, 256);   //Defaultinė "ByLayer" spalva
                }
            }

            // GCode
            if (txtColl.Length > 4)
            { GCode = txtColl[4]; ; }   // GCode
            else { GCode = ""; }   // GCode
        }

        public String Layer { get; }    //Layerio vardas
        public GeoMapGKTRobjectType ObjectType { get; }      //Braižymo tipas: Tekstas, Blokas, Linija, strichas
        public String PropertyName { get; }
        public Color Color { get; }       //Braižymo spalva
        public string GCode { get; }
    }



}
