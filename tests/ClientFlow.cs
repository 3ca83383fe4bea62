/*
 * Runs one client from login to quit against a local server, one step after another. Session
 * starts the server with mallory banned and registers both accounts over raw peers. It then loads
 * the Login scene and waits for the third "login connection opened" line: the two registration
 * peers opened the first two, so the third is the client's. The steps run in name order and share
 * the static Core, the scene each leaves behind and Session.Created, so each step counts on the
 * ones before it. Output counts add up over the whole run, so steps read a count before acting and
 * compare against it afterwards.
 */
using Models.Messages.Game.GamePlay.Livings.Players.Attacks;
using Models.Messages.Game.GamePlay.Livings.Players.Movement;
using Models.Messages.Login.Registration;
using Models.Messages.MessageTypes;
using Models.World.Livings.Creatures;
using Models.World.Livings.Players;
using Models.World.Maps;
using Networking.Login;
using Scenes.CharacterCreationSelection;
using Scenes.GamePlay;
using Scenes.Login;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using World;
using World.Equipments;
using World.Livings.Creatures.Controllers;
using World.Livings.Players;
using Xunit;
using static Tests.Play;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The stand-in server on 127.0.0.1 with two accounts (carol, and mallory, who is banned), and the client
    /// started by the example's Login scene, as one process runs them.</summary>
    public class Session
    {
        /// <summary>
        /// Step04 sets this to the character that registration made, and Step06 checks it against
        /// the character the later login chose.
        /// </summary>
        public Character Created;

        public Session()
        {
            Output.Capture();
            // This must be set before the Login scene starts the client, so its login connection
            // goes to the server started on the next line.
            Environment.SetEnvironmentVariable("LOGIN_HOST", "127.0.0.1");
            Server.Program.Start(new[] { "--ban", "mallory" });
            foreach (var (login, pseudo) in new[] { ("carol", "Carol"), ("mallory", "Mallory") })
            {
                using var peer = Peer.Connect(Server.Program.LoginPort);
                peer.Send(new RegistrationMessage(login, pseudo, "secret1", login + "@example.org"));
                // Waiting for the response before the peer is disposed means each account exists
                // before the next registration or the client's login.
                peer.Next(LoginMessageId.RegistrationResponse);
            }
            Host.Setup();
            SceneManager.LoadScene("Scenes/Login/Login");
            Until(() => Output.Count("login connection opened") == 3, "the client's login connection");
        }
    }

    /// <summary>The jobs that go through the one static Core, in the order that a player meets them.</summary>
    [TestCaseOrderer("Tests.ByName", "Tests")]
    public class ClientFlow : IClassFixture<Session>
    {
        private readonly Session _session;

        public ClientFlow(Session session)
        {
            _session = session;
        }

        /// <summary>
        /// Waits for the scene's manager to be of type T, then runs one more frame before the step
        /// goes on to touch that scene.
        /// </summary>
        private static void Await<T>()
        {
            Until(() => Host.Manager is T, typeof(T).Name);
            Frames(1);
        }

        /// <summary>
        /// The confirmation is passed separately so that Step03 can send a mismatch. Every field is
        /// set, the condition toggle is ticked, and Return submits the form.
        /// </summary>
        private static void Register(string login, string pseudo, string password, string confirmation, string email) =>
            Step($"set loginText {login}", $"set usernameText {pseudo}", $"set passwordText {password}",
                $"set password2Text {confirmation}", $"set emailText {email}", "set conditionToggle true", "key return");

        /// <summary>
        /// Counts every object named Heart in the scene, which in these steps is the player's
        /// health display.
        /// </summary>
        private static int Hearts() => Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Heart");

        /// <summary>
        /// The weapon is the one child with a sprite that is not a projectile; Single throws if
        /// there is none or more than one. Its name is the weapon's number, such as "1".
        /// </summary>
        private static string Weapon(Transform player) => Enumerable.Range(0, player.childCount).Select(player.GetChild)
            .Single(c => c.GetComponent<SpriteRenderer>() != null && c.GetComponent<ProjectileController>() == null).gameObject.name;

        /// <summary>
        /// Invariant formatting keeps a decimal point in the command, so a culture that writes 2,5
        /// cannot break it.
        /// </summary>
        private static void Aim(Vector3 at) => Step(FormattableString.Invariant($"aim {at.x} {at.y}"));

        [Fact]
        public void Step01_TabMovesFocusDownAndShiftTabUp()
        {
            var manager = (LoginManager) Host.Manager;
            var login = manager.loginText.transform.parent.gameObject;
            // The first Tab selects the login field's object, which is the parent of loginText.
            // The second reaches the password field, and Shift+Tab goes back up.
            Step("key tab");
            Assert.Same(login, EventSystem.current.currentSelectedGameObject);
            Step("key tab");
            Assert.Same(manager.passwordText.gameObject, EventSystem.current.currentSelectedGameObject);
            Step("hold leftshift", "key tab", "release leftshift");
            Assert.Same(login, EventSystem.current.currentSelectedGameObject);
        }

        [Fact]
        public void Step02_LoginRefusalsReachTheirHandlersAndAnEmptyFieldSendsNothing()
        {
            var sent = Output.Count("login received Login");
            // Return with only the login filled in must send nothing. The assertion below proves
            // this by counting just one more Login message after the wrong-password attempt.
            Step("set loginText carol", "key return");
            Step("set passwordText wrong-password", "click loginButton");
            Until(() => Output.Count("Bad credentials") == 1, "bad credentials");
            Assert.Equal(sent + 1, Output.Count("login received Login"));
            Step("set loginText mallory", "set passwordText secret1", "key return");
            // The correct password for mallory still gets a refusal, because the server was
            // started with --ban mallory.
            Until(() => Output.Count("Banned account") == 1, "banned account");
        }

        [Fact]
        public void Step03_RegistrationRefusalsReachTheirHandlersAndAMismatchSendsNothing()
        {
            Step("click switchToRegisterButton");
            Await<RegistrationManager>();
            var sent = Output.Count("login received Registration");
            // The passwords differ here, so this form must not be sent; the final count allows
            // only the four refusals below.
            Register("zed", "Zed", "secret1", "secret2", "zed@example.org");
            // Each row breaks one rule: a taken login, a taken pseudo, a short password and an
            // email without an @. Each answer text is new to the output, so its count reaching 1
            // means this row's reply arrived.
            foreach (var (login, pseudo, password, email, answer) in new[]
                     {
                         ("carol", "Zed", "secret1", "zed@example.org", "Login taken"),
                         ("zed", "Carol", "secret1", "zed@example.org", "Pseudo taken"),
                         ("zed", "Zed", "short", "zed@example.org", "Invalid password"),
                         ("zed", "Zed", "secret1", "zed.example.org", "Invalid email"),
                     })
            {
                Register(login, pseudo, password, password, email);
                Until(() => Output.Count(answer) == 1, answer);
            }
            Assert.Equal(sent + 4, Output.Count("login received Registration"));
        }

        [Fact]
        public void Step04_RegisterReachesTheMap()
        {
            // The step begins on the registration form that Step03 left. Going through Login and
            // back reaches a newly loaded registration scene.
            Step("click switchToLoginButton");
            Await<LoginManager>();
            Step("click switchToRegisterButton");
            Await<RegistrationManager>();
            Register("alice", "Alice", "secret1", "secret1", "alice@example.org");
            Until(() => Find<PlayerController>() != null, "the player in the map");
            // Only alice's registration has succeeded so far, which is why exactly one Registered
            // line is expected.
            Assert.Equal(1, Output.Count("Registered"));
            _session.Created = Core.Character;
        }

        [Fact]
        public void Step05_LogInReachesTheMap()
        {
            // The registration closed this process's login connection, as the program does after it: log in on a
            // new one, as a new start of the program would.
            Core.GClient.CloseClient();
            var opened = Output.Count("login connection opened");
            Core.LClient = new LoginClient();
            Core.LClient.StartClient();
            // The scene is loaded only once the new connection is open, so the login button sends
            // over it.
            Until(() => Output.Count("login connection opened") == opened + 1, "a new login connection");
            SceneManager.LoadScene("Scenes/Login/Login");
            Await<LoginManager>();
            Step("set loginText alice", "set passwordText secret1", "click loginButton");
            Until(() => Output.Count("Login ok") == 1 && Find<PlayerController>() != null, "the player in the map");
        }

        [Fact]
        public void Step06_CharacterChoiceCreatesOneThenPicksTheFirst()
        {
            // The server offers exactly two jobs, with ids 1 and 2.
            Assert.Equal(new[] { 1, 2 }, Core.Jobs.Keys.Order());
            // Registration created a character by default: its name begins with character_ and it
            // has job 1. Step05's login then picked that same character, which is why the ids
            // match.
            Assert.StartsWith("character_", _session.Created.Name);
            Assert.Equal(1, _session.Created.Job.Id);
            Assert.Equal(_session.Created.Id, Core.Character.Id);
        }

        [Fact]
        public void Step07_ThePlayerAppearsWithItsNameFirstWeaponAndHearts()
        {
            Frames(1);
            var player = Find<PlayerController>().transform;
            // The name label is the first child of the player's second child; another player keeps
            // it at a different index (see Step10).
            Assert.Equal(Core.Character.Name, player.GetChild(1).GetChild(0).GetComponent<Text>().text);
            Assert.Equal("1", Weapon(player));
            // One heart is drawn for each health point of the job's base stats.
            Assert.Equal(Core.Character.Job.BaseCharacterStats.Health, Hearts());
        }

        [Fact]
        public void Step08_PlayMovesDashesAimsFiresAndChangesWeapon()
        {
            var player = Find<PlayerController>().transform;
            var start = player.position;
            var movements = Output.Count("game received PlayerStartMovement");
            // The two nulls are steps with nothing to do, so d stays held over more frames. The
            // 0.6 expected below is the distance those frames give.
            Step("hold d", null, null, "release d");
            Assert.Equal(start.x + 0.6f, player.position.x, 3);
            // Holding and then releasing d sends two movement messages, one to start and one to
            // stop.
            Until(() => Output.Count("game received PlayerStartMovement") == movements + 2, "a start and a stop");
            // Space while z is held dashes upward by exactly one unit.
            Step("hold z", "key space", "release z");
            Assert.Equal(start.y + 1f, player.position.y, 3);

            // Aiming to the left flips the player's sprite. The weapon's pivot, child 2, must then
            // read 90 degrees about z.
            Step("aim -5 1");
            Assert.True(player.GetComponent<SpriteRenderer>().flipX);
            Assert.Equal(90, player.GetChild(2).eulerAngles.z, 0);

            var shots = Output.Count("game received PlayerFireProjectile");
            Step("mouse 0");
            Assert.NotNull(Find<ProjectileController>());
            Until(() => Output.Count("game received PlayerFireProjectile") == shots + 1, "the shot's message");
            // The right button changes to the next weapon, "2".
            Step("mouse 1");
            Assert.Equal("2", Weapon(player));
        }

        [Fact]
        public void Step09_ProjectilesFlyTheirRangeStopAtAWallAndHitCreatures()
        {
            var player = Find<PlayerController>().transform;
            // Waits for Step08's shot to finish first, so that Find returns the new one.
            Until(() => Find<ProjectileController>() == null, "the last shot's end");

            Step("aim 0 -5", "mouse 0");
            var shot = Find<ProjectileController>();
            // Fired downward with nothing in its way, the shot is more than a unit below the
            // player after 10 frames. It still exists at 38 frames and is gone by 41, which pins
            // its range between those frame counts.
            Frames(10);
            Assert.True(shot.transform.position.y < player.position.y - 1);
            Frames(28);
            Assert.True(shot);
            Frames(3);
            Assert.False(shot);

            Step("aim 0 5", "mouse 0");
            shot = Find<ProjectileController>();
            Frames(20);
            // Fired upward, the shot has reached a wall within 20 frames and does not move for the
            // next 20. It is destroyed only later, by 65 frames in all.
            var stop = shot.transform.position;
            Frames(20);
            Assert.Equal(stop, shot.transform.position);
            Assert.True(shot);
            Frames(25);
            Assert.False(shot);

            // A creature as GameManager makes one, standing for a live one of the server's, in the line of fire.
            var creature = Object.Instantiate(Core.Graphics.Creatures.CreaturePrefab, player.position - new Vector3(2.5f, 0, 0), default);
            // The new creature borrows the data of a creature the server spawned, so the hit
            // message carries that live creature's ids.
            creature.AddComponent<CreatureController>().creature = Find<CreatureController>().creature;
            var hits = Output.Count("game received PlayerProjectileHit");
            Aim(creature.transform.position);
            Step("mouse 0");
            shot = Find<ProjectileController>();
            // The creature stands 2.5 units to the left on the line of fire, so the shot must
            // report one hit and be destroyed.
            Until(() => Output.Count("game received PlayerProjectileHit") == hits + 1 && !shot, "the hit");
            Object.Destroy(creature);
        }

        [Fact]
        public void Step10_OtherPlayersAppearMoveShootAndLeaveWhileOwnEchoesAreIgnored()
        {
            OtherPlayerController other = null;
            // dave enters the map over a raw peer. Disposing the peer at the end of the block is
            // what makes the other player leave.
            using (var dave = Peer.EnterMap("dave", "Dave"))
            {
                Until(() => (other = Find<OtherPlayerController>()) != null, "the other player");
                Frames(1);
                Assert.Equal("Dave", other.transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
                dave.Send(new PlayerStartMovementMessage(new CharacterMovement(new CardinalDirection(-1, 0), new RealPosition(-2, -2), 10)));
                // dave starts moving left from (-2, -2) at speed 10, so his copy in our scene must
                // pass x = -2.5.
                Until(() => other.transform.position.x < -2.5f, "its move");
                // Its shot hits a creature here, but only its own client reports the hit.
                var creature = Object.Instantiate(Core.Graphics.Creatures.CreaturePrefab, new Vector3(-2, -5, -2), default);
                creature.AddComponent<CreatureController>().creature = Find<CreatureController>().creature;
                var hits = Output.Count("game received PlayerProjectileHit");
                dave.Send(new PlayerFireProjectileMessage(2, new RealPosition(-2, -3), new RealAngle(0, 0, 180), false));
                ProjectileController shot = null;
                Until(() => (shot = Find<ProjectileController>()) != null, "its shot");
                Frames(30);
                Object.Destroy(creature);
                Assert.False(shot);
                // Our own shot message works as a marker. Our client sends its messages in order
                // on one connection, so once the server has received this later message, any hit
                // our client reported for dave's shot would already have been counted.
                var shots = Output.Count("game received PlayerFireProjectile");
                Step("aim 0 5", "mouse 0");
                Until(() => Output.Count("game received PlayerFireProjectile") == shots + 1, "a later message of ours");
                Assert.Equal(hits, Output.Count("game received PlayerProjectileHit"));
            }
            Until(() => !other, "its leaving");
            // Handling the server's messages, including echoes of our own, must not have printed a
            // KeyNotFoundException.
            Assert.DoesNotContain("KeyNotFoundException", Output.All);
        }

        [Fact]
        public void Step11_CreaturesAppearMoveForTheirActionsDurationAndDisappear()
        {
            var creatures = Object.FindObjectsOfType<CreatureController>();
            // The server's map holds three creatures. The step waits until one of them moves on an
            // action.
            Assert.Equal(3, creatures.Length);
            Until(() => creatures.Any(c => c.GetComponent<Rigidbody2D>().velocity != Vector2.zero), "a creature's action");

            var creature = Object.Instantiate(Core.Graphics.Creatures.CreaturePrefab, new Vector3(0, -5, -2), default).AddComponent<CreatureController>();
            Frames(1);
            // Direction (1, 0) at speed 2 gives a velocity of (2, 0). A duration of 500 ms means
            // that after the 600 ms sleep the creature must have stopped.
            creature.SetAction(new CreatureAction(new RealPosition(0, -5), new CardinalDirection(1, 0), 2, 500));
            Frames(1);
            Assert.Equal(new Vector2(2, 0), creature.GetComponent<Rigidbody2D>().velocity);
            Thread.Sleep(600);
            Frames(1);
            Assert.Equal(Vector2.zero, creature.GetComponent<Rigidbody2D>().velocity);
            Object.Destroy(creature.gameObject);

            // Three hits are enough here to make the server despawn the first creature.
            for (var i = 0; i < 3; i++)
                Core.GClient.SendPlayerProjectileHitMessage(creatures[0].creature.Id, creatures[0].creature.SpawnId);
            Until(() => !creatures[0], "its despawn");
        }

        [Fact]
        public void Step12_TouchingACreatureCostsAHeartThenInvincibilityTillThePlayerIsRemoved()
        {
            var player = Find<PlayerController>();
            // This creature has no CreatureController; only its prefab's collider matters for the
            // touches.
            var creature = Object.Instantiate(Core.Graphics.Creatures.CreaturePrefab, new Vector3(0, -5, -2), default).transform;

            // Moves the creature onto the player for one frame and then away for one frame. Each
            // touch therefore starts exactly one overlap.
            void Touch()
            {
                creature.position = player.transform.position;
                Frames(1);
                creature.position = new Vector3(0, -5, -2);
                Frames(1);
            }

            var hearts = Hearts();
            Touch();
            Assert.Equal(hearts - 1, Hearts());
            // A second touch right after the first costs nothing, because the player is still
            // invincible.
            Touch();
            Assert.Equal(hearts - 1, Hearts());
            // Waiting 50 frames before each further touch lets invincibility run out. With 3
            // hearts the loop touches twice more, the 3 touches take all three hearts, and the
            // player is destroyed.
            for (var i = 1; i < hearts; i++)
            {
                Frames(50);
                Touch();
            }
            Assert.Equal(0, Hearts());
            Assert.False(player);
            Object.Destroy(creature.gameObject);
        }

        [Fact]
        public void Step13_CharacterCreationSendsTheJobAndOpensTheFight()
        {
            SceneManager.LoadScene("CharacterCreation");
            Await<CharacterCreationManager>();
            // The rogue button picks job 2, and the name typed here must reach the map as the
            // player's character.
            Step("set characterName Robin", "click rogueButton");
            Until(() => Find<PlayerController>()?.character.Name == "Robin", "Robin in the map");
            Assert.Equal(2, Core.Character.Job.Id);
        }

        [Fact]
        public void Step14_QuitClosesTheConnections()
        {
            // Host.Step returns false for quit; the closing lines may come later, so the game
            // connection is awaited.
            Assert.False(Host.Step("quit"));
            Until(() => Output.Count("game connection closed") == Output.Count("game connection opened"), "the game connection's end");
            Assert.Equal(Output.Count("login connection opened"), Output.Count("login connection closed"));
        }
    }
}
