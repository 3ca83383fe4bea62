/*
 * ScenesManager records which Unity scene is active and keeps the manager object of each scene, so
 * network callbacks can reach the login, registration and fight screens. GameManager is the fight
 * scene's MonoBehaviour. Network code enqueues map events on its events queue through AddMapEvent.
 * Update takes at most one event per frame and turns it into a spawn, move, attack or despawn on
 * Unity objects, keyed by character id or creature id. Events that arrive before SetFightScene has
 * run are dropped, because AddMapEvent only enqueues once a fight manager is registered.
 */
using Models.World.Maps.Events;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using World.Livings.Creatures.Controllers;
using World.Livings.Players;

namespace Scenes
{
    public class ScenesManager
    {
        public enum OrimeScene
        {
            NoScene,
            Login,
            Register,
            CharacterCreation,
            Fight,
        }
        
        /// <summary>
        /// Updated by each Set*Scene call; LoadStaticMap reads it to decide which screen to
        /// redirect.
        /// </summary>
        public OrimeScene Scene { get; private set; }

        /// <summary>
        /// A manager reference stays set after its scene unloads, so callbacks such as LoginOk
        /// reach whichever manager registered last.
        /// </summary>
        private Login.LoginManager _loginManager;
        private Login.RegistrationManager _registrationManager;

        private GamePlay.GameManager _gameManager;

        private CharacterCreationSelection.CharacterCreationManager _characterCreationManager;

        public void SetLoginScene(Login.LoginManager manager)
        {
            _loginManager = manager;
            Scene = OrimeScene.Login;
        }

        public void SetRegisterScene(Login.RegistrationManager manager)
        {
            _registrationManager = manager;
            Scene = OrimeScene.Register;
        }

        public void SetCharacterCreationScene(CharacterCreationSelection.CharacterCreationManager manager)
        {
            _characterCreationManager = manager;
            Scene = OrimeScene.CharacterCreation;
        }

        public void SetFightScene(GamePlay.GameManager manager)
        {
            _gameManager = manager;
            Scene = OrimeScene.Fight;
        }

        public void AddMapEvent(IMapEvent mapEvent)
        {
            if (_gameManager != null)
            {
                // Called from the network thread, while Update dequeues on the main thread, so the
                // queue is a concurrent one.
                _gameManager.events.Enqueue(mapEvent);
            }
        }

        /// <summary>
        /// Precondition: SetLoginScene has already run, otherwise _loginManager is null.
        /// </summary>
        public void LoginBadCredentials()
        {
            _loginManager.BadCredentials();
        }

        public void LoginBannedAccount()
        {
            _loginManager.BannedAccount();
        }

        public void LoginOk()
        {
            _loginManager.LoginOk();
        }

        public void RegisterLoginTaken()
        {
            _registrationManager.LoginTaken();
        }

        public void RegisterPseudoTaken()
        {
            _registrationManager.PseudoTaken();
        }

        public void RegisterInvalidPassword()
        {
            _registrationManager.InvalidPassword();
        }

        public void RegisterInvalidEmail()
        {
            _registrationManager.InvalidEmail();
        }

        public void RegisterOk()
        {
            _registrationManager.RegisterOk();
        }

        /// <summary>
        /// From the login or registration screen this requests the fight scene, which
        /// MySceneManager.LoadScene carries out on a later Update. In any other scene, including
        /// character creation, nothing happens, and the map id is not used.
        /// </summary>
        public void LoadStaticMap(int messageMapId)
        {
            if (Scene == OrimeScene.Login)
            {
                _loginManager.SetNextScene(OrimeScene.Fight);
            }
            else if (Scene == OrimeScene.Register)
            {
                _registrationManager.SetNextScene(OrimeScene.Fight);
            }
        }
    }

    namespace GamePlay
    {
        public class GameManager : MonoBehaviour
        {
            /// <summary>
            /// Public so ScenesManager can enqueue to it from the network thread; only Update reads
            /// from it.
            /// </summary>
            public ConcurrentQueue<IMapEvent> events = new ConcurrentQueue<IMapEvent>();
            /// <summary>
            /// Other players' controllers, keyed by character id; the local player's id is never
            /// added, because SpawnOtherPlayer skips it.
            /// </summary>
            private Dictionary<int, OtherPlayerController> _otherPlayerControllers = new Dictionary<int, OtherPlayerController>();
            /// <summary>
            /// Creature controllers, keyed by CreatureBaseInfo.Id when spawned; action and despawn
            /// events look them up by CreatureId.
            /// </summary>
            private Dictionary<int, CreatureController> _creatures = new Dictionary<int, CreatureController>();
            private GameObject _player;

            private World.Maps.Map _currentMap;

            private void Start()
            {
                // Registering first makes AddMapEvent start queuing, so events the server sends
                // after the loaded-map notice find a queue in place.
                World.Core.Scenes.SetFightScene(this);
                World.Core.GClient.SendLoadedMapMessage();
            }

            private void Update()
            {
                try
                {
                    // Only one event is handled per frame, so a backlog of five events takes five
                    // frames to clear.
                    if (!events.TryDequeue(out var evt)) return;

                    // Type patterns pick the handler; an event type with no case is dequeued and
                    // discarded.
                    switch (evt)
                    {
                        case PlayerSpawnEvent playerSpawn:
                            SpawnPlayer(World.Core.Character, playerSpawn.Position);
                            break;
                        case OtherPlayerSpawnEvent otherPlayerSpawn:
                            SpawnOtherPlayer(otherPlayerSpawn.BaseInfo, otherPlayerSpawn.Position);
                            break;
                        case PlayerMovementEvent playerMovement:
                            MoveOtherPlayer(playerMovement.CharacterId, playerMovement.Movement);
                            break;
                        case PlayerDespawnEvent playerDespawn:
                            DespawnOtherPlayer(playerDespawn.CharacterId);
                            break;
                        case PlayerProjectileEvent playerProjectile:
                            OtherPlayerFireProjectile(playerProjectile.CharacterId, playerProjectile.WeaponId, playerProjectile.Position, playerProjectile.Angle, playerProjectile.Flip);
                            break;
                        case CreatureSpawnEvent creatureSpawn:
                            SpawnCreature(creatureSpawn.Creature, creatureSpawn.Position);
                            break;
                        case CreatureActionEvent creatureAction:
                            ActCreature(creatureAction.CreatureId, creatureAction.Action);
                            break;
                        case Models.Messages.Game.GamePlay.Livings.Creatures.Spawn.CreatureDespawnEvent creatureDespawn:
                            DespawnCreature(creatureDespawn.CreatureId);
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    // An exception from one event, such as an unknown id in a dictionary lookup,
                    // is logged and that event is lost; later events are still processed.
                    Debug.Log(e);
                }
            }

            private void DespawnCreature(int creatureId)
            {
                // A despawn for an unknown creature id is ignored, unlike ActCreature, which
                // indexes directly.
                if(!_creatures.TryGetValue(creatureId, out var creatureController))
                    return;

                // Removed before Die, so later events for this id no longer find the controller.
                _creatures.Remove(creatureId);
                creatureController.Die();
            }

            private void ActCreature(int creatureId, Models.World.Livings.Creatures.CreatureAction action)
            {
                // The indexer throws KeyNotFoundException for an id that was never spawned, and
                // Update's catch logs it.
                var creatureController = _creatures[creatureId];
                creatureController.SetAction(action);
            }

            private void SpawnCreature(Models.World.Livings.Creatures.CreatureBaseInfo info, Models.World.Maps.RealPosition position)
            {
                // The prefab is cloned, and the controller is added to each clone at runtime.
                var @object = Instantiate(World.Core.Graphics.Creatures.CreaturePrefab);
                var creatureController = @object.AddComponent<CreatureController>();
                creatureController.creature = info;

                // z is fixed at -2, the depth this class gives every object it spawns.
                @object.transform.position = new Vector3(position.X, position.Y, -2f);

                @object.SetActive(true);
                // A duplicate id makes Add throw after the object is already active, which leaves
                // that object without a dictionary entry.
                _creatures.Add(info.Id, creatureController);
            }

            private void OtherPlayerFireProjectile(int characterId, int weaponId, Models.World.Maps.RealPosition position, Models.World.Maps.RealAngle angle, bool flip)
            {
                // Events for the local player's own id are skipped.
                if (characterId == World.Core.Character.Id)
                    return;

                // An unknown shooter id throws here, before any projectile is created.
                var otherPlayer = _otherPlayerControllers[characterId];
                // weaponId indexes the projectile prefabs, so it must be a valid index or key
                // there.
                var projectile = Instantiate(World.Core.Graphics.Weapons.Projectiles[weaponId]);
                projectile.transform.localScale = new Vector3(5, 5, 1);
                projectile.transform.position = World.Core.Utils.RealPositionToVector3(position, -2);
                projectile.transform.eulerAngles = World.Core.Utils.RealAngleToVector3(angle);
                // A false flip leaves the prefab's own flipX setting unchanged.
                if (flip)
                    projectile.GetComponent<SpriteRenderer>().flipX = true;

                projectile.SetActive(true);
            }

            private void DespawnOtherPlayer(int characterId)
            {
                // Unlike the creature case, an unknown character id throws here, and nothing is
                // removed.
                var otherPlayer = _otherPlayerControllers[characterId];
                otherPlayer.Destroy();
                _otherPlayerControllers.Remove(characterId);
            }

            private void MoveOtherPlayer(int characterId, Models.World.Livings.Players.CharacterMovement movement)
            {
                // Movement of the local player is driven locally, so its own id is skipped.
                if (characterId == World.Core.Character.Id)
                    return;

                var otherPlayer = _otherPlayerControllers[characterId];
                otherPlayer.SetMovement(movement.StartPosition, movement.Direction, movement.Speed);
            }
            
            private void SpawnPlayer(Models.World.Livings.Players.Character c, Models.World.Maps.RealPosition position)
            {
                var playerPosition = new Vector3(position.X, position.Y, -2f);
                _player = Instantiate(World.Core.Graphics.Characters.CharacterPrefab, playerPosition, default(Quaternion));
                // The controller gets World.Core.Character, which CharacterFullInfoMessage set;
                // only the GameObject is kept in _player.
                var playerController = _player.AddComponent<PlayerController>();
                playerController.character = c;

                // The first child is activated before the object itself.
                _player.transform.GetChild(0).gameObject.SetActive(true);
                _player.SetActive(true);
            }
            
            private void SpawnOtherPlayer(Models.World.Livings.Players.CharacterBaseInfo cInfo, Models.World.Maps.RealPosition position)
            {
                // The local character is spawned by SpawnPlayer, so its id is skipped here.
                if (cInfo.Id == World.Core.Character.Id)
                    return;

                var otherPlayer = Instantiate(World.Core.Graphics.Characters.OtherCharacterPrefab, new Vector3(position.X, position.Y, -2f), default(Quaternion));
                var otherPlayerController = otherPlayer.AddComponent<OtherPlayerController>();
                otherPlayerController.character = cInfo;
                otherPlayerController.position = position;

                // A duplicate id makes Add throw after the object has been instantiated.
                _otherPlayerControllers.Add(cInfo.Id, otherPlayerController);
            }
        }
    }
}
