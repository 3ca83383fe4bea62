/*
 * Character creation screen. It registers itself as the current scene, and each button sends a
 * creation request through the game client with a fixed job id, 1 for archer and 2 for rogue. If
 * the session is marked connected, the button then loads the fight scene directly.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Scenes.CharacterCreationSelection
{
    public class CharacterCreationManager : Login.MySceneManager
    {
        public Text characterName;
        
        public Button archerButton;
        public Button rogueButton;

        // Start is called before the first frame update
        void Start()
        {
            World.Core.Scenes.SetCharacterCreationScene(this);

            archerButton.onClick.AddListener(SelectArcher);
            rogueButton.onClick.AddListener(SelectRogue);
        }

        void SelectArcher()
        {
            var name = characterName.text;

            // The typed name and job id 1 go out together; the server's reply is not awaited.
            World.Core.GClient.SendCharacterCreationMessage(name, 1);

            // Connected is set by the login client on login or registration success, so the scene
            // switch does not depend on the server accepting this character.
            if(World.Core.Connected)
                SceneManager.LoadScene("Scenes/Fight");
        }

        void SelectRogue()
        {
            var name = characterName.text;
            
            World.Core.GClient.SendCharacterCreationMessage(name, 2);
            
            if(World.Core.Connected)
                SceneManager.LoadScene("Scenes/Fight");
        }

        void Update()
        {
            
        }
    }
}
