/*
 * Plays creature actions described by CreatureAction values. SetAction snaps the object to the
 * action's start position, sets a constant velocity of direction times speed, faces the sprite by
 * the sign of the x direction and records the start tick. Once Duration milliseconds have passed,
 * Update stops the body and clears the action. After that, Update does nothing until SetAction is
 * called again.
 */
using Models.World.Livings.Creatures;
using Models.World.Maps;
using UnityEngine;

namespace World.Livings.Creatures.Controllers
{
    public class CreatureController : MonoBehaviour
    {
        public CreatureBaseInfo creature;
        private int _damageDone = 0;
        private SpriteRenderer _renderer;
        private Rigidbody2D _rigidBody;
        private CreatureAction _currentAction;
        private int _currentActionStart;

        private void Start()
        {
            _renderer = GetComponent<SpriteRenderer>();
            _rigidBody = GetComponent<Rigidbody2D>();
        }


        public void SetAction(CreatureAction action)
        {
            transform.position = Core.Utils.RealPositionToVector3(action.StartPosition, -2);
            _currentAction = action;
            _currentActionStart = System.Environment.TickCount;
            _rigidBody.velocity = 
                new Vector2(action.Direction.XDirection, action.Direction.YDirection) * action.Speed;
            SetFlipX();
        }

        private void SetFlipX()
        {
            _renderer.flipX = _currentAction.Direction.XDirection < 0;
        }

        private void Update()
        {
            if(_currentAction == null)
                return;
            // Compares elapsed milliseconds with Duration. For example, start 1000 and Duration
            // 500 stop the body once TickCount reaches 1500.
            if (System.Environment.TickCount - _currentAction.Duration >= _currentActionStart)
            {
                _rigidBody.velocity = Vector2.zero;
                _currentAction = null;
                _currentActionStart = 0;
            }
        }

        public void Die()
        {
            Destroy(gameObject);
        }
    }
}
