/*
 * Spawns copies of the enemy prefab as its own children, placed at its origin. It keeps spawning
 * while fewer than maxEnemies children exist and fewer than maxSpawns have been made. Once every
 * spawn has been made and all children are gone, it destroys itself.
 */
using UnityEngine;
using Utils;

namespace World.Livings.Enemies.Controllers
{
    public class SpawnerController : MonoBehaviour
    {
        public GameObject enemy;
        public int maxEnemies;
        public int framesBetweenSpawns;
        public int maxSpawns;
        private int _enemies = 0;
        private int _spawned = 0;
        private int _framesBeforeSpawn;

        private void Start()
        {
            _framesBeforeSpawn = framesBetweenSpawns;
        }

        void FixedUpdate()
        {
            // Counting children each step means destroyed enemies free their slots for new spawns.
            _enemies = transform.childCount;
            if (_enemies == 0 && maxSpawns == _spawned)
                EndSpawner();
                
            if (_enemies == maxEnemies || _spawned >= maxSpawns)
                return;
            // The countdown starts at framesBetweenSpawns, so the first spawn happens on the first
            // step. With a value of 10, later spawns come every 11 steps, counting 0 through 10.
            if (_framesBeforeSpawn == framesBetweenSpawns)
            {
                _framesBeforeSpawn = 0;
                SpawnEnemy();
            }
            else
                _framesBeforeSpawn++;
        }

        private void EndSpawner()
        {
            Destroy(gameObject);
        }

        private void SpawnEnemy()
        {
            int x = RandomGenerator.Rand.Next(0, 2);
            int y = RandomGenerator.Rand.Next(0, 2);

            var enemyClone = Instantiate(enemy, transform);
            enemyClone.transform.localPosition = new Vector3(0, 0, 0);
            _spawned++;
        }
    }
}
