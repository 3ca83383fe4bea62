/*
 * Registration screen built like the login screen. It registers with ScenesManager, wires the
 * register and back buttons, and in Update handles Tab focus, submits on Return and runs any
 * pending scene switch. Register checks the form locally before sending a registration message
 * through the login client. Results come back into LoginTaken, PseudoTaken, InvalidPassword,
 * InvalidEmail and RegisterOk, each of which only logs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Scenes.Login
{
    public class RegistrationManager : MySceneManager
    {
        private EventSystem _eventSystem;
        
        /// <summary>
        /// Supplies the pseudo, while loginText supplies the login name.
        /// </summary>
        public Text usernameText;
        public Text loginText;
        /// <summary>
        /// The two password entries are InputFields; the other entries are read from Text
        /// components.
        /// </summary>
        public InputField passwordText;
        public InputField password2Text;
        public Text emailText;
        
        /// <summary>
        /// Must be on for Register to send anything.
        /// </summary>
        public Toggle conditionToggle;
        
        // Buttons
        public Button registerButton;
        /// <summary>
        /// Returns to the login scene directly through SceneManager, not through SetNextScene.
        /// </summary>
        public Button switchToLoginButton;

        // Start is called before the first frame update
        void Start()
        {
            World.Core.Init();
            World.Core.Scenes.SetRegisterScene(this);

            registerButton.onClick.AddListener(Register);

            switchToLoginButton.onClick.AddListener(Login);

            _eventSystem = EventSystem.current;
        }

        private void Login()
        {
            SceneManager.LoadScene("Scenes/Login/Login");
        }

        private void Update()
        {
            // Same focus order as the login screen: right then down on Tab, left then up with
            // Shift.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                Selectable next = null;
                Selectable current = null;
                
                if (_eventSystem.currentSelectedGameObject != null)
                {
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
                // Return runs the same checks as the register button.
                Register();
            }

            // Runs every frame, so a switch requested from the network thread is carried out here.
            LoadScene();
        }

        /// <summary>
        /// Every field must be non-empty and the toggle must be on; if any check fails, nothing is
        /// sent and nothing is shown.
        /// </summary>
        private void Register()
        {
            // The confirmation must equal the password.
            if (loginText.text.Length > 0 &&
                usernameText.text.Length > 0 &&
                passwordText.text.Length > 0 &&
                password2Text.text.Length > 0 &&
                passwordText.text == password2Text.text &&
                emailText.text.Length > 0 &&
                conditionToggle.isOn)
            {
                var login = loginText.text;
                var pseudo = usernameText.text;
                var pass = passwordText.text;
                var email = emailText.text;

                // Only the first password is sent; the reply reaches
                // ParseRegistrationResponseMessage, which calls the hooks below through
                // ScenesManager.
                World.Core.LClient.SendRegistrationMessage(login, pseudo, pass, email);
            }
        }

        public void LoginTaken()
        {
            Debug.Log("Login taken");
        }

        public void PseudoTaken()
        {
            Debug.Log("Pseudo taken");
        }

        public void InvalidPassword()
        {
            Debug.Log("Invalid password");
        }

        public void InvalidEmail()
        {
            Debug.Log("Invalid email");
        }
        
        public void RegisterOk()
        {
            Debug.Log("Registered");
        }
    }
}
