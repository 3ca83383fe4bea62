/*
 * Message classes for play on a map: spawning and despawning players and creatures, player
 * movement, projectile fire and hits, and creature actions. The Other forms of the spawn, movement
 * and fire messages repeat a player message's fields with a character id or base info in front. As
 * in the other message files, each content constructor reads fields in the exact order its Write
 * override writes them. A mismatch shifts every later field without error until the bytes run out.
 */
using Models.Extensions;
using Models.Messages.MessageTypes.Game;
using Models.World.Livings.Creatures;
using Models.World.Livings.Players;
using Models.World.Maps;

namespace Models.Messages.Game.GamePlay.Livings.Players.Spawn
{
    public class PlayerSpawnMessage : Message
    {
        public RealPosition Position { get; }

        public PlayerSpawnMessage(RealPosition position) : base(GameMessageId.PlayerSpawn)
        {
            Position = position;
        }

        /// <summary>
        /// Content is 8 bytes, the position's two floats.
        /// </summary>
        public PlayerSpawnMessage(byte[] content) : this(Read(content).ReadRealPosition())
        {
        }

        protected override void Write(BinaryWriter writer) => writer.Write(Position);
    }

    public class OtherPlayerSpawnMessage : Message
    {
        public CharacterBaseInfo Info { get; }
        public RealPosition Position { get; }

        public OtherPlayerSpawnMessage(CharacterBaseInfo info, RealPosition position) : base(GameMessageId.OtherPlayerSpawn)
        {
            Info = info;
            Position = position;
        }

        public OtherPlayerSpawnMessage(byte[] content) : base(GameMessageId.OtherPlayerSpawn)
        {
            var reader = Read(content);
            Info = reader.ReadCharacterBaseInfo();
            // The position follows a length-prefixed name inside the base info, so its offset
            // depends on the name's encoded length.
            Position = reader.ReadRealPosition();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Info);
            writer.Write(Position);
        }
    }

    public class PlayerDespawnMessage : Message
    {
        public int CharacterId { get; }

        public PlayerDespawnMessage(int characterId) : base(GameMessageId.PlayerDespawn)
        {
            CharacterId = characterId;
        }

        /// <summary>
        /// Content is the 4-byte id alone.
        /// </summary>
        public PlayerDespawnMessage(byte[] content) : this(Read(content).ReadInt32())
        {
        }

        protected override void Write(BinaryWriter writer) => writer.Write(CharacterId);
    }
}

namespace Models.Messages.Game.GamePlay.Livings.Players.Movement
{
    public class PlayerStartMovementMessage : Message
    {
        public CharacterMovement Movement { get; }

        /// <summary>
        /// Carries no character id; content is the 14-byte movement only.
        /// </summary>
        public PlayerStartMovementMessage(CharacterMovement movement) : base(GameMessageId.PlayerStartMovement)
        {
            Movement = movement;
        }

        public PlayerStartMovementMessage(byte[] content) : this(Read(content).ReadCharacterMovement())
        {
        }

        /// <summary>
        /// Uses the CharacterMovement overload from the extension helpers, which writes direction
        /// before start position.
        /// </summary>
        protected override void Write(BinaryWriter writer) => writer.Write(Movement);
    }

    /// <summary>Sent with the PlayerMovement id.</summary>
    public class OtherPlayerMovementMessage : Message
    {
        public int CharacterId { get; }
        public CharacterMovement Movement { get; }

        public OtherPlayerMovementMessage(int characterId, CharacterMovement movement) : base(GameMessageId.PlayerMovement)
        {
            CharacterId = characterId;
            Movement = movement;
        }

        public OtherPlayerMovementMessage(byte[] content) : base(GameMessageId.PlayerMovement)
        {
            var reader = Read(content);
            // Content is 18 bytes: the 4-byte character id, then the movement.
            CharacterId = reader.ReadInt32();
            Movement = reader.ReadCharacterMovement();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(CharacterId);
            writer.Write(Movement);
        }
    }
}

namespace Models.Messages.Game.GamePlay.Livings.Players.Attacks
{
    public class PlayerFireProjectileMessage : Message
    {
        public int WeaponId { get; }
        public RealPosition Position { get; }
        public RealAngle Angle { get; }
        /// <summary>
        /// BinaryWriter.Write(bool) stores one byte, and ReadBoolean reads any nonzero byte as
        /// true.
        /// </summary>
        public bool Flip { get; }

        public PlayerFireProjectileMessage(int weaponId, RealPosition position, RealAngle angle, bool flip) : base(GameMessageId.PlayerFireProjectile)
        {
            WeaponId = weaponId;
            Position = position;
            Angle = angle;
            Flip = flip;
        }

        public PlayerFireProjectileMessage(byte[] content) : base(GameMessageId.PlayerFireProjectile)
        {
            var reader = Read(content);
            WeaponId = reader.ReadInt32();
            Position = reader.ReadRealPosition();
            Angle = reader.ReadRealAngle();
            // Content is 25 bytes: weapon id 4, position 8, angle 12, flip 1.
            Flip = reader.ReadBoolean();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(WeaponId);
            writer.Write(Position);
            writer.Write(Angle);
            // Field offsets are 0, 4, 12 and 24, so adding a field before Flip moves every later
            // offset on both sides.
            writer.Write(Flip);
        }
    }

    public class OtherPlayerFireProjectileMessage : Message
    {
        public int CharacterId { get; }
        public int WeaponId { get; }
        public RealPosition Position { get; }
        public RealAngle Angle { get; }
        public bool Flip { get; }

        public OtherPlayerFireProjectileMessage(int characterId, int weaponId, RealPosition position, RealAngle angle, bool flip)
            : base(GameMessageId.OtherPlayerFireProjectile)
        {
            CharacterId = characterId;
            WeaponId = weaponId;
            Position = position;
            Angle = angle;
            Flip = flip;
        }

        public OtherPlayerFireProjectileMessage(byte[] content) : base(GameMessageId.OtherPlayerFireProjectile)
        {
            var reader = Read(content);
            // Same layout as PlayerFireProjectileMessage with the character id in front, 29 bytes
            // in all.
            CharacterId = reader.ReadInt32();
            WeaponId = reader.ReadInt32();
            Position = reader.ReadRealPosition();
            Angle = reader.ReadRealAngle();
            Flip = reader.ReadBoolean();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(CharacterId);
            writer.Write(WeaponId);
            writer.Write(Position);
            writer.Write(Angle);
            // Field offsets here are 0, 4, 8, 16 and 28.
            writer.Write(Flip);
        }
    }

    public class PlayerProjectileHitMessage : Message
    {
        public int CreatureId { get; }
        public int SpawnId { get; }

        /// <summary>
        /// Both ids are ints, so swapped arguments compile and are sent swapped; the reader expects
        /// the creature id, then the spawn id.
        /// </summary>
        public PlayerProjectileHitMessage(int creatureId, int spawnId) : base(GameMessageId.PlayerProjectileHit)
        {
            CreatureId = creatureId;
            SpawnId = spawnId;
        }

        public PlayerProjectileHitMessage(byte[] content) : base(GameMessageId.PlayerProjectileHit)
        {
            var reader = Read(content);
            CreatureId = reader.ReadInt32();
            SpawnId = reader.ReadInt32();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(CreatureId);
            // Written in the order the content constructor reads them: creature id, then spawn id.
            writer.Write(SpawnId);
        }
    }
}

namespace Models.Messages.Game.GamePlay.Livings.Creatures.Movement
{
    public class CreatureActionMessage : Message
    {
        public int CreatureId { get; }
        public CreatureAction Action { get; }

        public CreatureActionMessage(int creatureId, CreatureAction action) : base(GameMessageId.CreatureAction)
        {
            CreatureId = creatureId;
            Action = action;
        }

        public CreatureActionMessage(byte[] content) : base(GameMessageId.CreatureAction)
        {
            var reader = Read(content);
            // Content is 22 bytes: the creature id, then the 18-byte action with position before
            // direction.
            CreatureId = reader.ReadInt32();
            Action = reader.ReadCreatureAction();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(CreatureId);
            writer.Write(Action);
        }
    }
}

namespace Models.Messages.Game.GamePlay.Livings.Creatures.Spawn
{
    public class CreatureSpawnMessage : Message
    {
        public CreatureBaseInfo Creature { get; }
        public RealPosition Position { get; }

        public CreatureSpawnMessage(CreatureBaseInfo creature, RealPosition position) : base(GameMessageId.CreatureSpawn)
        {
            Creature = creature;
            Position = position;
        }

        public CreatureSpawnMessage(byte[] content) : base(GameMessageId.CreatureSpawn)
        {
            var reader = Read(content);
            // Creature id, spawn id, then position: 16 bytes.
            Creature = reader.ReadCreatureBaseInfo();
            Position = reader.ReadRealPosition();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Creature);
            writer.Write(Position);
        }
    }

    public class CreatureDespawnMessage : Message
    {
        public int CreatureId { get; }

        public CreatureDespawnMessage(int creatureId) : base(GameMessageId.CreatureDespawn)
        {
            CreatureId = creatureId;
        }

        /// <summary>
        /// Content is the 4-byte creature id alone.
        /// </summary>
        public CreatureDespawnMessage(byte[] content) : this(Read(content).ReadInt32())
        {
        }

        protected override void Write(BinaryWriter writer) => writer.Write(CreatureId);
    }
}
