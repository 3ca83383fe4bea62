// Part of the plain stand-in for the Unity engine (see Objects.cs): UI controls with focus, the event system, events
// and tilemaps. Nothing is drawn.
namespace UnityEngine.Events
{
    /// <summary>
    /// UnityEvent holds listeners that were added in code only. Invoke runs a copy of the list, so
    /// a listener that adds another during the call does not run it in that call.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<Action> _listeners = new();

        public void AddListener(Action call) => _listeners.Add(call);

        public void Invoke() => _listeners.ToList().ForEach(call => call());
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => Object.FindObjectsOfType<EventSystem>().FirstOrDefault();
        public GameObject currentSelectedGameObject;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        /// <summary>The active selectables, in scene order.</summary>
        public static Selectable[] allSelectablesArray => Object.FindObjectsOfType<Selectable>();

        public void Select() => EventSystems.EventSystem.current.currentSelectedGameObject = gameObject;

        /// <summary>
        /// These pick the nearest active selectable whose offset from this one points to that side
        /// at all, and ignore the Navigation settings that Unity's versions follow.
        /// </summary>
        public Selectable FindSelectableOnLeft() => FindSelectable(new Vector2(-1, 0));
        public Selectable FindSelectableOnRight() => FindSelectable(new Vector2(1, 0));
        public Selectable FindSelectableOnUp() => FindSelectable(new Vector2(0, 1));
        public Selectable FindSelectableOnDown() => FindSelectable(new Vector2(0, -1));

        /// <summary>The nearest active selectable on that side.</summary>
        private Selectable FindSelectable(Vector2 side) => allSelectablesArray
            .Select(s => (selectable: s, offset: (Vector2) (s.transform.position - transform.position)))
            .Where(s => s.offset.x * side.x + s.offset.y * side.y > 0)
            .OrderBy(s => s.offset.magnitude)
            .Select(s => s.selectable).FirstOrDefault();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new();
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
    }

    public class Tile : TileBase
    {
    }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> _tiles = new();

        /// <summary>
        /// A null tile keeps its cell here, so cellBounds still counts it. Unity removes the tile
        /// instead.
        /// </summary>
        public void SetTile(Vector3Int position, TileBase tile) => _tiles[position] = tile;

        public TileBase GetTile(Vector3Int position) => _tiles.GetValueOrDefault(position);

        /// <summary>The bounds of the tiles set.</summary>
        public BoundsInt cellBounds => _tiles.Count == 0 ? default : new BoundsInt(
            _tiles.Keys.Min(p => p.x), _tiles.Keys.Max(p => p.x) + 1,
            _tiles.Keys.Min(p => p.y), _tiles.Keys.Max(p => p.y) + 1, _tiles.Keys.Min(p => p.z));
    }
}
