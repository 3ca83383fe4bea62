// Part of the plain stand-in for the Unity engine (see Objects.cs): vectors, bounds, and the input that the host
// feeds before each frame.
namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);

        /// <summary>The unsigned angle in degrees, from 0 to 180.</summary>
        public static float Angle(Vector2 from, Vector2 to)
        {
            var length = from.magnitude * to.magnitude;
            if (length < 1e-15f) return 0;
            return MathF.Acos(Math.Clamp((from.x * to.x + from.y * to.y) / length, -1f, 1f)) * 180 / MathF.PI;
        }

        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public record struct Vector2Int(int x, int y);

    public record struct Vector3Int(int x, int y, int z);

    /// <summary>The max values are exclusive.</summary>
    public record struct BoundsInt(int xMin, int xMax, int yMin, int yMax, int z);

    /// <summary>Rotations are not modelled.</summary>
    public struct Quaternion
    {
    }

    public enum KeyCode
    {
        Tab,
        Return,
        LeftShift,
        RightShift,
    }

    /// <summary>Keys go by name ("d", "space", or a KeyCode's name in lower case); the host presses and releases them,
    /// clicks mouse buttons and moves the mouse before a frame.</summary>
    public static class Input
    {
        private static readonly HashSet<string> Held = new(), Down = new(), Up = new();
        private static readonly HashSet<int> Clicks = new();
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(string name) => Held.Contains(name);
        public static bool GetKeyDown(string name) => Down.Contains(name);
        public static bool GetKeyUp(string name) => Up.Contains(name);
        public static bool GetKey(KeyCode key) => GetKey(Name(key));
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(Name(key));
        public static bool GetMouseButtonDown(int button) => Clicks.Contains(button);

        public static void Press(string name)
        {
            Held.Add(name);
            Down.Add(name);
        }

        public static void Release(string name)
        {
            Held.Remove(name);
            Up.Add(name);
        }

        public static void Click(int button) => Clicks.Add(button);

        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
            Clicks.Clear();
        }

        private static string Name(KeyCode key) => key.ToString().ToLowerInvariant();
    }
}
