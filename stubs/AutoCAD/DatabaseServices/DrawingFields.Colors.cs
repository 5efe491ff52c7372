// Stand-in for the CAD system's .NET API: colour and transparency values in the stand-in's drawing file.
using System;
using System.Globalization;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class DrawingFields
    {
        /// <summary>
        /// A colour: "bylayer", "byblock", "aci N" (1..255) or "rgb R G B". (Null writes nothing.)
        /// </summary>
        public void SetColor(string key, Color value)
        {
            if (value == null) Remove(key);
            else Set(key, FormatColor(value));
        }

        public Color GetColor(string key, Color defaultValue = null)
        {
            string s = Get(key);
            return s == null ? defaultValue : ParseColor(s);
        }

        /// <summary>A transparency: "bylayer", "byblock" or "alpha N" (0 clear .. 255 opaque).</summary>
        public void SetTransparency(string key, Transparency value) { Set(key, FormatTransparency(value)); }

        public Transparency GetTransparency(string key) => GetTransparency(key, new Transparency(TransparencyMethod.ByLayer));

        public Transparency GetTransparency(string key, Transparency defaultValue)
        {
            string s = Get(key);
            return s == null ? defaultValue : ParseTransparency(s);
        }

        public static string FormatColor(Color color)
        {
            if (color.IsByLayer) return "bylayer";
            if (color.IsByBlock) return "byblock";
            if (color.ColorMethod == ColorMethod.ByColor)
                return "rgb " + color.Red.ToString(CultureInfo.InvariantCulture) + " " + color.Green.ToString(CultureInfo.InvariantCulture)
                    + " " + color.Blue.ToString(CultureInfo.InvariantCulture);
            return "aci " + color.ColorIndex.ToString(CultureInfo.InvariantCulture);
        }

        public static Color ParseColor(string text)
        {
            string[] parts = text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0].ToLowerInvariant())
            {
                case "bylayer": return Color.FromColorIndex(ColorMethod.ByLayer, 256);
                case "byblock": return Color.FromColorIndex(ColorMethod.ByBlock, 0);
                case "rgb":
                    return Color.FromRgb(byte.Parse(parts[1], CultureInfo.InvariantCulture), byte.Parse(parts[2], CultureInfo.InvariantCulture),
                        byte.Parse(parts[3], CultureInfo.InvariantCulture));
                default:
                    return Color.FromColorIndex(ColorMethod.ByAci, short.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture));
            }
        }

        public static string FormatTransparency(Transparency value)
        {
            if (value.IsByBlock) return "byblock";
            if (value.IsByAlpha) return "alpha " + value.Alpha.ToString(CultureInfo.InvariantCulture);
            return "bylayer";
        }

        public static Transparency ParseTransparency(string text)
        {
            string[] parts = text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0].ToLowerInvariant())
            {
                case "byblock": return new Transparency(TransparencyMethod.ByBlock);
                case "alpha": return new Transparency(byte.Parse(parts[1], CultureInfo.InvariantCulture));
                default: return new Transparency(TransparencyMethod.ByLayer);
            }
        }
    }
}
