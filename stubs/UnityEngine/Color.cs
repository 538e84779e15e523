// Stand-in for UnityEngine.Color and ColorUtility (Unity engine API): RGBA floats, named colors, html parsing.
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
        public static Color operator *(Color a, float d) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
        public static Color operator *(float d, Color a) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
        public static Color operator /(Color a, float d) => new Color(a.r / d, a.g / d, a.b / d, a.a / d);

        /// <summary>Approximate, as for vectors.</summary>
        public static bool operator ==(Color a, Color b)
        {
            float dr = a.r - b.r;
            float dg = a.g - b.g;
            float db = a.b - b.b;
            float da = a.a - b.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }

        public static bool operator !=(Color a, Color b) => !(a == b);

        public override bool Equals(object other) =>
            other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        public override int GetHashCode() =>
            r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class ColorUtility
    {
        /// <summary>
        /// Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a few color names; on failure color is left
        /// as default and false is returned.
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            if (htmlString[0] != '#')
            {
                // Only the names below are read here. Other names that Unity accepts, such as
                // orange, lime or navy, give false in this stub.
                switch (htmlString.ToLowerInvariant())
                {
                    case "white": color = Color.white; return true;
                    case "black": color = Color.black; return true;
                    case "red": color = Color.red; return true;
                    case "green": color = new Color(0f, 0.5019608f, 0f, 1f); return true;
                    case "blue": color = Color.blue; return true;
                    case "yellow": color = new Color(1f, 1f, 0f, 1f); return true;
                    case "cyan": color = Color.cyan; return true;
                    case "magenta": color = Color.magenta; return true;
                    case "gray":
                    case "grey": color = new Color(0.5019608f, 0.5019608f, 0.5019608f, 1f); return true;
                    case "clear": color = Color.clear; return true;
                    default: return false;
                }
            }

            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = new System.Text.StringBuilder();
                foreach (char c in hex)
                {
                    expanded.Append(c).Append(c);
                }
                hex = expanded.ToString();
            }
            if (hex.Length == 6)
            {
                hex += "FF";
            }
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
            {
                return false;
            }
            color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}
