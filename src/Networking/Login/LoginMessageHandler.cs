/*
 * Decodes login-server frames by their ushort id into message objects and passes each one to the
 * matching LoginClient method.
 */
using Models.Messages;
using Models.Messages.Login.GameServerSelection;
using Models.Messages.Login.Login;
using Models.Messages.Login.Registration;
using Models.Messages.MessageTypes;
using UnityEngine;

namespace Networking.Login
{
    public class LoginMessageHandler : MessageHandler
    {
        /// <summary>
        /// The client whose Parse methods receive the decoded messages.
        /// </summary>
        private readonly LoginClient _client;

        public LoginMessageHandler(LoginClient client)
        {
            _client = client;
        }

        /// <summary>
        /// The login and registration responses, the game server list and the authorization key are
        /// handled; any other id is logged and ignored.
        /// </summary>
        protected override void ParseMessage(ushort id, byte[] content)
        {
            // Every received id is logged, including ids the switch ignores.
            Debug.Log("Received " + id);

            switch (id)
            {
                // Each message class builds itself from the raw content bytes; the enum value is
                // cast to ushort so it can be compared with the id read from the connection.
                case (ushort) LoginMessageId.LoginResponse:
                    _client.ParseLoginResponseMessage(new LoginResponseMessage(content));
                    break;

                case (ushort) LoginMessageId.RegistrationResponse:
                    _client.ParseRegistrationResponseMessage(new RegistrationResponseMessage(content));
                    break;

                case (ushort) LoginMessageId.GameServerList:
                    _client.ParseGameServerListMessage(new GameServerListMessage(content));
                    break;

                case (ushort) LoginMessageId.AuthorizationKey:
                    _client.ParseAuthorizationKeyMessage(new AuthorizationKeyMessage(content));
                    break;
            }
        }
    }
}
