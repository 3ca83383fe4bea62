/*
 * Login screen. Start initialises World.Core, registers this manager with ScenesManager and wires
 * the two buttons. Each frame, Update moves keyboard focus on Tab, submits on Return, and then
 * calls LoadScene, so that a switch requested from the network thread through SetNextScene runs on
 * the main thread. Server results come back into BadCredentials, BannedAccount and LoginOk, each
 * of which only logs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Scenes.Login
{
    public class LoginManager : MySceneManager
    {
        private EventSystem _eventSystem;
        
        public Text loginText;
        public InputField passwordText;
        public Button loginButton;
        public Button switchToRegisterButton;

        // Start is called before the first frame update
        void Start()
        {
            World.Core.Init();
            World.Core.Scenes.SetLoginScene(this);

            loginButton.onClick.AddListener(Login);
            switchToRegisterButton.onClick.AddListener(Register);

            // Cached once; Update reads the current selection from it.
            _eventSystem = EventSystem.current;
        }

        private void Register()
        {
            SceneManager.LoadScene("Scenes/Login/Registration");
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Tab moves focus right, falling back to down; Shift+Tab moves left, falling back
                // to up; with nothing selected, the first selectable is chosen.
                Selectable next = null;
                Selectable current = null;
                
                if (_eventSystem.currentSelectedGameObject != null)
                {
                    // A selected object that is inactive in the hierarchy is treated as no
                    // selection.
                    if (_eventSystem.currentSelectedGameObject.activeInHierarchy)
                    {
                        current = _eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
                    }
                }

                if (current != null)
                {
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        next = current.FindSelectableOnLeft();
                        
                        if (next == null)
                        {
                            next = current.FindSelectableOnUp();
                        }
                    }
                    else
                    {
                        next = current.FindSelectableOnRight();
                        
                        if (next == null)
                        {
                            next = current.FindSelectableOnDown();
                        }
                    }
                }
                else
                {
                    // With no usable selection, focus goes to the first entry in Unity's list of
                    // all selectables.
                    next = Selectable.allSelectablesArray[0];
                }

                if (next != null)
                {
                    next.Select();
                }
            }

            if (Input.GetKeyDown(KeyCode.Return))
            {
                // Return submits the same way as the login button.
                Login();
            }

            // Runs every frame, so a pending switch is picked up on the main thread.
            LoadScene();
        }

        private void Login()
        {
            // Nothing is sent if either field is empty, and nothing is shown in that case.
            if (loginText.text.Length > 0 && passwordText.text.Length > 0)
            {
                var login = loginText.text;
                var password = passwordText.text;
                // The reply is handled asynchronously by LoginClient.ParseLoginResponseMessage.
                World.Core.LClient.SendLoginMessage(login, password);
            }
        }

        public void BadCredentials()
        {
            Debug.Log("Bad credentials");
        }

        public void BannedAccount()
        {
            Debug.Log("Banned account");
        }

        public void LoginOk()
        {
            Debug.Log("Login ok");
        }
    }
}
