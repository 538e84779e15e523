// Stand-in for UnityEngine.Rect (Unity engine API): an axis-aligned rectangle by corner and size.
using System.Globalization;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        [JsonIgnore]
        public float xMin => x;
        [JsonIgnore]
        public float yMin => y;
        [JsonIgnore]
        public float xMax => x + width;
        [JsonIgnore]
        public float yMax => y + height;
        [JsonIgnore]
        public Vector2 position => new Vector2(x, y);
        [JsonIgnore]
        public Vector2 size => new Vector2(width, height);
        [JsonIgnore]
        public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);
        [JsonIgnore]
        public Vector2 min => new Vector2(xMin, yMin);
        [JsonIgnore]
        public Vector2 max => new Vector2(xMax, yMax);

        /// <summary>Min edges inclusive, max edges exclusive.</summary>
        public bool Contains(Vector2 point) =>
            point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

        public static bool operator ==(Rect a, Rect b) =>
            a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);

        public override bool Equals(object other) => other is Rect r && r == this;
        public override int GetHashCode() =>
            x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
}
