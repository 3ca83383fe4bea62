/*
 * Value records that the binary helpers write field by field, for positions, angles, directions,
 * stats, weapons, jobs, character info and creature actions, plus the Character class, which
 * gathers one character's full data.
 */
using Models.World.Items.Weapons;
using Models.World.Livings.Stats.ValueTypes;
using Models.World.Maps;

namespace Models.World.Maps
{
    public record RealPosition(float X, float Y);

    public record RealAngle(float X, float Y, float Z);

    /// <summary>Each of -1, 0 or 1.</summary>
    public record CardinalDirection(int XDirection, int YDirection);
}

namespace Models.World.Livings.Stats.ValueTypes
{
    public record CharacterStats(int Health);
}

namespace Models.World.Items.Weapons
{
    public record Weapon(int TemplateId);
}

namespace Models.World.Livings.Players
{
    public record CharacterJob(int Id, CharacterStats BaseCharacterStats);

    /// <summary>
    /// Name is the only field here of variable size on the wire.
    /// </summary>
    public record CharacterBaseInfo(int Id, string Name, int JobId, int Level);

    public record CharacterMovement(CardinalDirection Direction, RealPosition StartPosition, int Speed);

    public class Character
    {
        public int Id { get; }
        public int Experience { get; }
        public int Level { get; }
        public string Name { get; }
        public CharacterJob Job { get; }
        public CharacterStats UpgradeCharacterStats { get; }
        /// <summary>
        /// Has no setter but starts as an empty list, so weapons are added to this one list rather
        /// than replaced.
        /// </summary>
        public List<Weapon> Weapons { get; } = new();

        public Character(int id, int experience, int level, string name, CharacterJob job, CharacterStats upgradeCharacterStats)
        {
            Id = id;
            Experience = experience;
            Level = level;
            Name = name;
            Job = job;
            UpgradeCharacterStats = upgradeCharacterStats;
        }
    }
}

namespace Models.World.Livings.Creatures
{
    /// <summary>
    /// PlayerProjectileHitMessage carries the same pair of ints, creature id then spawn id.
    /// </summary>
    public record CreatureBaseInfo(int Id, int SpawnId);

    /// <summary>From StartPosition, the creature moves in Direction at Speed units a second for Duration
    /// milliseconds.</summary>
    public record CreatureAction(RealPosition StartPosition, CardinalDirection Direction, int Speed, int Duration);
}
