/*
 * Base for the login, registration and character-creation screens. It initialises World.Core on
 * Awake and closes it on quit. A scene request stored by SetNextScene becomes an asynchronous
 * Unity scene load the next time a subclass calls LoadScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Scenes.Login
{
    public class MySceneManager : MonoBehaviour
    {
        /// <summary>
        /// Set by SetNextScene, which can run on the network thread, and cleared by LoadScene on
        /// the main thread.
        /// </summary>
        private bool _needLoadScene = false;
        /// <summary>
        /// Public, so Unity can serialise it, but it is only acted on after SetNextScene raises the
        /// flag.
        /// </summary>
        public ScenesManager.OrimeScene SceneToLoad = ScenesManager.OrimeScene.NoScene;

        private void Awake()
        {
            World.Core.Init();
        }

        private void OnApplicationQuit()
        {
            World.Core.Close();
        }

        public void SetNextScene(ScenesManager.OrimeScene scene)
        {
            SceneToLoad = scene;
            _needLoadScene = true;   
        }

        protected void LoadScene()
        {
            if (_needLoadScene)
            {
                // Cleared before SceneToLoad is read, so a request arriving during the switch is
                // carried out on the next Update.
                _needLoadScene = false;
                switch (SceneToLoad)
                {
                    // NoScene is accepted as a request and loads nothing.
                    case ScenesManager.OrimeScene.NoScene:
                        break;
                    case ScenesManager.OrimeScene.Login:
                        // Login is loaded by full path, while the other scenes are loaded by bare
                        // name.
                        SceneManager.LoadSceneAsync("Scenes/Login/Login");
                        break;
                    case ScenesManager.OrimeScene.Register:
                        SceneManager.LoadSceneAsync("Registration");
                        break;
                    case ScenesManager.OrimeScene.CharacterCreation:
                        SceneManager.LoadSceneAsync("CharacterCreation");
                        break;
                    case ScenesManager.OrimeScene.Fight:
                        SceneManager.LoadSceneAsync("Fight");
                        break;
                    default:
                        // Reached only for values outside the declared members, such as an integer
                        // cast to the enum.
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }
    }
}
