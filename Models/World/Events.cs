/*
 * Records, one per kind of map change, carrying the data of the matching gameplay messages; the
 * empty IMapEvent interface lets them share one collection. Being records, they compare by value.
 */
using Models.World.Livings.Creatures;
using Models.World.Livings.Players;

namespace Models.World.Maps.Events
{
    /// <summary>What the game server tells of the map, applied by the fight scene on the main thread.</summary>
    public interface IMapEvent
    {
    }

    public record PlayerSpawnEvent(RealPosition Position) : IMapEvent;

    public record OtherPlayerSpawnEvent(CharacterBaseInfo BaseInfo, RealPosition Position) : IMapEvent;

    public record PlayerMovementEvent(int CharacterId, CharacterMovement Movement) : IMapEvent;

    public record PlayerDespawnEvent(int CharacterId) : IMapEvent;

    /// <summary>
    /// Same fields, in the same order, as OtherPlayerFireProjectileMessage.
    /// </summary>
    public record PlayerProjectileEvent(int CharacterId, int WeaponId, RealPosition Position, RealAngle Angle, bool Flip) : IMapEvent;

    public record CreatureSpawnEvent(CreatureBaseInfo Creature, RealPosition Position) : IMapEvent;

    public record CreatureActionEvent(int CreatureId, CreatureAction Action) : IMapEvent;
}

namespace Models.Messages.Game.GamePlay.Livings.Creatures.Spawn
{
    /// <summary>
    /// Lives in the creature spawn message namespace, not with the other events, so code using it
    /// imports that namespace.
    /// </summary>
    public record CreatureDespawnEvent(int CreatureId) : World.Maps.Events.IMapEvent;
}
