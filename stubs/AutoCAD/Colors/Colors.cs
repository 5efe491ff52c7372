// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Colors (colours and transparency).
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>How a colour is given.</summary>
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195,
        ByPen = 196,
        Foreground = 197,
        LayerOff = 198,
        LayerFrozen = 199,
        None = 200
    }

    /// <summary>How a transparency is given.</summary>
    public enum TransparencyMethod
    {
        ByLayer = 0,
        ByBlock = 1,
        ByAlpha = 2,
        ErrorValue = 3
    }

    /// <summary>
    /// A colour: by layer, by block, an index of the 256-colour palette (1..255) or a true colour (RGB).
    /// Immutable, like the CAD's.
    /// </summary>
    [Serializable]
    public sealed partial class Color : IEquatable<Color>
    {
        private readonly ColorMethod m_method;
        private readonly short m_index;
        private readonly byte m_red, m_green, m_blue;

        private Color(ColorMethod method, short index, byte red, byte green, byte blue)
        {
            m_method = method;
            m_index = index;
            m_red = red;
            m_green = green;
            m_blue = blue;
        }

        /// <summary>A colour of the palette; index 256 (or ByLayer) gives ByLayer, index 0 (or ByBlock) ByBlock.</summary>
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            bool aci = colorMethod == ColorMethod.ByAci;
            if (colorMethod == ColorMethod.ByLayer || (aci && colorIndex == 256)) return new Color(ColorMethod.ByLayer, 256, 0, 0, 0);
            if (colorMethod == ColorMethod.ByBlock || (aci && colorIndex == 0)) return new Color(ColorMethod.ByBlock, 0, 0, 0, 0);
            if (!aci)
            {
                // None (e.g. index 257, no background fill), Foreground, ByPen ...: kept as given.
                return new Color(colorMethod, colorIndex, 0, 0, 0);
            }
            if (colorIndex < 0 || colorIndex > 256) throw new ArgumentOutOfRangeException(nameof(colorIndex));
            byte[] rgb = AciPalette.ToRgb(colorIndex);
            return new Color(ColorMethod.ByAci, colorIndex, rgb[0], rgb[1], rgb[2]);
        }

        /// <summary>A true colour.</summary>
        public static Color FromRgb(byte red, byte green, byte blue)
        {
            return new Color(ColorMethod.ByColor, AciPalette.Nearest(red, green, blue), red, green, blue);
        }

        public static Color FromColor(System.Drawing.Color value) => FromRgb(value.R, value.G, value.B);

        public ColorMethod ColorMethod => m_method;

        /// <summary>The palette index (256 ByLayer, 0 ByBlock; for a true colour the nearest palette colour).</summary>
        public short ColorIndex => m_index;

        public byte Red => m_red;
        public byte Green => m_green;
        public byte Blue => m_blue;

        public bool IsByLayer => m_method == ColorMethod.ByLayer;
        public bool IsByBlock => m_method == ColorMethod.ByBlock;

        public string ColorNameForDisplay
        {
            get
            {
                switch (m_method)
                {
                    case ColorMethod.ByLayer: return "ByLayer";
                    case ColorMethod.ByBlock: return "ByBlock";
                    case ColorMethod.ByColor: return m_red + "," + m_green + "," + m_blue;
                    case ColorMethod.None: return "None";
                    default: return m_index.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public bool Equals(Color other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (m_method != other.m_method) return false;
            if (m_method == ColorMethod.ByColor) return m_red == other.m_red && m_green == other.m_green && m_blue == other.m_blue;
            return m_index == other.m_index;
        }

        public override bool Equals(object obj) => Equals(obj as Color);

        public override int GetHashCode() => ((int)m_method << 24) ^ (m_method == ColorMethod.ByColor ? (m_red << 16 | m_green << 8 | m_blue) : m_index);

        public static bool operator ==(Color a, Color b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(Color a, Color b) => !(a == b);

        public override string ToString() => ColorNameForDisplay;
    }

    /// <summary>Transparency: by layer, by block or an alpha value (0 clear .. 255 opaque).</summary>
    [Serializable]
    public partial struct Transparency : IEquatable<Transparency>
    {
        private readonly TransparencyMethod m_method;
        private readonly byte m_alpha;

        public Transparency(TransparencyMethod method)
        {
            m_method = method;
            m_alpha = 255;
        }

        public Transparency(byte alpha)
        {
            m_method = TransparencyMethod.ByAlpha;
            m_alpha = alpha;
        }

        public byte Alpha => m_alpha;

        public bool IsByLayer => m_method == TransparencyMethod.ByLayer;
        public bool IsByBlock => m_method == TransparencyMethod.ByBlock;
        public bool IsByAlpha => m_method == TransparencyMethod.ByAlpha;
        public bool Equals(Transparency other) =>
            m_method == other.m_method && (m_method != TransparencyMethod.ByAlpha || m_alpha == other.m_alpha);

        public override bool Equals(object obj) => obj is Transparency t && Equals(t);
        public override int GetHashCode() => ((int)m_method << 8) | (m_method == TransparencyMethod.ByAlpha ? m_alpha : 0);

        public override string ToString()
        {
            if (IsByLayer) return "ByLayer";
            if (IsByBlock) return "ByBlock";
            return m_alpha.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The 256-colour palette: index to RGB and the nearest index of an RGB colour.</summary>
    internal static class AciPalette
    {
        private static readonly byte[][] s_basic =
        {
            new byte[] { 0, 0, 0 },       // 0 (by block)
            new byte[] { 255, 0, 0 },     // 1 red
            new byte[] { 255, 255, 0 },   // 2 yellow
            new byte[] { 0, 255, 0 },     // 3 green
            new byte[] { 0, 255, 255 },   // 4 cyan
            new byte[] { 0, 0, 255 },     // 5 blue
            new byte[] { 255, 0, 255 },   // 6 magenta
            new byte[] { 255, 255, 255 }, // 7 white
            new byte[] { 128, 128, 128 }, // 8 grey
            new byte[] { 192, 192, 192 }  // 9 light grey
        };

        private static readonly byte[] s_greys = { 51, 80, 105, 130, 190, 255 };   // 250..255

        /// <summary>RGB of a palette index (1..255): the basic colours, the hue wheel 10..249, the greys 250..255.</summary>
        public static byte[] ToRgb(int index)
        {
            if (index >= 0 && index <= 9) return s_basic[index];
            if (index >= 250 && index <= 255) return new[] { s_greys[index - 250], s_greys[index - 250], s_greys[index - 250] };
            if (index > 255) return s_basic[7];
            // 10..249: 24 hues (15 degrees apart), each with 5 brightnesses, full and half saturation.
            int hue = (index - 10) / 10;
            int shade = (index - 10) % 10;
            double value = new[] { 1.0, 1.0, 0.8, 0.8, 0.6, 0.6, 0.5, 0.5, 0.3, 0.3 }[shade];
            double saturation = shade % 2 == 0 ? 1.0 : 0.5;
            return FromHsv(hue * 15.0, saturation, value);
        }

        private static byte[] FromHsv(double hue, double saturation, double value)
        {
            double c = value * saturation;
            double h = hue / 60.0;
            double x = c * (1 - Math.Abs(h % 2 - 1));
            double r = 0, g = 0, b = 0;
            if (h < 1) { r = c; g = x; }
            else if (h < 2) { r = x; g = c; }
            else if (h < 3) { g = c; b = x; }
            else if (h < 4) { g = x; b = c; }
            else if (h < 5) { r = x; b = c; }
            else { r = c; b = x; }
            double m = value - c;
            return new[] { (byte)Math.Round((r + m) * 255), (byte)Math.Round((g + m) * 255), (byte)Math.Round((b + m) * 255) };
        }

        /// <summary>The palette index (1..255) nearest to an RGB colour.</summary>
        public static short Nearest(byte red, byte green, byte blue)
        {
            short best = 7;
            int bestDistance = int.MaxValue;
            for (short i = 1; i <= 255; i++)
            {
                byte[] c = ToRgb(i);
                int dr = c[0] - red, dg = c[1] - green, db = c[2] - blue;
                int d = dr * dr + dg * dg + db * db;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = i;
                }
            }
            return best;
        }
    }
}
