// Plays Unity's part for the scripts in src/: the prefabs, the server's scene, each device's two scenes, touch
// and screen. It creates the real classes with their inspector values and runs them frame by frame from the
// commands that a user types, one a line on standard input.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game
{
    /// <summary>
    /// Each simulated frame advances the world by 0.02 s, so "wait 1" runs Mathf.RoundToInt(1 /
    /// 0.02) = 50 frames.
    /// </summary>
    const float frameTime = 1 / 50f;
    /// <summary>
    /// The loader turns a scene name into its position in this array, so "Registration" is 0 and
    /// "Game" is 1.
    /// </summary>
    static readonly string[] scenes = { "Registration", "Game" };
    /// <summary>
    /// Every stick command presses the joystick at this point and drags relative to it, so "stick
    /// 30 -40" drags to (230, 160).
    /// </summary>
    static readonly Vector2 touchAt = new(200, 200);
    readonly string prefsFolder;
    readonly GameObject ship;
    /// <summary>
    /// Devices are keyed by the number given to the device command. Each one keeps its own prefs
    /// file, saved connection and scene across switches.
    /// </summary>
    readonly Dictionary<int, Device> devices = new();
    /// <summary>
    /// This is the device whose scene takes commands. The scene loader also reads it at call time.
    /// </summary>
    Device front;

    class Device
    {
        public string prefs;
        public NetworkConnection connection;
        public Scene scene;
    }

    /// <summary>
    /// Fields for the other kind of scene stay null. A command aimed at the wrong scene, such as
    /// "type" during play, therefore throws, and Run reports it as "cannot ...".
    /// </summary>
    class Scene
    {
        public int index;
        public List<GameObject> roots = new();
        public InputField nameField;
        public Button submit;
        public NetworkManager manager;
        public joystick stick;
        public playerSceneData hud;
        public loadScene menu;
    }

    /// <summary>
    /// The prefabs are built first, kept out of the world, and the server scene comes next. The
    /// server starts before device 1 opens, so the spawners get OnStartServer and a client can
    /// connect. The asteroids and savePoints parameters set the spawners' caps.
    /// </summary>
    public Game(string prefsFolder, int asteroids = 40, int savePoints = 3)
    {
        World.Clear();
        this.prefsFolder = prefsFolder;
        // A script's scene load goes to whichever device is in front. A purely numeric name is
        // taken directly as an index.
        SceneManager.loader = name => Load(front, int.TryParse(name, out var i) ? i : System.Array.IndexOf(scenes, name));

        var explosion = Prefab("Explosion");
        explosion.AddComponent<destroyTimerScript>().timeToDestroy = 1;

        var bulletPrefab = Prefab("Bullet");
        var b = bulletPrefab.AddComponent<bullet>();
        b.speed = 20;
        b.damageAmnt = 10;
        bulletPrefab.AddComponent<SpriteRenderer>();
        bulletPrefab.AddComponent<Collider2D>().radius = 0.2f;

        ship = Prefab("Ship", "Player");
        var p = ship.AddComponent<player>();
        ship.AddComponent<Collider2D>().radius = 1;
        // Make<Transform> returns the child's own transform instead of adding a component.
        p.sprite = Make<Transform>("sprite", ship);
        p.shipSprite = p.sprite.gameObject.AddComponent<SpriteRenderer>();
        // This is a child of the sprite, 1.5 units above it.
        p.bulletSpawnPos = Make<Transform>("bulletSpawnPos", p.sprite.gameObject, new Vector3(0, 1.5f));
        p.shipLevelsImgs = Enumerable.Range(0, 10).Select(_ => new Sprite()).ToArray();
        p.bulletPref = bulletPrefab;
        p.explosion = explosion;
        p.movingSpeed = 10;
        p.nextBulletWaitTime = 0.25f;

        var asteroid = Prefab("Asteroid", "asteroid");
        var rock = asteroid.AddComponent<pickupItem>();
        rock.health = 100;
        // Reward values are passed through Encryptor, as the scripts expect.
        rock.reward = Encryptor.encrypt("50");
        rock.hasReward = Encryptor.encrypt("1");
        rock.explosionAnim = explosion;
        asteroid.AddComponent<Collider2D>().radius = 1;

        var savePointPrefab = Prefab("SavePoint");
        savePointPrefab.AddComponent<savePoint>();
        savePointPrefab.AddComponent<Collider2D>().radius = 1.5f;

        // The server's scene: a map of radius 80, whose points lie within 50 of its centre, walled by playzones.
        var server = new GameObject("Server");
        var field = server.AddComponent<pickupItemsSpawn>();
        field.asteroid = asteroid;
        field.radius = 80;
        field.maxAsteroids = asteroids;
        var points = server.AddComponent<savePointsSpawner>();
        points.savePointPrefab = savePointPrefab;
        points.radius = 80;
        points.maxPoints = savePoints;
        points.spawnTimer = 30;
        foreach (var (x, y) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
        {
            // Each zone's centre is 1080 from the origin and its radius is 1000, so its near edge
            // lies 80 from the centre. That matches the spawners' radius.
            var zone = Make<playzone>("playzone", server, new Vector3(x * 1080, y * 1080));
            zone.gameObject.AddComponent<Collider2D>().radius = 1000;
        }
        server.AddComponent<NetworkManager>().StartServer();
        // This runs like a typed command, so it also advances one frame.
        Run("device 1");
    }

    public static void Main()
    {
        var game = new Game(".");
        string line;
        // Each input line is one command, and its output is printed (only show and failures
        // produce text). The loop ends at the end of input.
        while ((line = System.Console.ReadLine()) != null)
            System.Console.Write(game.Run(line));
    }

    // Runs one command on the device in front, then the frames it takes: one, or a wait's worth.
    public string Run(string line)
    {
        // The line splits into at most two parts, so everything after the command word stays
        // intact, including spaces in a typed name.
        var words = line.Split(' ', 2, System.StringSplitOptions.RemoveEmptyEntries);
        var argument = words.Length > 1 ? words[1] : "";
        var frames = 1;
        var screen = "";
        try
        {
            // A blank line gives null here and still runs one frame.
            switch (words.FirstOrDefault())
            {
                case "device": Bring(int.Parse(argument)); break;
                case "type": front.scene.nameField.text = argument; break;
                // The submit button only responds while it is interactable, which Registration's
                // validation controls.
                case "submit": if (front.scene.submit.interactable) front.scene.submit.onClick(); break;
                case "stick":
                    // Fewer than two numbers throws, and the catch turns that into a "cannot"
                    // reply.
                    var drag = argument.Split(' ').Select(float.Parse).ToArray();
                    // Every stick command presses anew at touchAt, so a drag restarts from the
                    // centre rather than from the last drag.
                    front.scene.stick.pointerDown(new PointerEventData { position = touchAt });
                    front.scene.stick.onDrag(new PointerEventData { position = touchAt + new Vector2(drag[0], drag[1]) });
                    break;
                case "release": front.scene.stick.pointerUp(); break;
                case "fire": front.scene.hud.onShootBtnDown(); break;
                case "cease": front.scene.hud.onShootBtnUp(); break;
                case "menu": front.scene.menu.load(); break;
                // With no local ship, Ship() returns null and this throws, which is reported as
                // "cannot dev".
                case "dev": Ship().devMode ^= true; break;
                // For example, "wait 0.5" gives 25 frames. A negative wait gives a negative count,
                // and no frames run.
                case "wait": frames = Mathf.RoundToInt(float.Parse(argument) / frameTime); break;
                // The screen is captured before this command's frame runs.
                case "show": screen = Show(); break;
                case null: break;
                // Unknown and failed commands return early and run no frame.
                default: return "unknown command: " + line + "\n";
            }
        }
        catch (System.Exception e)
        {
            return $"cannot {line}: {e.Message}\n";
        }
        for (var i = 0; i < frames; i++)
            World.Frame(frameTime);
        return screen;
    }

    void Bring(int number)
    {
        // NetworkClient.connection is global, so the outgoing device's connection is saved with it
        // before its objects are hidden.
        if (front != null)
        {
            front.connection = NetworkClient.connection;
            front.scene.roots.ForEach(r => r.SetActive(false));
        }
        var known = devices.TryGetValue(number, out var device);
        if (!known)
            devices[number] = device = new Device { prefs = Path.Combine(prefsFolder, $"playerprefs-{number}.json") };
        front = device;
        // PlayerPrefs switches before any loading, so Registration reads and writes this device's
        // file.
        PlayerPrefs.path = device.prefs;
        NetworkClient.connection = device.connection;
        if (known)
            device.scene.roots.ForEach(r => r.SetActive(true));
        else
            Load(device, 0);
    }

    // Loading a scene replaces the device's scene objects; leaving scene 1 disconnects it.
    void Load(Device device, int index)
    {
        if (device.scene != null)
        {
            // Only the game scene has a manager and a client to stop.
            if (device.scene.index == 1)
                device.scene.manager.StopClient();
            foreach (var root in device.scene.roots)
            {
                root.SetActive(false);
                Object.Destroy(root);
            }
        }
        // The new scene is attached before it is built, so the commands and Show see it at once.
        var scene = device.scene = new Scene { index = index };
        if (index == 0)
        {
            var canvas = Root(scene, "Registration");
            var registration = canvas.AddComponent<Registration>();
            registration.nameField = scene.nameField = Make<InputField>("nameField", canvas);
            registration.submitButton = scene.submit = Make<Button>("submitButton", canvas);
            // Every change to the name reruns validation. The submit button starts locked until
            // validation enables it.
            scene.nameField.onValueChanged = _ => registration.VerifyInputs();
            scene.submit.onClick = registration.CallRegister;
            scene.submit.interactable = false;
            return;
        }
        var network = Root(scene, "NetworkManager");
        scene.manager = network.AddComponent<NetworkManager>();
        // StartClient instantiates this ship and registers it as the new connection's player,
        // which makes it the local player.
        scene.manager.playerPrefab = ship;
        var connect = network.AddComponent<connectServer>();
        connect.networkManager = scene.manager;
        connect.serverip = "localhost";
        // The in-process NetworkManager only checks that the server is active, so the connection
        // succeeds whatever address is set.
        connect.port = 7777;
        Root(scene, "Main Camera").AddComponent<cameraFollow>();

        var ui = Root(scene, "Canvas");
        var stick = scene.stick = ui.AddComponent<joystick>();
        stick.maxDist = 100;
        stick.joyBG = Make<RectTransform>("joyBG", ui);
        stick.joyBG.sizeDelta = new Vector2(200, 200);
        stick.joyStick = Make<RectTransform>("joyStick", stick.joyBG.gameObject);
        stick.joyBG.gameObject.SetActive(false);

        var hud = scene.hud = ui.AddComponent<playerSceneData>();
        hud.playernameTxt = Make<Text>("playernameTxt", ui);
        hud.healthTxt = Make<Text>("healthTxt", ui);
        hud.healthBar = Make<RectTransform>("healthBar", ui);
        hud.balanceTxt = Make<Text>("balanceTxt", ui);
        hud.tempBalanceTxt = Make<Text>("tempBalanceTxt", ui);
        hud.asteroidTxt = Make<Text>("asteroidTxt", ui);
        hud.playerTxt = Make<Text>("playerTxt", ui);
        hud.targetIndicator = Make<Transform>("targetIndicator", ui);
        hud.gameOverUI = Make<Transform>("gameOverUI", ui).gameObject;
        hud.gameOverUI.SetActive(false);
        // Popups start hidden and have a 3 s lifetime.
        hud.savePointPopup = Popup(ui, "savePointPopup", "Your temporary balance is saved");
        hud.saveNoPointsPopup = Popup(ui, "saveNoPointsPopup", "You have no temporary balance to save");
        hud.deathMsg = Popup(ui, "deathMsg", "");
        // This is the Text that Popup added to the death message.
        hud.deathText = hud.deathMsg.GetComponent<Text>();
        hud.hurtFxBackground = Make<Image>("hurtFxBackground", ui);
        // The alpha starts at zero, so the hurt overlay begins invisible.
        hud.hurtFxBackground.color = new Color(1, 1, 1, 0);
        hud.hurtFxBackground.gameObject.AddComponent<healthLossUI>();

        hud.enemyBox = Make<Transform>("enemyBox", ui).gameObject;
        hud.enemynameTxt = Make<Text>("enemynameTxt", hud.enemyBox);
        hud.enemyHealthBar = Make<RectTransform>("enemyHealthBar", hud.enemyBox);
        hud.enemyAsteroidDestroyedTxt = Make<Text>("enemyAsteroidDestroyedTxt", hud.enemyBox);
        hud.enemyPlayerDestroyedTxt = Make<Text>("enemyPlayerDestroyedTxt", hud.enemyBox);
        hud.enemyBox.SetActive(false);
        hud.asteroidBox = Make<Transform>("asteroidBox", ui).gameObject;
        hud.asteroidHealthBar = Make<RectTransform>("asteroidHealthBar", hud.asteroidBox);
        hud.rewardTxt = Make<Text>("rewardTxt", hud.asteroidBox);
        hud.asteroidBox.SetActive(false);
        scene.menu = Make<loadScene>("menuButton", ui);
        // The menu goes back through SceneManager.loader into Load, which stops this device's
        // client and rebuilds registration.
        scene.menu.lvName = scenes[0];
    }

    // What the device's screen holds, then the ships, asteroids and save points around.
    string Show()
    {
        // The output lists active UI first, then developer data, then all ships, then up to three
        // asteroids and three save points nearest the local ship (or the origin when there is
        // none).
        var screen = new StringBuilder();
        foreach (var root in front.scene.roots)
            Describe(root, screen);
        var me = Ship();
        if (me && me.devMode)
            screen.AppendLine($"developer data: _health {me._health}, _asteroidsDestroyed {me._asteroidsDestroyed}, _playersDestroyed {me._playersDestroyed}, _balance {me._balance}, _tempBalance {me._tempBalance}");
        foreach (var p in Object.FindObjectsOfType<player>())
            screen.AppendLine($"ship {p.pname} at {(Vector2)p.transform.position} health {(p.health.Length > 0 ? Encryptor.decrypt(p.health) : "-")}");
        var from = me ? (Vector2)me.transform.position : Vector2.zero;
        foreach (var a in Nearest<pickupItem>(from))
            screen.AppendLine($"asteroid at {(Vector2)a.transform.position}");
        foreach (var s in Nearest<savePoint>(from))
            screen.AppendLine($"save point at {(Vector2)s.transform.position}");
        return screen.ToString();
    }

    static void Describe(GameObject g, StringBuilder screen)
    {
        // An inactive object hides its whole subtree, just as a hidden panel would.
        if (!g.activeSelf)
            return;
        if (g.GetComponent<Text>() is { } text)
            screen.AppendLine($"{g.name}: {text.text}");
        if (g.GetComponent<InputField>() is { } input)
            screen.AppendLine($"{g.name}: {input.text}{(input.interactable ? "" : " (locked)")}");
        if (g.GetComponent<Button>() is { } button)
            screen.AppendLine($"{g.name} ({(button.interactable ? "enabled" : "disabled")})");
        // Bars are recognised by their name suffix, and their fill is the x scale. For example,
        // 0.35 prints as "35%".
        if (g.name.EndsWith("Bar"))
            screen.AppendLine($"{g.name}: {g.transform.localScale.x * 100:0}%");
        foreach (Transform child in g.transform)
            Describe(child.gameObject, screen);
    }

    /// <summary>
    /// At most three results are returned, and fewer when fewer exist.
    /// </summary>
    static IEnumerable<T> Nearest<T>(Vector2 from) where T : Component =>
        Object.FindObjectsOfType<T>().OrderBy(t => Vector2.Distance(from, t.transform.position)).Take(3);

    /// <summary>
    /// The local ship is the one owned by NetworkClient.connection. This is null while the front
    /// device is not connected.
    /// </summary>
    player Ship() => Object.FindObjectsOfType<player>().FirstOrDefault(p => p.isLocalPlayer);

    static GameObject Prefab(string name, string tag = "Untagged")
    {
        var prefab = new GameObject(name) { tag = tag };
        // Removing the prefab from the world's roots keeps it out of frames and searches. It only
        // serves as a template to copy.
        World.roots.Remove(prefab);
        return prefab;
    }

    static GameObject Root(Scene scene, string name)
    {
        var root = new GameObject(name);
        // Recorded roots are what device switches hide and scene loads destroy.
        scene.roots.Add(root);
        return root;
    }

    static T Make<T>(string name, GameObject parent, Vector3 position = default) where T : Component
    {
        var g = new GameObject(name);
        // Every GameObject already has a Transform, so it is returned instead of added.
        var c = typeof(T) == typeof(Transform) ? g.transform as T : g.AddComponent<T>();
        g.transform.parent = parent.transform;
        g.transform.localPosition = position;
        return c;
    }

    static timerMsgBox Popup(GameObject parent, string name, string message)
    {
        var popup = Make<timerMsgBox>(name, parent);
        popup.lifeTime = 3;
        popup.gameObject.AddComponent<Text>().text = message;
        popup.gameObject.SetActive(false);
        return popup;
    }
}
