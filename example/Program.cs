// Stands in for the engine's player and for the project's scene and prefab assets, which are not in this project: it
// registers blank placeholder assets and the four scenes that the client loads, loads "Scenes/Login/Login", and runs
// frames at a steady rate on the main thread, applying one typed line of standard input a frame (see README).
using System.Collections.Concurrent;
using System.Globalization;
using Scenes.CharacterCreationSelection;
using Scenes.GamePlay;
using Scenes.Login;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using World.Equipments;
using World.Livings.Players;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the client from standard input. Main sets things up and loops over frames, Step turns one
/// typed line into input or a change to the current scene's manager, and Setup registers the assets
/// and scene builders that the scenes load.
/// </summary>
public static class Host
{
    /// <summary>The current scene's manager, whose fields `set` and `click` name.</summary>
    public static MonoBehaviour Manager;
    /// <summary>
    /// Keys pressed by "key" in one step and released at the start of the next, so each such press
    /// lasts exactly one frame.
    /// </summary>
    private static readonly List<string> Releases = new();
    private static bool _ready;

    public static void Main()
    {
        Setup();
        SceneManager.LoadScene("Scenes/Login/Login");
        // The scene is built at the end of the first frame, and its scripts start in the second.
        Step(null);
        Step(null);
        // Lines move through this queue from the reader thread to the main thread; ConcurrentQueue
        // allows one thread to enqueue while another dequeues.
        var lines = new ConcurrentQueue<string>();
        // A background thread, so a ReadLine still blocked on input doesn't keep the process alive
        // after the loop ends; at end of input the thread stops and frames keep running.
        new Thread(() =>
        {
            for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
                lines.Enqueue(line);
        }) { IsBackground = true }.Start();
        // Applies at most one queued line per frame, with 20 ms of sleep between frames; the loop
        // ends only when Step returns false for quit.
        while (Step(lines.TryDequeue(out var next) ? next : null))
            Thread.Sleep(20);
    }

    /// <summary>Applies one typed line, then runs one frame; false once the line was quit.</summary>
    public static bool Step(string line)
    {
        // Releases the previous step's "key" presses before the new line is applied.
        Releases.ForEach(Input.Release);
        Releases.Clear();
        // At most three words, so the text keeps its spaces: "set loginText some name" gives set,
        // loginText and "some name". A null line gives no words.
        var words = (line ?? "").Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A missing word, a bad number, an unknown field or a wrong control type throws here; the
        // message is printed and the frame still runs.
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "set":
                    var text = words.ElementAtOrDefault(2) ?? "";
                    switch (Field(words[1]))
                    {
                        case Text field: field.text = text; break;
                        case InputField field: field.text = text; break;
                        // bool.Parse takes true or false in any letter case and throws on anything
                        // else.
                        case Toggle field: field.isOn = bool.Parse(text); break;
                    }
                    break;
                case "click":
                    ((Button) Field(words[1])).onClick.Invoke();
                    break;
                case "key":
                    Input.Press(words[1]);
                    Releases.Add(words[1]);
                    break;
                case "hold":
                    Input.Press(words[1]);
                    break;
                case "release":
                    Input.Release(words[1]);
                    break;
                case "mouse":
                    Input.Click(int.Parse(words[1]));
                    break;
                case "aim":
                    // Parsed with the invariant culture, so decimals always use a dot, as in "aim
                    // 12.5 40".
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                    break;
                case "look":
                    // Prints every Transform's object name and position, plus its label's text in
                    // quotes when the object has a Text component.
                    foreach (var transform in Object.FindObjectsOfType<Transform>())
                        Console.WriteLine($"{transform.gameObject.name} {transform.position}{(transform.GetComponent<Text>() is { } label ? $" \"{label.text}\"" : "")}");
                    break;
                case "quit":
                    Application.Quit();
                    // Returns before Application.Frame, so no frame runs after quit.
                    return false;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"cannot apply \"{line}\" here: {e.Message}");
        }
        // Runs even after an error or an empty line, so frames keep a steady rate.
        Application.Frame();
        return true;
    }

    /// <summary>
    /// Looks up a public instance field by its exact name on the current manager. For an unknown
    /// name GetField gives null, and GetValue then throws a NullReferenceException, which Step
    /// catches.
    /// </summary>
    private static object Field(string name) => Manager.GetType().GetField(name).GetValue(Manager);

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Registers the placeholder assets and the scenes, once.</summary>
    public static void Setup()
    {
        if (_ready) return;
        _ready = true;

        // The player template is tagged Player, with body components, a collider, an inactive
        // child "0", and a child "1" holding a Name text; the template itself is inactive.
        var player = new GameObject { tag = "Player" };
        Bodied(player);
        player.AddComponent<BoxCollider2D>();
        Child(player, "0").SetActive(false);
        Child(Child(player, "1"), "Name").AddComponent<Text>();
        player.SetActive(false);
        Resources.Register("Players/Player", player);

        var otherPlayer = Bodied(new GameObject());
        Child(Child(otherPlayer, "0"), "Name").AddComponent<Text>();
        Resources.Register("Players/OtherPlayer", otherPlayer);

        var creature = new GameObject { tag = "Enemy" };
        creature.AddComponent<BoxCollider2D>().isTrigger = true;
        creature.AddComponent<Rigidbody2D>();
        creature.AddComponent<SpriteRenderer>();
        Resources.Register("Enemy", creature);

        // Weapon ids 1 and 2 each get a weapon sprite, a projectile template with speed 5 and
        // range 200, idle and walk animators, and a tile.
        foreach (var id in new[] { 1, 2 })
        {
            Resources.Register($"Weapons/Weapons/{id}", new GameObject().AddComponent<SpriteRenderer>().gameObject);
            var projectile = new GameObject { tag = "Projectile" };
            projectile.AddComponent<SpriteRenderer>();
            projectile.AddComponent<Rigidbody2D>();
            projectile.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            var controller = projectile.AddComponent<ProjectileController>();
            controller.speed = 5;
            controller.range = 200;
            Resources.Register($"Weapons/Projectiles/{id}", projectile);
            Resources.Register($"Animations/Livings/Idle/{id}", new RuntimeAnimatorController());
            Resources.Register($"Animations/Livings/Walk/{id}", new RuntimeAnimatorController());
            Resources.Register($"Maps/Tiles/tile_{id}", new Tile());
        }

        // Each builder runs when its scene loads. Scene<T> makes the manager the target of set and
        // click, so here "set loginText" and "click loginButton" act on this form.
        SceneManager.Register("Login", () =>
        {
            var manager = Scene<LoginManager>();
            // The login, pseudo, email and name fields are a Text on a "Text" child of the
            // control, while passwordText is the InputField itself; Step's set handles both.
            manager.loginText = Child(Control<InputField>("Login", 0).gameObject, "Text").AddComponent<Text>();
            manager.passwordText = Control<InputField>("Password", 1);
            manager.loginButton = Control<Button>("LoginButton", 2);
            manager.switchToRegisterButton = Control<Button>("RegisterButton", 3);
        });
        SceneManager.Register("Registration", () =>
        {
            var manager = Scene<RegistrationManager>();
            manager.usernameText = Child(Control<InputField>("Pseudo", 0).gameObject, "Text").AddComponent<Text>();
            manager.loginText = Child(Control<InputField>("Login", 1).gameObject, "Text").AddComponent<Text>();
            manager.passwordText = Control<InputField>("Password", 2);
            manager.password2Text = Control<InputField>("Password2", 3);
            manager.emailText = Child(Control<InputField>("Email", 4).gameObject, "Text").AddComponent<Text>();
            manager.conditionToggle = Control<Toggle>("Conditions", 5);
            manager.registerButton = Control<Button>("RegisterButton", 6);
            manager.switchToLoginButton = Control<Button>("LoginButton", 7);
        });
        SceneManager.Register("CharacterCreation", () =>
        {
            var manager = Scene<CharacterCreationManager>();
            manager.characterName = Child(Control<InputField>("Name", 0).gameObject, "Text").AddComponent<Text>();
            manager.archerButton = Control<Button>("ArcherButton", 1);
            manager.rogueButton = Control<Button>("RogueButton", 2);
        });
        SceneManager.Register("Fight", () =>
        {
            // Manager is set directly, without Scene<T>, so no EventSystem is made for this scene.
            Manager = new GameObject("GameManager").AddComponent<GameManager>();
            new GameObject("SceneManager").AddComponent<MySceneManager>();
            var heart = new GameObject("Heart");
            heart.SetActive(false);
            new GameObject("LifeContainer").AddComponent<LifeContainerController>().heart = heart;
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            var wall = new GameObject("Wall") { tag = "Wall" };
            wall.AddComponent<BoxCollider2D>().size = new Vector2(6, 1);
            wall.transform.position = new Vector3(0, 3, 0);
        });
    }

    private static T Scene<T>() where T : MonoBehaviour, new()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var manager = new GameObject(typeof(T).Name).AddComponent<T>();
        Manager = manager;
        return manager;
    }

    /// <summary>A form control on the given row; the rows stand one under another.</summary>
    private static T Control<T>(string name, int row) where T : Selectable, new()
    {
        var control = new GameObject(name).AddComponent<T>();
        // Row n sits at y = -n, so row 3 is 3 units below row 0.
        control.transform.position = new Vector3(0, -row, 0);
        return control;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static GameObject Bodied(GameObject gameObject)
    {
        gameObject.AddComponent<Animator>();
        gameObject.AddComponent<SpriteRenderer>();
        gameObject.AddComponent<Rigidbody2D>();
        return gameObject;
    }
}
