using Models.Messages;
using Models.Messages.Login.GameServerSelection;
using Models.Messages.Login.Login;
using Models.Messages.Login.Registration;
using UnityEngine;

namespace Networking.Login
{
    public class LoginMessageHandler : MessageHandler
    {
        private readonly LoginClient _client;

        public LoginMessageHandler(LoginClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Message ids 2, 4, 9 and 11 are handled; any other id is logged and ignored.
        /// </summary>
        protected override void ParseMessage(ushort id, byte[] content)
        {
            Debug.Log("Received " + id);

            switch (id)
            {
                case 2:
                    var lrm = new LoginResponseMessage(content);
                    _client.ParseLoginResponseMessage(lrm);
                    break;

                case 4:
                    var rrm = new RegistrationResponseMessage(content);
                    _client.ParseRegistrationResponseMessage(rrm);
                    break;

                case 9:
                    var gslm = new GameServerListMessage(content);
                    _client.ParseGameServerListMessage(gslm);
                    break;

                case 11:
                    var akm = new AuthorizationKeyMessage(content);
                    _client.ParseAuthorizationKeyMessage(akm);
                    break;
            }
        }
    }
}
