/*
 * Runs one play session: it spawns the chosen character, and each physics step it tracks health,
 * coins and distance. It also drives the pause, save-me, game-over, retry and main-menu flows and
 * plays every sound through one AudioSource. StartGame must run first, because it sets the player
 * reference and gameStarted that the update loops, scoring and HUD read. Coin totals are shared
 * state: FixedUpdate, SetScoreTexts, CheckCanAffordRightNow and EndGameCoroutine all compute the
 * wallet as initialBalance + pauseMenuCoinsSubtract + (run coins − ingameCounterSubtract).
 * Video-ad handlers subscribed in OnStart call back through the static Instance to revive the
 * player or cancel a save, and OnDestroy removes them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Analytics;
using Pokkt;
using VideoAd = Pokkt.PokktAds.VideoAd;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at the manager whose Awake ran most recently; other scripts,
    /// such as the HUD, reach the session through it.
    /// </summary>
    public static GameManager Instance = null;

    public ComboManager comboManager;
    public TutorialManager tutorialManager;
    public HUDCanvasManager hudManager;
    public GameObject CoinPrefab;

    public bool isMeditating = false;
    public bool isPaused = false;
    public bool isResuming = false;
    public bool isDead = false;
    public bool savePlayer = false;

    public GameObject pauseGameCanvas;
    public GameObject saveMeGameCanvas;
    public GameObject endGameCanvas;

    /// <summary>
    /// Maps each shop item name to the highest level already found affordable this run (1 or 0 for
    /// characters), so each unlock popup appears only once per level.
    /// </summary>
    Dictionary<string, int> maxBuyableUnlocked = new Dictionary<string, int>();

    public Text distanceText;
    public Text coinText;
    public Text hpUI;
    public Image hpFill;

    public Text pauseMenuCoinText;
    public Text endMenuCoinText;
    public Text resumeTimerText;

    public Text distanceScore;
    public Text coinScore;
    public Text totalScore;
    public Text multiplierText;
    public Text killsText;
    public Text bestScoreText;

    public Image SaveMeTimeFillBar;
    public Image SaveMeButton;
    public Image SaveMeWithVideoButton;

    public int HeadStartDistance = 150;
    public int DoubleHeadStartDistance = 300;
    public int gameStartTimeout = 5;

    public float ElapsedTime
    {
        get
        {
            // Whole minutes since the scene loaded, for analytics; for example, 150 seconds gives
            // 2.
            return Mathf.Floor(Time.timeSinceLevelLoad / 60.0f);
        }
    }

    public AudioClip normalSlashClip;
    public AudioClip shurikenClip;
    public AudioClip hurtClip;
    public AudioClip deathClip;
    public AudioClip glowSlashClip;
    public AudioClip glowSpecialAttackClip;
    public AudioClip inGameClip;
    public AudioClip tapClip;
    public AudioClip coinClip;
    public AudioClip gameEndClip;

    public AudioClip barrelBreakClip;
    public AudioClip arrowShootClip;
    public AudioClip disappearClip;

    public AudioClip flatHatAttackClip;
    public AudioClip flatDisappearClip;

    AudioSource audio;

    [SerializeField]
    internal GameObject playerReference;
    /// <summary>
    /// Floored spawn x-coordinate, used as the zero point for distanceTravelled.
    /// </summary>
    int startPosition;

    bool showedUnlockedPowerup = false;

    public int distanceTravelled = 0;
    [SerializeField]
    public int killCount = 0;
    int initialTotalKillCount = 0;
    public int totalKillCount
    {
        get
        {
            // Lifetime kills: the stored total read in OnStart plus this run's kills;
            // SetScoreTexts writes it back.
            return initialTotalKillCount + killCount;
        }
    }
    
    /// <summary>
    /// Wallet balance when the run started; CoinManager is overwritten from the ledger in
    /// SetScoreTexts rather than updated incrementally.
    /// </summary>
    int initialBalance;
    /// <summary>
    /// Coins spent on a coin revive that FixedUpdate has not yet taken out of the run's coins; it
    /// is reset to 0 every physics step.
    /// </summary>
    int saveMeTotal = 0;
    /// <summary>
    /// Goes negative when a revive cost more than the coins collected this run, so the shortfall
    /// comes out of the starting balance.
    /// </summary>
    int pauseMenuCoinsSubtract = 0;
    /// <summary>
    /// Amount taken off the player's collected coins so the HUD shows coins net of revive spending.
    /// </summary>
    int ingameCounterSubtract = 0;

    public bool tutorialTestMode = false;
    public bool gameStarted = false;

	#region initialization

    void Awake()
    {
        Instance = this;
    }

    // This game's ad handlers, released when its scene is unloaded so that they don't pile up.
    System.Action<string, bool> adCompleted, adSkipped, adDisplayed;
    System.Action<string, bool, string> adFailed;

    void OnDestroy()
    {
        VideoAd.AdCompletedEvent -= adCompleted;
        VideoAd.AdFailedToShowEvent -= adFailed;
        VideoAd.AdSkippedEvent -= adSkipped;
        VideoAd.AdDisplayedEvent -= adDisplayed;
    }

    /// <summary>
    /// Set by RetryPreload once the preload reaches 0.9; Update then lets the preloaded scene
    /// activate.
    /// </summary>
    bool restartReady = false;
    bool restart = false;

    public void StartGame()
    {
        // OnStart runs before the broadcast so that the player exists when receivers such as the
        // HUD handle OnGameStart.
        OnStart();

        GameObject[] gameList = FindObjectsOfType<GameObject>();
        foreach (GameObject gameObject in gameList)
        {
            // Every GameObject in the scene gets OnGameStart; DontRequireReceiver keeps objects
            // without that method from raising errors.
            gameObject.SendMessage("OnGameStart", SendMessageOptions.DontRequireReceiver);
        }

        gameStarted = true;
    }

    void OnStart()
    {
		Time.timeScale = 1.0f;
        killCount = 0;

        // PlayerPrefs returns 0 for a missing key, so a first run starts from zero kills.
        initialTotalKillCount = PlayerPrefs.GetInt("TotalKillcount");
        initialBalance = CoinManager.GetCurrentBalance();
        VideoAd.CacheRewarded("SaveMeVid");
        VideoAd.CacheNonRewarded("AdVid");

        playerReference = SpawnCharacter();

        startPosition = (int)Mathf.Floor(playerReference.transform.position.x);

        audio = GetComponent<AudioSource>();

        // Each handler is stored in a field so OnDestroy can remove these exact delegates. Only
        // completion of the SaveMeVid placement revives the player, while a failure or skip on any
        // placement cancels a pending save.
        VideoAd.AdCompletedEvent += adCompleted = (screenName, arg2) => {
            if (screenName == "SaveMeVid")
            {
                Debug.Log ("Ad completed: " + screenName);
                Instance.SaveMe ();
            }
		};
        VideoAd.AdFailedToShowEvent += adFailed = (screenName, arg2, arg3) => {
            Debug.Log ("Ad failed to show: " + screenName);
            Instance.OnSaveMeAdFail();
        };
        VideoAd.AdSkippedEvent += adSkipped = (screenName, arg2) => {
            Debug.Log ("Ad skipped: " + screenName);
            Instance.OnSaveMeAdFail();
        };
        VideoAd.AdDisplayedEvent += adDisplayed = (screenName, arg2) => {
            if (screenName == "SaveMeVid")
            {
                Debug.Log("Ad displayed: " + screenName);
                Instance.OnSaveMeAd();
            }
        };

        Flurry.Instance.LogEvent("Load_level_ingame");

        // A missing CompletedTutorial key reads as 0, so new players get the tutorial.
        if(tutorialTestMode || PlayerPrefs.GetInt("CompletedTutorial") == 0)
        {
            tutorialManager.StartTutorial();
        }

        // The initial pass records what is already affordable without showing popups, so only
        // coins collected later announce unlocks.
        CheckPowerupUnlocks(true);
    }

    public GameObject SpawnCharacter()
    {
        Debug.Log("Spawning character: " + PlayerPrefs.GetString("CharacterChosenName"));
        Vector3 position = new Vector3(4.0f, 3.0f, 0.0f);
        ShopManager.BuyableCharacter info = ShopManager.GetBoughtItem(PlayerPrefs.GetString("CharacterChosenName")) as ShopManager.BuyableCharacter;
        // Falls back to the Shinobi character when the chosen one is not unlocked; the spawn point
        // is always (4, 3, 0).
        if (!info.unlocked)
            info = ShopManager.GetBoughtItem("Shinobi") as ShopManager.BuyableCharacter;
        return Instantiate(info.prefab, position, Quaternion.identity);
    }

    #endregion

    #region updates

    void FixedUpdate()
    {
        if (gameStarted)
        {
            // Treats health as 0–100 and maps it to the 0–1 fill; for example, 75 gives 0.75.
            hpFill.fillAmount = (playerReference.GetComponent<Player>().GetPlayerHealth() / 100f);

            int coinCounter = playerReference.GetComponent<Player>().coinsCollected;
            // Reconciles a coin revive against this run's coins. Example: 400 coins collected,
            // ingameCounterSubtract 0, saveMeTotal 1000; 400 < 1000, so pauseMenuCoinsSubtract
            // drops by 600 and ingameCounterSubtract rises to 400. The HUD then shows 0 and the
            // wallet is initial − 600. With 1500 coins collected instead, ingameCounterSubtract
            // rises by 1000 and the HUD shows 500.
            if (saveMeTotal > 0)
            {
                if ((coinCounter - ingameCounterSubtract) < saveMeTotal)
                {
                    pauseMenuCoinsSubtract -= saveMeTotal - (coinCounter - ingameCounterSubtract);
                    ingameCounterSubtract += (coinCounter - ingameCounterSubtract);
                }
                else
                {
                    ingameCounterSubtract += saveMeTotal;
                }
            }
            saveMeTotal = 0;
            coinText.text = string.Empty + (coinCounter - ingameCounterSubtract);

            CalculateDistanceTravelled();
        }
    }

    void Update()
    {
        if(restartReady)
        {
            // Lets the scene held back in RetryPreload activate, which completes the operation
            // that coroutine is waiting on.
            restartOperation.allowSceneActivation = true;
        }

        // Editor-only shortcut: X kills the player.
        if (Application.isEditor && gameStarted && Input.GetKeyDown(KeyCode.X))
        {
            playerReference.GetComponent<Player>().KillPlayer();
        }

        // Escape (the Android back button) goes home when dead and otherwise toggles pause.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			if(isDead)
				MainMenu();
            else if (isPaused)
            {
                ResumeGame();
            }
            else
            {
                PauseGame();
            }
            Analytics.Flurry.Instance.LogEvent("Btn_back");
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus pauses the game; PauseGame ignores the call if already paused, dead or
        // resuming.
        if(!hasFocus)
        {
            PauseGame();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            PauseGame();
        }
    }

    public void CalculateDistanceTravelled()
    {
        // Distance is the floored x offset from the spawn point plus any head-start bonuses.
        // Example: x moved 120.7 with both UseHS and UseDHS set gives 120 + 150 + 300 = 570.
        distanceTravelled = (int)Mathf.Floor(playerReference.transform.position.x - startPosition);
        if (PlayerPrefs.GetInt("UseHS") == 1)
        {
            distanceTravelled += HeadStartDistance;
        }
        if (PlayerPrefs.GetInt("UseDHS") == 1)
        {
            distanceTravelled += DoubleHeadStartDistance;
        }

        distanceText.text = distanceTravelled.ToString();
    }

    public void SpawnCoin(Transform t, int val)
    {
        // The spawned coin is placed at t's current position and carries val as its worth.
        GameObject coin = Instantiate(CoinPrefab);
        coin.transform.position = t.position;
        coin.GetComponent<Coin>().coinValue = val;
    }

    #endregion

    #region game status, controls and utilities

    public void SetScoreTexts()
    {
        // Displayed distance is doubled. Total = 2 × distance + coins, tripled when UseSR is 1;
        // for example, distance 570 and 40 coins give 1180, or 3540 with the multiplier.
        distanceScore.text = (distanceTravelled * 2).ToString() + " MTS";
        coinScore.text = playerReference.GetComponent<Player>().coinsCollected.ToString();
        int totalScoreInt = distanceTravelled * 2 + playerReference.GetComponent<Player>().coinsCollected;

        if (PlayerPrefs.GetInt("UseSR") == 1)
        {
            totalScoreInt *= 3;
            multiplierText.text = 3.ToString();
        }

        totalScore.text = totalScoreInt.ToString();

        killsText.text = killCount.ToString();

        // The best score only ever increases.
        if (PlayerPrefs.GetInt("BestScore") < totalScoreInt)
        {
            PlayerPrefs.SetInt("BestScore", totalScoreInt);
            bestScoreText.text = PlayerPrefs.GetInt("BestScore").ToString();
        }
        else
        {
            bestScoreText.text = PlayerPrefs.GetInt("BestScore").ToString();
        }
        
		PlayerPrefs.SetInt("TotalKillcount", totalKillCount);
        // Writes the ledger result as the new wallet. This replaces whatever CoinManager held,
        // including the 1000 subtracted by SavePlayerWithCoin, which the ledger already accounts
        // for.
        CoinManager.SetBalance(initialBalance + pauseMenuCoinsSubtract + (playerReference.GetComponent<Player>().coinsCollected - ingameCounterSubtract));
    }

    public void PauseGame()
    {
        // Ignores the request during the resume countdown, when already paused, or after death.
        if (isResuming || isPaused || isDead)
        {
            return;
        }

        isPaused = true;

        Analytics.Flurry.Instance.LogEvent("Btn_pause");

        if (isPaused)
        {
            ShowPauseCanvas();
            // Zero timeScale freezes scaled time, which is why ResumeCoroutine counts down with
            // real-time waits.
            Time.timeScale = 0.0f;
            Debug.Log("Game Paused");
        }
        else
        {
            ShowPauseCanvas();
            Time.timeScale = 1.0f;
        }
    }

    public void ResumeGame()
    {
        // Ignores the request unless paused, alive and not already counting down.
        if (isResuming || !isPaused || isDead)
        {
            return;
        }

        isPaused = false;
        Analytics.Flurry.Instance.LogEvent("Btn_resume");

        if (isPaused)
        {
            ShowPauseCanvas();
            Time.timeScale = 0.0f;
            Debug.Log("Game Paused");
        }
        else
        {
            // With isPaused false, ShowPauseCanvas hides the menu and starts ResumeCoroutine,
            // which blocks further pause or resume calls until it finishes.
            ShowPauseCanvas();
            Time.timeScale = 1.0f;
        }
    }
		
    public void Retry()
    {
        // Clears the head-start and score-multiplier flags so the next run does not inherit them.
        PlayerPrefs.SetInt("UseHS", 0);
        PlayerPrefs.SetInt("UseDHS", 0);
        PlayerPrefs.SetInt("UseSR", 0);

        Analytics.Flurry.Instance.LogEvent("Btn_retry", new Dictionary<string, string> {
            { "time_elapsed", ElapsedTime.ToString() },
            { "coins_collected", coinScore.text },
            { "distance_covered", distanceTravelled.ToString() },
            { "no_of_kills", killCount.ToString() },
        });

        StartCoroutine(RetryPreload());
    }

    AsyncOperation restartOperation;
    IEnumerator RetryPreload()
    {
        Scene currScene = SceneManager.GetActiveScene();
            // Loads build index 2 additively with activation held back; Unity stops such a load at
            // progress 0.9, which is why 0.9 marks it as ready.
            restartOperation = SceneManager.LoadSceneAsync(2, LoadSceneMode.Additive);
            restartOperation.allowSceneActivation = false;

            while (restartOperation.progress < 1f && !restartReady)
            {
                Debug.Log("Loading progress: " + restartOperation.progress);
                if (restartOperation.progress >= 0.9f)
                {
                    restartReady = true;
                }

                yield return null;
            }

            yield return restartOperation;
            Debug.Log("Game scene loaded!");

            yield return restart;

            // Behind a black screen, unloads the old scene and then starts the game on Instance.
            // By then Instance is the newly activated scene's manager, because its Awake ran last.
            PopupManager.ShowBlackBackground(()=>{
                AsyncOperation op = SceneManager.UnloadSceneAsync(currScene);
                op.completed += (obj) => {
                    Instance.StartGame();
                    PopupManager.HideBlackBackground();
                };
            });

        yield return null;
    }

    public void MainMenu()
    {
        // Freezes time immediately; ActivateMainMenu restores it once the menu scene is active.
        Time.timeScale = 0f;
        if (isDead)
        {
            Analytics.Flurry.Instance.LogEvent("Btn_home");
			int exitedTimes = PlayerPrefs.GetInt ("ExitedTimes");
            exitedTimes += 1;
            PlayerPrefs.SetInt("ExitedTimes", exitedTimes);
            // Every third exit with internet available shows a non-rewarded ad; for example, at
            // counts 3, 6 and 9.
            if (exitedTimes % 3 == 0 && StatsManager.isInternetAvailable)
            {
                VideoAd.ShowNonRewarded("AdVid");
            }

            PopupManager.ShowBlackBackground(()=>{
                ActivateMainMenu();
            });
        }
        else
        {
            // While alive, the exit steps run only if the player confirms the popup.
            PopupManager.ShowPopup("DO YOU WANT TO EXIT?", true, (exit)=>{
                if(exit)
                {
                    Analytics.Flurry.Instance.LogEvent("Btn_home");
			        int exitedTimes = PlayerPrefs.GetInt ("ExitedTimes", 0);
                    exitedTimes += 1;
                    PlayerPrefs.SetInt("ExitedTimes", exitedTimes);
                    if (exitedTimes % 3 == 0 && StatsManager.isInternetAvailable)
                    {
                        VideoAd.ShowNonRewarded("AdVid");
                    }
                    PopupManager.ShowBlackBackground(()=>{
                        ActivateMainMenu();
                    });
                }
            });
        }
    }

    void ActivateMainMenu()
    {
        // Loads build index 1; the handler unsubscribes itself when a scene named "Main Menu"
        // becomes active, which is why it is first declared as a local.
        SceneManager.LoadSceneAsync(1);
        UnityEngine.Events.UnityAction<Scene, Scene> onSceneChanged = null;
        SceneManager.activeSceneChanged += onSceneChanged = (previousScene, activeScene) => {
            if (activeScene.name == "Main Menu")
            {
                SceneManager.activeSceneChanged -= onSceneChanged;
                Time.timeScale = 1f;
                PopupManager.HideBlackBackground();
            }
        };
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void GameOver()
    {
        Flurry.Instance.LogEvent("Level_completed", new Dictionary<string, string> {
            { "time_elapsed", ElapsedTime.ToString() },
            { "coins_collected", playerReference.GetComponent<Player>().coinsCollected.ToString() },
            { "distance_covered", distanceTravelled.ToString() },
            { "no_of_kills", killCount.ToString() },
        });

        // Marks the run dead and clears any pending video save. SetScoreTexts then saves the best
        // score, kill total and wallet before the save-me window opens.
        isDead = true;
        savePlayer = false;

        SetScoreTexts();
        StartCoroutine(EndGameCoroutine());
    }

    public void SavePlayerWithCoin()
    {
        // A revive costs 1000 coins; saveMeTotal lets the next FixedUpdate take the cost out of
        // this run's coins first.
        if(CoinManager.HasEnoughCoins(1000))
        {
            saveMeTotal += 1000;
            CoinManager.SubtractCoins(1000);
            SaveMe();

            Flurry.Instance.LogEvent("Btn_save_me_coins");
        }
        else
        {
            Debug.Log("Not enough coins!");
        }
    }

    public void SavePlayerWithVideo()
    {
		if (StatsManager.isInternetAvailable)
        {
            // Setting savePlayer holds the save-me countdown while the ad plays; the ad events
            // then call SaveMe or OnSaveMeAdFail.
            savePlayer = true;
            VideoAd.ShowRewarded("SaveMeVid");
        }
    }

    public void SaveMe()
    {
        saveMeGameCanvas.SetActive (false);
        savePlayer = false;
        // Clearing isDead makes EndGameCoroutine exit on its next step; ResumeCoroutine provides
        // the countdown and invincibility, and both ads are re-cached for later use.
        isDead = false;
        Time.timeScale = 1.0f;

        StartCoroutine(ResumeCoroutine());

        playerReference.GetComponent<Player> ().RevivePlayer ();
        VideoAd.CacheRewarded("SaveMeVid");
        VideoAd.CacheNonRewarded("AdVid");
    }

    public void OnSaveMeAdFail()
    {
        // Clearing savePlayer lets the held save-me countdown continue.
        savePlayer = false;
        VideoAd.CacheRewarded("SaveMeVid");
        VideoAd.CacheNonRewarded("AdVid");
    }

    void OnSaveMeAd()
    {
        // Freezes the game while the save-me ad is on screen.
        Time.timeScale = 0f;
        Flurry.Instance.LogEvent("Btn_save_me_video");
    }

    public GameManager()
    {
    }

    internal void OnCoinCollected()
    {
        CheckPowerupUnlocks(false);
    }

    void CheckPowerupUnlocks(bool initialCheck)
    {
        foreach(ShopManager.BuyablePowerup powerup in ShopManager.instance.buyablePowerups)
        {
            ShopManager.BuyablePowerup bought = ShopManager.GetBoughtItem(powerup.name) as ShopManager.BuyablePowerup;

            if (!maxBuyableUnlocked.ContainsKey(bought.name))
                maxBuyableUnlocked.Add(bought.name, bought.unlockedLevel);

            // Example: unlockedLevel 1, a level-2 price of 500 and a ledger of 520 record level 2
            // and show one popup; later checks skip it until a higher level becomes relevant.
            // Maxed-out powerups are skipped.
            if (!bought.CheckMaxedOut() && maxBuyableUnlocked[bought.name] != (bought.unlockedLevel + 1) && CheckCanAffordRightNow(bought.levels[bought.unlockedLevel + 1].levelPrice))
            {
                maxBuyableUnlocked[bought.name] = bought.unlockedLevel + 1;
                if (!initialCheck)
                {
                    PopupManager.ShowUnlockPopup("POWERUP UNLOCKED");
                }
            }
        }

        foreach (ShopManager.BuyableCharacter buyableCharacter in ShopManager.instance.buyableCharacters)
        {
            ShopManager.BuyableCharacter bought = ShopManager.GetBoughtItem(buyableCharacter.name) as ShopManager.BuyableCharacter;

            if (!maxBuyableUnlocked.ContainsKey(bought.name))
                if (bought.unlocked)
                {
                    // Owned characters are recorded as 1 so they never trigger a popup.
                    maxBuyableUnlocked.Add(bought.name, 1);
                }
                else
                {
                    maxBuyableUnlocked.Add(bought.name, 0);
                }

            // Announces an unowned character once, the first time its price becomes affordable.
            if (bought.unlocked == false && maxBuyableUnlocked[bought.name] != 1 && CheckCanAffordRightNow(bought.price))
            {
                maxBuyableUnlocked[bought.name] = 1;
                if (!initialCheck)
                {
                    PopupManager.ShowUnlockPopup("CHARACTER UNLOCKED");
                }
            }
        }
    }

    bool CheckCanAffordRightNow(int amount)
    {
        // Uses the same ledger as SetScoreTexts, so it measures what the wallet would be if the
        // run ended now.
        if (initialBalance + pauseMenuCoinsSubtract + (playerReference.GetComponent<Player>().coinsCollected - ingameCounterSubtract) >= amount)
        {
            return true;
        }

        return false;
    }

    public void IncreaseKillCount()
    {
        killCount += 1;

        // StatsManager.Instance may be absent, so the stats update is optional.
        if (StatsManager.Instance)
        {
            StatsManager.Instance.OnKill();
        }

        comboManager.OnKill();
    }

    public void OnHurt()
    {
        PlayHurt();
        comboManager.OnTakeDamage();
    }

    void ShowPauseCanvas()
    {
        // When there is no pause canvas this does nothing at all, so no resume countdown starts
        // either.
        if (pauseGameCanvas != null)
        {
            pauseGameCanvas.SetActive(isPaused);
            // Shows the wallet without this run's coins.
            pauseMenuCoinText.text = string.Empty + (initialBalance + pauseMenuCoinsSubtract);

            if (!isPaused)
            {
                StartCoroutine(ResumeCoroutine());
            }
        }
    }

    IEnumerator ResumeCoroutine()
    {
        // During the tutorial there is no countdown: time resumes immediately, and isResuming
        // clears after one second.
        if(tutorialManager.tutorialRunning)
        {
            Time.timeScale = 1.0f;
            resumeTimerText.gameObject.SetActive(false);

            yield return new WaitForSeconds(1f);

            isResuming = false;
            yield break;
        }

        // 3.1 seconds of invincibility covers the 3-second countdown.
        playerReference.GetComponent<Player> ().ToggleInvincibility (3.1f);
        isResuming = true;

        for (int i = 3; i >= 1; i--)
        {
            if(!resumeTimerText.gameObject.activeInHierarchy)
            {
                resumeTimerText.gameObject.SetActive(true);
            }
            resumeTimerText.text = i.ToString();
            // Real-time waits keep the countdown running even when timeScale is 0.
            yield return new WaitForSecondsRealtime(1f);
        }

        Time.timeScale = 1.0f;
        resumeTimerText.gameObject.SetActive(false);

        // isResuming stays set for one more scaled second, so a pause right after resuming is
        // ignored.
        yield return new WaitForSeconds(1f);

        isResuming = false;

        yield return null;
    }

    IEnumerator EndGameCoroutine()
    {
        if(!saveMeGameCanvas.activeInHierarchy)
        {
            saveMeGameCanvas.SetActive(true);
        }

        // The revive buttons dim to half opacity when the ledger is below 1000 or there is no
        // internet; SetUpdate(true) lets these tweens run while timeScale is 0.
        if(initialBalance + pauseMenuCoinsSubtract + (playerReference.GetComponent<Player>().coinsCollected - ingameCounterSubtract) >= 1000)
        {
            SaveMeButton.DOFade(1.0f, 0.3f).SetUpdate(true);
        }
        else
        {
            SaveMeButton.DOFade(0.5f, 0.3f).SetUpdate(true);
        }

        if (!StatsManager.isInternetAvailable)
        {
            SaveMeWithVideoButton.DOFade(0.5f, 0.3f).SetUpdate(true);
        }
        else
        {
            SaveMeWithVideoButton.DOFade(1.0f, 0.3f).SetUpdate(true);
        }

        Time.timeScale = 0.0f;
        float waitCounter = 0f;
        // Opens a 5-second real-time window. A pending video save holds the bar; while the player
        // is dead the bar fills, for example 2.5 seconds gives 0.5; a revive (isDead false) ends
        // the coroutine.
        while(waitCounter <= 5f)
        {
            if(savePlayer)
            {
                yield return null;
            }
            else if(isDead)
            {
                waitCounter += Time.unscaledDeltaTime;
                SaveMeTimeFillBar.fillAmount = (waitCounter / 5f);
                yield return null;
            }
            else
            {
                yield break;
            }
        }

        // Only a player still dead after the window reaches the end screen.
        if (!isDead)
        {
            yield break;
        }
        else
        {
            if(saveMeGameCanvas.activeInHierarchy)
            {
                saveMeGameCanvas.SetActive (false);
            }
        }

        yield return StartCoroutine(ShowEndGameCanvas(0f));
    }

    IEnumerator ShowEndGameCanvas(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Debug.Log("Game Over");
        if (endGameCanvas != null)
        {
            // Shows the wallet that SetScoreTexts wrote at game over.
            endMenuCoinText.text = CoinManager.GetCurrentBalance() + string.Empty;
            endGameCanvas.SetActive(true);
            // Stops the looping music before playing the end clip.
            audio.Stop();
            PlayGameEnd();
        }
    }

    public void PlayNormalSlash()
    {
        // Slash, shuriken, glow-slash and special-attack sounds play at 0.6 volume; the tap sound
        // and the remaining clips play at full volume.
        audio.PlayOneShot(normalSlashClip, 0.6f);
    }

    public void PlayShurikenThrow()
    {
        audio.PlayOneShot(shurikenClip, 0.6f);
    }

    public void PlayHurt()
    {
        audio.PlayOneShot(hurtClip);
    }

    public void PlayDeath()
    {
        audio.PlayOneShot(deathClip);
    }

    public void PlayGlowSlash()
    {
        audio.PlayOneShot(glowSlashClip, 0.6f);
    }

    public void PlaySpecialAttack()
    {
        audio.PlayOneShot(glowSpecialAttackClip, 0.6f);
    }

    public void PlayTap()
    {
        audio.PlayOneShot(tapClip, 1f);
    }

    public void PlayCoinCollected()
    {
        audio.PlayOneShot(coinClip);
    }

    public void PlayGameEnd()
    {
        audio.PlayOneShot(gameEndClip);
    }

    public void PlayBarrelBreak()
    {
        audio.PlayOneShot(barrelBreakClip);
    }

    public void PlayArrowShoot()
    {
        audio.PlayOneShot(arrowShootClip);
    }

    public void PlayDisappear()
    {
        audio.PlayOneShot(disappearClip);
    }

    public void PlayFlatHatAttack()
    {
        audio.PlayOneShot(flatHatAttackClip);
    }

    public void PlayFlatHatDisappear()
    {
        audio.PlayOneShot(flatDisappearClip);
    }

    public void PlayInGameLoop()
    {
        audio.clip = inGameClip;
        audio.Play();
        // Looping follows this component's enabled flag.
        audio.loop = enabled;
    }

    #endregion
}
