/*
 * Each test drives the game end to end: it resets the shared engine state, seeds preferences,
 * starts the host and feeds it event lines separated by semicolons. It then checks printed console
 * text, the on-screen text that the show command prints, and live objects or fields. Console
 * capture begins at Play and keeps growing across later Then calls, so text checks and counts
 * cover the whole session since the last Play. Engine, Time and PlayerPrefs are static and shared,
 * so the assembly disables parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's game afresh and plays host events through the stand-in frame loop.
public class JobTests
{
    /// <summary>
    /// Replaced on every Play, so text from an earlier Play in the same test never leaks into later
    /// checks.
    /// </summary>
    StringWriter console;
    /// <summary>
    /// Whole captured text since the last Play, refreshed after each Then; checks on it are
    /// cumulative within one Play.
    /// </summary>
    string output = "";

    /// <summary>
    /// Read on every access, so after a scene reload it names the new instance rather than one
    /// captured earlier.
    /// </summary>
    static GameManager Game => GameManager.Instance;
    /// <summary>
    /// Looks the player up by tag on each access; throws a NullReferenceException if no live,
    /// active object carries the Player tag.
    /// </summary>
    static Player Player => GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();

    /// <summary>
    /// The before events run ahead of Host.Start, so preferences and connectivity set there are
    /// already in place when the game starts; the main events run after it.
    /// </summary>
    void Play(string events, string before = "")
    {
        Engine.Reset();
        Console.SetOut(console = new StringWriter());
        Then(before);
        Host.Start();
        Then(events);
    }

    /// <summary>
    /// Runs each part of the semicolon-separated list as one host line, in order; an empty string
    /// still yields one empty line.
    /// </summary>
    void Then(string events)
    {
        foreach (string line in events.Split(';'))
            Host.Run(line);
        output = console.ToString();
    }

    /// <summary>
    /// Measures the console length first and returns only what the show command adds, so earlier
    /// output cannot satisfy a screen check.
    /// </summary>
    string Show()
    {
        int start = console.ToString().Length;
        Host.Run("show");
        return console.ToString().Substring(start);
    }

    /// <summary>
    /// Counts occurrences by splitting: "a-b-a" split on "a" gives three parts, so the count is 2.
    /// </summary>
    int Count(string text) => output.Split(text).Length - 1;

    [Fact]
    public void AdManagerInitialisesOnceAndIsKeptAcrossScenes()
    {
        Play("wait 0.1");
        // A second, explicit Init call on top of the game's own; the message count below expects
        // only one initialisation across both calls and the scene change.
        AdManager.Instance.Init();
        Then("key X;key Escape;wait 0.1");
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
        Assert.True(AdManager.Instance);
        Assert.Equal(1, Count("Initialized the Pokkt framework!"));
    }

    [Fact]
    public void GameStartReadsSavesCachesAdsSpawnsAndStartsTutorial()
    {
        // The spawn line is checked as one block with newlines, so the two cache calls must come
        // first, in this order, and directly before the spawn.
        Play("key Escape", "pref TotalKillcount 7;pref Coins 40");
        Assert.Contains("Pokkt: cache SaveMeVid\nPokkt: cache AdVid\nSpawning character: Shinobi", output);
        Assert.Contains("Flurry: Load_level_ingame", output);
        Assert.Contains("Registered powerup button for Sword Roll", output);
        Assert.Equal(7, Game.totalKillCount);
        string screen = Show();
        Assert.Contains("Step1: \"TAP TO JUMP\"", screen);
        Assert.Contains("PauseCoins: \"40\"", screen);
    }

    [Fact]
    public void LockedCharacterFallsBackToShinobi()
    {
        Play("", "pref CharacterChosenName Ronin");
        Assert.Equal("Shinobi", Player.name);
    }

    [Fact]
    public void HudShowsHealthCoinsAndDistanceWithHeadStarts()
    {
        // The spawned coin is checked at 10, and one enemy touch is expected to leave three
        // quarters of full health, as the fill of 0.75 shows.
        Play("wait 1;spawn coin;touch Shinobi Coin;spawn enemy;touch Shinobi Enemy;wait 0.1", "pref UseHS 1;pref UseDHS 1");
        string screen = Show();
        Assert.Contains("HPFill fill=0.75", screen);
        Assert.Contains("CoinCounter: \"10\"", screen);
        Assert.InRange(int.Parse(Game.distanceText.text), 455, 458);
    }

    [Fact]
    public void TapJumpsAndSwordButtonAttacks()
    {
        Play("click Jump;click Sword");
        Assert.Contains("Flurry: Ingame_screen_tap\nAnimator Shinobi: Jump", output);
        Assert.Contains("Animator Shinobi: Attack\nSound: plays normalSlashClip", output);
    }

    [Fact]
    public void TapsAreRefusedWhilePausedMeditatingOrDead()
    {
        // Each prefix is expected to put the game in a state, paused, meditating or dead as the
        // test name gives them, in which the jump and shuriken taps leave no trace in the output.
        foreach (string refusing in new[] { "key Escape", "click Meditation Pull", "key X" })
        {
            Play(refusing + ";click Jump;click Shuriken");
            Assert.DoesNotContain("Animator Shinobi: Jump", output);
            Assert.DoesNotContain("shurikenClip", output);
        }
    }

    [Fact]
    public void PowerupsThrowRollPullAndShowOnlyWhenOwned()
    {
        Play("wait 0.1;spawn coin;click Shuriken;click Sword Roll;click Kunai Throw;wait 0.5;click Meditation Pull");
        // Assert.Single with a predicate fails on zero or on two or more matches, so exactly one
        // live Shuriken with a KillEnemy script must exist.
        Assert.Single(Engine.Live(), g => g.name == "Shuriken" && g.GetComponent<KillEnemy>() != null);
        Assert.Equal(3, Engine.Live().Count(g => g.name == "Kunai"));
        Assert.Contains("Animator Shinobi: Sword Roll\nSound: plays glowSlashClip", output);
        Assert.Contains("Sound: plays glowSpecialAttackClip", output);
        Assert.Equal(10, Player.coinsCollected);
        Assert.True(Game.isMeditating);
        Then("wait 2.1");
        Assert.False(Game.isMeditating);

        ((ShopManager.BuyablePowerup)ShopManager.GetBoughtItem("Kunai Throw")).unlockedLevel = 0;
        Game.hudManager.CheckAndActivateButtons();
        string screen = Show();
        Assert.DoesNotContain("Kunai Throw [button]", screen);
        Assert.Contains("Sword Roll [button]", screen);
    }

    [Fact]
    public void UsedPowerupWaitsForCooldownPlusDurationAndPauseFreezesIt()
    {
        Play("click Shuriken;wait 2;click Shuriken");
        Image fill = Game.hudManager.powerupButtons[0].powerupFillIcon;
        Assert.Equal(1, Count("shurikenClip"));
        Assert.InRange(fill.fillAmount, 0.45f, 0.55f);
        // Pausing sets timeScale to 0, and the frame loop adds seconds times timeScale to
        // Time.time, so the three paused seconds add nothing and the fill is expected unchanged.
        Then("key Escape;wait 3;key Escape");
        Assert.InRange(fill.fillAmount, 0.45f, 0.55f);
        Then("wait 1.6;click Shuriken");
        // The count covers the whole session since Play, so 2 means exactly one more shuriken
        // throw after the cooldown.
        Assert.Equal(2, Count("shurikenClip"));
    }

    [Fact]
    public void SwordKillsEnemyAndCountsIt()
    {
        Play("wait 1;spawn enemy;touch Sword Enemy");
        Assert.Equal(1, Game.killCount);
        Assert.Equal(1, StatsManager.Instance.kills);
        Assert.DoesNotContain(Engine.Live(), g => g.name == "Enemy");
        Assert.Contains("hit: \"HIT\"", Show());
    }

    [Fact]
    public void StreakShowsTensUnitsMessagesAndDoubleKill()
    {
        Play("wait 1");
        for (int i = 0; i < 10; i++)
            Then("spawn enemy;touch Sword Enemy;wait 0.5");
        string screen = Show();
        Assert.Contains("streak10: \"10\"", screen);
        Assert.DoesNotContain("streak9", screen);
        Assert.True(Game.comboManager.activeKillMsg.activeSelf);
        Then("spawn enemy;touch Sword Enemy");
        screen = Show();
        Assert.Contains("streak1: \"1\"", screen);
        Assert.Contains("streak10: \"10\"", screen);
        Assert.DoesNotContain("hit:", screen);
        Then("spawn enemy;touch Sword Enemy");
        Assert.Contains("doubleKill: \"DOUBLE KILL\"", Show());
        // Coins are asserted at 5 after the kill sequence, with no coin spawned in this test.
        Assert.Equal(5, Player.coinsCollected);
    }

    [Fact]
    public void BarrelBreaksOnceAndRearmsAfterThreeSeconds()
    {
        Play("wait 0.1;spawn barrel;touch Sword Barrel;touch Sword Barrel");
        Assert.Equal(1, Count("barrelBreakClip"));
        Assert.Contains("Animator Barrel: Destroy = True", output);
        // The second touch before the wait must not break the barrel again; only after more than
        // three seconds does a third touch play the break clip a second time.
        Then("wait 3.1;touch Sword Barrel");
        Assert.Equal(2, Count("barrelBreakClip"));
    }

    [Fact]
    public void CoinIsCollectedAndUnlockPopupsShow()
    {
        Play("", "pref Coins 1480");
        // A 25-coin pickup placed at the player, on top of a starting balance of 1480.
        Game.SpawnCoin(Player.transform, 25);
        Then("touch Shinobi Coin");
        Assert.Equal(25, Player.coinsCollected);
        Assert.Contains("Sound: plays coinClip", output);
        Assert.Contains("UnlockText: \"POWERUP UNLOCKED\"", Show());
        Then("wait 2.1");
        Assert.DoesNotContain("UnlockText", Show());

        // A fresh Play with 4995 coins, where one 10-coin pickup is expected to bring up the
        // character unlock text.
        Play("spawn coin;touch Shinobi Coin", "pref Coins 4995");
        Assert.Contains("UnlockText: \"CHARACTER UNLOCKED\"", Show());
    }

    [Fact]
    public void EnemyHurtsPlayerResetsStreakAndKillsAtZero()
    {
        Play("wait 1;spawn enemy;touch Sword Enemy;spawn enemy;touch Shinobi Enemy");
        Assert.Equal(0, Game.comboManager.killStreak);
        Assert.Equal(75, Player.GetPlayerHealth());
        Assert.Contains("Sound: plays hurtClip", output);
        Assert.InRange(Game.hudManager.hurtSFXImages[0].GetComponent<Image>().color.a, 0.9f, 1f);
        Then("wait 1;touch Shinobi Enemy;touch Shinobi Enemy;touch Shinobi Enemy");
        Assert.True(Game.isDead);
        Assert.Contains("Sound: plays deathClip", output);
    }

    [Fact]
    public void PauseShowsBalanceAndResumeCountsDownInvincible()
    {
        Play("key Escape", "pref CompletedTutorial 1;pref Coins 40");
        Assert.Contains("PauseCoins: \"40\"", Show());
        Assert.Equal(0f, Time.timeScale);
        Then("click Resume;wait 1.5;spawn enemy;touch Shinobi Enemy");
        Assert.Contains("ResumeTimer: \"2\"", Show());
        Assert.Equal(100, Player.GetPlayerHealth());
        Then("wait 2");
        Assert.DoesNotContain("ResumeTimer", Show());

        foreach (string loss in new[] { "focus false", "pause true" })
        {
            Play(loss);
            Assert.True(Game.isPaused);
        }

        Play("key Escape;key Escape;spawn enemy;touch Shinobi Enemy");
        Assert.DoesNotContain("ResumeTimer", Show());
        Assert.Equal(75, Player.GetPlayerHealth());
    }

    [Fact]
    public void GameOverScoresOffersSaveThenShowsEnd()
    {
        // Starting values: a best score of 10000 and 990 coins, so the 10-coin pickup gives the
        // 1000 checked as EndCoins.
        Play("wait 1;spawn coin;touch Shinobi Coin;key X;wait 0.5", "pref UseSR 1;pref BestScore 10000;pref Coins 990");
        Assert.Contains("Flurry: Level_completed", output);
        string screen = Show();
        Assert.Contains("SaveMeCoins [button] fill=1.00 alpha=1.00", screen);
        Assert.Contains("SaveMeVideo [button] fill=1.00 alpha=1.00", screen);
        Then("wait 5");
        screen = Show();
        int distance = int.Parse(Game.distanceText.text);
        // The expected total is rebuilt from the distance shown on screen: with 500 metres it is
        // (500 * 2 + 10) * 3 = 3030, the 3 matching the Multiplier line checked next.
        Assert.Contains("TotalScore: \"" + (distance * 2 + 10) * 3 + "\"", screen);
        Assert.Contains("Multiplier: \"3\"\n  Kills: \"0\"\n  BestScore: \"10000\"", screen);
        Assert.Contains("EndCoins: \"1000\"", screen);
        Assert.Contains("Sound: plays gameEndClip", output);

        // Offline, both save buttons are expected at full fill but half alpha.
        Play("offline;key X;wait 0.5");
        screen = Show();
        Assert.Contains("SaveMeCoins [button] fill=1.00 alpha=0.50", screen);
        Assert.Contains("SaveMeVideo [button] fill=1.00 alpha=0.50", screen);
    }

    [Fact]
    public void SaveWithThousandCoinsRevivesOtherwiseRefuses()
    {
        // Starts with 1000 saved coins and collects a 10-coin pickup; the save is expected to
        // leave 10 in PlayerPrefs, the counter at 0 and a three-second resume countdown.
        Play("spawn coin;touch Shinobi Coin;key X;click SaveMeCoins;wait 0.1", "pref Coins 1000;pref CompletedTutorial 1");
        Assert.False(Game.isDead);
        Assert.Equal(10, PlayerPrefs.GetInt("Coins"));
        string screen = Show();
        Assert.Contains("CoinCounter: \"0\"", screen);
        Assert.Contains("ResumeTimer: \"3\"", screen);
        Assert.DoesNotContain("SaveMeCanvas", screen);

        Play("key X;click SaveMeCoins", "pref Coins 999");
        Assert.Contains("Not enough coins!", output);
        Assert.True(Game.isDead);
    }

    [Fact]
    public void SaveWithVideoRevivesOnlineOnly()
    {
        Play("key X;click SaveMeVideo");
        Assert.Contains("Ad displayed: SaveMeVid\nFlurry: Btn_save_me_video\nAd completed: SaveMeVid", output);
        Assert.False(Game.isDead);

        Play("offline;key X;click SaveMeVideo");
        Assert.DoesNotContain("Pokkt: show", output);
        Assert.True(Game.isDead);

        // The game starts offline and goes online only afterwards; the expected result is a
        // failed-ad message, then the end canvas once 5.5 seconds pass.
        Play("online;key X;click SaveMeVideo;wait 5.5", "offline");
        Assert.Contains("Ad failed to show: SaveMeVid", output);
        Assert.Contains("EndCanvas", Show());
    }

    [Fact]
    public void RetryStartsAFreshGameSceneAndUnloadsTheOld()
    {
        Play("wait 1;key X;wait 5.5", "pref UseHS 1");
        GameManager old = Game;
        Then("click Retry;wait 0.5");
        Assert.Contains("Flurry: Btn_retry", output);
        // The bool conversion is false only for a destroyed or null object, so the old GameManager
        // must be destroyed when its scene unloads.
        Assert.False(old);
        Assert.True(Game.gameStarted);
        Assert.Equal(0, PlayerPrefs.GetInt("UseHS"));
        Assert.Single(Engine.Live(), g => g.tag == "Player");
        Assert.DoesNotContain("BlackBackground", Show());
        Then("key X;click SaveMeVideo");
        // One completion in the whole output since Play means the reloaded scene still shows the
        // save video exactly once.
        Assert.Equal(1, Count("Ad completed: SaveMeVid"));
    }

    [Fact]
    public void HomeAsksWhileAliveThenLoadsMainMenuAndExitQuits()
    {
        Play("key Escape;click Home");
        Assert.Contains("PopupText: \"DO YOU WANT TO EXIT?\"", Show());
        Then("click Yes;wait 0.1");
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("BlackBackground", Show());

        Play("key X;wait 5.5;click Exit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void EveryThirdExitShowsAnAdWhenOnline()
    {
        // The test name gives every third exit an ad: with two earlier exits stored this exit is
        // the third and shows one, with one it is the second and shows none.
        Play("key X;key Escape", "pref ExitedTimes 1");
        Assert.DoesNotContain("Pokkt: show AdVid", output);
        Play("key X;key Escape", "pref ExitedTimes 2");
        Assert.Contains("Pokkt: show AdVid", output);
        Assert.True(Game.isDead);
        Play("offline;key X;key Escape", "pref ExitedTimes 2");
        Assert.DoesNotContain("Pokkt: show AdVid", output);
    }

    [Fact]
    public void TutorialStepsAdvanceAndCompletionIsSaved()
    {
        Play("click Next;click Next");
        Assert.Contains("Step3", Show());
        Then("click Next");
        Assert.False(Game.tutorialManager.tutorialRunning);
        Assert.Equal(1, PlayerPrefs.GetInt("CompletedTutorial"));
    }

    [Fact]
    public void HousesSpawnAheadOfThePlayer()
    {
        Play("wait 2.1");
        Transform house = Engine.Live().Single(g => g.name == "House").transform;
        // Exact float equality, so the house's height must come out as exactly this
        // single-precision value.
        Assert.Equal(5.2f, house.position.y);
        Assert.InRange(house.position.x - Player.transform.position.x, 14f, 20f);
        Then("wait 4");
        Assert.Equal(2.8f, Engine.Live().Single(g => g.name == "TreeHouse").transform.position.y);

        Play("wait 3;key X;wait 5.5;click Retry;wait 2.1");
        house = Engine.Live().Single(g => g.name == "House").transform;
        Assert.InRange(house.position.x - Player.transform.position.x, 14f, 20f);
    }

    [Fact]
    public void LevelTriggerFindsTheWaveSpawner()
    {
        Play("");
        LevelTrigger trigger = Engine.Live().Single(g => g.name == "LevelTrigger").GetComponent<LevelTrigger>();
        // Reads the private waveSpawner field by reflection; GetField returns null if the field is
        // renamed, and the GetValue call then throws.
        object found = typeof(LevelTrigger).GetField("waveSpawner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trigger);
        Assert.Same(Game.GetComponent<WaveSpawner>(), found);
    }

    [Fact]
    public void EachPlayMethodPlaysItsClip()
    {
        Play("");
        // Calls every public GameManager method whose name starts with Play, other than
        // PlayInGameLoop, with no arguments; one that takes parameters would make Invoke throw.
        foreach (MethodInfo play in typeof(GameManager).GetMethods().Where(m => m.Name.StartsWith("Play") && m.Name != "PlayInGameLoop"))
            play.Invoke(Game, null);
        output = console.ToString();
        // Expects each public AudioClip field other than inGameClip to have been played under a
        // clip name equal to the field's name.
        foreach (FieldInfo clip in typeof(GameManager).GetFields().Where(f => f.FieldType == typeof(AudioClip) && f.Name != "inGameClip"))
            Assert.Contains("Sound: plays " + clip.Name, output);
        // The in-game clip must be played and then set to loop, on consecutive lines.
        Assert.Contains("Sound: plays inGameClip\nSound: loops inGameClip", output);
    }
}
