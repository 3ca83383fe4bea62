/*
 * Shared TCP plumbing for the login and game clients. Run stores the handler, then repeatedly
 * disposes the old socket, connects a new one and lets the handler read from it. SendMessage
 * writes through the same handler to whichever socket is current. _running is the only stop
 * signal, and only CloseClient clears it.
 */
using Models.Messages;
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Networking
{
    /// <summary>
    /// Runs a blocking read loop on a worker thread and reconnects after each read returns, until
    /// CloseClient is called or a connect fails.
    /// </summary>
    public abstract class OrimeClient
    {
        private Socket _socket;
        /// <summary>
        /// Starts true so Run enters its loop; nothing in this class sets it back to true once
        /// CloseClient clears it.
        /// </summary>
        private bool _running = true;
        private MessageHandler _messageHandler;

        private bool Bind(string host, int port)
        {
            try
            {
                // Only numeric address text is accepted; a host name makes Parse throw into the
                // catch below.
                var address = IPAddress.Parse(host);
                var endPoint = new IPEndPoint(address, port);

                // The address family follows the parsed address, so both IPv4 and IPv6 text work.
                _socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                _socket.Connect(endPoint);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            // Reports the socket just created; after a Connect failure that was caught, this is
            // false.
            return _socket.Connected;
        }

        protected void Run(MessageHandler messageHandler, string host, int port)
        {
            _messageHandler = messageHandler;

            try
            {
                while (_running)
                {
                    // Disposes the previous connection before a fresh one is opened; on the first
                    // pass _socket is unset, and the resulting exception is absorbed inside
                    // CloseSocket.
                    CloseSocket();
                    // A failed connect, or a CloseClient that came before it, ends the loop.
                    if (!Bind(host, port) || !_running) break;

                    // Returns when the handler's read ends; the loop then reconnects to the same
                    // host and port unless CloseClient was called.
                    messageHandler.ReadMessage(_socket);
                }
                CloseSocket();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        protected void SendMessage(Models.Messages.Message message)
        {
            // Uses the socket the loop holds at the moment of the call.
            _messageHandler.SendMessage(_socket, message);
        }

        private void CloseSocket()
        {
            try
            {
                _socket.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public void CloseClient()
        {
            _running = false;
            CloseSocket();
        }
    }
}
