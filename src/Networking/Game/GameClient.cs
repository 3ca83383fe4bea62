/*
 * Keeps the player's connection to the game server. StartClient runs the shared read loop on a
 * worker task, with a GameMessageHandler bound to this client. Each Send method builds one message
 * and writes it to the socket that loop opened. Each Parse method is reached from the handler on
 * that task. It either stores data in World.Core (the job table, the player's character) or wraps
 * the data in a map event queued through World.Core.Scenes, which the fight scene drains on
 * Unity's main thread. Both CharacterFullInfoMessage and an empty character list index
 * World.Core.Jobs, so the jobs list must be handled before them.
 */
using Models.Messages.Game.Login;
using Models.Messages.Game.CharacterSelection;
using System.Threading.Tasks;
using Models.World.Items.Weapons;
using Models.Messages.Game.GamePlay.Livings.Players.Movement;
using Models.World.Livings.Players;
using UnityEngine;
using Models.Extensions;
using Models.Messages.Game.GamePlay.Livings.Players.Spawn;
using Models.Messages.Game.GamePlay.Livings.Players.Attacks;
using Models.Messages.Game.GamePlay.Livings.Creatures.Movement;
using Models.Messages.Game.GamePlay.Livings.Creatures.Spawn;
using Models.World.Maps.Events;
using System;
using Models.World.Livings.Stats.ValueTypes;

namespace Networking.Game
{
    public class GameClient : OrimeClient
    {
        /// <summary>
        /// Host and port are kept only so StartClient can pass them to Run, which reconnects to the
        /// same endpoint each time a read ends.
        /// </summary>
        private readonly string _hostName;

        private readonly int _port;

        public GameClient(string host, int port)
        {
            _hostName = host;
            _port = port;
        }

        public void StartClient()
        {
            // Run blocks for as long as the connection loop lasts, so it is moved onto a pool task
            // and StartClient returns at once.
            Task.Run(() => Run(new GameMessageHandler(this), _hostName, _port));
        }

        #region Outgoing
        public void SendAuthorizationKey(int keySize, byte[] key, int accountId)
        {
            var message = new GameServerConnectMessage(keySize, key, accountId);
            SendMessage(message);
        }

        public void SendCharacterCreationMessage(string name, int jobId)
        {
            // The constructor takes the job id first and the name second, the reverse of this
            // method's parameters.
            var message = new Models.Messages.Game.CharacterSelection.CharacterCreationMessage(jobId, name);
            SendMessage(message);
        }

        public void SendCharacterPickMessage(int characterId)
        {
            var message = new CharacterPickMessage(characterId);
            SendMessage(message);
        }

        public void SendChangeMovementDirection(CharacterMovement movement)
        {
            var message = new PlayerStartMovementMessage(movement);
            SendMessage(message);
        }
        #endregion

        #region Incoming
        public void ParseCharactersListMessage(CharactersListMessage message)
        {
            if (message.Characters.Count == 0)
            {
                // With no characters, one is created with a random numeric suffix between the two
                // bounds, such as character_48213, and the job found at World.Core.Jobs[1].
                SendCharacterCreationMessage($"character_{World.Core.Utils.Rand.Next(11111, 99999)}", World.Core.Jobs[1].Id);
            }
            else
            {
                // Otherwise the first listed character is picked and any others are ignored.
                SendCharacterPickMessage(message.Characters[0].Id);
            }
        }

        public void ParseJobsListMessage(JobsListMessage message)
        {
            // Replaces the whole job table, which later creation and full-info handling index
            // into.
            World.Core.Jobs = message.Jobs;
        }

        public void ParsePlayerSpawnMessage(PlayerSpawnMessage message)
        {
            // Only the position travels in the event; GameManager pairs it with
            // World.Core.Character when it spawns the player.
            var ev = new PlayerSpawnEvent(message.Position);
            World.Core.Scenes.AddMapEvent(ev);
        }

        // Set our player's infos
        public void ParseCharacterFullInfoMessage(CharacterFullInfoMessage message)
        {
            var baseInfo = message.BaseInfo;
            // The job is looked up by JobId in World.Core.Jobs, and the second constructor
            // argument is always 0.
            var character = new Character(baseInfo.Id, 0, baseInfo.Level, baseInfo.Name,
                World.Core.Jobs[baseInfo.JobId], message.Stats);
            foreach (var weapon in message.Weapons)
                character.Weapons.Add(weapon);
            // Assigned only after the weapons are added; GameManager reads it to spawn the player
            // and to skip the player's own id in other players' events.
            World.Core.Character = character;
        }

        public void ParseOtherPlayerSpawnMessage(OtherPlayerSpawnMessage message)
        {
            var ev = new OtherPlayerSpawnEvent(message.Info, message.Position);
            World.Core.Scenes.AddMapEvent(ev);
        }

        public void ParseOtherPlayerMovementMessage(OtherPlayerMovementMessage message)
        {
            var evt = new PlayerMovementEvent(message.CharacterId, message.Movement);
            World.Core.Scenes.AddMapEvent(evt);
        }

        public void ParseLoadStaticMapMessage(LoadStaticMapMessage message)
        {
            // Only asks the current login or registration screen to switch to the fight scene; the
            // map id is not used here.
            World.Core.Scenes.LoadStaticMap(message.MapId);
        }

        public void SendLoadedMapMessage()
        {
            // Sent by GameManager.Start once the fight scene has registered itself.
            var msg = new Models.Messages.Game.CharacterSelection.LoadedMapMessage();
            SendMessage(msg);
        }

        public void ParsePlayerDespawnMessage(PlayerDespawnMessage message)
        {
            var evt = new PlayerDespawnEvent(message.CharacterId);
            World.Core.Scenes.AddMapEvent(evt);
        }

        public void SendPlayerFireProjectileMessage(int weaponId, Vector3 position, Vector3 angle, bool flip)
        {
            // Unity vectors are converted to the model's position and angle types before sending.
            var message = new PlayerFireProjectileMessage(weaponId, World.Core.Utils.Vector3ToRealPosition(position),
                World.Core.Utils.Vector3ToRealAngle(angle), flip);
            SendMessage(message);
        }

        public void ParseOtherPlayerFireProjectileMessage(OtherPlayerFireProjectileMessage message)
        {
            // The position, angle and flip sent by the other player are passed through unchanged,
            // so GameManager can rebuild the projectile.
            var eEvent = new PlayerProjectileEvent(message.CharacterId, message.WeaponId, message.Position, message.Angle,
                message.Flip);
            World.Core.Scenes.AddMapEvent(eEvent);
        }

        public void ParseCreatureSpawnMessage(CreatureSpawnMessage message)
        {
            var evt = new CreatureSpawnEvent(message.Creature, message.Position);
            World.Core.Scenes.AddMapEvent(evt);
        }

        public void ParseCreatureActionMessage(CreatureActionMessage message)
        {
            var evt = new CreatureActionEvent(message.CreatureId, message.Action);
            World.Core.Scenes.AddMapEvent(evt);
        }

        public void SendPlayerProjectileHitMessage(int creatureId, int creatureSpawnId)
        {
            var message = new PlayerProjectileHitMessage(creatureId, creatureSpawnId);
            SendMessage(message);
        }

        public void ParseCreatureDespawnMessage(CreatureDespawnMessage message)
        {
            var evt = new CreatureDespawnEvent(message.CreatureId);
            World.Core.Scenes.AddMapEvent(evt);
        }
        #endregion
    }
}
