/*
 * Keeps the client's global state in static fields and starts it up. Init runs once per process,
 * guarded by a flag: it builds the vector conversion helpers, loads all graphic resources, creates
 * the scene manager and starts the login client. StartGameClient is a separate step that takes a
 * host and port, then creates and starts the game-server client. Close shuts down whichever
 * clients exist, each in its own try block, so an exception from the login client is logged and
 * the game client is still closed. UtilsManager converts between Unity vectors and the model's
 * position and angle types.
 */
using System;
using System.Collections.Generic;
using Models.World.Livings.Players;
using Models.World.Maps;
using Networking.Game;
using Networking.Login;
using Scenes;
using UnityEngine;
using UnityEngine.Tilemaps;
using World.Graphics;
using World.Livings.Enemies.Controllers;
using World.Livings.Players;
using World.Maps;
using Random = System.Random;

namespace World
{
    public static class Core
    {
        public static ScenesManager Scenes;
        public static Dictionary<int, CharacterJob> Jobs = new();
        public static bool Connected = false;
        public static Networking.Login.LoginClient LClient = null;
        public static GameClient GClient = null;
        public static Models.World.Livings.Players.Character Character = null;
        public static UtilsManager Utils;
        public static GraphicsManager Graphics;
        private static bool _started = false;

        public static void Init()
        {
            // _started is set only after every step succeeds, so if a step throws, a later Init
            // call runs all the steps again.
            if (_started) return;
            Utils = new UtilsManager();
            LoadGraphicResources();
            StartScenesManager();
            StartLoginClient();
            _started = true;
        }

        private static void LoadGraphicResources()
        {
            Graphics = new GraphicsManager();
        }

        private static void StartScenesManager()
        {
            Scenes = new ScenesManager();
        }

        private static void StartLoginClient()
        {
            LClient = new LoginClient();
            LClient.StartClient();
        }

        public static void StartGameClient(string host, int port) {
            GClient = new GameClient(host, port);
            GClient.StartClient();
        }

        public static void Close()
        {
            try
            {
                LClient?.CloseClient();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            try
            {
                GClient?.CloseClient();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }

    public class UtilsManager
    {

        /// <summary>
        /// The z component is dropped, because RealPosition carries only X and Y.
        /// </summary>
        public RealPosition Vector3ToRealPosition(Vector3 position)
        {
            return new RealPosition(position.x, position.y);
        }
        
        public RealAngle Vector3ToRealAngle(Vector3 angle)
        {
            return new RealAngle(angle.x, angle.y, angle.z);
        }

        /// <summary>
        /// The caller supplies the depth because RealPosition has none; the controllers in this
        /// code pass -2.
        /// </summary>
        public Vector3 RealPositionToVector3(RealPosition position, float z)
        {
            return new Vector3(position.X, position.Y, z);
        }
        
        public Vector3 RealAngleToVector3(RealAngle angle)
        {
            return new Vector3(angle.X, angle.Y, angle.Z);
        }

        public Random Rand = new();
    }
}
