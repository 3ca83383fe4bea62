/*
 * Displays another player's character and moves it from movement updates. Start writes the
 * character's name into the Text on its first child's first child, then picks the idle and walk
 * animator controllers for its job id. Each SetMovement call moves the body to the reported start
 * position and sets velocity from the direction. It switches to the walk animation when the
 * character starts moving and to idle when it stops. It flips the sprite when the horizontal
 * direction changes sign.
 */
using Models.World.Livings.Players;
using Models.World.Maps;
using UnityEngine;
using UnityEngine.UI;

namespace World.Livings.Players
{
    public class OtherPlayerController : MonoBehaviour
    {
        public CharacterBaseInfo character;
        public RealPosition position;
        public int speed = 10;

        private RuntimeAnimatorController _walk;
        private RuntimeAnimatorController _idle;

        private Animator _animator;
        private SpriteRenderer _spriteRenderer;
        private bool _facingRight = true;
        private Rigidbody2D _rigidBody;

        private void FlipX()
        {
            // Flips only when the sign of the x velocity disagrees with the stored facing. A zero
            // x velocity, such as moving straight up, keeps the current facing.
            if (_rigidBody.velocity.x > 0 && !_facingRight || _facingRight && _rigidBody.velocity.x < 0)
            {
                _facingRight = !_facingRight;
                _spriteRenderer.flipX = !_facingRight;
            }
        }

        private void Start()
        {
            var characterTextController = transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
            characterTextController.text = character.Name;
            _animator = GetComponent<Animator>();
            // Job ids missing from the loaded animations make these dictionary lookups throw.
            _walk = Core.Graphics.Characters.Walks[character.JobId];
            _idle = Core.Graphics.Characters.Idles[character.JobId];
            _animator.runtimeAnimatorController = _idle;
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _rigidBody = GetComponent<Rigidbody2D>();
        }

        private void SetWalking()
        {
            _animator.runtimeAnimatorController = _walk;
        }

        private void SetIdle()
        {
            _animator.runtimeAnimatorController = _idle;
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void SetMovement(RealPosition start, CardinalDirection direction, int speed)
        {
            _rigidBody.position = Core.Utils.RealPositionToVector3(start, -2);
            var lastVel = _rigidBody.velocity;
            _rigidBody.velocity = new Vector2(direction.XDirection, direction.YDirection) * this.speed;

            // Comparing the old and new velocity switches the animation only on a change between
            // standing and moving, so a change of direction while moving keeps the walk animation.
            if (lastVel == Vector2.zero && _rigidBody.velocity != Vector2.zero)
            {
                SetWalking();
            }
            else if (lastVel != Vector2.zero && _rigidBody.velocity == Vector2.zero)
            {
                SetIdle();
            }
            FlipX();
        }
    }
}
