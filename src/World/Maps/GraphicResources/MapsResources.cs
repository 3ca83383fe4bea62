/*
 * Loads the base map prefab when the class is first used, and after Init caches every tile asset
 * under Maps/Tiles. Each tile is keyed by the number after the first underscore in its name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace World.Maps.GraphicResources
{
    public static class MapsResources
    {
        private const string TilesFolder = "Tiles/";
        private const string MapsFolder = "Maps/";
        private const string BaseMapFileName = "BaseMap";
        public static readonly Dictionary<int, UnityEngine.Tilemaps.Tile> Tiles = new Dictionary<int, UnityEngine.Tilemaps.Tile>();
        public static readonly GameObject BaseMap = Resources.Load<GameObject>(MapsFolder + BaseMapFileName);
        
        
        public static void Init()
        {
            LoadTilesSprites();
        }

        private static void LoadTilesSprites()
        {
            var tiles = Resources.LoadAll<UnityEngine.Tilemaps.Tile>(MapsFolder + TilesFolder);
            foreach (var tile in tiles)
            {
                // A tile named floor_12 gets key 12. A name with no underscore throws, and a
                // duplicate number, including from a second Init call, makes Add throw.
                int gid = int.Parse(tile.name.Split('_')[1]);
                Tiles.Add(gid, tile);
            }
        }
    }
    public class TileInfo
    {
        public readonly int id;
        public readonly string filename;
    }
}
