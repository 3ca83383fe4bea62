/*
 * Extension methods that turn the shared value records into bytes and back, one Read method and
 * one Write overload per type, so every message class builds its content from the same layouts. A
 * Read must take fields in the order its Write puts them, because nothing in the stream marks
 * where a field ends. Composite types reuse the smaller pairs, as CharacterMovement reuses
 * direction and position. Lists travel as an int count followed by the items.
 */
using Models.World.Items.Weapons;
using Models.World.Livings.Creatures;
using Models.World.Livings.Players;
using Models.World.Livings.Stats.ValueTypes;
using Models.World.Maps;

namespace Models.Extensions
{
    /// <summary>Reads and writes the values that several messages carry.</summary>
    public static class BinaryExtensions
    {
        /// <summary>
        /// Two floats, 8 bytes, X then Y; C# evaluates constructor arguments left to right, which
        /// keeps the read order fixed.
        /// </summary>
        public static RealPosition ReadRealPosition(this BinaryReader reader) => new(reader.ReadSingle(), reader.ReadSingle());

        public static void Write(this BinaryWriter writer, RealPosition position)
        {
            writer.Write(position.X);
            writer.Write(position.Y);
        }

        /// <summary>
        /// Three floats, 12 bytes, in X, Y, Z order.
        /// </summary>
        public static RealAngle ReadRealAngle(this BinaryReader reader) =>
            new(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

        public static void Write(this BinaryWriter writer, RealAngle angle)
        {
            writer.Write(angle.X);
            writer.Write(angle.Y);
            writer.Write(angle.Z);
        }

        public static CardinalDirection ReadCardinalDirection(this BinaryReader reader) =>
            new(reader.ReadSByte(), reader.ReadSByte());

        public static void Write(this BinaryWriter writer, CardinalDirection direction)
        {
            // Each component is written as one signed byte, so only values from -128 to 127 come
            // back unchanged.
            writer.Write((sbyte) direction.XDirection);
            writer.Write((sbyte) direction.YDirection);
        }

        /// <summary>
        /// 14 bytes: direction (2), start position (8), speed (4). CreatureAction puts position
        /// before direction, so the two layouts differ.
        /// </summary>
        public static CharacterMovement ReadCharacterMovement(this BinaryReader reader) =>
            new(reader.ReadCardinalDirection(), reader.ReadRealPosition(), reader.ReadInt32());

        public static void Write(this BinaryWriter writer, CharacterMovement movement)
        {
            writer.Write(movement.Direction);
            writer.Write(movement.StartPosition);
            writer.Write(movement.Speed);
        }

        /// <summary>
        /// Id, name, job id, level; BinaryWriter.Write(string) prefixes the name with its encoded
        /// length, so this record's size varies with the name.
        /// </summary>
        public static CharacterBaseInfo ReadCharacterBaseInfo(this BinaryReader reader) =>
            new(reader.ReadInt32(), reader.ReadString(), reader.ReadInt32(), reader.ReadInt32());

        public static void Write(this BinaryWriter writer, CharacterBaseInfo info)
        {
            writer.Write(info.Id);
            writer.Write(info.Name);
            writer.Write(info.JobId);
            writer.Write(info.Level);
        }

        public static CharacterStats ReadCharacterStats(this BinaryReader reader) => new(reader.ReadInt32());

        public static void Write(this BinaryWriter writer, CharacterStats stats) => writer.Write(stats.Health);

        public static CharacterJob ReadCharacterJob(this BinaryReader reader) => new(reader.ReadInt32(), reader.ReadCharacterStats());

        public static void Write(this BinaryWriter writer, CharacterJob job)
        {
            writer.Write(job.Id);
            writer.Write(job.BaseCharacterStats);
        }

        public static Weapon ReadWeapon(this BinaryReader reader) => new(reader.ReadInt32());

        public static void Write(this BinaryWriter writer, Weapon weapon) => writer.Write(weapon.TemplateId);

        public static CreatureBaseInfo ReadCreatureBaseInfo(this BinaryReader reader) => new(reader.ReadInt32(), reader.ReadInt32());

        public static void Write(this BinaryWriter writer, CreatureBaseInfo info)
        {
            writer.Write(info.Id);
            writer.Write(info.SpawnId);
        }

        public static CreatureAction ReadCreatureAction(this BinaryReader reader) =>
            new(reader.ReadRealPosition(), reader.ReadCardinalDirection(), reader.ReadInt32(), reader.ReadInt32());

        public static void Write(this BinaryWriter writer, CreatureAction action)
        {
            writer.Write(action.StartPosition);
            writer.Write(action.Direction);
            writer.Write(action.Speed);
            writer.Write(action.Duration);
        }

        /// <summary>A count, then each item.</summary>
        public static List<T> ReadList<T>(this BinaryReader reader, Func<BinaryReader, T> read) =>
            Enumerable.Range(0, reader.ReadInt32()).Select(_ => read(reader)).ToList();

        /// <summary>
        /// Pairs with ReadList: an int count, then each item through the delegate. An empty
        /// collection becomes just the 4 count bytes and reads back as an empty list; a negative
        /// count read back makes Enumerable.Range throw.
        /// </summary>
        public static void Write<T>(this BinaryWriter writer, ICollection<T> items, Action<BinaryWriter, T> write)
        {
            writer.Write(items.Count);
            foreach (var item in items)
                write(writer, item);
        }
    }
}
