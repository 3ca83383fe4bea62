/*
 * Message classes for the login server: login and registration requests, their one-byte response
 * codes, the game-server list, the pick of one server and the authorization key sent back. Strings
 * travel length-prefixed through BinaryWriter.Write(string) and come back through ReadString in
 * the same order. The two response classes skip BinaryReader and take the first content byte as
 * their code.
 */
using Models.Extensions;
using Models.Messages.MessageTypes;

namespace Models.Messages.Login.Login
{
    public class LoginMessage : Message
    {
        public string Login { get; }
        public string Password { get; }

        public LoginMessage(string login, string password) : base(LoginMessageId.Login)
        {
            Login = login;
            Password = password;
        }

        public LoginMessage(byte[] content) : base(LoginMessageId.Login)
        {
            var reader = Read(content);
            Login = reader.ReadString();
            // Login first, then password: two length-prefixed strings read in the order Write puts
            // them.
            Password = reader.ReadString();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Login);
            writer.Write(Password);
        }
    }

    public class LoginResponseMessage : Message
    {
        /// <summary>
        /// Sent as one byte: LoginOk 0, BadCredentials 1, BannedAccount 2; reordering members
        /// changes what the peer decodes.
        /// </summary>
        public enum ResponseCode : byte
        {
            LoginOk,
            BadCredentials,
            BannedAccount,
        }

        public ResponseCode Code { get; }

        public LoginResponseMessage(ResponseCode code) : base(LoginMessageId.LoginResponse)
        {
            Code = code;
        }

        /// <summary>
        /// Takes content[0] as the code. Empty content throws IndexOutOfRangeException, and a byte
        /// with no member, say 7, still casts, giving an unnamed ResponseCode.
        /// </summary>
        public LoginResponseMessage(byte[] content) : this((ResponseCode) content[0])
        {
        }

        protected override void Write(BinaryWriter writer) => writer.Write((byte) Code);
    }
}

namespace Models.Messages.Login.Registration
{
    public class RegistrationMessage : Message
    {
        public string Login { get; }
        public string Pseudo { get; }
        public string Password { get; }
        public string Email { get; }

        public RegistrationMessage(string login, string pseudo, string password, string email) : base(LoginMessageId.Registration)
        {
            Login = login;
            Pseudo = pseudo;
            Password = password;
            Email = email;
        }

        public RegistrationMessage(byte[] content) : base(LoginMessageId.Registration)
        {
            var reader = Read(content);
            Login = reader.ReadString();
            Pseudo = reader.ReadString();
            Password = reader.ReadString();
            // Four strings in the order login, pseudo, password, email; since all are strings,
            // swapping any two on one side puts values in the wrong properties without an error.
            Email = reader.ReadString();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Login);
            writer.Write(Pseudo);
            writer.Write(Password);
            writer.Write(Email);
        }
    }

    public class RegistrationResponseMessage : Message
    {
        /// <summary>
        /// RegisterOk is 0 through InvalidEmail at 4, sent as one byte.
        /// </summary>
        public enum ResponseCode : byte
        {
            RegisterOk,
            LoginTaken,
            PseudoTaken,
            InvalidPassword,
            InvalidEmail,
        }

        public ResponseCode Code { get; }

        public RegistrationResponseMessage(ResponseCode code) : base(LoginMessageId.RegistrationResponse)
        {
            Code = code;
        }

        /// <summary>
        /// Reads only the first byte, as LoginResponseMessage does; empty content throws
        /// IndexOutOfRangeException.
        /// </summary>
        public RegistrationResponseMessage(byte[] content) : this((ResponseCode) content[0])
        {
        }

        protected override void Write(BinaryWriter writer) => writer.Write((byte) Code);
    }
}

namespace Models.Messages.Login.GameServerSelection
{
    public record GameServerInfo(int ServerId, string Ip, int Port);

    public class GameServerListMessage : Message
    {
        public List<GameServerInfo> Servers { get; }

        public GameServerListMessage(List<GameServerInfo> servers) : base(LoginMessageId.GameServerList)
        {
            Servers = servers;
        }

        public GameServerListMessage(byte[] content) : base(LoginMessageId.GameServerList)
        {
            // Each server is its id, the IP as a length-prefixed string, then the port; ReadList
            // calls this once per counted entry.
            Servers = Read(content).ReadList(reader => new GameServerInfo(reader.ReadInt32(), reader.ReadString(), reader.ReadInt32()));
        }

        /// <summary>
        /// Writes the count, then each server's fields in the order the content constructor reads
        /// them.
        /// </summary>
        protected override void Write(BinaryWriter writer) => writer.Write(Servers, (w, server) =>
        {
            w.Write(server.ServerId);
            w.Write(server.Ip);
            w.Write(server.Port);
        });
    }

    public class PickGameServerMessage : Message
    {
        public int ServerId { get; }

        public PickGameServerMessage(int serverId) : base(LoginMessageId.PickGameServer)
        {
            ServerId = serverId;
        }

        public PickGameServerMessage(byte[] content) : this(Read(content).ReadInt32())
        {
        }

        protected override void Write(BinaryWriter writer) => writer.Write(ServerId);
    }

    /// <summary>
    /// Same layout as GameServerConnectMessage: an int size, that many raw key bytes, then the
    /// account id, so the bytes of one parse as the other.
    /// </summary>
    public class AuthorizationKeyMessage : Message
    {
        public int Size { get; }
        public byte[] Key { get; }
        public int AccountId { get; }

        public AuthorizationKeyMessage(int size, byte[] key, int accountId) : base(LoginMessageId.AuthorizationKey)
        {
            Size = size;
            Key = key;
            AccountId = accountId;
        }

        public AuthorizationKeyMessage(byte[] content) : base(LoginMessageId.AuthorizationKey)
        {
            var reader = Read(content);
            Size = reader.ReadInt32();
            Key = reader.ReadBytes(Size);
            AccountId = reader.ReadInt32();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(Size);
            // Raw bytes with no length, so Size must equal Key.Length for AccountId to land where
            // the reader looks.
            writer.Write(Key);
            writer.Write(AccountId);
        }
    }
}
