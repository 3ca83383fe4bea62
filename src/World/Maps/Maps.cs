/*
 * Models a grid map. Map holds its size, its starting cell and four integer layers of the same
 * size: floor, objects, walls and top. It also converts between world positions and unit cells,
 * where each cell covers one square and its center sits at half-integer coordinates.
 */
using UnityEngine;

namespace World.Maps  {
    public class Map {
        public readonly int Width;
        public readonly int Height;
        public readonly MapLayer Floor;
        public readonly MapLayer Objects;
        public readonly MapLayer Walls;
        public readonly MapLayer Top;
        public readonly Vector2Int StartingPosition;
        
        public Map(int width, int height, Vector2Int startingPosition) {
            Width = width;
            Height = height;
            StartingPosition = startingPosition;
            Floor = new MapLayer(width, height);
            Objects = new MapLayer(width, height);
            Walls = new MapLayer(width, height);
            Top = new MapLayer(width, height);
        }

        /// <summary>
        /// Returns the cell that holds the position, the inverse of CellToWorldPosition. For
        /// example (3.7, 0.2) gives (3, 0), and (-2.5, 5) gives (-3, 5).
        /// </summary>
        public static Vector2Int WorldToCellPosition(Vector2 worldPosition) {
            return new Vector2Int((int) System.Math.Floor(worldPosition.x), (int) System.Math.Floor(worldPosition.y));
        }

        /// <summary>
        /// Returns the cell's center: (3, 0) gives (3.5, 0.5), which WorldToCellPosition maps back
        /// to (3, 0).
        /// </summary>
        public static Vector2 CellToWorldPosition(Vector2Int cellPosition) {
            return new Vector2(cellPosition.x + 0.5f, cellPosition.y + 0.5f);
        }
        
    }

    public class MapLayer {
        public int[,] Tiles;

        public MapLayer(int width, int height) {
            // Indexed as [x, y], and every entry starts at 0.
            Tiles = new int[width, height];
        }
    }

    public class MapTile {

    }

    public class Movement {
        /// <summary>
        /// The eight compass directions, listed counterclockwise starting from North.
        /// </summary>
        public enum Direction
        {
            North, NorthWest, West, SouthWest, South, SouthEast, East, NorthEast,
        }
    }

}
