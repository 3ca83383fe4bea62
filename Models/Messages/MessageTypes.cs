/*
 * Wire ids for the two servers' messages, written as the ushort at the start of each frame.
 */
namespace Models.Messages.MessageTypes
{
    public enum LoginMessageId : ushort
    {
        Login = 1,
        LoginResponse = 2,
        Registration = 3,
        RegistrationResponse = 4,
        /// <summary>
        /// No member takes 5 to 8. Both enums use 1, so an id alone doesn't tell a login message
        /// from a game message.
        /// </summary>
        GameServerList = 9,
        PickGameServer = 10,
        AuthorizationKey = 11,
    }
}

namespace Models.Messages.MessageTypes.Game
{
    public enum GameMessageId : ushort
    {
        GameServerConnect = 1,
        /// <summary>
        /// Members after the first count up by one, JobsList 2 to CreatureDespawn 19, so inserting
        /// a member renumbers all later ids.
        /// </summary>
        JobsList,
        CharactersList,
        CharacterCreation,
        CharacterPick,
        CharacterFullInfo,
        LoadMap,
        LoadedMap,
        PlayerSpawn,
        OtherPlayerSpawn,
        PlayerDespawn,
        PlayerStartMovement,
        PlayerMovement,
        PlayerFireProjectile,
        OtherPlayerFireProjectile,
        PlayerProjectileHit,
        CreatureSpawn,
        CreatureAction,
        CreatureDespawn,
    }
}
