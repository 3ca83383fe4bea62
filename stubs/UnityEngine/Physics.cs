// Part of the plain stand-in for the Unity engine (see Objects.cs): 2D physics with a fixed step of 0.02 s and a mass
// of 1, boxes that report when they start to overlap, and nothing more.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse,
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7,
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyConstraints2D constraints;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Force ? force * Physics2D.TimeStep : force;
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);
        public bool isTrigger;

        internal bool Overlaps(BoxCollider2D other)
        {
            var distance = transform.position - other.transform.position;
            return Math.Abs(distance.x) * 2 < size.x + other.size.x && Math.Abs(distance.y) * 2 < size.y + other.size.y;
        }
    }

    public class Collision2D
    {
        public readonly GameObject gameObject;

        public Collision2D(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }
    }

    public static class Physics2D
    {
        internal const float TimeStep = 0.02f;
        private static HashSet<(BoxCollider2D, BoxCollider2D)> _touching = new();

        /// <summary>Moves each body by its velocity unless its position is frozen; then OnTriggerEnter2D, when either box
        /// is a trigger, or else OnCollisionEnter2D, to both objects of each pair of boxes that starts to overlap.</summary>
        internal static void Step()
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                if (!body.constraints.HasFlag(RigidbodyConstraints2D.FreezePosition))
                    body.position += body.velocity * TimeStep;

            var boxes = Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.enabled).ToArray();
            var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (var i = 0; i < boxes.Length; i++)
                for (var j = i + 1; j < boxes.Length; j++)
                    if (boxes[i].Overlaps(boxes[j]) && touching.Add((boxes[i], boxes[j])) && !_touching.Contains((boxes[i], boxes[j])))
                        Enter(boxes[i], boxes[j]);
            _touching = touching;
        }

        private static void Enter(BoxCollider2D a, BoxCollider2D b)
        {
            if (a.isTrigger || b.isTrigger)
            {
                a.gameObject.SendMessage("OnTriggerEnter2D", b);
                b.gameObject.SendMessage("OnTriggerEnter2D", a);
            }
            else
            {
                a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(b.gameObject));
                b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(a.gameObject));
            }
        }
    }
}
