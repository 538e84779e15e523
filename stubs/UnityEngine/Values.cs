// Stand-in for Unity's value types (Vector2/3, Quaternion, Color, Mathf...): skeleton.
namespace UnityEngine
{
    public struct Vector2 { public float x, y; }
    public struct Vector3 { public float x, y, z; }
    public struct Vector2Int { public int x, y; }
    public struct Quaternion { public float x, y, z, w; }
    public struct Color { public float r, g, b, a; }
    public static class Random { }
    public enum SystemLanguage { English, ChineseSimplified }
}
