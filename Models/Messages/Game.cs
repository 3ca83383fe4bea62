/*
 * Message classes for the game server's connection and character-selection steps. Each has a
 * constructor taking fields, for sending, and one taking received content. The content constructor
 * reads the fields in exactly the order the Write override writes them, either directly or through
 * the binary extension helpers. Each class passes its GameMessageId to the base Message, which
 * converts it to the ushort id of the frame.
 */
using Models.Extensions;
using Models.Messages.MessageTypes.Game;
using Models.World.Items.Weapons;
using Models.World.Livings.Players;
using Models.World.Livings.Stats.ValueTypes;

namespace Models.Messages.Game.Login
{
    public class GameServerConnectMessage : Message
    {
        public int KeySize { get; }
        public byte[] Key { get; }
        public int AccountId { get; }

        public GameServerConnectMessage(int keySize, byte[] key, int accountId) : base(GameMessageId.GameServerConnect)
        {
            KeySize = keySize;
            Key = key;
            AccountId = accountId;
        }

        public GameServerConnectMessage(byte[] content) : base(GameMessageId.GameServerConnect)
        {
            var reader = Read(content);
            KeySize = reader.ReadInt32();
            // ReadBytes returns fewer bytes than asked if the content runs out, so a short message
            // gives a shorter Key here and the next ReadInt32 throws EndOfStreamException.
            Key = reader.ReadBytes(KeySize);
            AccountId = reader.ReadInt32();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(KeySize);
            // Writes the key's raw bytes with no length of their own, which is why KeySize goes
            // first; it must equal Key.Length, or the reader takes AccountId from the wrong
            // offset.
            writer.Write(Key);
            writer.Write(AccountId);
        }
    }

    public class JobsListMessage : Message
    {
        /// <summary>Keyed by job id.</summary>
        public Dictionary<int, CharacterJob> Jobs { get; }

        public JobsListMessage(Dictionary<int, CharacterJob> jobs) : base(GameMessageId.JobsList)
        {
            Jobs = jobs;
        }

        /// <summary>
        /// Rebuilds the dictionary from the list, keyed by each job's Id; ToDictionary throws
        /// ArgumentException when two jobs share an id.
        /// </summary>
        public JobsListMessage(byte[] content) : this(Read(content).ReadList(reader => reader.ReadCharacterJob()).ToDictionary(job => job.Id))
        {
        }

        /// <summary>
        /// Sends the values only, in the dictionary's enumeration order, since each CharacterJob
        /// already carries its id.
        /// </summary>
        protected override void Write(BinaryWriter writer) => writer.Write(Jobs.Values, (w, job) => w.Write(job));
    }
}

namespace Models.Messages.Game.CharacterSelection
{
    public class CharactersListMessage : Message
    {
        public List<CharacterBaseInfo> Characters { get; }

        public CharactersListMessage(List<CharacterBaseInfo> characters) : base(GameMessageId.CharactersList)
        {
            Characters = characters;
        }

        public CharactersListMessage(byte[] content) : this(Read(content).ReadList(reader => reader.ReadCharacterBaseInfo()))
        {
        }

        /// <summary>
        /// A list of n characters starts with the int n, then each record as laid out by its Write
        /// overload.
        /// </summary>
        protected override void Write(BinaryWriter writer) => writer.Write(Characters, (w, character) => w.Write(character));
    }

    public class CharacterCreationMessage : Message
    {
        public int JobId { get; }
        public string Name { get; }

        public CharacterCreationMessage(int jobId, string name) : base(GameMessageId.CharacterCreation)
        {
            JobId = jobId;
            Name = name;
        }

        public CharacterCreationMessage(byte[] content) : base(GameMessageId.CharacterCreation)
        {
            var reader = Read(content);
            JobId = reader.ReadInt32();
            // Reads the length-prefixed string that BinaryWriter.Write(string) produced after the
            // job id.
            Name = reader.ReadString();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(JobId);
            writer.Write(Name);
        }
    }

    public class CharacterPickMessage : Message
    {
        public int CharacterId { get; }

        public CharacterPickMessage(int characterId) : base(GameMessageId.CharacterPick)
        {
            CharacterId = characterId;
        }

        public CharacterPickMessage(byte[] content) : this(Read(content).ReadInt32())
        {
        }

        protected override void Write(BinaryWriter writer) => writer.Write(CharacterId);
    }

    public class CharacterFullInfoMessage : Message
    {
        public CharacterBaseInfo BaseInfo { get; }
        public CharacterStats Stats { get; }
        public List<Weapon> Weapons { get; }

        public CharacterFullInfoMessage(CharacterBaseInfo baseInfo, CharacterStats stats, List<Weapon> weapons) : base(GameMessageId.CharacterFullInfo)
        {
            BaseInfo = baseInfo;
            Stats = stats;
            Weapons = weapons;
        }

        public CharacterFullInfoMessage(byte[] content) : base(GameMessageId.CharacterFullInfo)
        {
            var reader = Read(content);
            BaseInfo = reader.ReadCharacterBaseInfo();
            Stats = reader.ReadCharacterStats();
            // Weapons go last as a count followed by one template id each, so two weapons add 4 +
            // 2 × 4 = 12 bytes.
            Weapons = reader.ReadList(r => r.ReadWeapon());
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(BaseInfo);
            writer.Write(Stats);
            writer.Write(Weapons, (w, weapon) => w.Write(weapon));
        }
    }

    /// <summary>Sent with the LoadMap id.</summary>
    public class LoadStaticMapMessage : Message
    {
        public int MapId { get; }

        public LoadStaticMapMessage(int mapId) : base(GameMessageId.LoadMap)
        {
            MapId = mapId;
        }

        public LoadStaticMapMessage(byte[] content) : this(Read(content).ReadInt32())
        {
        }

        protected override void Write(BinaryWriter writer) => writer.Write(MapId);
    }

    public class LoadedMapMessage : Message
    {
        /// <summary>
        /// Carries no fields: Write adds nothing, so its content is empty.
        /// </summary>
        public LoadedMapMessage() : base(GameMessageId.LoadedMap)
        {
        }

        /// <summary>
        /// Any content bytes received are ignored.
        /// </summary>
        public LoadedMapMessage(byte[] content) : this()
        {
        }

        protected override void Write(BinaryWriter writer)
        {
        }
    }
}
