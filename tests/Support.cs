using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Models.Messages;
using Models.Messages.Game.CharacterSelection;
using Models.Messages.Game.Login;
using Models.Messages.Login.GameServerSelection;
using Models.Messages.Login.Registration;
using Models.Messages.MessageTypes;
using Models.Messages.MessageTypes.Game;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs a class's tests in the order of their names.</summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
            testCases.OrderBy(t => t.TestMethod.Method.Name);
    }

    /// <summary>A peer that speaks the protocol over a real socket and keeps what it receives.</summary>
    public class Peer : MessageHandler, IDisposable
    {
        private readonly Socket _socket;
        private readonly BlockingCollection<(ushort Id, byte[] Content)> _received = new();

        public Peer(Socket socket)
        {
            _socket = socket;
            // ReadMessage returns when the other end closes the connection; a null content marks that.
            Task.Run(() => ReadMessage(_socket)).ContinueWith(_ => _received.Add((0, null)));
        }

        public static Peer Connect(int port)
        {
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(IPAddress.Loopback, port);
            return new Peer(socket);
        }

        public void Send(Message message) => SendMessage(_socket, message);

        /// <summary>The content of the next message with that id, skipping others; null once the connection ended.</summary>
        public byte[] Next(Enum id)
        {
            while (_received.TryTake(out var message, TimeSpan.FromSeconds(10)))
                if (message.Content == null || message.Id == Convert.ToUInt16(id)) return message.Content;
            throw new TimeoutException($"no {id}");
        }

        protected override void ParseMessage(ushort id, byte[] content) => _received.Add((id, content));

        public void Dispose() => _socket.Dispose();

        /// <summary>Registers an account, reaches the game server and enters the map with a new character.</summary>
        public static Peer EnterMap(string login, string name)
        {
            using var loginPeer = Connect(Server.Program.LoginPort);
            loginPeer.Send(new RegistrationMessage(login, name, "secret1", login + "@example.org"));
            loginPeer.Next(LoginMessageId.GameServerList);
            loginPeer.Send(new PickGameServerMessage(1));
            var key = new AuthorizationKeyMessage(loginPeer.Next(LoginMessageId.AuthorizationKey));
            var game = Connect(Server.Program.GamePort);
            game.Send(new GameServerConnectMessage(key.Size, key.Key, key.AccountId));
            game.Next(GameMessageId.CharactersList);
            game.Send(new CharacterCreationMessage(1, name));
            game.Next(GameMessageId.LoadMap);
            game.Send(new LoadedMapMessage());
            game.Next(GameMessageId.PlayerSpawn);
            return game;
        }
    }

    public static class Play
    {
        public static void Step(params string[] lines)
        {
            foreach (var line in lines)
                Host.Step(line);
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
                Host.Step(null);
        }

        /// <summary>Runs frames until the condition holds, for at most ten seconds.</summary>
        public static void Until(Func<bool> condition, string what)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "waited in vain for " + what);
                Host.Step(null);
                Thread.Sleep(10);
            }
        }

        public static T Find<T>() => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
    }

    /// <summary>Keeps all that the program and the in-process server print.</summary>
    public static class Output
    {
        private static readonly StringWriter Text = new();
        private static readonly TextWriter Writer = TextWriter.Synchronized(Text);

        public static void Capture() => Console.SetOut(Writer);

        public static string All
        {
            get
            {
                lock (Writer)
                    return Text.ToString();
            }
        }

        public static int Count(string line) => All.Split('\n').Count(l => l.TrimEnd() == line);
    }
}
