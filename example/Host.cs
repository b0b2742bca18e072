// The start: does what Unity and the scene files would. It builds the scenes and prefabs in code (blank
// placeholders for art and sound), starts the game as the loader scene does, runs the frame loop and
// turns lines of standard input into a player's input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Each Engine.Frame call advances the game by one sixtieth of a second, so a "wait 2" event
    /// runs 120 frames.
    /// </summary>
    const float FrameTime = 1f / 60f;
    /// <summary>
    /// This order sets both characters' powerup lists and the order of the HUD powerup buttons. The
    /// names match the shop powerup entries built in BuildLoader.
    /// </summary>
    static readonly string[] PowerupNames = { "Shuriken", "Meditation Pull", "Sword Roll", "Kunai Throw" };
    /// <summary>
    /// Templates that BuildPrefabs makes once and every scene shares. The scene builders and the
    /// spawn event copy them or point at them.
    /// </summary>
    static GameObject coin, enemy, barrel, house, treeHouse, shinobi, ronin;

    /// <summary>
    /// Runs the start-up sequence, then plays one event for each line of standard input until input
    /// ends or the game quits.
    /// </summary>
    public static void Main()
    {
        Start();
        // Engine.quit is tested before ReadLine, so no further line is read once the game has
        // quit.
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
            Run(line);
    }

    /// <summary>Loads the loader scene, sets up the ads and plays the chosen character.</summary>
    public static void Start()
    {
        // Invariant culture makes float.Parse read "0.5" and ToString("0.00") print a dot,
        // whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        BuildPrefabs();
        // The order of registration gives the build indices that Load uses: Loader is 0, Main Menu
        // is 1 and Game is 2.
        Engine.AddScene("Loader", BuildLoader);
        Engine.AddScene("Main Menu", () => Label("MainMenu", Make("MainMenuCanvas"), "MAIN MENU"));
        Engine.AddScene("Game", BuildGame);
        // Loading the loader scene first, and waiting for it, builds the managers that the next
        // lines rely on.
        Load(0, null);
        // The AdManager object lives in the loader scene, so this call must come after that
        // scene's load.
        AdManager.Instance.Init();
        // A missing or empty chosen name becomes Shinobi, the only character the shop lists as
        // unlocked.
        if (PlayerPrefs.GetString("CharacterChosenName") == "")
            PlayerPrefs.SetString("CharacterChosenName", "Shinobi");
        // Goes straight to the Game scene and skips the main menu.
        PlayGame();
    }

    /// <summary>
    /// Loads the Game scene and starts a run. The two GameManager calls wait for the load's
    /// completed event, so they reach the manager the Game scene has just built.
    /// </summary>
    static void PlayGame() => Load(2, () =>
    {
        GameManager.Instance.StartGame();
        GameManager.Instance.PlayInGameLoop();
    });

    /// <summary>
    /// Runs a scene load to its end before returning, stepping whole frames until the operation
    /// reports done. The completed handler is attached before the first frame, so it cannot fire
    /// unseen.
    /// </summary>
    static void Load(int index, Action then)
    {
        AsyncOperation op = SceneManager.LoadSceneAsync(index);
        op.completed += o => then?.Invoke();
        while (!op.isDone)
            Engine.Frame(FrameTime);
    }

    /// <summary>Plays one host event, such as "wait 2" or "click Jump".</summary>
    public static void Run(string line)
    {
        // Splits into at most two parts: the command and the rest kept whole. For example, "touch
        // Shinobi Enemy" gives "touch" and "Shinobi Enemy".
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            // Seconds become a frame count: "wait 0.5" gives 30 frames and "wait 0.01" rounds to
            // 1. The loop stops early if the game quits, and it returns without the extra frame at
            // the end of Run.
            case "wait":
                for (int i = (int)Math.Round(float.Parse(arg) * 60f); i > 0 && !Engine.quit; i--)
                    Engine.Frame(FrameTime);
                return;
            // An unknown key name makes Enum.Parse throw an ArgumentException.
            case "key":
                Engine.Press(Enum.Parse<KeyCode>(arg));
                break;
            case "click":
                // Among the active live objects with that name, the last one that holds a Button
                // is clicked. A duplicated name therefore resolves to the later object in
                // Engine.Live().
                Button button = Engine.Live().Where(g => g.name == arg && g.activeInHierarchy).Select(g => g.GetComponent<Button>()).LastOrDefault(b => b != null);
                if (button == null)
                    Console.WriteLine("No button " + arg);
                else
                    button.onClick.Invoke();
                break;
            case "spawn":
                // Any argument other than enemy or barrel spawns a coin, worth 10 as set in
                // BuildPrefabs.
                GameObject prefab = arg == "enemy" ? enemy : arg == "barrel" ? barrel : coin;
                // The copy appears 3 units to the right of the Player-tagged object, which
                // TouchController moves rightward.
                UnityEngine.Object.Instantiate(prefab, GameObject.FindGameObjectWithTag("Player").transform.position + new Vector3(3f, 0f, 0f), Quaternion.identity);
                break;
            case "touch":
                // Each name maps to the last live object of that name that has a Collider2D. If a
                // name finds none, the result holds null and nothing is touched.
                GameObject[] pair = arg.Split(' ').Select(n => Engine.Live().LastOrDefault(g => g.name == n && g.GetComponent<Collider2D>() != null)).ToArray();
                if (pair.Contains(null))
                    Console.WriteLine("Nothing to touch: " + arg);
                else
                    Engine.Touch(pair[0], pair[1]);
                break;
            case "focus":
                // Passes the parsed flag to OnApplicationFocus handlers through Engine.Broadcast.
                Engine.Broadcast("OnApplicationFocus", bool.Parse(arg));
                break;
            case "pause":
                Engine.Broadcast("OnApplicationPause", bool.Parse(arg));
                break;
            case "online":
            case "offline":
                // Sets the reachability that the Pokkt stub checks when caching ads and that
                // StatsManager.isInternetAvailable reads. No frame is stepped for this event.
                Application.internetReachability = words[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                return;
            case "pref":
                string[] pref = arg.Split(' ', 2);
                // Integer values are stored as ints and anything else as strings. For example,
                // "pref Coins 500" sets an int, while "pref CharacterChosenName Ronin" sets a
                // string.
                if (int.TryParse(pref[1], out int number))
                    PlayerPrefs.SetInt(pref[0], number);
                else
                    PlayerPrefs.SetString(pref[0], pref[1]);
                return;
            case "play":
                // A new run starts only from the main menu, which is checked by the active scene's
                // name.
                if (SceneManager.GetActiveScene().name != "Main Menu")
                    Console.WriteLine("Not on the main menu");
                else
                    PlayGame();
                return;
            case "show":
                Show();
                return;
            default:
                // Blank lines are ignored without a message.
                if (words[0] != "")
                    Console.WriteLine("Unknown event: " + line);
                return;
        }
        // Key, click, spawn, touch, focus and pause events each get one frame, so the game reacts
        // before the next line is read.
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// Prints the active objects a player would see: those with a Text, an enabled Image or a
    /// Button, or whose name ends in Canvas. A line looks like HPFill fill=1.00 alpha=1.00.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("Screen of " + SceneManager.GetActiveScene().name + ":");
        foreach (GameObject g in Engine.Live().Where(g => g.activeInHierarchy))
        {
            Text text = g.GetComponent<Text>();
            Image image = g.GetComponent<Image>();
            bool button = g.GetComponent<Button>() != null, picture = image != null && image.enabled;
            if (text != null || picture || button || g.name.EndsWith("Canvas"))
                Console.WriteLine("  " + g.name + (text != null ? ": \"" + text.text + "\"" : "") + (button ? " [button]" : "")
                    + (picture ? " fill=" + image.fillAmount.ToString("0.00") + " alpha=" + image.color.a.ToString("0.00") : ""));
        }
    }

    /// <summary>
    /// Creates a named object with the given tag and active state under parent, or at the root when
    /// parent is null.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true, string tag = "Untagged")
    {
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent?.transform);
        g.SetActive(active);
        return g;
    }

    static Text Label(string name, GameObject parent, string text = "", bool active = true)
    {
        Text label = Make(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Picture(string name, GameObject parent, float alpha = 1f, bool active = true)
    {
        Image image = Make(name, parent, active).AddComponent<Image>();
        image.color = new Color(1f, 1f, 1f, alpha);
        return image;
    }

    static Button Button(string name, GameObject parent, Action click = null)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        if (click != null)
            button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// Builds a game body: a Collider2D so touch events and trigger callbacks can reach it, an
    /// Animator for scripts that fetch one, and then the behaviour T.
    /// </summary>
    static GameObject Body<T>(string name, string tag = "Untagged", GameObject parent = null) where T : MonoBehaviour, new()
    {
        GameObject g = Make(name, parent, true, tag);
        g.AddComponent<Collider2D>();
        g.AddComponent<Animator>();
        g.AddComponent<T>();
        return g;
    }

    // Prefabs are templates outside every scene, made before any scene is loaded.
    static void BuildPrefabs()
    {
        // Projectile templates that the throwers on each character copy.
        GameObject shuriken = Body<KillEnemy>("Shuriken"), kunai = Body<KillEnemy>("Kunai");
        coin = Body<Coin>("Coin");
        // Spawned coins are worth 10 each, in place of the component's default of 1.
        coin.GetComponent<Coin>().coinValue = 10;
        enemy = Body<EnemyBehaviour>("Enemy", "Enemy");
        barrel = Body<BarrelManager>("Barrel", "Barrel");
        house = Make("House");
        treeHouse = Make("TreeHouse");
        foreach (string name in new[] { "Shinobi", "Ronin" })
        {
            // Both characters get the same parts. The root holds Player and TouchController, a
            // Sword child kills enemies, and the shuriken and kunai throwers point at the
            // projectile templates.
            GameObject character = Body<Player>(name, "Player");
            character.AddComponent<TouchController>();
            Body<KillEnemy>("Sword", "Untagged", character);
            Make("ShurikenThrower", character).AddComponent<ShurikenManager>().shurikenPrefab = shuriken;
            Make("KunaiThrower", character).AddComponent<KunaiManager>().kunaiPrefab = kunai;
            if (name == "Shinobi")
                shinobi = character;
            else
                ronin = character;
        }
    }

    /// <summary>
    /// Fills in a shop powerup. The trailing numbers are price and cooldown pairs, one pair per
    /// level. For Shuriken, 0, 4, 300, 3, 1500, 2 gives levels priced 0, 300 and 1500, with
    /// cooldowns 4, 3 and 2.
    /// </summary>
    static ShopManager.BuyablePowerup Powerup(ShopManager.BuyablePowerup powerup, string name, int level, float duration, params float[] priceAndCooldown)
    {
        powerup.name = name;
        powerup.unlockedLevel = level;
        powerup.powerupDuration = duration;
        for (int i = 0; i < priceAndCooldown.Length; i += 2)
            powerup.levels.Add(new ShopManager.PowerupLevel { levelPrice = (int)priceAndCooldown[i], cooldownTime = priceAndCooldown[i + 1] });
        return powerup;
    }

    /// <summary>
    /// Builds the loader scene's managers and popup layer. The shop, stats and popup managers keep
    /// themselves across scene loads in their Awake methods.
    /// </summary>
    static void BuildLoader()
    {
        Make("AdManager").AddComponent<AdManager>();
        Make("StatsManager").AddComponent<StatsManager>();
        ShopManager shop = Make("ShopManager").AddComponent<ShopManager>();
        // Shinobi is unlocked for free, while Ronin costs 5000 and starts locked.
        shop.buyableCharacters.Add(new ShopManager.BuyableCharacter { name = "Shinobi", unlocked = true, prefab = shinobi, availablePowerups = PowerupNames.ToList() });
        shop.buyableCharacters.Add(new ShopManager.BuyableCharacter { name = "Ronin", price = 5000, prefab = ronin, availablePowerups = PowerupNames.ToList() });
        shop.buyablePowerups.Add(Powerup(new ShopManager.BuyablePowerup(), "Shuriken", 1, 0.5f, 0, 4, 300, 3, 1500, 2));
        shop.buyablePowerups.Add(Powerup(new ShopManager.BuyablePowerup(), "Meditation Pull", 1, 2f, 0, 8, 500, 7, 2000, 6));
        shop.buyablePowerups.Add(Powerup(new ShopManager.BuyablePowerup(), "Kunai Throw", 1, 0.5f, 0, 6, 400, 5, 1800, 4));
        // Sword Roll is a character powerup with a single level at unlocked level 0, so
        // CheckMaxedOut reports it as maxed from the start.
        shop.buyablePowerups.Add(Powerup(new ShopManager.CharacterPowerup(), "Sword Roll", 0, 1f, 0, 5));

        GameObject canvas = Make("PopupCanvas");
        PopupManager popups = canvas.AddComponent<PopupManager>();
        // The black backdrop and both popups start hidden, and PopupManager shows them when asked.
        popups.blackBackground = Picture("BlackBackground", canvas, 1f, false).gameObject;
        popups.popup = Make("Popup", canvas, false);
        popups.popupText = Label("PopupText", popups.popup);
        popups.yesButton = Button("Yes", popups.popup);
        popups.noButton = Button("No", popups.popup);
        popups.unlockPopup = Make("UnlockPopup", canvas, false);
        popups.unlockText = Label("UnlockText", popups.unlockPopup);
    }

    static void BuildGame()
    {
        // The game manager object carries the audio source and the wave spawner beside the
        // manager.
        GameObject managerObject = Make("GameManager", null, true, "GameManager");
        GameManager game = managerObject.AddComponent<GameManager>();
        managerObject.AddComponent<AudioSource>();
        managerObject.AddComponent<WaveSpawner>();
        // Reflection gives every public AudioClip field of GameManager a placeholder clip named
        // after the field, so no sound field is left empty.
        foreach (FieldInfo clip in typeof(GameManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            clip.SetValue(game, new AudioClip(clip.Name));
        game.CoinPrefab = coin;

        GameObject hudObject = Make("HUD");
        HUDCanvasManager hud = game.hudManager = hudObject.AddComponent<HUDCanvasManager>();
        game.distanceText = Label("Distance", hudObject);
        game.coinText = Label("CoinCounter", hudObject);
        game.hpUI = Label("HP", hudObject, "HP");
        game.hpFill = Picture("HPFill", hudObject);
        game.resumeTimerText = Label("ResumeTimer", hudObject, "", false);
        hud.SwordButton = Button("Sword", hudObject);
        hud.JumpButton = Button("Jump", hudObject, hud.Jump);
        Button("Pause", hudObject, game.PauseGame);
        // The hurt overlays start fully transparent. ResetSFXColor turns them opaque and fades
        // them back out.
        hud.hurtSFXImages = new[] { "HurtLeft", "HurtRight" }.Select(n => Picture(n, hudObject, 0f).gameObject).ToArray();
        foreach (GameObject hurt in hud.hurtSFXImages)
            hurt.AddComponent<ResetSFXColor>();
        foreach (string name in PowerupNames)
        {
            Button button = Button(name, hudObject);
            // Each powerup button gets a child fill image named after it, such as "Shuriken Fill".
            hud.powerupButtons.Add(new HUDCanvasManager.PowerupButton { powerupName = name, powerupButton = button, powerupFillIcon = Picture(name + " Fill", button.gameObject) });
        }

        GameObject comboObject = Make("Combo");
        ComboManager combo = game.comboManager = comboObject.AddComponent<ComboManager>();
        combo.streakTextAnimator = Make("StreakText", comboObject).AddComponent<Animator>();
        combo.killMessageTextAnimator = Make("KillMessageText", comboObject).AddComponent<Animator>();
        // Every public GameObject field of ComboManager whose name starts with "streak" gets a
        // hidden label. Substring(6) drops that prefix, so a field named streak10 would show 10.
        foreach (FieldInfo streak in typeof(ComboManager).GetFields().Where(f => f.Name.StartsWith("streak") && f.FieldType == typeof(GameObject)))
            streak.SetValue(combo, Label(streak.Name, comboObject, streak.Name.Substring(6), false).gameObject);
        combo.hits = Label("hits", comboObject, "HITS", false).gameObject;
        combo.hit = Label("hit", comboObject, "HIT", false).gameObject;
        combo.doubleKill = Label("doubleKill", comboObject, "DOUBLE KILL", false).gameObject;
        combo.streakMessages = new[] { "AWESOME", "UNSTOPPABLE", "LEGENDARY" }.Select(m => Label(m, comboObject, m, false).gameObject).ToArray();

        // The tutorial is built inactive, and TutorialManager.StartTutorial turns it on.
        GameObject tutorialObject = Make("Tutorial", null, false);
        TutorialManager tutorial = game.tutorialManager = tutorialObject.AddComponent<TutorialManager>();
        tutorial.steps = new[] { "TAP TO JUMP", "TAP THE SWORD TO SLASH", "TAP A POWERUP TO USE IT" }.Select((s, i) => Label("Step" + (i + 1), tutorialObject, s, false).gameObject).ToArray();
        tutorial.nextButton = Button("Next", tutorialObject);

        // The pause, save-me and end canvases are built hidden, for GameManager to switch on.
        game.pauseGameCanvas = Make("PauseCanvas", null, false);
        game.pauseMenuCoinText = Label("PauseCoins", game.pauseGameCanvas);
        Button("Resume", game.pauseGameCanvas, game.ResumeGame);
        Button("Home", game.pauseGameCanvas, game.MainMenu);

        game.saveMeGameCanvas = Make("SaveMeCanvas", null, false);
        game.SaveMeTimeFillBar = Picture("SaveMeTimer", game.saveMeGameCanvas, 1f);
        // The save-me timer bar starts empty, because Picture leaves the fill at its default of 1.
        game.SaveMeTimeFillBar.fillAmount = 0f;
        // The save-me buttons are stored as their Image components, so each button gets an Image.
        game.SaveMeButton = Button("SaveMeCoins", game.saveMeGameCanvas, game.SavePlayerWithCoin).gameObject.AddComponent<Image>();
        game.SaveMeWithVideoButton = Button("SaveMeVideo", game.saveMeGameCanvas, game.SavePlayerWithVideo).gameObject.AddComponent<Image>();

        GameObject end = game.endGameCanvas = Make("EndCanvas", null, false);
        game.endMenuCoinText = Label("EndCoins", end);
        game.distanceScore = Label("DistanceScore", end);
        game.coinScore = Label("CoinScore", end);
        game.totalScore = Label("TotalScore", end);
        game.multiplierText = Label("Multiplier", end, "1");
        game.killsText = Label("Kills", end);
        game.bestScoreText = Label("BestScore", end);
        Button("Retry", end, game.Retry);
        Button("EndHome", end, game.MainMenu);
        Button("Exit", end, game.ExitGame);

        // Gives the spawner its house templates, then adds a level trigger body at the scene root.
        DemoHouseSpawner spawner = Make("HouseSpawner").AddComponent<DemoHouseSpawner>();
        spawner.housePrefab = house;
        spawner.treehousePrefab = treeHouse;
        Body<LevelTrigger>("LevelTrigger");
    }
}
