/*
 * Moves a fired projectile and removes it once it has used up a travel budget. Start gives it one
 * push along its up axis. Each physics step then adds speed to a counter and destroys the object
 * when the counter reaches range. A Wall hit freezes it in place and reuses the same counter as a
 * linger timer. Entering an Enemy trigger reports the hit if the projectile is owned, then
 * destroys it.
 */
using UnityEngine;
using World.Livings.Creatures.Controllers;

namespace World.Equipments
{
    public class ProjectileController : MonoBehaviour
    {
        public int speed;
        public int range;
        public bool owned;
        private Rigidbody2D _rigidBody;
        private BoxCollider2D _collider;
        private const int LingerFrames = 50;
        private float _traveledDistance = 0;
        
        void Start()
        {
            _rigidBody = GetComponent<Rigidbody2D>();
            _collider = GetComponent<BoxCollider2D>();
            _rigidBody.AddForce (transform.up * (speed * 100));
        }
        
        void FixedUpdate()
        {
            // The counter grows by speed per fixed step rather than by measured distance: speed 5
            // and range 100 destroy the projectile after 20 steps.
            _traveledDistance += speed;
            if (_traveledDistance >= range)
            {
                DestroyProjectile();
            }
        }

        public void DestroyProjectile()
        {
            Destroy(gameObject);
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            if (other.gameObject.CompareTag ("Wall"))
            {
                // Freezing the body leaves the projectile stuck at the wall. With the counter
                // reset, speed 1 and range LingerFrames, it stays visible for 50 more fixed steps.
                // Disabling the box collider stops it from registering further contacts.
                _rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;
                _collider.enabled = false;
                _traveledDistance = 0;
                speed = 1;
                range = LingerFrames;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Enemy-tagged objects must carry a CreatureController. Only the shooter's own client
            // sends the hit to the server; the projectile is removed on every client.
            if (!other.gameObject.CompareTag("Enemy")) return;
            if (owned)
            {
                var creature = other.gameObject.GetComponent<CreatureController>();
                Core.GClient.SendPlayerProjectileHitMessage(creature.creature.Id, creature.creature.SpawnId);
            }
            DestroyProjectile();
        }
    }
}
