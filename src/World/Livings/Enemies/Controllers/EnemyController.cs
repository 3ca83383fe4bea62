/*
 * Moves a locally simulated enemy in a random walk. Every physics step pushes it with the current
 * vertical and horizontal forces and counts _ticks down. When the count reaches zero, NextMove
 * draws a new heading, new force strengths and a new step count. Touching a Player trigger knocks
 * the enemy away with an impulse. Touching a Projectile trigger does the same and also destroys
 * the projectile.
 */
using UnityEngine;
using World.Equipments;

namespace World.Livings.Enemies.Controllers
{
    public class EnemyController : MonoBehaviour
    {
        public int health = 2;
        private SpriteRenderer _renderer;
        private Rigidbody2D _rigidBody;
        private int _ticks;
        private int _upForce;
        private int _rightForce;
        private int _up;
        private int _right;

        private void Start()
        {
            _renderer = GetComponent<SpriteRenderer>();
            _rigidBody = GetComponent<Rigidbody2D>();
        }

        private void FixedUpdate()
        {
            // _ticks starts at 0, so the first physics step picks a move. NextMove then sets a
            // count of 25 to 74, which the decrement below runs down.
            if (_ticks == 0)
            {
                NextMove();
            }

            _rigidBody.AddForce((_up * _upForce) * transform.up);
            _rigidBody.AddForce((_right * _rightForce) * transform.right);
            _ticks--;
        }

        private void NextMove()
        {
            var random = Utils.RandomGenerator.Rand.Next(0, 8);
            // The eight values are compass headings: 0 up, 1 up-left, 2 left, 3 down-left, 4 down,
            // 5 down-right, 6 right, 7 up-right.
            var up = random is 0 or 1 or 7;
            var down = !up && random is 3 or 4 or 5;
            var right = random is 5 or 6 or 7;
            var left = !right && random is 1 or 2 or 3;

            // Random.Next excludes its upper bound, so both force strengths fall in 5 to 9.
            _upForce = Utils.RandomGenerator.Rand.Next(5, 10);
            _rightForce = Utils.RandomGenerator.Rand.Next(5, 10);
            _ticks = Utils.RandomGenerator.Rand.Next(25, 75);

            // No branch sets _up to 0, so for values 2 and 6 the previous vertical sign carries
            // over into the new move; likewise _right keeps its old value for 0 and 4.
            if (up)
            {
                _up = 1;
            } else if (down)
            {
                _up = -1;
            }
            if (right)
            {
                _right = 1;
                SetFlipX(false);
            } else if (left)
            {
                SetFlipX(true);
                _right = -1;
            }
        }

        private void SetFlipX(bool flipX) {
            _renderer.flipX = flipX;
        }

        private void TakeDamage(int minDmg, int maxDmg) {
            // Adding 1 makes the upper bound inclusive: (1, 3) subtracts 1, 2 or 3.
            health -= Utils.RandomGenerator.Rand.Next(minDmg, maxDmg+1);
            if (health <= 0)
            {
                Destroy(gameObject);
            }
        }

        private void BounceBack(Vector3 direction)
        {
            _rigidBody.AddForce(direction * 10, ForceMode2D.Impulse);
        }

        private void OnTriggerEnter2D(Collider2D other) {
            switch (other.tag)
            {
                case "Player":
                    // The push points from the other object to this one and is not normalized, so
                    // a larger offset between centers gives a stronger impulse.
                    BounceBack(transform.position - other.transform.position);
                    break;
                case "Projectile":
                    var projectile = other.gameObject.GetComponent<ProjectileController>();
                    projectile.DestroyProjectile();
                    BounceBack(transform.position - other.transform.position);
                    break;
            }
        }
    }
}
