/*
 * Talks to the login server. StartClient runs the read loop against the host in the LOGIN_HOST
 * environment variable, or a fixed address when that is unset, on a fixed port. Login and
 * registration results go to whichever screen World.Core.Scenes holds, and success sets
 * World.Core.Connected. When a game server list arrives, the client picks the first server and
 * starts the game client. The authorization key that follows is handed to that game client, and
 * this login connection is then closed.
 */
using Models.Messages.Login.GameServerSelection;
using Models.Messages.Login.Login;
using Models.Messages.Login.Registration;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Networking.Login
{
    public class LoginClient : OrimeClient
    {
        private const string Hostname = "203.0.113.16";
        private const int Port = 7331;

        public void StartClient()
        {
            // The host must be a literal IP address, because Bind parses it with IPAddress.Parse
            // instead of resolving a name.
            Task.Run(() => Run(new LoginMessageHandler(this),
                Environment.GetEnvironmentVariable("LOGIN_HOST") ?? Hostname, Port));
        }

        #region Outgoing
        public void SendLoginMessage(string login, string password)
        {
            var message = new LoginMessage(login, password);
            this.SendMessage(message);
        }

        public void SendRegistrationMessage(string login, string pseudo, string password, string email)
        {
            var message = new RegistrationMessage(login, pseudo, password, email);
            this.SendMessage(message);
        }
        #endregion

        #region Ingoing
        public void ParseLoginResponseMessage(LoginResponseMessage message)
        {
            // Each known code calls the matching hook on the login screen; only LoginOk marks the
            // session as connected.
            switch(message.Code)
            {
                case LoginResponseMessage.ResponseCode.BadCredentials:
                    World.Core.Scenes.LoginBadCredentials();
                    break;

                case LoginResponseMessage.ResponseCode.BannedAccount:
                    World.Core.Scenes.LoginBannedAccount();
                    break;

                case LoginResponseMessage.ResponseCode.LoginOk:
                    World.Core.Connected = true;
                    World.Core.Scenes.LoginOk();
                    break;

                default:
                    Console.WriteLine("Unknown response code");
                    break;
            }
        }

        public void ParseRegistrationResponseMessage(RegistrationResponseMessage message)
        {
            switch(message.Code)
            {
                case RegistrationResponseMessage.ResponseCode.LoginTaken:
                    World.Core.Scenes.RegisterLoginTaken();
                    break;

                case RegistrationResponseMessage.ResponseCode.PseudoTaken:
                    World.Core.Scenes.RegisterPseudoTaken();
                    break;

                case RegistrationResponseMessage.ResponseCode.InvalidPassword:
                    World.Core.Scenes.RegisterInvalidPassword();
                    break;

                case RegistrationResponseMessage.ResponseCode.InvalidEmail:
                    World.Core.Scenes.RegisterInvalidEmail();
                    break;

                // A successful registration also counts as connected, which lets the
                // character-creation buttons load the fight scene.
                case RegistrationResponseMessage.ResponseCode.RegisterOk:
                    World.Core.Scenes.RegisterOk();
                    World.Core.Connected = true;
                    break;

                default:
                    Console.WriteLine("Unknown response code");
                    break;
            }
        }

        public void ParseGameServerListMessage(GameServerListMessage message)
        {
            // Only the first server in the list is used.
            var server = message.Servers[0];
            
            // Send pick message
            this.SendMessage(new PickGameServerMessage(server.ServerId));
            
            // Connect to the game server
            World.Core.StartGameClient(server.Ip, server.Port);
            
            // Holds this login connection's thread for one second after the game client task has
            // been started.
            Thread.Sleep(1000);
        }

        public void ParseAuthorizationKeyMessage(AuthorizationKeyMessage message)
        {
            // Send authorization message to GameServer
            World.Core.GClient.SendAuthorizationKey(message.Size, message.Key, message.AccountId);
            
            // Close this connection
            this.CloseClient();
        }
        #endregion
    }
}
