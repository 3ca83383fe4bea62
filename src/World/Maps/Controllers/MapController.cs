/*
 * When the scene starts, writes a text description of a map to the file at path. The file holds
 * the id line, then the start zone's cell bounds, then the floor's bounds. Next comes one line per
 * y row, from bottom to top, with a 0 for an empty cell and a 1 for a filled one. Last is one
 * bounds line for each child of spawns, in child order.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace World.Maps.Controllers
{
    public class MapController : MonoBehaviour
    {
        public string id;
        public string path;
        public Tilemap floor;
        public Tilemap startZone;
        public GameObject spawns;

        public void Start() {
            WriteMapInfo();
        }
        
        private void WriteMapInfo() {
            var bounds = GetBounds(startZone.cellBounds);
            var floorInfo = GetFloorTilemapInfo(floor);
            var spawnsInfo = GetSpawnsInfo();
            var mapInfo = id + "\n" + bounds + floorInfo + spawnsInfo;
            // WriteAllText replaces any existing file at path.
            System.IO.File.WriteAllText(path, mapInfo);
        }

        private string GetFloorTilemapInfo(Tilemap map) {
            var bounds = map.cellBounds;
            var result = GetBounds(bounds);

            for (var k = bounds.yMin; k < bounds.yMax; k++)
            {
                for (var i = bounds.xMin; i < bounds.xMax; i++)
                {
                    // Cells are read at the bounds' minimum z, so the floor is exported as a
                    // single layer.
                    TileBase tile = map.GetTile(new Vector3Int(i, k, bounds.z)  );
                    result += tile == null ? "0" : "1";
                }

                result += "\n";
            }
            return result;
        }

        private string GetSpawnsInfo() {
            var result = "";

            for (int i = 0; i < spawns.transform.childCount; i++) {
                var spawn = spawns.transform.GetChild(i);
                result += GetBounds(spawn.GetComponent<Tilemap>().cellBounds);
            }
            return result;
        }

        /// <summary>
        /// Writes xMin xMax yMin yMax on one line. The max values are exclusive, matching the loops
        /// in GetFloorTilemapInfo.
        /// </summary>
        private string GetBounds(BoundsInt bounds) {
            return $"{bounds.xMin} {bounds.xMax} {bounds.yMin} {bounds.yMax}\n";
        }
    }
}
