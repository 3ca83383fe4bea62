using System.Net;
using System.Net.Sockets;
using Models.Messages.Game.CharacterSelection;
using Models.Messages.Game.GamePlay.Livings.Players.Attacks;
using Models.Messages.MessageTypes.Game;
using Models.World.Maps;
using UnityEngine;
using UnityEngine.Tilemaps;
using World.Graphics;
using World.Livings.Enemies.Controllers;
using World.Maps;
using World.Maps.Controllers;
using World.Maps.GraphicResources;
using Xunit;
using static Tests.Play;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The jobs that need no server: components in a scene that the engine stand-in runs, and the wire.</summary>
    public class Rules
    {
        [Fact]
        public void SpawnerKeepsToItsLimitsAndItsEnemiesWanderAndBounce()
        {
            Host.Setup();
            var prefab = new GameObject();
            prefab.AddComponent<SpriteRenderer>();
            prefab.AddComponent<Rigidbody2D>();
            prefab.AddComponent<BoxCollider2D>().isTrigger = true;
            prefab.AddComponent<EnemyController>();
            Resources.Register("Tests/Wanderer", prefab);
            var spawner = new GameObject("Spawner").AddComponent<SpawnerController>();
            spawner.transform.position = new Vector3(50, 50, 0);
            (spawner.enemy, spawner.maxEnemies, spawner.maxSpawns, spawner.framesBetweenSpawns) = (prefab, 2, 3, 1);

            Frames(10);
            // After 10 frames the limit of 2 living enemies holds, even though a third spawn is
            // still allowed.
            Assert.Equal(2, spawner.transform.childCount);
            var enemy = spawner.transform.GetChild(0);
            var body = enemy.GetComponent<Rigidbody2D>();
            Assert.NotEqual(Vector2.zero, body.velocity);

            var player = new GameObject { tag = "Player" };
            player.AddComponent<BoxCollider2D>();
            // Boxes of size 1 overlap when twice their distance is under 2. Half a unit to the
            // left gives 1 < 2, so the next frame starts an overlap. The enemy's box is a trigger,
            // so both objects get OnTriggerEnter2D and the enemy is pushed right.
            player.transform.position = enemy.position - new Vector3(0.5f, 0, 0);
            var before = body.velocity;
            Frames(1);
            Assert.True(body.velocity.x > before.x + 3);
            Object.Destroy(player);

            // A shot 0.6 below the enemy overlaps it (1.2 < 2). The enemy bounces upward and the
            // shot is destroyed.
            var shot = Object.Instantiate(Resources.Load<GameObject>("Weapons/Projectiles/1"), enemy.position - new Vector3(0, 0.6f, 0), default);
            before = body.velocity;
            Frames(1);
            Assert.True(body.velocity.y > before.y + 3);
            Assert.False(shot);

            Object.Destroy(enemy.gameObject);
            // Losing one enemy lets the third and last spawn fill its place.
            Frames(4);
            Assert.Equal(2, spawner.transform.childCount);
            // Once both are gone, all 3 spawns are used up, so within 2 frames the spawner
            // destroys itself.
            for (var i = 0; i < 2; i++)
                Object.Destroy(spawner.transform.GetChild(i).gameObject);
            Frames(2);
            Assert.False(spawner);
        }

        [Fact]
        public void MapControllerWritesIdStartZoneFloorAndSpawns()
        {
            Tilemap Tiles(Transform parent, params (int X, int Y)[] cells)
            {
                var map = new GameObject().AddComponent<Tilemap>();
                map.transform.parent = parent;
                foreach (var (x, y) in cells)
                    map.SetTile(new Vector3Int(x, y, 0), new Tile());
                return map;
            }

            // The file is written as follows. The id comes first. Then come the start zone's
            // bounds and the floor's bounds, each as xMin xMax yMin yMax with the max values
            // exclusive. The floor's rows follow from y = 0 upward, with 1 for a tile. Each spawn
            // tilemap's bounds come last. Here the floor cells (0,0), (1,0) and (1,1) give "0 2 0
            // 2", then "11" and "01". The second spawn's cells (3,1) and (4,1) give "3 5 1 2".
            var controller = new GameObject("Map").AddComponent<MapController>();
            controller.id = "7";
            controller.path = Path.GetTempFileName();
            controller.floor = Tiles(null, (0, 0), (1, 0), (1, 1));
            controller.startZone = Tiles(null, (0, 0));
            controller.spawns = new GameObject("Spawns");
            Tiles(controller.spawns.transform, (2, 2));
            Tiles(controller.spawns.transform, (3, 1), (4, 1));
            Frames(1);
            Assert.Equal("7\n0 1 0 1\n0 2 0 2\n11\n01\n2 3 2 3\n3 5 1 2\n", File.ReadAllText(controller.path));
            Object.Destroy(controller.gameObject);
        }

        [Fact]
        public void ResourcesLoadKeyedByTheNumbersInTheirNames()
        {
            Host.Setup();
            var graphics = new GraphicsManager();
            // Each resource is keyed by the number in its name, so two numbered idles, walks and
            // weapons give the keys 1 and 2.
            Assert.Equal(new[] { 1, 2 }, graphics.Characters.Idles.Keys.Order());
            Assert.Equal(new[] { 1, 2 }, graphics.Characters.Walks.Keys.Order());
            Assert.Equal(new[] { 1, 2 }, graphics.Weapons.Weapons.Keys.Order());
            Assert.Equal("2", graphics.Weapons.Projectiles[2].name);
            Assert.Equal("Enemy", graphics.Creatures.CreaturePrefab.name);
            Assert.Equal("Player", graphics.Characters.CharacterPrefab.name);
            MapsResources.Init();
            Assert.Equal(new[] { 1, 2 }, MapsResources.Tiles.Keys.Order());
        }

        [Fact]
        public void MapCellsConvertToTheirCentresAndBack()
        {
            // Cell (2, 3) maps to its centre (2.5, 3.5). Converting that centre back must give the
            // same cell.
            Assert.Equal(new Vector2(2.5f, 3.5f), Map.CellToWorldPosition(new Vector2Int(2, 3)));
            foreach (var cell in new[] { new Vector2Int(0, 1), new Vector2Int(2, 3) })
                Assert.Equal(cell, Map.WorldToCellPosition(Map.CellToWorldPosition(cell)));
        }

        [Fact]
        public void AFrameSurvivesSendAndReadOverARealSocket()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var sender = Peer.Connect(((IPEndPoint) listener.LocalEndpoint).Port);
            using var receiver = new Peer(listener.AcceptSocket());
            var sent = new OtherPlayerFireProjectileMessage(4, 7, new RealPosition(1.5f, -2), new RealAngle(0, 0, 90), true);
            // Two frames sent back to back must come out separately: first the empty LoadedMap
            // payload, then the projectile message with every field intact.
            sender.Send(new LoadedMapMessage());
            sender.Send(sent);
            Assert.Empty(receiver.Next(GameMessageId.LoadedMap));
            var got = new OtherPlayerFireProjectileMessage(receiver.Next(GameMessageId.OtherPlayerFireProjectile));
            Assert.Equal((4, 7, sent.Position, sent.Angle, true), (got.CharacterId, got.WeaponId, got.Position, got.Angle, got.Flip));
            sender.Dispose();
            // Once the sender is disposed, the next read gives null rather than a frame.
            Assert.Null(receiver.Next(GameMessageId.LoadedMap));
            listener.Stop();
        }
    }
}
