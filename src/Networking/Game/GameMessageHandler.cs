/*
 * Routes each incoming game message by its numeric id: the raw payload bytes are decoded into the
 * matching typed message, which is passed to a parse method on the game client given at
 * construction. Login, character selection, spawn, movement, interaction and creature messages are
 * all routed the same way. The handler keeps no state apart from that client reference.
 */
using Models.Messages.Game.CharacterSelection;
using Models.Messages.Game.GamePlay.Livings.Creatures.Movement;
using Models.Messages.Game.GamePlay.Livings.Creatures.Spawn;
using Models.Messages.Game.GamePlay.Livings.Players.Attacks;
using Models.Messages.Game.GamePlay.Livings.Players.Movement;
using Models.Messages.Game.GamePlay.Livings.Players.Spawn;
using Models.Messages.Game.Login;
using Models.Messages.MessageTypes;
using Models.Messages.MessageTypes.Game;

namespace Networking.Game
{
    /// <summary>
    /// Overrides ParseMessage from the shared message handler base; each call handles one message's
    /// id and payload.
    /// </summary>
    public class GameMessageHandler : Models.Messages.MessageHandler
    {
        /// <summary>
        /// Every decoded message is forwarded to this client, which is set once in the constructor
        /// and never replaced.
        /// </summary>
        private readonly GameClient _client;

        public GameMessageHandler(GameClient client)
        {
            _client = client;
        }

        /// <summary>
        /// The id selects the message type. The content is passed unchanged to that type's
        /// constructor, which does the decoding, so the case labels and constructors must agree on
        /// each id.
        /// </summary>
        protected override void ParseMessage(ushort id, byte[] content)
        {
            // There is no default branch, so an unmatched id builds no message object and makes no
            // client call.
            switch (id)
            {
                #region Login

                case (ushort) GameMessageId.JobsList:
                    _client.ParseJobsListMessage(new JobsListMessage(content));
                    break;

                #endregion

                #region Character Selection

                case (ushort) GameMessageId.CharactersList:
                    _client.ParseCharactersListMessage(new CharactersListMessage(content));
                    break;
                case (ushort) GameMessageId.CharacterFullInfo:
                    _client.ParseCharacterFullInfoMessage(new CharacterFullInfoMessage(content));
                    break;
                case (ushort) GameMessageId.LoadMap:
                    _client.ParseLoadStaticMapMessage(new LoadStaticMapMessage(content));
                    break;

                #endregion

                #region Spawn

                case (ushort) GameMessageId.PlayerSpawn:
                    _client.ParsePlayerSpawnMessage(new PlayerSpawnMessage(content));
                    break;
                case (ushort) GameMessageId.OtherPlayerSpawn:
                    _client.ParseOtherPlayerSpawnMessage(new OtherPlayerSpawnMessage(content));
                    break;
                case (ushort) GameMessageId.PlayerDespawn:
                    _client.ParsePlayerDespawnMessage(new PlayerDespawnMessage(content));
                    break;

                #endregion

                #region Movement

                // The PlayerMovement id is decoded as an other-player movement message and handled
                // by the client's other-player movement method.
                case (ushort) GameMessageId.PlayerMovement:
                    _client.ParseOtherPlayerMovementMessage(new OtherPlayerMovementMessage(content));
                    break;
                
                #endregion

                #region Interactions

                case (ushort) GameMessageId.OtherPlayerFireProjectile:
                    _client.ParseOtherPlayerFireProjectileMessage(new OtherPlayerFireProjectileMessage(content));
                    break;
               
                #endregion

                #region Creatures

                case (ushort)GameMessageId.CreatureSpawn:
                    _client.ParseCreatureSpawnMessage(new CreatureSpawnMessage(content));
                    break;

               case (ushort)GameMessageId.CreatureAction:
                    _client.ParseCreatureActionMessage(new CreatureActionMessage(content));
                    break;

                case (ushort)GameMessageId.CreatureDespawn:
                    _client.ParseCreatureDespawnMessage(new CreatureDespawnMessage(content));
                    break;
                #endregion

            }
        }
    }
}
