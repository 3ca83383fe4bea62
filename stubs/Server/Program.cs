// A stand-in for the game's login and game servers, not the real ones: a console program that lets the client run
// on this machine. It listens on 127.0.0.1 only, keeps its accounts, characters and map in memory, answers each
// message from what the client sent, and prints a line for each message that it receives and sends and for each
// connection that opens and closes.
// Start: dotnet run --project stubs/Server [-- --ban LOGIN ...]
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Models.Messages;
using Models.Messages.Game.CharacterSelection;
using Models.Messages.Game.GamePlay.Livings.Creatures.Movement;
using Models.Messages.Game.GamePlay.Livings.Creatures.Spawn;
using Models.Messages.Game.GamePlay.Livings.Players.Attacks;
using Models.Messages.Game.GamePlay.Livings.Players.Movement;
using Models.Messages.Game.GamePlay.Livings.Players.Spawn;
using Models.Messages.Game.Login;
using Models.Messages.Login.GameServerSelection;
using Models.Messages.Login.Login;
using Models.Messages.Login.Registration;
using Models.Messages.MessageTypes;
using Models.Messages.MessageTypes.Game;
using Models.World.Items.Weapons;
using Models.World.Livings.Creatures;
using Models.World.Livings.Players;
using Models.World.Livings.Stats.ValueTypes;
using Models.World.Maps;
using LoginCode = Models.Messages.Login.Login.LoginResponseMessage.ResponseCode;
using RegistrationCode = Models.Messages.Login.Registration.RegistrationResponseMessage.ResponseCode;

namespace Server
{
    public static class Program
    {
        public const int LoginPort = 7331;
        public const int GamePort = 7332;

        public static void Main(string[] args)
        {
            Start(args);
            Console.WriteLine($"Login server on 127.0.0.1:{LoginPort}, game server on 127.0.0.1:{GamePort}");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts both servers and the creatures on background threads.</summary>
        public static void Start(string[] args)
        {
            var banned = args.Where((_, i) => i > 0 && args[i - 1] == "--ban").ToHashSet();
            Listen(LoginPort, socket => new LoginConnection(socket, banned));
            Listen(GamePort, socket => new GameConnection(socket));
            Background(State.ActCreatures);
        }

        private static void Listen(int port, Func<Socket, Connection> connect)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Background(() =>
            {
                while (true)
                    Background(connect(listener.AcceptSocket()).Run);
            });
        }

        private static void Background(Action run) => new Thread(() => run()) { IsBackground = true }.Start();
    }

    internal class Account
    {
        public int Id;
        public string Login, Pseudo, Password;
        public byte[] Key;
        public readonly List<Character> Characters = new();
    }

    internal class Creature
    {
        public CreatureBaseInfo Info;
        public RealPosition Position;
        public int Health = 3;
    }

    /// <summary>What the servers know; every message is handled under Lock.</summary>
    internal static class State
    {
        public static readonly object Lock = new();
        public static readonly List<Account> Accounts = new();
        public static readonly Dictionary<int, CharacterJob> Jobs = new()
        {
            [1] = new CharacterJob(1, new CharacterStats(5)),
            [2] = new CharacterJob(2, new CharacterStats(4)),
        };
        public static readonly RealPosition MapStart = new(0, 0);
        public static readonly List<GameConnection> Players = new();
        public static readonly List<Creature> Creatures = new()
        {
            new Creature { Info = new CreatureBaseInfo(1, 1), Position = new RealPosition(5, 0) },
            new Creature { Info = new CreatureBaseInfo(2, 1), Position = new RealPosition(6, 1.5f) },
            new Creature { Info = new CreatureBaseInfo(3, 1), Position = new RealPosition(7, -1.5f) },
        };
        public static int LastCharacterId;
        private static readonly Random Rand = new();

        public static void Broadcast(Message message) => Players.ForEach(player => player.Send(message));

        /// <summary>Every two seconds, one creature moves in a random direction, staying in x 4..8, y -2..2.</summary>
        public static void ActCreatures()
        {
            while (true)
            {
                Thread.Sleep(2000);
                lock (Lock)
                {
                    if (Creatures.Count == 0) continue;
                    var creature = Creatures[Rand.Next(Creatures.Count)];
                    var (speed, duration) = (1, Rand.Next(500, 1500));
                    CardinalDirection direction;
                    RealPosition end;
                    do
                    {
                        direction = new CardinalDirection(Rand.Next(-1, 2), Rand.Next(-1, 2));
                        end = new RealPosition(creature.Position.X + direction.XDirection * speed * duration / 1000f,
                            creature.Position.Y + direction.YDirection * speed * duration / 1000f);
                    } while (end.X is < 4 or > 8 || end.Y is < -2 or > 2);
                    Broadcast(new CreatureActionMessage(creature.Info.Id, new CreatureAction(creature.Position, direction, speed, duration)));
                    creature.Position = end;
                }
            }
        }
    }

    internal abstract class Connection : MessageHandler
    {
        protected readonly Socket Socket;

        protected Connection(Socket socket)
        {
            Socket = socket;
        }

        public void Run()
        {
            Console.WriteLine($"{Name} connection opened");
            try
            {
                ReadMessage(Socket);
            }
            catch (Exception e) when (e is SocketException or ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Console.WriteLine($"{Name}: {e.Message}");
            }
            lock (State.Lock)
                Closed();
            Socket.Dispose();
            Console.WriteLine($"{Name} connection closed");
        }

        public void Send(Message message)
        {
            Console.WriteLine($"{Name} sends {Describe(message.Id)}");
            try
            {
                lock (Socket)
                    SendMessage(Socket, message);
            }
            catch (Exception e) when (e is SocketException or ObjectDisposedException)
            {
                // The peer is gone; its own read loop ends the connection.
            }
        }

        protected override void ParseMessage(ushort id, byte[] content)
        {
            Console.WriteLine($"{Name} received {Describe(id)}");
            lock (State.Lock)
                Handle(id, content);
        }

        protected abstract string Name { get; }
        protected abstract string Describe(ushort id);
        protected abstract void Handle(ushort id, byte[] content);

        protected virtual void Closed()
        {
        }
    }

    internal class LoginConnection : Connection
    {
        private readonly HashSet<string> _banned;
        private Account _account;

        public LoginConnection(Socket socket, HashSet<string> banned) : base(socket)
        {
            _banned = banned;
        }

        protected override string Name => "login";
        protected override string Describe(ushort id) => ((LoginMessageId) id).ToString();

        protected override void Handle(ushort id, byte[] content)
        {
            switch ((LoginMessageId) id)
            {
                case LoginMessageId.Login:
                    var login = new LoginMessage(content);
                    var account = State.Accounts.Find(a => a.Login == login.Login);
                    var loginCode = account == null || account.Password != login.Password ? LoginCode.BadCredentials
                        : _banned.Contains(login.Login) ? LoginCode.BannedAccount
                        : LoginCode.LoginOk;
                    Send(new LoginResponseMessage(loginCode));
                    if (loginCode == LoginCode.LoginOk)
                        Accept(account);
                    break;

                case LoginMessageId.Registration:
                    var registration = new RegistrationMessage(content);
                    var code = State.Accounts.Any(a => a.Login == registration.Login) ? RegistrationCode.LoginTaken
                        : State.Accounts.Any(a => a.Pseudo == registration.Pseudo) ? RegistrationCode.PseudoTaken
                        : registration.Password.Length < 6 ? RegistrationCode.InvalidPassword
                        : !registration.Email.Contains('@') ? RegistrationCode.InvalidEmail
                        : RegistrationCode.RegisterOk;
                    Send(new RegistrationResponseMessage(code));
                    if (code != RegistrationCode.RegisterOk) break;
                    var created = new Account
                    {
                        Id = State.Accounts.Count + 1, Login = registration.Login, Pseudo = registration.Pseudo,
                        Password = registration.Password,
                    };
                    State.Accounts.Add(created);
                    Accept(created);
                    break;

                case LoginMessageId.PickGameServer:
                    _account.Key = RandomNumberGenerator.GetBytes(16);
                    Send(new AuthorizationKeyMessage(_account.Key.Length, _account.Key, _account.Id));
                    break;
            }
        }

        private void Accept(Account account)
        {
            _account = account;
            Send(new GameServerListMessage(new List<GameServerInfo> { new(1, "127.0.0.1", Program.GamePort) }));
        }
    }

    internal class GameConnection : Connection
    {
        private Account _account;
        private Character _character;
        private RealPosition _position;

        public GameConnection(Socket socket) : base(socket)
        {
        }

        protected override string Name => "game";
        protected override string Describe(ushort id) => ((GameMessageId) id).ToString();

        private CharacterBaseInfo BaseInfo => Info(_character);

        private static CharacterBaseInfo Info(Character character) =>
            new(character.Id, character.Name, character.Job.Id, character.Level);

        protected override void Handle(ushort id, byte[] content)
        {
            switch ((GameMessageId) id)
            {
                case GameMessageId.GameServerConnect:
                    var connect = new GameServerConnectMessage(content);
                    var account = State.Accounts.Find(a => a.Id == connect.AccountId);
                    if (account?.Key == null || !account.Key.SequenceEqual(connect.Key))
                    {
                        Socket.Shutdown(SocketShutdown.Both);
                        return;
                    }
                    _account = account;
                    Send(new JobsListMessage(State.Jobs));
                    Send(new CharactersListMessage(account.Characters.Select(Info).ToList()));
                    break;

                case GameMessageId.CharacterCreation:
                    var creation = new CharacterCreationMessage(content);
                    _character = new Character(++State.LastCharacterId, 0, 1, creation.Name, State.Jobs[creation.JobId], new CharacterStats(0));
                    _character.Weapons.AddRange(new[] { new Weapon(1), new Weapon(2) });
                    _account.Characters.Add(_character);
                    SendCharacter();
                    break;

                case GameMessageId.CharacterPick:
                    var pick = new CharacterPickMessage(content);
                    _character = _account.Characters.Find(c => c.Id == pick.CharacterId);
                    SendCharacter();
                    break;

                case GameMessageId.LoadedMap:
                    _position = State.MapStart;
                    Send(new PlayerSpawnMessage(_position));
                    var entering = !State.Players.Contains(this);
                    foreach (var other in State.Players.Where(p => p != this))
                    {
                        Send(new OtherPlayerSpawnMessage(other.BaseInfo, other._position));
                        if (entering)
                            other.Send(new OtherPlayerSpawnMessage(BaseInfo, _position));
                    }
                    if (entering)
                        State.Players.Add(this);
                    foreach (var creature in State.Creatures)
                        Send(new CreatureSpawnMessage(creature.Info, creature.Position));
                    break;

                case GameMessageId.PlayerStartMovement:
                    var movement = new PlayerStartMovementMessage(content).Movement;
                    _position = movement.StartPosition;
                    State.Broadcast(new OtherPlayerMovementMessage(_character.Id, movement));
                    break;

                case GameMessageId.PlayerFireProjectile:
                    var fire = new PlayerFireProjectileMessage(content);
                    State.Broadcast(new OtherPlayerFireProjectileMessage(_character.Id, fire.WeaponId, fire.Position, fire.Angle, fire.Flip));
                    break;

                case GameMessageId.PlayerProjectileHit:
                    var hit = new PlayerProjectileHitMessage(content);
                    var target = State.Creatures.Find(c => c.Info.Id == hit.CreatureId && c.Info.SpawnId == hit.SpawnId);
                    if (target == null || --target.Health > 0) break;
                    State.Creatures.Remove(target);
                    State.Broadcast(new CreatureDespawnMessage(target.Info.Id));
                    break;
            }
        }

        private void SendCharacter()
        {
            Send(new CharacterFullInfoMessage(BaseInfo, _character.UpgradeCharacterStats, _character.Weapons));
            Send(new LoadStaticMapMessage(1));
        }

        protected override void Closed()
        {
            if (State.Players.Remove(this))
                State.Broadcast(new PlayerDespawnMessage(_character.Id));
        }
    }
}
