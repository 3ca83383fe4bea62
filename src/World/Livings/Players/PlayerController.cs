/*
 * Controls the local player's character. Start shows the name, sums job base health and upgrade
 * health, loads the job's animations, finds the LifeContainer display and equips weapon slot 0.
 * Each frame, Update reads the movement keys, turns the held weapon toward the mouse, and fires or
 * cycles weapons on mouse clicks. A direction change is reported to the game server, and so is
 * each projectile fired. Touching an Enemy trigger costs one health and knocks the player back.
 * After that, FixedUpdate counts down a 50-step window during which further enemy contacts do
 * nothing.
 */
using Models.World.Livings.Players;
using Models.World.Maps;
using UnityEngine;
using UnityEngine.UI;
using World.Equipments;
using World.Livings.Creatures.Controllers;

namespace World.Livings.Players
{
    public class PlayerController : MonoBehaviour
    {
        public int speed = 10;
        public LifeContainerController _lifeContainerController = null;
        private bool _facingRight = true;
        private int _health;
        
        private RuntimeAnimatorController _walk;
        private RuntimeAnimatorController _idle;
        private Animator _animator;
        private SpriteRenderer _spriteRenderer;
        private Vector2Int _movement;
        private Camera _camera;
        private Rigidbody2D _rigidBody;
        public Models.World.Livings.Players.Character character;

        private Transform _weapon;
        private GameObject _weaponPhysical;
        private SpriteRenderer _weaponRenderer;
        private int _currentWeaponId = -1;
        
        private int _invincibilityFrames = 0;
        private const int InvincibilityFramesCount = 50;

        private void Start()
        {
            var characterTextController = transform.GetChild(1).transform.GetChild(0).GetComponent<Text>();
            characterTextController.text = character.Name;
            // Starting health is the job's base value plus upgrades, for example 5 + 2 = 7 hearts
            // shown.
            _health = character.Job.BaseCharacterStats.Health + character.UpgradeCharacterStats.Health;
            _camera = Camera.main;
            _animator = GetComponent<Animator>();
            _walk = Core.Graphics.Characters.Walks[character.Job.Id];
            _idle = Core.Graphics.Characters.Idles[character.Job.Id];
            _animator.runtimeAnimatorController = _idle;
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _rigidBody = GetComponent<Rigidbody2D>();
            _lifeContainerController = GameObject.Find("LifeContainer").GetComponent<LifeContainerController>();
            _lifeContainerController.SetHealth(_health);
            _movement = new Vector2Int(0, 0);
            // _currentWeaponId starts at -1, so this first call does not hit EquipWeapon's early
            // return.
            EquipWeapon(0);
        }
        
        void FixedUpdate()
        {
            if (_invincibilityFrames > 0)
            {
                _invincibilityFrames--;
            }
        }


        private void Update()
        {
            MovementController();
            MouseController();
            ClickController();
            
        }

        private void Dash()
        {
            // The impulse follows the current key direction. With no keys held it adds nothing,
            // and a diagonal push is about 1.41 times stronger than a straight one.
            _rigidBody.AddForce(new Vector2(_movement.x, _movement.y) * 30, ForceMode2D.Impulse);
        }

        private void NextWeapon()
        {
            // Cycles through the weapon slots and wraps to 0: with 3 weapons the order is 0, 1, 2,
            // 0. With one weapon, the next id equals the current one and nothing changes.
            int idNextWeapon = 0;
            if (_currentWeaponId < character.Weapons.Count - 1)
                idNextWeapon = _currentWeaponId + 1;
            EquipWeapon(idNextWeapon);
        }

        private void EquipWeapon(int id)
        {
            // Re-equipping the current slot returns early and keeps the existing weapon object.
            if (_currentWeaponId == id) return;
            _currentWeaponId = id;
            // The old weapon object is destroyed before the new one is created as a child of the
            // player.
            if (_weapon)
                Destroy(_weapon.gameObject);
            var weaponId = character.Weapons[id].TemplateId;
            var weaponClone = Instantiate(Core.Graphics.Weapons.Weapons[weaponId], transform);
            _weapon = weaponClone.transform;
            // The projectile prefab is picked with the same template id as the weapon model.
            _weaponPhysical = Core.Graphics.Weapons.Projectiles[weaponId];
            _weaponRenderer = _weapon.GetComponent<SpriteRenderer>();
            // The new weapon takes the player's current facing, since FlipX only toggles the
            // weapon renderer.
            _weaponRenderer.flipX = !_facingRight;
        }

        private void ClickController()
        {
            if (Input.GetMouseButtonDown (0))
            {
                // The projectile is created as a child of the player. It then takes the weapon's
                // world position and rotation, so ProjectileController's push along transform.up
                // follows the aim.
                var projectile = Instantiate(_weaponPhysical, transform);
                // Only projectiles marked as owned report enemy hits to the server.
                projectile.GetComponent<ProjectileController>().owned = true;
                projectile.transform.position = _weapon.position;
                projectile.transform.eulerAngles = _weapon.eulerAngles;
                projectile.GetComponent<SpriteRenderer>().flipX = _weaponRenderer.flipX;
                projectile.SetActive(true);
                
                // Sends the weapon template id, spawn position, rotation and flip so the server
                // has what it needs to reproduce the shot.
                Core.GClient.SendPlayerFireProjectileMessage(character.Weapons[_currentWeaponId].TemplateId,
                    projectile.transform.position, projectile.transform.eulerAngles, _weaponRenderer.flipX);
            }

            if (Input.GetMouseButtonDown(1))
                NextWeapon();
        }

        private void MouseController()
        {
            // FlipX toggles, so it is called only when the cursor lies on the side opposite the
            // current facing.
            var mousePosition = _camera.ScreenToWorldPoint(Input.mousePosition);
            if (mousePosition.x < transform.position.x && _facingRight
                || (mousePosition.x > transform.position.x && !_facingRight))
            {
                FlipX();
            }
            // Maths for weapon orientation
            var mouseVector = _camera.ScreenToWorldPoint(Input.mousePosition);
            // Measures the angle between the cursor-to-player vector and straight down. A cursor
            // directly above gives 0, and one directly below gives 180.
            var cursorPosition = (Vector2) mouseVector;
            var exactPosition = transform.position;
            var exactVector = new Vector2(exactPosition.x, exactPosition.y);
            var exactVectorUp = new Vector2(exactPosition.x, exactPosition.y + 1);
            var exactCursor = exactVector - cursorPosition;
            var exactCursorUp = exactVector - exactVectorUp;
            var gap = Vector2.Angle(exactCursor.normalized, exactCursorUp.normalized);

            // The angle is negated when the cursor is to the right. A cursor due right gives -90,
            // which turns the weapon's up axis toward +x; a cursor due left gives +90.
            if (exactPosition.x < mouseVector.x)
            {
                gap = -gap;
            }
            
            var angleVector = _weapon.eulerAngles;
            angleVector = new Vector3(angleVector.x, angleVector.y, gap);
            _weapon.eulerAngles = angleVector;

            // Places the weapon 0.3 units from the player's center toward the cursor. A cursor
            // exactly on the center normalizes to zero and leaves the weapon centered.
            var offSet = (cursorPosition - exactVector).normalized * 3f/10;
            _weapon.localPosition = new Vector3(offSet.x, offSet.y, 0);
        }

        private void FlipX()
        {
            _facingRight = !_facingRight;
            _spriteRenderer.flipX = !_facingRight;
            _weaponRenderer.flipX = !_facingRight;
        }
        /// <summary>
        /// Uses d/q for right/left and z/s for up/down. Releasing a key falls back to the opposite
        /// key if it is still held, so releasing d while holding q moves left.
        /// </summary>
        private void MovementController()
        {
            var lastMov = new Vector2Int(_movement.x, _movement.y);
            
            if (Input.GetKeyDown("d")) {
                _movement.x = 1;
            } else if (Input.GetKeyUp("d"))
            {
                _movement.x = Input.GetKey("q") ? -1 : 0;
            }
            if (Input.GetKeyDown("q")) {
                _movement.x = -1;
            } else if (Input.GetKeyUp("q"))
            {
                _movement.x = Input.GetKey("d") ? 1 : 0;
            }
            if (Input.GetKeyDown("z")) {
                _movement.y = 1;
            }
            else if (Input.GetKeyUp("z"))
            {
                _movement.y = Input.GetKey("s") ? -1 : 0;
            }
            if (Input.GetKeyDown("s")) {
                _movement.y = -1;
            }
            else if (Input.GetKeyUp("s"))
            {
                _movement.y = Input.GetKey("z") ? 1 : 0;
            }

            
            // Reports only changes, together with the current position and speed, so each message
            // gives a start point and direction.
            if (_movement.x != lastMov.x || _movement.y != lastMov.y)
            {
                var realPosition = Core.Utils.Vector3ToRealPosition(transform.position);
                var movement = new CharacterMovement(
                    new CardinalDirection(_movement.x, _movement.y),
                    realPosition, speed);
                Core.GClient.SendChangeMovementDirection(movement);
            }

            // Velocity is reassigned every frame, so the impulses from Dash and BounceBack last
            // only until the next Update sets it again.
            _rigidBody.velocity = new Vector2(_movement.x, _movement.y) * speed;
            // The idle animation is set only after walking, so an already idle animator is left
            // alone.
            if (_movement.x != 0 || _movement.y != 0) {
                SetWalking();
            } else if (_animator.runtimeAnimatorController == _walk) {
                SetIdle();
            }

            if (Input.GetKeyDown("space")) {
                Dash();
            }
        }
        
        private void SetWalking()
        {
            _animator.runtimeAnimatorController = _walk;
        }

        private void SetIdle()
        {
            _animator.runtimeAnimatorController = _idle;
        }

        private void BounceBack(Vector3 direction)
        {
            _rigidBody.AddForce(direction * 20, ForceMode2D.Impulse);
        }

        /// <summary>
        /// The heart display is updated before the death check, so zero or less shows no hearts
        /// just as the object is destroyed.
        /// </summary>
        private void TakeDamage(int dmg)
        {
            _health -= dmg;
            _lifeContainerController.SetHealth(_health);
            if (_health <= 0)
            {
                Destroy(this.gameObject);
            }
        }

        private bool IsInvincible()
        {
            return _invincibilityFrames > 0;
        }

        private void SetInvincible()
        {
            _invincibilityFrames = InvincibilityFramesCount;
        }

        /// <summary>
        /// The invincibility window means that repeated enemy contacts within 50 physics steps cost
        /// only one health point.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other) {
            string tag = other.tag;
            if (tag == "Enemy")
            {
                if (!IsInvincible()) {
                    TakeDamage(1);
                    BounceBack(transform.position - other.transform.position);
                    SetInvincible();
                }
            }
        }
    }
}
