/*
 * Runs the idle economy as a singleton MonoBehaviour. Update advances each business's production
 * timer, credits finished cycles through UpdateCash, and once per frame turns the moneyChanged and
 * puffChanged flags into refreshed upgrade, trimmer and business bars. Startup goes Start, Init,
 * then WaitForPlayFab and WaitForSyncResultsPF, which wait for remote data before FinalInit
 * rebuilds every panel from the CSV text assets through clearPanels and readData. The static flags
 * MODE_GOT and SPECIAL_EVENT pick other CSV tables, sprites and business stats. Entering one of
 * these modes snapshots the main state into gameStateCopy, and BackToMainGame restores it while
 * keeping currencies and badges. SaveState does nothing until syncComplete is true, then saves to
 * the server at most every 45 seconds and, in the main game only, to local storage at most every
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ProgressBar;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class GameController : Singleton<GameController>
{
	/// <summary>
	/// Static switch read only by TurnOnCheatMode. cheatCash does nothing until that method has set
	/// cheatMode.
	/// </summary>
	public static bool DEVELOPMENT;

	public static string VERSION = "1.9.09";
	
	public bool cheatMode = false;
	
	public static bool COGNITO_SYNC = false;

	/// <summary>
	/// The integer value of a member is passed to gui.ShowBadgePopup through a cast, so reordering
	/// the members changes what that call receives. NONE is the value used for the main game in
	/// SetUserDataPF and updateGameStateBeforeOrAfterEvent.
	/// </summary>
	public enum SpecialEvents
	{
		FOUR_TWENTY,
		JAMAICA,
		LOVE,
		HORROR,
		GOS,
		NONE
	}

	/// <summary>
	/// Static mode flags. ContinueLoadSpecialEvent sets one of them, and WaitForSaveSyncResults
	/// clears both after the main state has been restored. The branches in this class test them in
	/// different orders, so exactly one should be set at a time.
	/// </summary>
	public static bool MODE_GOT = false;
	
	public static bool SPECIAL_EVENT = false; 

	/// <summary>
	/// Member order matters. FinalInit and updateCashUpgradeStates compare steps with &lt;= and
	/// &gt;= (WaitingForCash, ShowTrimmers). NextTutorial advances one step at a time only up to
	/// ShowTrimmersMenu; any later member falls to its default branch and goes straight to Done.
	/// </summary>
	public enum TutorialStep
	{
		ClickHomeGrown,
		BuyAnotherHomeGrown,
		KeepClicking,
		KeepClicking2,
		BuyNextStrain,
		WaitingForCash,
		ShowTrimmers,
		ShowTrimmersMenu,
		UnlockScreen,
		UpInSmokeScreen,
		UpInSmokeScreen2,
		UpInSmokeScreen3,
		CashToGold,
		CashToGold2,
		CashToGold3,
		Guano,
		Guano2,
		Done
	}
	
	/// <summary>
	/// Passed to platformUtils.ReportScore; UpdatePuff reports under PUFF.
	/// </summary>
	public enum LeaderBoardType
	{
		GOLD,
		CASH,
		PUFF
	}

	/// <summary>
	/// Cap on how many upgrade rows are visible at once in each upgrade panel. Rows beyond it are
	/// created hidden with showLater set and are revealed as bought rows leave. updatePanels also
	/// sizes both upgrade panels at 250 units per row from this value, so 12 gives 3000.
	/// </summary>
	private static int UPGRADES_TO_SHOW = 12;
	
	/// <summary>
	/// Set by Update from the device orientation, once loaded. Read when choosing sprites in
	/// SetupGraphics, panel heights in updatePanels and the tutorial path in NextTutorial.
	/// </summary>
	public static bool LANDSCAPE = false;
	/// <summary>
	/// Static, so Init runs only once per process even if Start is called again.
	/// </summary>
	public static bool started = false;
	
	public bool noRemoteData = false;
	public bool syncError = false;
	
	public SoundManager soundManager;
	public GameState gameState;
	/// <summary>
	/// Deep clone of the main-game state, taken by ResetNewGameEvent(false) when an event is
	/// entered. updateGameStateBeforeOrAfterEvent(NONE) clones it back when leaving.
	/// </summary>
	public GameState gameStateCopy = null;
	public HighGUI gui;

	public PlatformUtils platformUtils;
	
	//For Easter Egg
	public Vector2 newPos;
	Vector2 oldPos;    

	private RectTransform CookieTransform;
	
	private float lastUpdateTime = 0;

	/// <summary>
	/// Real-time stamps that throttle SaveState: lastSaveTime for the one-second local save,
	/// lastSaveTimeServer for the 45-second server save.
	/// </summary>
	private float lastSaveTime = 0;
	private float lastSaveTimeServer = 0;
	private float lastReportCashTime = 0;
	
	public GameObject multiplierx1;
	public GameObject multiplierx10;
	public GameObject multiplierx100;
	public GameObject multiplierxMax;
	public GameObject upgradesPanel;
	public GameObject upgradePrefab;
	public GameObject upgradesPuffPanel;
	public GameObject upgradePuffPrefab;
	public GameObject trimmerPanel;
	
	public GameObject trimmerPrefab;
	public GameObject upgradesGemsPanel;
	public GameObject unlocksMainPanel;
	public GameObject businessPanel;
	public GameObject[] unlocksPanel;
	public GameObject unlocksPrefab;
	public GameObject simpleUpgrader;
	public GameObject trimmerProgress;
	public GameObject cashAnimation;
	public GameObject tapAnimation;

	public GameObject puffPuffCelebAnimation1;
	public GameObject puffPuffCelebAnimation2;
	public GameObject puffPuffCelebAnimation3;
	public GameObject puffPuffCelebAnimation4;
	
	public GameObject upInSmokeAnimation;

	public Sprite pppEffectivenessImg;
	public Sprite pppEffectivenessImgLocked;

	public Sprite timewarpImg;
	
	public Sprite homegrownImg;
	public Sprite maui_wauiImg;
	public Sprite northern_lightsImg;
	public Sprite og_kush;
	public Sprite purple_kushImg;
	public Sprite pineapple_expressImg;
	public Sprite strawberry_coughImg;
	public Sprite banana_kushImg;
	public Sprite tangerine_dreamImg;
	public Sprite super_skunkImg;
	public Sprite allStrainsImg;
	
	public Sprite homegrownImgLocked;
	public Sprite maui_wauiImgLocked;
	public Sprite northern_lightsImgLocked;
	public Sprite og_kushLocked;
	public Sprite purple_kushImgLocked;
	public Sprite pineapple_expressImgLocked;
	public Sprite strawberry_coughImgLocked;
	public Sprite banana_kushImgLocked;
	public Sprite tangerine_dreamImgLocked;
	public Sprite super_skunkImgLocked;
	public Sprite allStrainsImgLocked;
	
	public Sprite purpleSmLocked;
	public Sprite purpleLgLocked;
	public Sprite purpleSm;
	public Sprite purpleLg;
	
	public Sprite timerOverlay;
	
	public Sprite unlocksLockedInactive;
	public Sprite unlocksLockedActive;
	public Sprite unlockBasicWindow;
	public Sprite lockedBasicWindow;
	public Sprite unlockedUnlockedActive;
	public Sprite greenFill;
	public Sprite greenFill420;

	public Sprite currencyImage;
	public Sprite timerImage;
	public Sprite currencyImageLocked;
	
	public Sprite multiplierImg;
	public Sprite multiplierImgLocked;

	public Sprite puffImage;
	public Sprite puffImageLocked;

	public Image mainBackgroundImg;
	public Image welcomeBackgroundImg;
	public Image puffBackgroundImg;
	public Image loadingScreenBackgroundImg;
	public Image stashBackgroundImg;
	public Image uiCurrencyImg;
	public Image cashUpgradeTabImg;
	public Image cashUpgradeTabImg2;
	public Image welcomeBackCashIcon;
	public Image welcomeTimerImg;
	public Image statsCashIconImg1;
	public Image statsCashIconImg2;
	public Image statsCashIconImg3;
	public Image goldShopCashIcon;

	public Image upInSmokeBtnImg;
	public Image upInSmokeTitleBarImg;
	public Image upInSmokeTotalImg;
	public Image upInSmokeClaimBtnImg;
	public Image upInSmokeTabBig;
	public Image upInSmokeTabSmall;
	public Image puffUpgradeAmtImg;
	public Image upInSmokeConfirmPopup;
	public Image upInSmokeConfirmPopup2;
	public Image statsPuff1Img;
	public Image statsPuff2Img;
	
	public TextAsset cashUpgradesTxt;
	public TextAsset puffPuffUpgradesTxt;
	public TextAsset unlocksTxt;

	/// <summary>
	/// Rebuilt by readData from the CSV for the active mode each time panels are rebuilt. Index k
	/// in upgradeList or upgradePuffList is CSV row k+1. That row number is also the slot used in
	/// gameState.upgrades or gameState.upgradesPuff.
	/// </summary>
	public Unlocks[] unlocksList;
	public CashUpgrade[] upgradeList;
	public PuffPuffUpgrade[] upgradePuffList;

	public TextAsset cashUpgradesGOSTxt;
	public TextAsset puffPuffUpgradesGOSTxt;
	public TextAsset unlocksGOSTxt;
	
	public TextAsset cashUpgradesEventTxt;
	public TextAsset puffPuffUpgradesEventTxt;
	public TextAsset unlocksEventTxt;
	
	/// <summary>
	/// Counts of rows currently visible in the trimmer and upgrade panels. readData and the reset
	/// methods zero them, the remove callbacks decrement them, and the upgrade counts are compared
	/// with UPGRADES_TO_SHOW to decide when a hidden row may be revealed.
	/// </summary>
	private int numTrimmers = 0;
	private int totalUpgrades = 0;
	private int totalUpgradesPuff = 0;
	public int numUnlocked = 0;
	
	/// <summary>
	/// Cached cheapest candidates. They persist between calls: updateCashUpgradeStates only
	/// replaces nextAffordTrimmer with a cheaper trimmer or clears it once that trimmer is owned.
	/// updateSimpleUpgrader falls back to nextAfford when called with no argument.
	/// </summary>
	private ManagerItem nextAffordTrimmer = null;
	private CashUpgrade nextAfford = null;
	
	/// <summary>
	/// Earnings this session, split by mode in UpdateCash. Init and FullResetGame zero only the
	/// main and GOS totals.
	/// </summary>
	public double sessionEarnings = 0;
	public double sessionEarningsGOS = 0;
	public double sessionEarningsEvent = 0;

	public ProgressBarBehaviour progressBarLoading;

	/// <summary>
	/// Gate for saving and syncing. While it is false, SaveState returns immediately and the wait
	/// coroutines keep polling it once per second.
	/// </summary>
	public bool syncComplete = true;

	public Text textLoading;
	
	public	bool connectedPF = true;
	/// <summary>
	/// Upper bound, in one-second polls, for the sync wait coroutines. secsFetch counts the polls
	/// and must be zeroed before each coroutine starts.
	/// </summary>
	private int SYNCH_TIME = 50;
	
	private float lastTimeLoading = 0f;
	private int loadingTick = 0;

	private bool loading = false;

	public bool USES_BONG_TAP_BAR;
	public GameObject bongTapBar;

	public GameObject businessPanelHolder;
	public GameObject businessPanelMain;
	
	public bool loaded;

	public GameObject nextTrimmerArea;
	public Image nextTrimmerOverlay;
	public Image nextTrimmerImg;
	public GameObject nextTrimmerGlow;
	
	/// <summary>
	/// Loading-bar value. BeginLoading resets it to 1, and Update adds 1 about every 0.02 real
	/// seconds while loading is true.
	/// </summary>
	float lastPctLoading = 1f;
	public GameObject eventInfoButton;

	public bool paused = false;
	/// <summary>
	/// Written by earnedWhileAway and read later by updateUIPause to decide whether to show the
	/// welcome-back popup.
	/// </summary>
	private double earnedWhileOffline = 0d;
	private double timePassed = 0d;
	
	/// <summary>
	/// OnApplicationPause ignores pause and resume until Init or FullResetGame has set this.
	/// </summary>
	private bool startInit = false;
	
	/// <summary>
	/// True when no save was loaded or after a full reset. FinalInit uses it to skip offline
	/// earnings and to start the tutorial, then clears it.
	/// </summary>
	public bool newGameGlobal = false;

	/// <summary>
	/// Set while switching between the main game and an event, so FinalInit recomputes every
	/// business's next bonus index from scratch. FinalInit clears it.
	/// </summary>
	private bool switchEvents = false;

	private int secsFetch = 0;
	
	/// <summary>
	/// Pending mode switch: 0 none, 1 LOVE event, 2 GOS. LoadSpecialEvent sets it, and
	/// ContinueLoadSpecialEvent reads it and resets it to 0.
	/// </summary>
	public int loadSpecialEvent;

	private bool resetBackQuietly;

	public bool eventNotificationShown = false;
	private Sprite welcomeBackgroundGOS;
	private Sprite welcomeBackgroundEvent;
	private Sprite welcomeBackground;

	private bool upInSmokeLoaded = false;

	/// <summary>
	/// Ten fixed bar slots. ResetNewGame and ResetNewGameEvent index a ten-element guano array by
	/// bar position, so there must be no more than ten bars.
	/// </summary>
	public BusinessUI[] busBars = new BusinessUI[10];

	protected GameController() {}
	
	public double startTime;

	/// <summary>
	/// Starts at 1 and grows with each cheatCash call. Each call adds totalCash times this factor,
	/// so the first call doubles cash, the second triples it, and so on.
	/// </summary>
	private double cheatfactor = 1f;
	/// <summary>
	/// Dirty flags consumed and cleared once per frame in Update, so several purchases in one frame
	/// cause a single UI refresh.
	/// </summary>
	public bool moneyChanged = false;
	public bool puffChanged = false;
	
	void Awake()
	{
		
	}
	
	// Use this for initialization
	void Start ()
	{
		// Guard on the static flag, so a second Start in the same process only logs and does not
		// rebuild the game.
		if (!started)
		
		{
			started = true;
			Init();
		}
		else
		{
			Debug.Log("STARTED called twice.");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		// loaded becomes true only at the end of FinalInit, so nothing ticks or refreshes until
		// the first full initialisation is done.
		if (!loaded)
		{
			return;
		}
		
		// Only the two landscape values and Portrait change the layout. FaceUp, FaceDown and
		// PortraitUpsideDown leave LANDSCAPE as it was. ChangeOrientation is called only when the
		// value actually flips.
		if ((Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) )
		{
			if (!LANDSCAPE)
			{
				gui.ChangeOrientation(true);
			}
			LANDSCAPE =  true;
		}
		else if(Input.deviceOrientation == DeviceOrientation.Portrait)
		{
			if (LANDSCAPE)
			{
				gui.ChangeOrientation(false);
			}
			LANDSCAPE = false;
		}
		
		bool saveBusinessStatus = false;
		
		// Production tick. Every running business gains scaled frame time, and a business pays out
		// when its timer reaches its cooldown.
		for(int i = 0; i < gameState.businesses.Length; i++)
		{
			
			if( gameState.businesses[i].running )
			{
				gameState.businesses[i].currentTime += Time.deltaTime;
				
				lastUpdateTime = Time.realtimeSinceStartup;
				
				// One payout per frame at most. Time past the cooldown is dropped, because
				// currentTime goes back to 0 below.
				if( gameState.businesses[i].currentTime >= gameState.businesses[i].cooldownTime )
				{
					double toAdd = getProfitPerPeriod(i);
					// When a cycle is shorter than a frame, the single payout is scaled by the
					// number of cycles that fit in the frame. For example, cooldown 0.01 and
					// deltaTime 0.05 give 5 times the profit.
					if (gameState.businesses[i].cooldownTime < Time.deltaTime)
					{
						double numLoops = (Time.deltaTime / gameState.businesses[i].cooldownTime);
						toAdd *= numLoops;
					}
					
						UpdateCash(toAdd);
	
					gameState.businesses[i].currentTime = 0;
					
					// Manual businesses stop after each cycle and wait for beginProfitBar.
					// Automatic ones keep running.
					if ( !gameState.businesses[i].automatic )
					{
						gameState.businesses[i].running = false;
					}

					saveBusinessStatus = true;
				}
			}
		}

		if (moneyChanged)
		{
			// amountMultiplier 0 is the Max buy mode, so every business's affordable count and
			// price must be recomputed whenever cash changes.
			if (gameState.amountMultiplier == 0)
			{
				for(int i = 0; i < gameState.businesses.Length; i++)
				{
					updateNumCanAfford(i);
				}
			}
			updateCashUpgradeStates();
			refreshBusinessUI();
			
			gui.UpdatePuffPuffUI();
			
			moneyChanged = false;
		}

		if (puffChanged)
		{
			updatePuffPuffUpgradeStates();
			puffChanged = false;
		}

		// Not forced, so this goes through SaveState's one-second and 45-second throttles rather
		// than saving on every payout.
		if (saveBusinessStatus)
		{
			// Business status has changed
			SaveState();
		}
		
		// Cash thresholds that move the tutorial on automatically: 4 for the first step, 70 for
		// KeepClicking2, 1000 for WaitingForCash.
		if (gameState.tutorialStep == TutorialStep.ClickHomeGrown && gameState.totalCash >= 4)
		{
			NextTutorial();
		}
		
		if (gameState.tutorialStep == TutorialStep.KeepClicking2 && gameState.totalCash >= 70)
		{
			NextTutorial();
		}
		
		if (gameState.tutorialStep == TutorialStep.WaitingForCash && gameState.totalCash >= 1000)
		{
			NextTutorial();
		}

		// Loading animation, driven by real time so it keeps moving whatever the time scale.
		// Roughly every 0.02 seconds the bar grows by one unit and the label cycles through one,
		// two and three dots.
		if (loading)
		{
			float pctLoading = 0;

			{
				if (Time.realtimeSinceStartup - lastTimeLoading > .02)
				{
					lastPctLoading++;
					progressBarLoading.SetFillerSizeAsPercentage(lastPctLoading);

					if (loadingTick == 0)
					{
						textLoading.text = "Loading.";
					}
					else if (loadingTick == 1)
					{
						textLoading.text = "Loading..";
					}
					else
					{
						textLoading.text = "Loading...";
					}

					loadingTick++;
					if (loadingTick == 3)
					{
						loadingTick = 0;
					}
					

					lastTimeLoading = Time.realtimeSinceStartup;
				}

			}

		}

	}
	
	/// <summary>
	/// Central cash mutator. Negative amounts spend cash, positive ones earn it. Only earnings are
	/// added to the session and lifetime totals and trigger the achievement check. Pass
	/// viaFastPurchase when a batch caller sets moneyChanged once itself.
	/// </summary>
	public void UpdateCash(double amount, bool viaFastPurchase = false)
	{
		if (amount > 0 && gameState.totalCash >= Double.MaxValue)
		{
			return;
		}
		else if (amount > 0 && gameState.totalCash < 0)
		{
			gameState.totalCash = Double.MaxValue;
			return;
		}

		// Doubles overflow to positive infinity rather than wrapping, so the balance is clamped
		// back to the largest finite value.
		gameState.totalCash += amount;
		if (gameState.totalCash == double.PositiveInfinity)
		{
			gameState.totalCash = Double.MaxValue;
		}

		if (amount > 0)
		{
			if (MODE_GOT)
			{
				sessionEarningsGOS += amount;
			}
			else if (SPECIAL_EVENT)
			{
				sessionEarningsEvent += amount;
			}
			else
			{
				sessionEarnings += amount;
			}
			
			gameState.lifetimeEarnings += amount;
			
			
			platformUtils.CheckAchievements();
		}
		
		if (!viaFastPurchase)
		{
			moneyChanged = true;
		}
	}
	
	/// <summary>
	/// Changes the puff puff balance (gameState.ppp). The amount is rounded to a whole number
	/// first, using Math.Round's default half-to-even rule, so 2.6 becomes 3 and 2.5 becomes 2.
	/// </summary>
	public void UpdatePuff(double amount, bool viaFastPurchase = false)
	{
		if (amount > 0 && gameState.ppp >= Double.MaxValue)
		{
			return;
		}
		
		amount = Math.Round(amount, 0);
		
		gameState.ppp += amount;
		if (gameState.ppp == double.PositiveInfinity)
		{
			gameState.ppp = Double.MaxValue;
		}

		// Spent puffs are added to totalPuffPuffUsed, which getNumPuffPuff subtracts so that spent
		// puffs cannot be earned again. A zero or positive change reports the PUFF leaderboard
		// instead.
		if (amount < 0)
		{
			gameState.totalPuffPuffUsed += -amount;
		}
		else
		{
			platformUtils.ReportScore(LeaderBoardType.PUFF);
		}
		
		// Non-batch callers refresh the puff upgrade panel now. Batch callers such as
		// FastPurchaseUpgradePuff do it once at the end.
		if (!viaFastPurchase)
		{
			puffChanged = true;
			gui.UpdateUpgradesUI();
		}
	}

	/// <summary>
	/// Credits gold and keeps a separate purchased-gold tally for GOS mode.
	/// updateGameStateBeforeOrAfterEvent carries goldPurchased420 across mode switches.
	/// </summary>
	public void UpdateGold(int goldForCash)
	{
		gameState.gold += goldForCash;

		if (MODE_GOT)
		{
			gameState.goldPurchased420 += goldForCash;
		}
		else
		{
			gameState.goldPurchased += goldForCash;
		}
		
		platformUtils.SendCurrencyEvent("gold", goldForCash, "GoldStore", null, "GoldStore", false);
		
			
		platformUtils.UpdateCurrency(goldForCash, PlatformUtils.CurrencyTypes.GOLD);
		
	}
	
	private void OnApplicationPause(bool paused)
	{
		if (!startInit)
		{
			Debug.Log("OnApplicationPause - Init Not Started Yet");
			return;
		}
		// Going to background stamps stopTime and forces a save through ExitingGame. Returning
		// credits the time away through earnedWhileAway, then refreshes the UI after a short
		// delay.
		if (paused)  
		{

			ExitingGame();
			
			Debug.Log("Pausing At at: " + gameState.stopTime);

			platformUtils.SendSessionEndEvent("Lost Focus");
			
		}
		else
		{
			Debug.Log("Pausing BACK");
			
			earnedWhileAway(0);
			StartCoroutine(updateUIPause());
			
			platformUtils.SendSessionStartEvent();
		}
		
		// Forwards the pause state to the IronSource SDK in both directions.
		IronSource.Agent.onApplicationPause(paused);
	}
	
	public static double UnixTimeNow()
	{
		// Returns fractional seconds since 1970-01-01 UTC. stopTime, bongTimerCurrentTime and
		// videoBonusTimeLeft are all absolute timestamps in this unit.
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return (DateTime.UtcNow - epoch).TotalSeconds;
	}
	
	public static DateTime UnixTimeStampToDateTime( double unixTimeStamp )
	{
		// Unix timestamp is seconds past epoch
		System.DateTime dtDateTime = new DateTime(1970,1,1,0,0,0,0, System.DateTimeKind.Utc);
		// Inverse of UnixTimeNow, except that the result is converted to the device's local time
		// zone.
		dtDateTime = dtDateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
		return dtDateTime;
	}

	void ExitingGame()
	{
		// stopTime must be set before the save so that the stored state carries it.
		// earnedWhileAway later measures time away from it. SaveState skips everything while
		// syncComplete is false, so a pause during a sync does not store it.
		gameState.stopTime = UnixTimeNow();

		platformUtils.SendSessionEndEvent("Quit");

		SaveState(true);
		
		platformUtils.SavePPI();
	}

	void OnApplicationQuit()
	{
		ExitingGame();
		Debug.Log("Stopping at: " + gameState.stopTime);
	}

	void OnApplicationFocus(bool focusStatus)
	{
		// Only records focus. Nothing in this class reads paused.
		paused = !focusStatus;
	}

	private void Init()
	{
		startInit = true;


		Debug.Log("Init Away!");
		
		businessPanel.SetActive(true);
		
		gui = gameObject.GetComponent<HighGUI>();
		
		connectedPF = true;

		// connectedPF was set true just above, so syncComplete starts false and Init always takes
		// the WaitForPlayFab branch below.
		syncComplete = connectedPF ? false : true;
		syncError = false;
		
		platformUtils = gameObject.GetComponent<PlatformUtils>();
		platformUtils.StartAnalytics();
		
		Handheld.StartActivityIndicator();
		
		// A null result means no local save. gameState is cleared first, so ResetNewGame builds
		// full defaults with nothing carried over.
		GameState loadState = PersistancePays.Load();

		sessionEarnings = 0;
		sessionEarningsGOS = 0;
		
		if (loadState == null)
		{
			// Didn't have save?! New game defaults.

			gameState = null;

			newGameGlobal = true;
			
			ResetNewGame();
			
		}
		else
		{
			gameState = loadState;
			gui.SetAudio();
		}
		
		// Connect to Game Services
		
		platformUtils.GameServicesSignOn();

		platformUtils.CheckAchievements();
		
		
		
		platformUtils.LoadExtraItemsAndSetupNotifications();
		
		soundManager = GetComponent<SoundManager>();
		
		// syncComplete is false here, so FinalInit waits until the remote user data has arrived.
		if (!syncComplete)
		{
			
			Debug.Log("Get PlayFab Sync Init " + platformUtils.PlayFabId + ".");
			
			secsFetch = 0;
			StartCoroutine("WaitForPlayFab");	
		}
		else
		{
			FinalInit();
		}
	}

	/// <summary>
	/// Wipes all progress, including currencies and badges. gameState is nulled before ResetNewGame
	/// so that none of its carry-over fields are copied. The panels are rebuilt immediately without
	/// waiting for a server sync.
	/// </summary>
	public void FullResetGame()
	{
		startInit = true;
		
		businessPanel.SetActive(true);
		
		gui = gameObject.GetComponent<HighGUI>();

		connectedPF = true;
		syncComplete = false;

		syncError = false;


		Handheld.StartActivityIndicator();
		
		sessionEarnings = 0;
		sessionEarningsGOS = 0;
		
		// Didn't have save?! New game defaults.

		gameState = null;

		newGameGlobal = true;
		
		ResetNewGame();

			clearPanels();
			readData();
			FinalInitMidGame(false);
			syncComplete = true;
		
	}

	/// <summary>
	/// Retry path after an offline message. It re-initialises the platform layer and restarts the
	/// PlayFab id wait with a fresh counter.
	/// </summary>
	public void TryPFAgain()
	{
		Debug.Log("Try Playfab Login");
		
		platformUtils.Init();
		secsFetch = 0;
		connectedPF = true;
		syncComplete = false;
		syncError = false;
		StartCoroutine("WaitForPlayFab");
	}
	
	
	

	IEnumerator WaitForPlayFab()
	{
		// Polls once per second while there is no PlayFab id: secsFetch goes from 0 to 10, so at
		// most 11 polls. A syncComplete set elsewhere or a dropped connection also ends the wait.
		while (!syncComplete && connectedPF && secsFetch <= 10 && (platformUtils.PlayFabId == null || platformUtils.PlayFabId == string.Empty))
		{
			
			Debug.Log ("Waiting For PF Sync " + secsFetch + " .. " + platformUtils.PlayFabId);
			yield return new WaitForSeconds ( 1 );
			secsFetch++;
		}

		// Three outcomes: the wait was interrupted by a finished sync, there is still no id (show
		// offline), or there is an id, in which case user data is requested and
		// WaitForSyncResultsPF waits for it.
		if (syncComplete)
		{
			Debug.Log("Interrupted and breaking PF fetch");
			secsFetch = 0;
		}
		else if (platformUtils.PlayFabId == null || platformUtils.PlayFabId == string.Empty || !connectedPF)
		{
			Debug.Log("Issue with PlayFab in time");
			gui.ShowOfflineMsg();
		} 
		else
		{
			secsFetch = 0;
			platformUtils.GetUserDataPF();
	
			StartCoroutine("WaitForSyncResultsPF");
		}
	}

	/// <summary>
	/// First half of entering an event. It shows the loading screen with the event background,
	/// stamps stopTime and force-saves the main state. It then only records which event is pending;
	/// ContinueLoadSpecialEvent performs the switch.
	/// </summary>
	public void LoadSpecialEvent(bool gos)
	{
		if (gos)
		{
			loadingScreenBackgroundImg.sprite = welcomeBackgroundGOS;
		}
		else
		{
			loadingScreenBackgroundImg.sprite = welcomeBackgroundEvent;
		}
		BeginLoading();
		ShowGuanoButtons(false);
		switchEvents = true;
		
		Handheld.StartActivityIndicator();
		
		gameState.stopTime = UnixTimeNow();
	
		SaveState(true);

		loadSpecialEvent = gos ? 2 : 1;
	}

	public void ContinueLoadSpecialEvent()
	{
		// Decodes the pending value set by LoadSpecialEvent, where 2 means GOS.
		bool gos = loadSpecialEvent == 2 ? true : false;
		
		loadSpecialEvent = 0;
		
		syncError = false;
		syncComplete = false;
		noRemoteData = false;
		
		secsFetch = 0;

		if (!gos)
		{
			// The mode flag must be set before ResetNewGameEvent, which chooses the business table
			// by SPECIAL_EVENT. Called without arguments, ResetNewGameEvent first snapshots the
			// main state into gameStateCopy.
			SPECIAL_EVENT = true;
			eventInfoButton.SetActive(true);
			ResetNewGameEvent();
			platformUtils.SendEvent("Travel", "Love", false);
	
			// With no stored event state on the server the fresh reset stands. Otherwise the
			// server copy replaces it, keeping the cross-mode fields. syncComplete is true on both
			// paths, so WaitForSyncResults continues at once.
			if (platformUtils.pfEventGameState == null || platformUtils.pfEventGameState == String.Empty)
			{
				syncComplete = true;
			}
			else
			{
				updateGameStateBeforeOrAfterEvent(SpecialEvents.LOVE);
				syncComplete = true;

			}
		}
		else
		{
			MODE_GOT = true;

			ResetNewGameEvent();
			platformUtils.SendEvent("Travel", "GOS", false);


			if (platformUtils.pfGOSGameState == null || platformUtils.pfGOSGameState == String.Empty)
			{
				syncComplete = true;
			}
			else
			{
				updateGameStateBeforeOrAfterEvent(SpecialEvents.GOS);
				syncComplete = true;

			}
		}
			
		
		gui.SwitchEventSound(true);
		StartCoroutine("WaitForSyncResults");
	}

	/// <summary>
	/// Leaves an event, or reinitialises after a failed sync. The event state is pushed to the
	/// server, then WaitForSaveSyncResults restores the main state. quietly skips the loading
	/// screen and the travel event.
	/// </summary>
	public void BackToMainGame(bool quietly = false)
	{
		resetBackQuietly = quietly;
		switchEvents = true;
		syncComplete = false;
		secsFetch = 0;

		gameState.stopTime = UnixTimeNow();
		// Runs right after stopTime is stamped, because checkTokeTime copies stopTime into the
		// bong timer when it acts.
		checkTokeTime();
		
		syncError = false;
		
		if (MODE_GOT)
		{
			platformUtils.SetUserDataPF(SpecialEvents.GOS);
		}
		else if (SPECIAL_EVENT)
		{
			platformUtils.SetUserDataPF(SpecialEvents.LOVE);
		}

		gui.SwitchEventSound(false);

		if (!quietly)
		{
			loadingScreenBackgroundImg.sprite = welcomeBackground;
	
			BeginLoading();
			Handheld.StartActivityIndicator();
			platformUtils.SendEvent("Travel", "Shack", false);
		}
		StartCoroutine("WaitForSaveSyncResults");
	}

	/// <summary>
	/// Closes the stats and puff puff views and waits for a sync, then reapplies state through
	/// FinalInitMidGame(true) without rebuilding panels.
	/// </summary>
	public void SynchingDataMidGame()
	{
		gui.CloseStats();
		gui.ClosePuffPuff();
		syncComplete = false;
		secsFetch = 0;
		
		BeginLoading();

		StartCoroutine("WaitForSyncResults2");
	}

	/// <summary>
	/// Shows the overlay panel and restarts the loading-bar animation that Update drives.
	/// </summary>
	public void BeginLoading()
	{
		businessPanel.SetActive(true);
		loading = true;

		lastPctLoading = 1f;

		lastTimeLoading = 0;
		loadingTick = 0;
	}

	void EndLoading()
	{
		businessPanel.SetActive(false);
		loading = false;
	}

	

	IEnumerator WaitForSyncResultsPF()
	{
		// Waits up to SYNCH_TIME + 1 one-second polls for the user data requested in
		// WaitForPlayFab.
		while (!syncComplete && secsFetch <= SYNCH_TIME)
		{
			Debug.Log ("Waiting For Sync " + secsFetch);
			yield return new WaitForSeconds ( 1 );
			secsFetch++;
		}

		if (syncComplete && !syncError)
		{
			// LoadPPI runs only for the main game, before FinalInit builds panels from the loaded
			// state.
			if (!MODE_GOT && !SPECIAL_EVENT)
			{
				platformUtils.LoadPPI();
			}
			FinalInit();
			resetBusinessUI();
		}
		else
		{
			// On timeout or sync error, BackToMainGame is used as the fallback. In the main game
			// it saves nothing remotely, and its wait coroutine still ends in FinalInit, so play
			// continues with the local state.
			Debug.Log("TODO: Pop error -- didn't sync properly");
			syncError = true;
			BackToMainGame();
			gui.NotConnected();
		}
	}
	
	IEnumerator WaitForSyncResults()
	{
		// Same wait as WaitForSyncResultsPF, used after ContinueLoadSpecialEvent. syncComplete is
		// already true there, so FinalInit normally runs on the first pass.
		while (!syncComplete && secsFetch <= SYNCH_TIME)
		{
			Debug.Log ("Waiting For Sync " + secsFetch);
			yield return new WaitForSeconds ( 1 );
			secsFetch++;
		}

		if (syncComplete && !syncError)
		{
			FinalInit();
			resetBusinessUI();
		}
		else
		{
			Debug.Log("TODO: Pop error -- didn't sync properly");
			syncError = true;
			BackToMainGame();
			gui.NotConnected();
		}
	}

	/// <summary>
	/// Swaps the whole game state while carrying the cross-mode fields (currencies, badges, video
	/// bonus, bong timer, purchase flag) over from the outgoing state. NONE restores the main-game
	/// snapshot. LOVE and GOS load the state stored on the server as JSON.
	/// </summary>
	void updateGameStateBeforeOrAfterEvent(SpecialEvents spevent)
	{
		double gems = gameState.gems;
		double gold = gameState.gold;
		double guano = gameState.guano;
		double goldPurchased420 = gameState.goldPurchased420;
		bool weedSuit = gameState.weedSuit;
		int badge420level = gameState.badge420level;
		int badgeJamaicaLevel = gameState.badgeJamaicaLevel;
		int badgeLoveLevel = gameState.badgeLoveLevel;
		int badgeHorrorLevel = gameState.badgeHorrorLevel;
		int badgeGOSLevel = gameState.badgeGOSLevel;
		int gotBonusGems = gameState.gotBonusGems;
		double videoBonusTimeLeft420 = gameState.videoBonusTimeLeft420;
		
		double nextBongTime = gameState.bongTimerCurrentTime;
		bool onBongCD = gameState.bongTimerCooldown;
		bool purchasedBeforeConfirm = gameState.purchasedBefore;


		if (spevent == SpecialEvents.NONE)
		{
			// gameStateCopy is the snapshot ResetNewGameEvent(false) took when the event was
			// entered. Outside an event (a failed sync in the main game) none was taken, and the
			// main state stays.
			if (MODE_GOT || SPECIAL_EVENT)
			{
				gameState = ObjectCopier.Clone(gameStateCopy);
			}
		}
		else if (spevent == SpecialEvents.LOVE)
		{
			// If parsing throws, the error is only logged and gameState keeps its current value,
			// the fresh event reset, before the carried fields are written back.
			try
			{
				gameState = JsonUtility.FromJson<GameState>(platformUtils.pfEventGameState);
			}
			catch (Exception e)
			{
				Debug.Log("Issue moving Love gameState from PlayFab " + e);
			}
		}
		else if (spevent == SpecialEvents.GOS)
		{
			try
			{
			gameState = JsonUtility.FromJson<GameState>(platformUtils.pfGOSGameState);
			}
			catch (Exception e)
			{
				Debug.Log("Issue moving GOS gameState from PlayFab " + e);
			}
		}

		gameState.gems = gems;
		gameState.gold = gold;
		gameState.guano = guano;
		gameState.goldPurchased420 = goldPurchased420;
		gameState.weedSuit = weedSuit;
		gameState.badge420level = badge420level;
		gameState.badgeJamaicaLevel = badgeJamaicaLevel;
		gameState.badgeLoveLevel = badgeLoveLevel;
		gameState.badgeHorrorLevel = badgeHorrorLevel;
		gameState.badgeGOSLevel = badgeGOSLevel;
		gameState.gotBonusGems = gotBonusGems;
		gameState.videoBonusTimeLeft420 = videoBonusTimeLeft420;
		gameState.bongTimerCurrentTime = nextBongTime;
		gameState.bongTimerCooldown = onBongCD;
		gameState.purchasedBefore = purchasedBeforeConfirm;
	}

	IEnumerator WaitForSaveSyncResults()
	{
		// Waits for the event save to be confirmed, giving up after SYNCH_TIME + 1 polls.
		while (!syncComplete && secsFetch <= SYNCH_TIME)
		{
			Debug.Log ("Waiting For Save Sync " + secsFetch);
			yield return new WaitForSeconds ( 1 );
			secsFetch++;
		}

		// The loop only ends when one of these two conditions holds, so this branch always runs
		// and the return to the main game happens even when the save is never confirmed.
		if (syncComplete || secsFetch > SYNCH_TIME)
		{
			Debug.Log("Done Saving 420 Event");
			// Must run while the mode flags are still set, because the restore from gameStateCopy
			// is skipped when neither flag is true. The flags are cleared only afterwards.
			updateGameStateBeforeOrAfterEvent(SpecialEvents.NONE);
			MODE_GOT = false;
			SPECIAL_EVENT = false;
			eventInfoButton.SetActive(false);
			
			FinalInit();
			resetBusinessUI();

			// When the platform layer reports a full reset, the stats are pushed again so the
			// score entry is cleared.
			if (platformUtils.fullReset)
			{
				//we call fullreset to clear out scoreboard
				platformUtils.SetStatsPF(0, false, true);
			}
		}
	}

	void FinalInit()
	{
		Debug.Log("Final Init");
		
		// Offline earnings are credited from the loaded state before panels are rebuilt, so the
		// new rows see the updated cash. A brand-new game has no stop time to measure from.
		if (!newGameGlobal)
		{
			earnedWhileAway();
		}
		
		bool needsReset = false;
		// A state with fewer than 500 upgrade slots is rebuilt by ResetNewGame(true), which keeps
		// cash and puff effectiveness. needsReset then forces the next bonus indexes to be
		// recomputed.
		if (gameState.upgrades.Length < 500)
		{
			Debug.Log("EXCEPTION! Old Data! Resetting");
			ResetNewGame(true);
			needsReset = true;
		}

		eventInfoButton.SetActive(SPECIAL_EVENT);
		
		// clearPanels must come before readData: readData instantiates fresh rows and uses the
		// possibly reset gameState.upgrades to decide which rows are hidden.
		clearPanels();
		readData();

		SetupGraphics();
 
		gui.UpdateTopUI();
		setUnlockCount();
		
		updateSimpleUpgrader();
		
		// A full recompute of every next bonus index is needed whenever the business amounts may
		// not match the stored indexes: new game, reset, or mode switch.
		setNextBonusIndex( newGameGlobal || needsReset || switchEvents);
		
		gui.UpdateAvatar();
		gui.UpdateTrackFacebookCheck();
		

		// A new game starts at multiplier x1, opens the first tutorial step and shows the privacy
		// prompt. Returning players reopen the tutorial only if they stopped at or before
		// WaitingForCash in the main game.
		if (newGameGlobal)
		{
			platformUtils.SendInstallEvent();
			
			gameState.amountMultiplier = 1;
			updateAmountMultiplierLabel();

			NextTutorial(true);
			
			newGameGlobal = false;

			StartCoroutine(showPrivacy());
			
		}
		else
		{
			if (!MODE_GOT && !SPECIAL_EVENT && gameState.tutorialStep <= TutorialStep.WaitingForCash)
			{
				gui.OpenTutorial();
				gui.ShowEventButtons(false);
				nextTrimmerArea.SetActive(false);
			}
				
			StartCoroutine(updateUIPause());
		}

		
		refreshBusinessUI(true);
		
		// Stops the spinner started in Init or the mode switch. The overlay panel is hidden half a
		// second later by removeOverlayPanel.
		Handheld.StopActivityIndicator();

		StartCoroutine(removeOverlayPanel());

		// In an event, a positive event-specific video bonus timestamp overrides the main one.
		// videoBonusTimeLeft is an absolute Unix expiry, so the time left is the expiry minus now.
		if (MODE_GOT || SPECIAL_EVENT)
		{
			if (gameState.videoBonusTimeLeft420 > 0)
			{
				gameState.videoBonusTimeLeft = gameState.videoBonusTimeLeft420;
			}
		}

		double timeLeft = gameState.videoBonusTimeLeft - UnixTimeNow();
		gui.ShowVideoTimer(timeLeft > 0);
		
		switchEvents = false;

		// Set last so that Update does not tick businesses against a half-built state.
		loaded = true;
	}
	
	IEnumerator WaitForSyncResults2()
	{
		while (!syncComplete && secsFetch <= SYNCH_TIME)
		{
			Debug.Log ("Waiting For Sync " + secsFetch);
			yield return new WaitForSeconds ( 1 );
			secsFetch++;
		}
		
		
		// As in WaitForSaveSyncResults, the loop only ends when this test holds, so
		// FinalInitMidGame always runs.
		if (syncComplete || secsFetch > SYNCH_TIME)
		{
			FinalInitMidGame(true);
		}
	}
	
	/// <summary>
	/// Reapplies state to the existing panels after a sync, a full reset or an up-in-smoke reset,
	/// and marks the tutorial finished. With fromsync false it also revives rows on the existing
	/// panels and ends with a forced save.
	/// </summary>
	void FinalInitMidGame(bool fromsync)
	{

		//tutorial
		gameState.tutorialStep = TutorialStep.Done;

		setUnlockCount();
		updateSimpleUpgrader();
		setNextBonusIndex(true);
		gui.StopBadges();
		
		gui.UpdateAvatar();
		resetBusinessUI();
		refreshBusinessUI(true);

		if (!fromsync)
		{
			

			// After a reset every trimmer is for sale again, so each row is reactivated and
			// counted, including rows addTrimmer had hidden as owned.
			ManagerItem[] trimmers = trimmerPanel.GetComponentsInChildren<ManagerItem>(true);

			foreach (ManagerItem trim in trimmers)
			{
				trim.gameObject.SetActive(true);
				trim.SetTexts();
				trim.canAfford = false;

				numTrimmers++;
			}

			UpgradeItem[] upgrades = upgradesPanel.GetComponentsInChildren<UpgradeItem>(true);

			foreach (UpgradeItem upg in upgrades)
			{
				upg.canAfford = false;

                // The chained assignment gives showLater and upgradeHidden the same value.
                // Starting from a zero count, rows are shown while the count is at most 12, so 13
                // become visible and the rest wait.
                var upgradeHidden = upg.showLater = totalUpgrades > UPGRADES_TO_SHOW;
				
                // The fast purchase row stays hidden until the fast purchase upgrader is owned.
                // Hidden rows are not counted.
                if (upg.fastPurchase && !gameState.fastPurchaseUpgrader)
                {
                    upgradeHidden = true;
                }

                if (!upgradeHidden)
				{
					totalUpgrades++;
					upg.gameObject.SetActive(true);
					upg.SetTexts();
				}
				else
				{
					upg.gameObject.SetActive(false);
				}
			}

			UpgradePuffItem[] puffs = upgradesPuffPanel.GetComponentsInChildren<UpgradePuffItem>(true);

			foreach (UpgradePuffItem ppu in puffs)
			{
				ppu.canAfford = false;

                var upgradeHidden = ppu.showLater = totalUpgradesPuff > UPGRADES_TO_SHOW;

                if (ppu.fastPurchase && !gameState.fastPurchaseUpgrader)
                {
                    upgradeHidden = true;
                }

                if (!upgradeHidden)
				{
					totalUpgradesPuff++;
					ppu.gameObject.SetActive(true);
					ppu.SetTexts();
				}
				else
				{
					ppu.gameObject.SetActive(false);
				}
			}

			updatePanels();
		}


		EndLoading();
		
		// Both flags are set so the next Update refreshes badges, affordability and the puff puff
		// UI for the new state.
		puffChanged = true;
		moneyChanged = true;
		
		SaveState(true);
	}

	void SetupGraphics()
	{
		string dir = "Strains";

		// Releases the sprites of the previous mode before another set is loaded.
		Resources.UnloadUnusedAssets();
		
		// The welcome backgrounds for all three modes are loaded up front, so LoadSpecialEvent and
		// BackToMainGame can switch the loading screen before the next SetupGraphics call.
		if (LANDSCAPE)
		{
			welcomeBackground =
				Resources.Load<Sprite>("Strains/hp_bg_welcome_landscape");
			welcomeBackgroundGOS = Resources.Load<Sprite>(
				"Strains420/hp_bg_welcome_landscape");
			welcomeBackgroundEvent = Resources.Load<Sprite>("StrainsEvent/hp_bg_welcome_landscape");
		}
		else
		{
			welcomeBackground =
				Resources.Load<Sprite>("Strains/hp_bg_loading_screen");
			welcomeBackgroundGOS =
				Resources.Load<Sprite>("Strains420/hp_bg_welcome_420");
			welcomeBackgroundEvent = Resources.Load<Sprite>("StrainsEvent/hp_bg_welcome_420");
		}

		Sprite mainBg;
		Sprite stashBg;
		Sprite currCashImg;
		Sprite multiplierIcon;
		Sprite welcomeBackCashIconImg;
		Sprite puffPuffUpgradeBtnImg;
		Sprite upInSmokeProcessImg;
		
		// Each branch loads ten strain sprites plus their locked versions, in the business order
		// used by getSpriteForBusinessIndex, from that mode's resource folder.
		if (MODE_GOT)
		{
			dir = "Strains420";

			homegrownImg = LoadStrainName(dir, "dragonbreath");
			maui_wauiImg = LoadStrainName(dir, "iron_thrown");
			northern_lightsImg = LoadStrainName(dir, "fire_ice_tea");
			og_kush = LoadStrainName(dir, "direwolf_dill");
			purple_kushImg = LoadStrainName(dir, "kingslayer");
			pineapple_expressImg = LoadStrainName(dir, "doorholder");
			strawberry_coughImg = LoadStrainName(dir, "valerian_steel");
			banana_kushImg = LoadStrainName(dir, "winterfell_weed");
			tangerine_dreamImg = LoadStrainName(dir, "dornish_doobie");
			super_skunkImg = LoadStrainName(dir, "khaleesi_kush");
			

			homegrownImgLocked = LoadStrainName(dir, "dragonbreath", true);
			maui_wauiImgLocked = LoadStrainName(dir, "iron_thrown", true);
			northern_lightsImgLocked = LoadStrainName(dir, "fire_ice_tea", true);
			og_kushLocked = LoadStrainName(dir, "direwolf_dill", true);
			purple_kushImgLocked =LoadStrainName(dir, "kingslayer", true);
			pineapple_expressImgLocked = LoadStrainName(dir, "doorholder", true);
			strawberry_coughImgLocked = LoadStrainName(dir, "valerian_steel", true);
			banana_kushImgLocked = LoadStrainName(dir, "winterfell_weed", true);
			tangerine_dreamImgLocked = LoadStrainName(dir, "dornish_doobie", true);
			super_skunkImgLocked = LoadStrainName(dir, "khaleesi_kush", true);

			currencyImage = Resources.Load<Sprite>(dir + "/hp_currency_420");
			currencyImageLocked = Resources.Load<Sprite>(dir + "/hp_currency_locked_420");
			
			multiplierImg = Resources.Load<Sprite>(dir + "/hp_multiplier_icon_420");
			multiplierImgLocked = Resources.Load<Sprite>(dir + "/hp_multiplier_icon_locked_420");
			
			//Menu BGs
			if (LANDSCAPE)
			{
				mainBg = Resources.Load<Sprite>(dir + "/hp_bg_welcome_landscape");
			}
			else
			{
				mainBg =
					Resources.Load<Sprite>(dir +
					                       "/hp_bg_main_jamaican_me_hazy_ref");
			}

			stashBg = Resources.Load<Sprite>(dir + "/hp_bg_stash_420");
			currCashImg = Resources.Load<Sprite>(dir + "/hp_currency_420");
			welcomeBackCashIconImg = Resources.Load<Sprite>(dir + "/hp_cash_icon_420");
			timerImage = Resources.Load<Sprite>(dir + "/hp_timer_icon_420");


			welcomeBackgroundImg.sprite = welcomeBackgroundGOS;
			loadingScreenBackgroundImg.sprite = welcomeBackgroundGOS;

			puffImage = Resources.Load<Sprite>(dir + "/hp_puffpuff_420_icon_sm");
			puffImageLocked =Resources.Load<Sprite>(dir + "/hp_puffpuff_420_icon_sm_locked");
			              
			puffPuffUpgradeBtnImg =	Resources.Load<Sprite>(dir + "/hp_puff_puff_420_icon");
			upInSmokeProcessImg = Resources.Load<Sprite>(dir + "/hp_up_in_smoke_420_button");
		}
		else if (SPECIAL_EVENT)
		{
			// This branch assigns neither timerImage nor puffBackgroundImg. Both keep whatever
			// sprite they held before.
			dir = "StrainsEvent";

			homegrownImg = LoadStrainName(dir, "jamaican_dream");
			maui_wauiImg = LoadStrainName(dir, "pinapple_punch");
			northern_lightsImg = LoadStrainName(dir, "hawaiian_snow");
			og_kush = LoadStrainName(dir, "mango_kush");
			purple_kushImg = LoadStrainName(dir, "panama_red");
			pineapple_expressImg = LoadStrainName(dir, "fruity_pebbles");
			strawberry_coughImg = LoadStrainName(dir, "great_white_shark");
			banana_kushImg = LoadStrainName(dir, "super_lemon_haze");
			tangerine_dreamImg = LoadStrainName(dir, "acapulco_gold");
			super_skunkImg = LoadStrainName(dir, "light_of_jah");
			

			homegrownImgLocked = LoadStrainName(dir, "jamaican_dream", true);
			maui_wauiImgLocked = LoadStrainName(dir, "pinapple_punch", true);
			northern_lightsImgLocked = LoadStrainName(dir, "hawaiian_snow", true);
			og_kushLocked = LoadStrainName(dir, "mango_kush", true);
			purple_kushImgLocked =LoadStrainName(dir, "panama_red", true);
			pineapple_expressImgLocked = LoadStrainName(dir, "fruity_pebbles", true);
			strawberry_coughImgLocked = LoadStrainName(dir, "great_white_shark", true);
			banana_kushImgLocked = LoadStrainName(dir, "super_lemon_haze", true);
			tangerine_dreamImgLocked = LoadStrainName(dir, "acapulco_gold", true);
			super_skunkImgLocked = LoadStrainName(dir, "light_of_jah", true);

			currencyImage = Resources.Load<Sprite>(dir + "/hp_currency_420");
			currencyImageLocked = Resources.Load<Sprite>(dir + "/hp_currency_locked_420");
			
			multiplierImg = Resources.Load<Sprite>(dir + "/hp_multiplier_icon_420");
			multiplierImgLocked = Resources.Load<Sprite>(dir + "/hp_multiplier_icon_locked_420");
			
			//Menu BGs
			if (LANDSCAPE)
			{
				mainBg = Resources.Load<Sprite>(dir + "/hp_bg_main_landscape");
			}
			else
			{
				mainBg =
					Resources.Load<Sprite>(dir +
					                       "/hp_bg_main_jamaican_me_hazy_ref");
			}

			stashBg = Resources.Load<Sprite>(dir + "/hp_bg_stash_420");
			currCashImg = Resources.Load<Sprite>(dir + "/hp_currency_420");
			welcomeBackCashIconImg = Resources.Load<Sprite>(dir + "/hp_cash_icon_420");
		

			welcomeBackgroundImg.sprite = welcomeBackgroundEvent;
			loadingScreenBackgroundImg.sprite = welcomeBackgroundEvent;

			puffImage = Resources.Load<Sprite>(dir + "/hp_puffpuff_420_icon_sm");
			puffImageLocked =Resources.Load<Sprite>(dir + "/hp_puffpuff_420_icon_sm_locked");
			              
			puffPuffUpgradeBtnImg =	Resources.Load<Sprite>(dir + "/hp_puff_puff_420_icon");
			upInSmokeProcessImg = Resources.Load<Sprite>(dir + "/hp_up_in_smoke_420_button");
		}
		else
		{
			homegrownImg = LoadStrainName(dir, "homegrown");
			maui_wauiImg = LoadStrainName(dir, "maui_waui");
			northern_lightsImg = LoadStrainName(dir, "northern_lights");
			og_kush = LoadStrainName(dir, "og_kush");
			purple_kushImg =LoadStrainName(dir, "purple_kush");
			pineapple_expressImg = LoadStrainName(dir, "pineapple_express");
			strawberry_coughImg = LoadStrainName(dir, "strawberry_cough");
			banana_kushImg = LoadStrainName(dir, "banana_kush");
			tangerine_dreamImg = LoadStrainName(dir, "tangerine_dream");
			super_skunkImg = LoadStrainName(dir, "super_skunk");
			
			homegrownImgLocked = LoadStrainName(dir, "homegrown", true);
			maui_wauiImgLocked = LoadStrainName(dir, "maui_waui", true);
			northern_lightsImgLocked = LoadStrainName(dir, "northern_lights", true);
			og_kushLocked = LoadStrainName(dir, "og_kush", true);
			purple_kushImgLocked =LoadStrainName(dir, "purple_kush", true);
			pineapple_expressImgLocked = LoadStrainName(dir, "pineapple_express", true);
			strawberry_coughImgLocked = LoadStrainName(dir, "strawberry_cough", true);
			banana_kushImgLocked = LoadStrainName(dir, "banana_kush", true);
			tangerine_dreamImgLocked = LoadStrainName(dir, "tangerine_dream", true);
			super_skunkImgLocked = LoadStrainName(dir, "super_skunk", true);
			
			currencyImage = Resources.Load<Sprite>(dir + "/hp_currency_icon");
			currencyImageLocked = Resources.Load<Sprite>(dir + "/hp_currency_icon_locked");
			
			multiplierImg = Resources.Load<Sprite>(dir + "/hp_multiplier_icon");
			multiplierImgLocked = Resources.Load<Sprite>(dir + "/hp_multiplier_icon_locked");
			
			//Menu BGs
			if (LANDSCAPE)
			{
				mainBg = Resources.Load<Sprite>(dir + "/hp_bg_main_landscape");
			}
			else
			{
				mainBg = Resources.Load<Sprite>(dir + "/hp_bg_main");
			}

			puffBackgroundImg.sprite = Resources.Load<Sprite>(dir +  "/hp_bg_upinsmoke");
			stashBg = Resources.Load<Sprite>(dir + "/hp_bg_stash");
			currCashImg = Resources.Load<Sprite>(dir + "/hp_currency_icon");
			welcomeBackCashIconImg = Resources.Load<Sprite>(dir + "/hp_cash_icon");
			timerImage = Resources.Load<Sprite>(dir + "/hp_timer_icon");

			puffImage = Resources.Load<Sprite>(dir + "/hp_puffpuff_icon_sm");
			puffImageLocked =Resources.Load<Sprite>(dir + "/hp_puffpuff_icon_sm_locked");
			              
			puffPuffUpgradeBtnImg =	Resources.Load<Sprite>(dir + "/hp_puffpuff_confirm_icon");
			upInSmokeProcessImg = Resources.Load<Sprite>(dir + "/hp_up_in_smoke_button");

			welcomeBackgroundImg.sprite = welcomeBackground;
			loadingScreenBackgroundImg.sprite = welcomeBackground;
		}

		// Applies the chosen sprites to the shared UI images. The same currency sprite fills every
		// cash icon, and the puff sprites fill the up-in-smoke views.
		mainBackgroundImg.sprite = mainBg;
		stashBackgroundImg.sprite = stashBg;
		uiCurrencyImg.sprite = currCashImg;
		welcomeBackCashIcon.sprite = currCashImg;
		welcomeTimerImg.sprite = timerImage;
		statsCashIconImg1.sprite = currCashImg;
		statsCashIconImg2.sprite = currCashImg;
		statsCashIconImg3.sprite = currCashImg;
		goldShopCashIcon.sprite = currCashImg;
		cashUpgradeTabImg.sprite = welcomeBackCashIconImg;
		cashUpgradeTabImg2.sprite = welcomeBackCashIconImg;
		upInSmokeBtnImg.sprite = upInSmokeProcessImg;
		upInSmokeTitleBarImg.sprite = upInSmokeProcessImg;
		upInSmokeTotalImg.sprite = puffImage;
		upInSmokeClaimBtnImg.sprite = puffImage;
		upInSmokeTabBig.sprite = puffPuffUpgradeBtnImg;
		upInSmokeTabSmall.sprite = puffImage;
		puffUpgradeAmtImg.sprite = puffImage;
		upInSmokeConfirmPopup.sprite = puffPuffUpgradeBtnImg;
		upInSmokeConfirmPopup2.sprite = puffPuffUpgradeBtnImg;
		statsPuff1Img.sprite = puffImage;
		statsPuff2Img.sprite = puffImage;
		// The all-strains sprites always come from the main folder, whatever the mode.
		allStrainsImg = LoadStrainName("Strains", "all");
		allStrainsImgLocked = LoadStrainName("Strains", "all", true);

		// The animation frames are loaded only once per controller, not on every graphics setup.
		if (!upInSmokeLoaded)
		{
			upInSmokeLoaded = true;
			StartCoroutine(LoadUpInSmokeAnim());
		}
	}

	/// <summary>
	/// Builds a resource path such as "Strains/hp_plant_og_kush", with "_locked" appended for the
	/// greyed version, and loads it as a sprite. A missing path gives null.
	/// </summary>
	private Sprite LoadStrainName(string dir, string name, bool locked = false)
	{
		string lockedSuffix = string.Empty;

		if (locked)
		{
			lockedSuffix = "_locked";
		}
		
		return Resources.Load<Sprite>(dir + "/hp_plant_" + name + lockedSuffix);
	}

	/// <summary>
	/// Tutorial state machine, disabled in both event modes. newGame restarts it at the first step.
	/// Otherwise it closes the current tip and advances one step, and backOne only moves
	/// ShowTrimmersMenu back to ShowTrimmers.
	/// </summary>
	public void NextTutorial(bool newGame = false, bool backOne = false)
	{
		if (MODE_GOT || SPECIAL_EVENT)
		{
			return;
		}
		
		Debug.Log("Next Tutorial " + gameState.tutorialStep);
		
		if (newGame)
		{
			gameState.tutorialStep = TutorialStep.ClickHomeGrown;
			gui.ShowAllButtons(false);
			gui.ShowEventButtons(false);
		}
		else
		{

			gui.CloseTutorial();

			switch(gameState.tutorialStep)
			{
				case TutorialStep.ClickHomeGrown:
					gameState.tutorialStep = TutorialStep.BuyAnotherHomeGrown;
					break;
				case TutorialStep.BuyAnotherHomeGrown:
					gameState.tutorialStep = TutorialStep.KeepClicking;
					break;
				case TutorialStep.KeepClicking:
					gameState.tutorialStep = TutorialStep.KeepClicking2;
					break;
				case TutorialStep.KeepClicking2:
					gameState.tutorialStep = TutorialStep.BuyNextStrain;
					break;
				case TutorialStep.BuyNextStrain:
					gameState.tutorialStep = TutorialStep.WaitingForCash;
					break;
				case TutorialStep.WaitingForCash:
					gameState.tutorialStep = TutorialStep.ShowTrimmers;
					break;
				case TutorialStep.ShowTrimmers:
					// Landscape jumps from ShowTrimmers straight to Done.
					if (LANDSCAPE)
					{
						// Skip the tutorial text - landscape doesn't have menu
						gameState.tutorialStep = TutorialStep.Done;
					}
					else
					{
						gameState.tutorialStep = TutorialStep.ShowTrimmersMenu;
					} 
					break;
				case TutorialStep.ShowTrimmersMenu:
					if (backOne)
					{
						gameState.tutorialStep = TutorialStep.ShowTrimmers;
					}
					else
					{
						gameState.tutorialStep = TutorialStep.Done;
					}
					break;	
				default:
					gameState.tutorialStep = TutorialStep.Done;
					break;
			}
		}


		// A step other than Done opens its tip. Done restores the hidden buttons and may show the
		// event notification.
		if (gameState.tutorialStep != TutorialStep.Done)
		{
			gui.OpenTutorial();
		}
		else
		{
			gui.ShowAllButtons(true);
			gui.ShowEventButtons(true);

			if (!eventNotificationShown)
			{
				gui.OpenNewEventNotification();
			}
		}
	}
	
	/// <summary>
	/// Recounts reached unlocks. A row with positive businessIndex refers to
	/// businesses[businessIndex - 1]. A row with businessIndex 0 counts only when every business
	/// owns at least its goal; for example, with goal 25, one business at 24 is enough to leave it
	/// uncounted.
	/// </summary>
	void setUnlockCount()
	{
		numUnlocked = 0;

		for (int i = 0; i < unlocksList.Length; i++)
		{
			Unlocks unlock = unlocksList[i];

			if (unlock.businessIndex > 0 && gameState.businesses[unlock.businessIndex -1].baseAmount >= unlock.goal  )
			{
				numUnlocked++;
			}
			else if (unlock.businessIndex == 0)
			{
				bool unlocked = true;

				for (int j = 0; j < gameState.businesses.Length; j ++ )
				{
					if (gameState.businesses[j].baseAmount < unlock.goal)
					{
						unlocked = false;
						break;
					}
				}
				
				if (unlocked)
				{
					
					numUnlocked++;
				}
			
			}
			
		}
	}

	/**
	 * Sets up each business with the next unlock bonus for easier display
	 * newGame == true Will make each business have a nextBonus
	 * newGame == false, will check next bonus for each item to make sure unlocked
	 *
	 */
	void setNextBonusIndex(bool newGame)
	{
		int i;
		
		// With newGame, each business keeps the row with the lowest goal still above the amount
		// owned, compared against the index it already holds, where -1 means none. For example,
		// owning 30 with goals 25, 50 and 100 skips 25 as reached, takes 50, then skips 100 as
		// higher.
		if (newGame)
		{
			for (i = 0; i < unlocksList.Length; i++)
			{
				Unlocks unlock = unlocksList[i];

				if (unlock == null)
				{
					continue;
				}

				if (unlock.businessIndex < 1)
				{
					continue;
				}

				int bizIndex = unlock.businessIndex - 1;

				int currentMin = gameState.businesses[bizIndex].nextBonusIndex;

				if (currentMin >= unlocksList.Length )
				{
					continue;
				}

				if (currentMin != -1 && (unlock.goal >= unlocksList[currentMin].goal))
				{
					continue;
				}

				if (unlock.goal <= gameState.businesses[bizIndex].baseAmount)
				{
					// This bonus is before we got the business
					continue;
				}

				gameState.businesses[bizIndex].nextBonusIndex = i;
	
			}

			for (int p = 0; p < unlocksPanel.Length; p++)
			{
				UnlockItemDetail[] bonuses = unlocksPanel[p].GetComponentsInChildren<UnlockItemDetail>(true);

				foreach (UnlockItemDetail detail in bonuses)
				{
					detail.SetTexts();
				}
			}
			
		}
		{
			UnlockItem[] bonuses = unlocksMainPanel.GetComponentsInChildren<UnlockItem>(true);

			foreach (UnlockItem unlockItem in bonuses)
			{
				int idx = unlockItem.index;
				Unlocks unlock = null;
				
				// Item index 10 is the all-strains item. It shows the businessIndex 0 row whose
				// goal equals nextEntrepreneurUnlock, and if several match, the last one wins.
				if (idx == 10)
				{
					
					int entrepreneurGoal = gameState.nextEntrepreneurUnlock;
					
					if (entrepreneurGoal == -1)
					{
						continue;
					}
					else
					{
						bool found = false;

						for (int k = 0; k < unlocksList.Length ; k++)
						{
							Unlocks allStrainsUnlock = unlocksList[k];
							if (allStrainsUnlock.businessIndex == 0 && allStrainsUnlock.goal == entrepreneurGoal)
							{
								unlock = allStrainsUnlock;
							}
						}
					}
				}
				else
				{
					i = gameState.businesses[idx].nextBonusIndex;


					// -1 means the business has no further unlock. An index past the list is
					// skipped as well.
					if (i == -1 || i >= unlocksList.Length)
					{
						continue;
					}

					unlock = unlocksList[i];
				}

				if (unlock != null)
				{
					unlockItem.achievement = unlock;
					unlockItem.SetTexts();
				}
			}
		}
	}

	/// <summary>
	/// Credits cash for the time since stopTime, or for forceTime when that is positive. Profit is
	/// valued with the current multipliers and video bonus, not those in effect while away.
	/// </summary>
	public void earnedWhileAway(double forceTime = 0d)
	{
		// Must read stopTime before it is zeroed below.
		checkTokeTime();
		
		earnedWhileOffline = 0; //how much was earned while the game was closed
		timePassed = 0;
		if (gameState.stopTime != 0)
		{
			double now = UnixTimeNow();
			
			timePassed = now - gameState.stopTime;
			// Time away is capped at 2592000 seconds, which is 30 days.
			if (timePassed > 2592000)
			{
				timePassed = 2592000;
			}

			Debug.Log("Time since last session " + timePassed);
			
			// Zeroing stopTime makes a second call without a new stop time credit nothing.
			gameState.stopTime = 0;
		}
		if (timePassed > 0 || forceTime > 0)
		{
			if (forceTime > 0)
			{
				timePassed = forceTime;
				Debug.Log("Forced time  " + forceTime);
			}
			for(int i = 0; i < gameState.businesses.Length; i++)
			{
				if (gameState.businesses[i].automatic)
				{
					// Automatic businesses are paid for whole cycles only, and the remainder
					// becomes the new timer. For example, timer 1, cooldown 3 and 10 seconds away
					// give floor(11 / 3) = 3 cycles and a new timer of 11 % 3 = 2.
					double newCurrentTime = gameState.businesses[i].currentTime + timePassed;
					double numCooldownPeriods = newCurrentTime/gameState.businesses[i].cooldownTime;
					numCooldownPeriods = System.Math.Floor(numCooldownPeriods);
					
					gameState.businesses[i].currentTime = (gameState.businesses[i].currentTime + timePassed) % gameState.businesses[i].cooldownTime;
					
					double profitForPeriod = getProfitPerPeriod(i) * numCooldownPeriods;
					earnedWhileOffline += profitForPeriod;
					
					Debug.Log("Business " + i + " earned  " + profitForPeriod + " over " + numCooldownPeriods + " cycles.");
				}
				else if (gameState.businesses[i].running)
				{
					// A manual business that was mid-cycle can finish at most one cycle while
					// away, then stops.
					gameState.businesses[i].currentTime += timePassed;
					if( gameState.businesses[i].currentTime >= gameState.businesses[i].cooldownTime )
					{
						gameState.businesses[i].currentTime = 0;
						
						double profitForPeriod = getProfitPerPeriod(i);
						earnedWhileOffline += profitForPeriod;
						gameState.businesses[i].running = false;
						
						Debug.Log("Business " + i + " earned  " + profitForPeriod);
					}
				}	
			}
			
			Debug.Log("Earned offline " + earnedWhileOffline);
			UpdateCash(earnedWhileOffline);
		}

	}
	
	/// <summary>
	/// In GOS mode with the bong bar, an active toke bonus that is not yet on cooldown is put on
	/// cooldown dated from stopTime, and the bar is zeroed.
	/// </summary>
	private void checkTokeTime()
	{
		// First catch if we were on 420 mode and came back
		if (!USES_BONG_TAP_BAR)
		{
			return;
		}

		if (MODE_GOT && !gameState.bongTimerCooldown)
		{
			// FIRST TIME
			BongTimerUI bongTimer = bongTapBar.GetComponent<BongTimerUI>();
			if (bongTimer.tokeTime > 0)
			{
				gameState.bongTimerCurrentTime = gameState.stopTime;
				gameState.bongTimerCooldown = true;
				
				updateBongTimer();
				
			}
		}
	}

	private void clearPanels()
	{
		// Each child is detached before Destroy. Destroy only takes effect at the end of the
		// frame, so without detaching, the GetComponentsInChildren calls made later in the same
		// frame would still find the old rows.
		foreach (Transform child in trimmerPanel.transform.GetChildren())
		{
			child.SetParent(null);
			Destroy(child.gameObject);
		}
		
		foreach (Transform child in upgradesPanel.transform.GetChildren())
		{
			child.SetParent(null);
			Destroy(child.gameObject);
		}
		
		foreach (Transform child in upgradesPuffPanel.transform.GetChildren())
		{
			child.SetParent(null);
			Destroy(child.gameObject);
		}
		
		for(int i = 0; i < unlocksPanel.Length; i++)
		{
			foreach (Transform child in unlocksPanel[i].transform.GetChildren())
			{
				child.SetParent(null);
				Destroy(child.gameObject);
			} 
		}
	}
	
	/// <summary>
	/// Rebuilds unlock, cash upgrade, puff upgrade and trimmer rows from the active mode's tables
	/// and hard-coded trimmer lists. Each table is read as grid[column, row] with row 0 a header.
	/// Empty cells become "0", or an empty string for names.
	/// </summary>
	private void readData()
	{
		numTrimmers = 0;
		totalUpgrades = 0;
		totalUpgradesPuff = 0;
		numUnlocked = 0;
		
		// Unlocks
		string[,] grid;
		if (!MODE_GOT && !SPECIAL_EVENT)
		{
			grid = CSVReader.SplitCsvGrid(unlocksTxt.text);
		}
		else if (SPECIAL_EVENT)
		{
			grid = CSVReader.SplitCsvGrid(unlocksEventTxt.text);
		}
		else
		{
			grid = CSVReader.SplitCsvGrid(unlocksGOSTxt.text);
		}
		
			
		// Rows 1 to GetUpperBound(1) - 1 are read, which is exactly the number of slots allocated
		// here, so the last row index of the grid is never read.
		unlocksList = new Unlocks[ (grid.GetUpperBound(1)-1) ];
		
		int prevBiz = -500;
		
		int curBizCount = 18730;
		
		int idx = 0;
		for(int i=1;i<grid.GetUpperBound(1);i++)
		{
			Unlocks unlock = new Unlocks();
			
			string value = grid[0, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			unlock.businessIndex = int.Parse(value);
			
			value = grid[1, i];
			if (value == null || value == string.Empty)
			{
				value = string.Empty;
			}
			
			unlock.name = value;
			
			value = grid[2, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			unlock.goal = int.Parse(value);
			
			
			value = grid[3, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			unlock.targetBusinessIndex = int.Parse(value);
			
			value = grid[4, i];
			
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			unlock.profitMultiplier = double.Parse(value);
			
			value = grid[5, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			unlock.speedMultiplier = double.Parse(value);
			
			unlocksList[i - 1] = unlock;
			
			// instantiate new gameobject
			GameObject go = Instantiate(unlocksPrefab) ;
			UnlockItemDetail detail = go.GetComponent<UnlockItemDetail>();
			detail.achievement = unlock;
			detail.index = i-1;
			detail.SetTexts();
				
			// Each detail row goes under unlocksPanel[businessIndex], so every businessIndex in
			// the table must be a valid index into that array, with 0 for whole-farm rows.
			go.transform.SetParent(unlocksPanel[unlock.businessIndex].transform, false);
			go.transform.localScale = new Vector3(1,1,1);
			
		}

		// UPGRADES

		if (!MODE_GOT && !SPECIAL_EVENT)
		{
			grid = CSVReader.SplitCsvGrid(cashUpgradesTxt.text);
		}
		else if (SPECIAL_EVENT)
		{
			grid = CSVReader.SplitCsvGrid(cashUpgradesEventTxt.text);
		}
		else
		{
			grid = CSVReader.SplitCsvGrid(cashUpgradesGOSTxt.text);
		}
		
		upgradeList = new CashUpgrade[(grid.GetUpperBound(1)-1)];

		// The fast purchase row is created first, with index -1, so it is the first child of the
		// panel.
		addUpgradeItem(null, -1); //fast purchase button

		for(int i=1;i<grid.GetUpperBound(1);i++)
		{
			CashUpgrade upgrade = new CashUpgrade();

			string value = grid[0, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			upgrade.businessIndex = int.Parse(value);
			
			value = grid[1, i];
			if (value == null || value == string.Empty)
			{
				value = string.Empty;
			}
			
			upgrade.name = value;
			
			value = grid[2, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			upgrade.price = double.Parse(value);
			
			value = grid[3, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			upgrade.profitMultiplier = double.Parse(value);
			
			value = grid[4, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			upgrade.pppEffectiveness = double.Parse(value);
			
			upgradeList[i - 1] = upgrade;
			
			// Passes the CSV row number, not the array index, so UpgradeItem.index addresses
			// gameState.upgrades directly. Row 1 is upgradeList[0] and slot 1.
			addUpgradeItem(upgrade, i);

		}
		
		// PUFF PUFF

		if (!MODE_GOT && !SPECIAL_EVENT)
		{
			grid = CSVReader.SplitCsvGrid(puffPuffUpgradesTxt.text);
		}
		else if (SPECIAL_EVENT)
		{
			grid = CSVReader.SplitCsvGrid(puffPuffUpgradesEventTxt.text);
		}
		else
		{
			grid = CSVReader.SplitCsvGrid(puffPuffUpgradesGOSTxt.text);
		}
		
		upgradePuffList = new PuffPuffUpgrade[(grid.GetUpperBound(1)-1)];
		
		//reset
		totalUpgradesPuff = 0;
		
		// As for cash upgrades, the puff fast purchase row comes first, and later rows are indexed
		// by CSV row number.
		addUpgradePuffItem(null, -1); //fast purchase button

		for(int i=1;i<grid.GetUpperBound(1);i++)
		{
			PuffPuffUpgrade puff = new PuffPuffUpgrade();

			string value = grid[0, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			puff.businessIndex = int.Parse(value);
			
			value = grid[1, i];
			if (value == null || value == string.Empty)
			{
				value = string.Empty;
			}
			
			puff.name = value;
			
			value = grid[2, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			puff.price = double.Parse(value);
			
			value = grid[3, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			puff.addCommodities = int.Parse(value);
			
			value = grid[4, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			puff.profitMultiplier = double.Parse(value);
			
			value = grid[5, i];
			if (value == null || value == string.Empty)
			{
				value = "0";
			}
			
			puff.pppEffectiveness = double.Parse(value);
			
			upgradePuffList[i - 1] = puff;

			addUpgradePuffItem(puff, i);

		}

		
		// Ten Normal trimmers per mode, one per business: the loop index is the business index and
		// each has a fixed cash cost. Normal trimmers are owned once their business is automatic.
		if (MODE_GOT)
		{
			for (int i = 0; i < 10; i++)
			{
				//WEED SUIT special
				switch (i)
				{
					case 0:
						addTrimmer("Flat Tyrell", 8.25E+02, i, ManagerItem.TrimmerType.Normal);
						break;
					case 1:
						addTrimmer("Imp Possible", 24750, i, ManagerItem.TrimmerType.Normal);
						break;
					case 2:
						addTrimmer("Rainbow Worm", 165000, i, ManagerItem.TrimmerType.Normal);
						break;
					case 3:
						addTrimmer("Odor", 2.035E+06, i, ManagerItem.TrimmerType.Normal);
						break;
					case 4:
						addTrimmer("Lord Bareass", 4.73E+06, i, ManagerItem.TrimmerType.Normal);
						break;
					case 5:
						addTrimmer("White Skywalker", 1.595E+08, i, ManagerItem.TrimmerType.Normal);
						break;
					case 6:
						addTrimmer("Stinkfinger", 3.66663E+10, i, ManagerItem.TrimmerType.Normal);
						break;
					case 7:
						addTrimmer("Khal Dungo", 6.05E+10, i, ManagerItem.TrimmerType.Normal);
						break;
					case 8:
						addTrimmer("Buttery Tyrell", 1.683E+12, i, ManagerItem.TrimmerType.Normal);
						break;
					case 9:
						addTrimmer("George R. R. R.", 1.22199E+13, i, ManagerItem.TrimmerType.Normal);
						break;
					default:
						addTrimmer("Flat Tyrell", 825, i, ManagerItem.TrimmerType.Normal);
						break;
				}
			}
		}
		else if (SPECIAL_EVENT)
		{
			for (int i = 0; i < 10; i++)
			{
				//LOVE special
				switch (i)
				{
					case 0:
						addTrimmer("Alyssa", 272, i, ManagerItem.TrimmerType.Normal);
						break;
					case 1:
						addTrimmer("Amy", 4588, i, ManagerItem.TrimmerType.Normal);
						break;
					case 2:
						addTrimmer("Aunt Floyd", 41088, i, ManagerItem.TrimmerType.Normal);
						break;
					case 3:
						addTrimmer("Bud Ross", 132765, i, ManagerItem.TrimmerType.Normal);
						break;
					case 4:
						addTrimmer("Elvis", 2209507, i, ManagerItem.TrimmerType.Normal);
						break;
					case 5:
						addTrimmer("Floyd", 572234116, i, ManagerItem.TrimmerType.Normal);
						break;
					case 6:
						addTrimmer("Gangi", 9571000000, i, ManagerItem.TrimmerType.Normal);
						break;
					case 7:
						addTrimmer("Gorde", 36972000000, i, ManagerItem.TrimmerType.Normal);
						break;
					case 8:
						addTrimmer("Penny", 77777000000, i, ManagerItem.TrimmerType.Normal);
						break;
					case 9:
						addTrimmer("Shorty", 142000000000, i, ManagerItem.TrimmerType.Normal);
						break;
					default:
						addTrimmer("Alyssa", 272, i, ManagerItem.TrimmerType.Normal);
						break;
				}
			}
		}
		else
		{
			for (int i = 0; i < 10; i++)
			{
				switch (i)
				{
					case 0:
						addTrimmer("Amy", 1e3, i, ManagerItem.TrimmerType.Normal);
						break;
					case 1:
						addTrimmer("Bud Ross", 15000, i, ManagerItem.TrimmerType.Normal);
						break;
					case 2:
						addTrimmer("Cooper", 1e5, i, ManagerItem.TrimmerType.Normal);
						break;
					case 3:
						addTrimmer("B. Green", 500000, i, ManagerItem.TrimmerType.Normal);
						break;
					case 4:
						addTrimmer("Alyssa", 1.2e6, i, ManagerItem.TrimmerType.Normal);
						break;
					case 5:
						addTrimmer("Curtis", 1e7, i, ManagerItem.TrimmerType.Normal);
						break;
					case 6:
						addTrimmer("Luna", 111111111, i, ManagerItem.TrimmerType.Normal);
						break;
					case 7:
						addTrimmer("I.C. Green", 555555555, i, ManagerItem.TrimmerType.Normal);
						break;
					case 8:
						addTrimmer("Rodney", 1e10, i, ManagerItem.TrimmerType.Normal);
						break;
					case 9:
						addTrimmer("Shorty", 1e11, i, ManagerItem.TrimmerType.Normal);
						break;
					default:
						addTrimmer("Amy", 1e3, i, ManagerItem.TrimmerType.Normal);
						break;
				}
			}
		}

		// The simple upgrader trimmer exists in the main game and GOS mode but not in the LOVE
		// event.
		if (!SPECIAL_EVENT)
		{
			addTrimmer("Aunt Floyd", 1, 0, ManagerItem.TrimmerType.UpgradeSimple);
		}

		if (MODE_GOT)
		{
			// Analyst trimmers are assigned to businesses in reverse: loop step 0 gets business 9
			// and step 9 gets business 0. In GOS mode each costs 10 * 10^99, which is 1e100.
			for (int i = 0; i < 10; i++)
			{
				switch (i)
				{
					case 0:
						addTrimmer("No One", 10 * Math.Pow(10, 99), 9, ManagerItem.TrimmerType.Analyst);
						break;
					case 1:
						addTrimmer("Giantsbreath", 10 * Math.Pow(10, 99), 8, ManagerItem.TrimmerType.Analyst);
						break;
					case 2:
						addTrimmer("High Parrot", 10 * Math.Pow(10, 99), 7, ManagerItem.TrimmerType.Analyst);
						break;
					case 3:
						addTrimmer("Miss Andy", 10 * Math.Pow(10, 99), 6, ManagerItem.TrimmerType.Analyst);
						break;
					case 4:
						addTrimmer("The Puppy", 10 * Math.Pow(10, 99), 5, ManagerItem.TrimmerType.Analyst);
						break;
					case 5:
						addTrimmer("Kingslimer", 10 * Math.Pow(10, 99), 4, ManagerItem.TrimmerType.Analyst);
						break;
					case 6:
						addTrimmer("Brawn of Barf", 10 * Math.Pow(10, 99), 3, ManagerItem.TrimmerType.Analyst);
						break;
					case 7:
						addTrimmer("Demerits", 10 * Math.Pow(10, 99), 2, ManagerItem.TrimmerType.Analyst);
						break;
					case 8:
						addTrimmer("Red Smoker", 10 * Math.Pow(10, 99), 1, ManagerItem.TrimmerType.Analyst);
						break;
					case 9:
						addTrimmer("Circusy", 10 * Math.Pow(10, 99), 0, ManagerItem.TrimmerType.Analyst);
						break;
				}
			}
		} 
		else if (!SPECIAL_EVENT)
		{
			// NORMAL GAME
			for (int i = 0; i < 10; i++)
			{
				switch (i)
				{
					case 0:
						addTrimmer("Lauren", 10, 9, ManagerItem.TrimmerType.Analyst);
						break;
					case 1:
						addTrimmer("Burt", 100, 8, ManagerItem.TrimmerType.Analyst);
						break;
					case 2:
						addTrimmer("Zeke", 1000, 7, ManagerItem.TrimmerType.Analyst);
						break;
					case 3:
						addTrimmer("Sunshine", 9999, 6, ManagerItem.TrimmerType.Analyst);
						break;
					case 4:
						addTrimmer("Dwayne", 1e5, 5, ManagerItem.TrimmerType.Analyst);
						break;
					case 5:
						addTrimmer("Brie", 1e6, 4, ManagerItem.TrimmerType.Analyst);
						break;
					case 6:
						addTrimmer("Star", 1e7, 3, ManagerItem.TrimmerType.Analyst);
						break;
					case 7:
						addTrimmer("Dirty Harry", 1e8, 2, ManagerItem.TrimmerType.Analyst);
						break;
					case 8:
						addTrimmer("Remy", 1e9, 1, ManagerItem.TrimmerType.Analyst);
						break;
					case 9:
						addTrimmer("Lina", 1e10, 0, ManagerItem.TrimmerType.Analyst);
						break;
					default:
						addTrimmer("Lauren", 10, 0, ManagerItem.TrimmerType.Analyst);
						break;
				}
			}
		}

		// Fast purchase trimmer. Its ownership comes from gameState.fastPurchaseUpgrader, and its
		// business index 0 plays no part in that check.
		if (!SPECIAL_EVENT)
		{
			addTrimmer("Uncle Floyd", 3.3E+10, 0, ManagerItem.TrimmerType.UpgradeFastPurchase);
		}

		// Discounts!
		if (!SPECIAL_EVENT && !MODE_GOT)
		{
			// Discount trimmers, main game only. Case 0 keeps the defaults set just below
			// (business 1). Prices are parsed with NumberStyles.Float, so "10E+102" is 1e103.
			for (int i = 0; i < 9; i++)
			{
				string label = "Undead Remy";
				int bizIndex = 1;
				double price = double.Parse("10E+102", System.Globalization.NumberStyles.Float);
				switch (i)
				{
					case 1:
						label = "Lorenzo";
						bizIndex = 6;
						price = double.Parse("75E+105", System.Globalization.NumberStyles.Float);
						break;
					case 2:
						label = "Gorde";
						bizIndex = 7;
						price = double.Parse("250E+108", System.Globalization.NumberStyles.Float);
						break;
					case 3:
						bizIndex = 3;
						label = "Undead Mitch";
						price = double.Parse("100E+111", System.Globalization.NumberStyles.Float);
						break;
					case 4:
						bizIndex = 8;
						label = "Kitty";
						price = double.Parse("50E+114", System.Globalization.NumberStyles.Float);
						break;
					case 5:
						bizIndex = 4;
						label = "Undead Brie";
						price = double.Parse("3E+117", System.Globalization.NumberStyles.Float);
						break;
					case 6:
						bizIndex = 5;
						label = "Penny";
						price = double.Parse("750E+117", System.Globalization.NumberStyles.Float);
						break;
					case 7:
						bizIndex = 2;
						label = "Elvis Green";
						price = double.Parse("3E+120", System.Globalization.NumberStyles.Float);
						break;
					case 8:
						bizIndex = 9;
						label = "Gangi";
						price = double.Parse("33E+123", System.Globalization.NumberStyles.Float);
						break;
				}

				addTrimmer(label, price, bizIndex, ManagerItem.TrimmerType.Discount);
			}

			addTrimmer("Bud Ross", double.Parse("9E+126", System.Globalization.NumberStyles.Float), 0, ManagerItem.TrimmerType.Discount);
		}

		updatePanels();
	}

	/// <summary>
	/// Sizes the scroll content to match the rows: 250 per upgrade row times 12 is 3000, plus 1000
	/// in landscape. Trimmers take 350 per visible row, so 12 rows give 4200. Unlock panels use
	/// fixed heights. Each panel is moved down by half its new height.
	/// </summary>
	void updatePanels()
	{
		int newHeight = 250 * UPGRADES_TO_SHOW;

		if (LANDSCAPE)
		{
			newHeight += 1000;
		}
		
		
		RectTransform rectTr = upgradesPanel.GetComponent<RectTransform>();
		rectTr.sizeDelta = new Vector2(rectTr.sizeDelta.x, newHeight);
		rectTr.anchoredPosition = new Vector3(rectTr.anchoredPosition.x, -newHeight * .5f);

		
		
		newHeight = 250 * UPGRADES_TO_SHOW;

		if (LANDSCAPE)
		{
			newHeight += 1000;
		}


		rectTr = upgradesPuffPanel.GetComponent<RectTransform>();
		rectTr.sizeDelta = new Vector2(rectTr.sizeDelta.x, newHeight);
		rectTr.anchoredPosition = new Vector3(rectTr.anchoredPosition.x, -newHeight * .5f);
		

		newHeight = 350 * numTrimmers;
		rectTr = trimmerPanel.GetComponent<RectTransform>();
		rectTr.sizeDelta = new Vector2(rectTr.sizeDelta.x, newHeight);
		rectTr.anchoredPosition = new Vector3(rectTr.anchoredPosition.x, -newHeight * .5f);


		for (int i = 0; i < unlocksPanel.Length; i++)
		{
			if (!MODE_GOT && !SPECIAL_EVENT)
			{
				if (i == 0)
				{
					newHeight = 3997;
				}
				else
				{
					newHeight = 3698;
				}
			}
			else
			{
				newHeight = 1000;
			}
			
			rectTr = unlocksPanel[i].GetComponent<RectTransform>();
			rectTr.sizeDelta = new Vector2(rectTr.sizeDelta.x, newHeight);
			rectTr.anchoredPosition = new Vector3(rectTr.anchoredPosition.x, -newHeight * .5f);
			
		}
	}

	public void removeTrimmer()
	{
		numTrimmers--;
	}

	public void removeUpgrade()
	{
		totalUpgrades--;
	}
	
	/// <summary>
	/// Called as a puff upgrade row leaves. Rows are searched including inactive ones, so the
	/// celebration plays only once no puff row objects remain under the panel, not merely when all
	/// are hidden.
	/// </summary>
	public void removeUpgradePuff()
	{
		totalUpgradesPuff--;
		if (totalUpgradesPuff == 0)
		{
			UpgradePuffItem[] ups = upgradesPuffPanel.GetComponentsInChildren<UpgradePuffItem>(true);
			Debug.Log(ups + "Left");
			if (ups.Length == 0)
			{
				PlayPuffCelebration();
			}
		}
	}

	/// <summary>
	/// Creates one cash upgrade row. The fast purchase row is active and counted only if that
	/// upgrader is owned. Other rows are hidden when already bought or when the visible count
	/// already exceeds UPGRADES_TO_SHOW.
	/// </summary>
	private void addUpgradeItem(CashUpgrade upgrade, int idx)
	{
		GameObject go = Instantiate(upgradePrefab);
		UpgradeItem item = go.GetComponent<UpgradeItem>(); 
		item.upgrade = upgrade;
		item.index = idx;

		item.transform.SetParent(upgradesPanel.transform, false);
		item.transform.localScale = new Vector3(1,1,1);

		if (idx == -1) //is fastpurchase
		{
			item.fastPurchase = true;
			
			go.SetActive(gameState.fastPurchaseUpgrader);
			if (gameState.fastPurchaseUpgrader)
			{
				totalUpgrades++;
			}
		}
		else
		{
			item.showLater = totalUpgrades > UPGRADES_TO_SHOW;
			
			// The index must address gameState.upgrades. An out-of-range index is logged and the
			// method returns before any hide or count step.
			if (idx < 0 || idx >= gameState.upgrades.Length)
			{
				Debug.LogError("addUpgradeItem Exception - No Index" + idx);
				return;
			}
			
			if (!gameState.upgrades[idx] && !item.showLater)
			{
				totalUpgrades++;
			}
			else
			{
				go.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Puff counterpart of addUpgradeItem, checking gameState.upgradesPuff. An out-of-range row is
	/// logged and hidden.
	/// </summary>
	private void addUpgradePuffItem(PuffPuffUpgrade ppu, int idx)
	{
		GameObject go = Instantiate(upgradePuffPrefab);
		UpgradePuffItem item = go.GetComponent<UpgradePuffItem>(); 
		item.upgrade = ppu;
		item.index = idx;

		item.transform.SetParent(upgradesPuffPanel.transform, false);
		item.transform.localScale = new Vector3(1,1,1);

		if (idx == -1) //is fastpurchase
		{
			item.fastPurchase = true;
			
			go.SetActive(gameState.fastPurchaseUpgrader);
			if (gameState.fastPurchaseUpgrader)
			{
				totalUpgradesPuff++;
			}
		}
		else
		{
			item.showLater = totalUpgradesPuff > UPGRADES_TO_SHOW;

			if (idx < 0 || idx >= gameState.upgradesPuff.Length)
			{
				Debug.LogError("addUpgradePuffItem Exception - No Index" + idx);
				go.SetActive(false);
				return;
			}
			
			if (!gameState.upgradesPuff[idx] && !item.showLater)
			{
				totalUpgradesPuff++;
			}
			else
			{
				go.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Buys every unbought, affordable cash upgrade in child order, reading gameState.totalCash
	/// afresh for each row. moneyChanged is set once after the loop rather than per purchase.
	/// </summary>
	public void FastPurchaseUpgrade()
	{
		UpgradeItem[] upgrades = upgradesPanel.GetComponentsInChildren<UpgradeItem>(true);

		foreach (UpgradeItem upg in upgrades)
		{
			if (upg.fastPurchase)
			{
				continue;
			}

			if (gameState.upgrades[upg.index])
			{
				continue;
			}

			if (upg.upgrade.price <= gameState.totalCash)
			{
				//buy it
				upg.GainItem(true);
			}
		}

		moneyChanged = true;
		
		soundManager.PlayPurchase();
		
		SaveState();
	}

	/// <summary>
	/// Estimates the fast purchase price by simulating a greedy walk in child order, not cheapest
	/// first. For example, 100 cash with rows at 80, 50 and 20 buys 80, skips 50, buys 20, and
	/// returns 100. The game state is not changed.
	/// </summary>
	public double FastPurchaseUpgradeCost()
	{
		double totalCost = 0;
		
		double remainingCash = gameState.totalCash;

		UpgradeItem[] upgrades = upgradesPanel.GetComponentsInChildren<UpgradeItem>(true);

		foreach (UpgradeItem upg in upgrades)
		{
			if (upg.fastPurchase)
			{
				continue;
			}

			if (gameState.upgrades[upg.index])
			{
				continue;
			}

			if (upg.upgrade.price <= remainingCash)
			{
				//buy it
				remainingCash -= upg.upgrade.price;
				totalCost += upg.upgrade.price;
			}
		}

		return totalCost;
	}
	
	/// <summary>
	/// Reveals the first fast purchase row, once its trimmer is bought, and counts it as visible.
	/// </summary>
	public void ActivateFastPurchaseUpgrade()
	{
		UpgradeItem[] upgrades = upgradesPanel.GetComponentsInChildren<UpgradeItem>(true);

		foreach (UpgradeItem upg in upgrades)
		{
			if (upg.fastPurchase)
			{
				upg.gameObject.SetActive(true);
				totalUpgrades++;
				break;
			}
		}
	}

	public void FastPurchaseUpgradePuff()
	{
		UpgradePuffItem[] upgrades = upgradesPuffPanel.GetComponentsInChildren<UpgradePuffItem>(true);

		foreach (UpgradePuffItem upg in upgrades)
		{
			if (upg.fastPurchase)
			{
				continue;
			}

			if (gameState.upgradesPuff[upg.index])
			{
				continue;
			}

			// Puff upgrades are priced against 1% of the puff puff balance. For example, 5000
			// puffs gives a budget of 50.
			if (upg.upgrade.price <= gameState.ppp * .01)
			{
				//buy it
				upg.GainItem(true);
			}
		}

		puffChanged = true;
		gui.UpdateUpgradesUI();
		
		soundManager.PlayPurchase();
		
		SaveState();
	}

	/// <summary>
	/// Same greedy child-order simulation as FastPurchaseUpgradeCost, with a budget of 1% of
	/// gameState.ppp.
	/// </summary>
	public double FastPurchaseUpgradePuffCost()
	{
		double totalCost = 0;
		
		double remainingPuffs = gameState.ppp * .01;

		UpgradePuffItem[] upgrades = upgradesPuffPanel.GetComponentsInChildren<UpgradePuffItem>(true);

		foreach (UpgradePuffItem upg in upgrades)
		{
			if (upg.fastPurchase)
			{
				continue;
			}

			if (gameState.upgradesPuff[upg.index])
			{
				continue;
			}

			if (upg.upgrade.price <= remainingPuffs)
			{
				//buy it
				remainingPuffs -= upg.upgrade.price;
				totalCost += upg.upgrade.price;
			}
		}
		
		return totalCost;
	}
	
	public void ActivateFastPurchaseUpgradePuff()
	{
		UpgradePuffItem[] upgrades = upgradesPuffPanel.GetComponentsInChildren<UpgradePuffItem>(true);

		foreach (UpgradePuffItem upg in upgrades)
		{
			if (upg.fastPurchase)
			{
				upg.gameObject.SetActive(true);
				totalUpgradesPuff++;
				break;
			}
		}
	}
	
	/// <summary>
	/// Per-refresh pass over cash upgrades and trimmers. It reveals waiting rows, finds the
	/// cheapest unbought upgrade for the simple upgrader, redraws rows whose affordability changed,
	/// toggles the badges, and updates the next trimmer bar.
	/// </summary>
	public void updateCashUpgradeStates()
	{

		// Find the next upgrade to afford
		CashUpgrade nextAffordUpgrade = null;
		
		UpgradeItem[] upgrades = upgradesPanel.GetComponentsInChildren<UpgradeItem>(true);

		bool noneCanBePurchased = true;
		
		foreach (UpgradeItem upg in upgrades)
		{
			if (upg.fastPurchase)
			{
				upg.SetTexts();
				continue;
			}

			// Bought rows are skipped entirely and take no part in badges or the cheapest search.
			if (gameState.upgrades[upg.index])
			{
				continue;
			}



			bool updateTextColor = false;
			
			// A hidden row is revealed once the visible count is back at or below the cap, and its
			// text is redrawn for the new state.
			if (upg.showLater && totalUpgrades <= UPGRADES_TO_SHOW)
			{
				upg.showLater = false;
				updateTextColor = true;
				upg.gameObject.SetActive(true);
				totalUpgrades++;
			}
			
			// Tracks the cheapest unbought upgrade whether or not it is affordable, including rows
			// still waiting behind the cap.
			if (nextAffordUpgrade == null || (upg.upgrade.price < nextAffordUpgrade.price))
			{
				nextAffordUpgrade = upg.upgrade;
			}

			bool prevAfford = upg.canAfford;
			bool nowAfford = upg.checkIfCanAfford();

			// Check if any of the items are able to be bought
			if (nowAfford)
			{
				noneCanBePurchased = false;
			}
			
			// SetTexts runs only when affordability flips or the row was just revealed, so
			// unchanged rows are not redrawn every refresh.
			if ((!prevAfford && nowAfford != prevAfford) 
			    || (prevAfford && !nowAfford)
			    || updateTextColor)
			{
				upg.SetTexts();
			}

			
		}

		if (gui.UpgradeBadgeActive() && noneCanBePurchased != false)
		{
			gui.StopUpgradesBadge();
		}
		else if (!gui.UpgradeBadgeActive() && noneCanBePurchased == false)
		{
			gui.ShowUpgradeBadge();
		}
		
		updateSimpleUpgrader(nextAffordUpgrade);

		ManagerItem[] trimmers = trimmerPanel.GetComponentsInChildren<ManagerItem>(true);

		
		bool noneCanBePurchasedTrimmers = true;
		
		bool allTrimmersPurchased = true;
		
		foreach (ManagerItem trim in trimmers)
		{
			
			bool hasBusStrain = false;
			// Decides whether each trimmer is already owned. Owned analysts, simple upgrader and
			// fast purchase trimmers are skipped outright. Owned Normal and Discount trimmers go
			// through hasBusStrain so that they also clear a cached next-trimmer of the same cost.
			switch (trim.type)
			{
				case ManagerItem.TrimmerType.Normal:
					if (gameState.businesses[trim.businessIndex].automatic)
					{
						hasBusStrain = true;
					}
					break;
				case ManagerItem.TrimmerType.Analyst:
					
					if (gameState.businesses[trim.businessIndex].analyst)
					{
						continue;
					}
					break;
				case ManagerItem.TrimmerType.Discount:
					if (gameState.businesses[trim.businessIndex].discount)
					{
						hasBusStrain = true;
					}
					break;
				case ManagerItem.TrimmerType.UpgradeSimple:
					if (gameState.simpleUpgrader)
					{
						continue;
					}
					break;
				default:
					if (gameState.fastPurchaseUpgrader)
					{
						continue;
					}
					break;
			}

			if (hasBusStrain)
			{
				// Already has the business that has this trimmer - skip
				// But check if the nextAffordCost is the same and clear it
				if (nextAffordTrimmer != null && trim.cost == nextAffordTrimmer.cost)
				{
					nextAffordTrimmer = null;
				}
				
				continue;
			}
			
			allTrimmersPurchased = false;
			
			bool prevAfford = trim.canAfford;
			bool nowAfford = trim.checkIfCanAfford();

			
			// Check if this trimmer matches the lowest affordable cost
			// and show in the menu bar above strain button panel
			if (gameState.tutorialStep >= TutorialStep.ShowTrimmers)
			{
				// Only Normal and Discount trimmers compete for the next-trimmer bar, and only
				// once the tutorial has reached ShowTrimmers. The cheapest one seen so far wins.
				if ((trim.type == ManagerItem.TrimmerType.Normal || trim.type == 
					    ManagerItem.TrimmerType.Discount) &&
				    (nextAffordTrimmer == null || trim.cost < nextAffordTrimmer.cost))
				{
					nextTrimmerArea.SetActive(true);
					nextAffordTrimmer = trim;
					Sprite sp = trim.GetImageSprite(false);
					if (sp != null)
					{
						nextTrimmerImg.sprite = sp;
					}
				}
			}
				
			// Check if any of the items are able to be bought
			if (nowAfford &&  (trim.type == ManagerItem.TrimmerType.Normal || trim.type == 
				    ManagerItem.TrimmerType.Discount))
			{
				noneCanBePurchasedTrimmers = false;
			}

			if ((!prevAfford && nowAfford != prevAfford) || (prevAfford && !nowAfford))
			{
				trim.SetTexts();
			}


		}


		// The bar is hidden with no candidate, when nothing is left for sale, or before the
		// tutorial reaches trimmers.
		if (nextAffordTrimmer == null||
		    allTrimmersPurchased ||
		    gameState.tutorialStep < TutorialStep.ShowTrimmers)
		{
			nextTrimmerGlow.SetActive(false);
			nextTrimmerArea.SetActive(false);
		}
		else
		{
			if (nextAffordTrimmer != null)
			{

				//displayed at bottom of all trimmers, fill shows when cost in reached
				float calcPct =
					((float) gameState.totalCash / (float) nextAffordTrimmer.cost);

				// The overlay shrinks as cash approaches the cost. For example, 250 cash against a
				// 1000 cost gives calcPct 0.25 and an overlay fill of 0.75. The glow shows once
				// cash covers the cost.
				nextTrimmerOverlay.fillAmount = ((float) 1 - calcPct);
				
				nextTrimmerGlow.SetActive(calcPct >= 1);
			}
		}
		
		
		
		if (gui.TrimmerBadgeActive() && noneCanBePurchasedTrimmers != false)
		{
			gui.StopTrimmerBadge();
		}
		else if (!gui.TrimmerBadgeActive() && noneCanBePurchasedTrimmers == false)
		{
			gui.ShowTrimmerBadge();
		}
	}
	
	/// <summary>
	/// Puff counterpart of the cash upgrade refresh. It reveals waiting rows, redraws rows whose
	/// affordability changed, and shows the upgrade badge when a row becomes affordable, but never
	/// hides the badge.
	/// </summary>
	public void updatePuffPuffUpgradeStates()
	{
		
		UpgradePuffItem[] upgrades = upgradesPuffPanel.GetComponentsInChildren<UpgradePuffItem>(true);

		foreach (UpgradePuffItem upg in upgrades)
		{
			if (upg.fastPurchase)
			{
				upg.SetTexts();
				continue;
			}

			if (gameState.upgradesPuff[upg.index])
			{
				continue;
			}
			
			
			bool updateTextColor = false;
			
			if (upg.showLater && totalUpgradesPuff <= UPGRADES_TO_SHOW)
			{
				upg.showLater = false;
				upg.gameObject.SetActive(true);
				totalUpgradesPuff++;
				updateTextColor = true;
			}

			bool prevAfford = upg.canAfford;
			bool nowAfford = upg.checkIfCanAfford();
			
			if ((!prevAfford && nowAfford != prevAfford) 
			    || (prevAfford && !nowAfford)
			    || updateTextColor)
			{
				upg.SetTexts();
				
				if (!prevAfford)
				{
					//newly able to afford
					if (nowAfford)
					{
						gui.ShowUpgradeBadge();
					}
				}
			}
		}
		
	}
	
	public void updateUnlockStates(int bizIndex)
	{

		
	}

	/// <summary>
	/// Shows the one-tap buy button only if the simple upgrader is owned. A non-null argument
	/// replaces the cached cheapest upgrade; otherwise the last cached one is reused.
	/// </summary>
	public void updateSimpleUpgrader(CashUpgrade nextAffordUpgrade = null)
	{
		simpleUpgrader.SetActive(gameState.simpleUpgrader);

		Button simpleBuyBtn = simpleUpgrader.GetComponent<Button>();

		if (nextAffordUpgrade != null)
		{
			nextAfford = nextAffordUpgrade;
		}

		if (nextAfford != null)
		{
			Image bg = simpleUpgrader.GetComponent<Image>();
			
			
			Text amountText = simpleUpgrader.transform.Find("AmtTxt").GetComponent<Text>();

			Image icon = simpleUpgrader.transform.Find("ItemImg").GetComponent<Image>();

			string amountLabel = string.Empty;
			
			// The label is "*" plus the whole profit multiplier for profit upgrades, with the
			// strain icon or, for business index 0, the multiplier icon. For effectiveness
			// upgrades it is the whole percentage, such as "25%".
			if (nextAfford.profitMultiplier > 0)
			{
				amountLabel = "*" + Math.Floor(nextAfford.profitMultiplier);

				if (nextAfford.businessIndex - 1 < 0)
				{
					icon.sprite = multiplierImg;
				}
				else
				{
					icon.sprite = getSpriteForBusinessIndex(nextAfford.businessIndex - 1);
				}
			}
			else
			{
				amountLabel = Math.Floor(nextAfford.pppEffectiveness) + "%";
				icon.sprite = pppEffectivenessImg;
			}
			
			// Labels longer than four characters are cut, so "*1000" shows as "*100".
			if (amountLabel.Length > 4)
			{
				amountLabel = amountLabel.Substring(0, 4);
			}

			amountText.text = amountLabel;

			if (nextAfford.price <= gameState.totalCash)
			{
				bg.color = Color.white;
				simpleBuyBtn.enabled = true;
				amountText.color = new Color(193f / 255f, 1f, (119f / 255f));
				icon.color = Color.white;
				
				// Listeners are cleared before one is added, so repeated refreshes leave a single
				// handler. The handler reads nextAfford when clicked and buys every row with the
				// same business index and price.
				simpleBuyBtn.onClick.RemoveAllListeners();
				simpleBuyBtn.onClick.AddListener( () => {
					UpgradeItem[] upgrades = upgradesPanel.GetComponentsInChildren<UpgradeItem>(true);

					foreach (UpgradeItem upg in upgrades)
					{
						if (upg.fastPurchase)
						{
							continue;
						}


						if (upg.upgrade.businessIndex == nextAfford.businessIndex &&
						    upg.upgrade.price == nextAfford.price)
						{
							upg.GainItem(true);
							soundManager.PlayPurchase();
							
							moneyChanged = true;
							SaveState();
						}

					}

				});
			}
			else
			{
				// When unaffordable, the button is greyed out and disabled rather than hidden.
				bg.color = new Color ( .5f, .5f, .5f, .9f);
				icon.color =  new Color ( .5f, .5f, .5f, .9f);
				simpleBuyBtn.enabled = false;
				amountText.color = new Color(200f / 255f, 200f / 255f, 200f / 255f);
			}
		}
		else
		{
			simpleUpgrader.SetActive(false);
		}
		
	}
	
	
	public void TurnOnCheatMode()
	{
		if (DEVELOPMENT)
		{
			cheatMode = true;
			gui.OpenNewEventNotification();
		}
	}
	
	/// <summary>
	/// Cheat-mode cash boost; without cheatMode it does nothing. See cheatfactor for how each call
	/// grows the balance.
	/// </summary>
	public void cheatCash()
	{
		if (!cheatMode)
			return;

		UpdateCash(gameState.totalCash * cheatfactor);
		cheatfactor++;

		
		SaveState();
	}
	

	private void addTrimmer(string title, double cost, int index, ManagerItem.TrimmerType type)
	{
		
		
		// forSale is true while the item is still for sale. Only those rows are shown and counted
		// in numTrimmers, which sizes the trimmer panel.
		bool forSale = false;
		
		switch (type)
		{
			case ManagerItem.TrimmerType.Normal:
				if (!gameState.businesses[index].automatic)
				{
					forSale = true;
				}
				break;
			case ManagerItem.TrimmerType.Analyst:
				if (!gameState.businesses[index].analyst)
				{
					forSale = true;
				}
				break;
			case ManagerItem.TrimmerType.Discount:
				if (!gameState.businesses[index].discount)
				{
					forSale = true;
				}
				break;
			case ManagerItem.TrimmerType.UpgradeSimple:
				if (!gameState.simpleUpgrader)
				{
					forSale = true;
				}
				break;
			default:
				if (!gameState.fastPurchaseUpgrader)
				{
					forSale = true;
				}
				break;
		}
		
		
		// The row is always created, even when the trimmer is already owned, so FinalInitMidGame
		// can reactivate it after a reset. Owned rows start inactive and are not counted in
		// numTrimmers.
		GameObject go = Instantiate(trimmerPrefab);
		ManagerItem item = go.GetComponent<ManagerItem>(); ;
		
		item.type = type;
		item.title = title;
		item.cost = cost;
		item.businessIndex = index;

		item.transform.SetParent(trimmerPanel.transform, false);
		item.transform.localScale = new Vector3(1,1,1);
		if (forSale)
		{
			numTrimmers++;
		}
		else
		{
			go.SetActive(false);
		}
	}


	/// <summary>
	/// Builds a fresh main-game state from the hard-coded business table while carrying over
	/// progress that survives a reset: currencies, puffs, badges, tutorial flags, audio, video and
	/// bong timers, and guano. fromError also keeps cash and puff effectiveness. With gameState
	/// null, nothing is carried.
	/// </summary>
	public void ResetNewGame(bool fromError = false)
	{
		
		double gems = 0, guano = 0, gold = 0, profitMultiplier = 1, ppp = 0;
		
		double pppEffectiveness = .02;

		bool weedSuit = false;

		double lifetimeEarnings = 0;

		int badge420level = 0;
		int badgeJamaicaLevel = 0;
		int badgeLoveLevel = 0;
		int badgeHorrorLevel = 0;
		int badgeGOSLevel = 0;
		int gotBonusGems = 0;
		
		double totalPuffPuffUsed = 0;
		double numResets = 0;
		
		nextAffordTrimmer = null;

		bool unlockTutorialShown = false;
		bool upInSmokeTutorialShown = false;
		bool goldTutorialShown = false;
		bool guanoTutorialShown = false;

		int amountMultiplier = 1;
		double videoBonusTimeLeft = 0;
		
		double bongTime = 0;
		bool bongCD = false;
		bool purchasedBefore = false;

		double totalCash = 0;
		
		double gotGold = 0;
		double gotGold420 = 0;
		
		double playerGOSUnlockTimeLeft = 0;
		bool audioOn = true;

		bool facebookBonus = false;
		double lastWatchedVideoTime = 0;
		int videoWatched = 0;
		
		bool[] guanoStatus = new bool[10];
		
		if (gameState != null)
		{
			audioOn = gameState.audioOn;
			facebookBonus = gameState.facebookBonus;
			lastWatchedVideoTime = gameState.lastWatchedVideoTime;
			videoWatched = gameState.videoWatched;
			gotGold = gameState.goldPurchased;
			gotGold420 = gameState.goldPurchased420;
			videoBonusTimeLeft = gameState.videoBonusTimeLeft;
			playerGOSUnlockTimeLeft = gameState.GOSUnlockTimeLeft;

			gems = gameState.gems;
			guano = gameState.guano;
			gold = gameState.gold;
			profitMultiplier = gameState.profitMultiplier;
			ppp = gameState.ppp;
			weedSuit = gameState.weedSuit;
			lifetimeEarnings = gameState.lifetimeEarnings;
			badge420level = gameState.badge420level;
			badgeJamaicaLevel = gameState.badgeJamaicaLevel;
			badgeLoveLevel = gameState.badgeLoveLevel;
			badgeHorrorLevel = gameState.badgeHorrorLevel;
			badgeGOSLevel = gameState.badgeGOSLevel;
			gotBonusGems = gameState.gotBonusGems;
			totalPuffPuffUsed = gameState.totalPuffPuffUsed;
			numResets = gameState.numResets;
			unlockTutorialShown = gameState.unlockTutorialShown;
			upInSmokeTutorialShown = gameState.upInSmokeTutorialShown;
			goldTutorialShown = gameState.goldTutorialShown;
			guanoTutorialShown = gameState.guanoTutorialShown;
			amountMultiplier = gameState.amountMultiplier;
			bongTime = gameState.bongTimerCurrentTime;
			bongCD = gameState.bongTimerCooldown;
			purchasedBefore = gameState.purchasedBefore;
			
			for (int i = 0; i < guanoStatus.Length; i++)
			{
				guanoStatus[i] = gameState.businesses[i].guano;
			}

			// Cash and puff effectiveness are kept only when recovering from outdated data.
			// Otherwise pppEffectiveness is whatever a new GameState holds, because it is written
			// below only in the fromError case.
			if (fromError)
			{
				totalCash = gameState.totalCash;
				pppEffectiveness = gameState.pppEffectiveness;
			}

		}
		
		gameState = new GameState();
		
		// Buy costs grow geometrically from these constants: getCostForNext charges costPerCycle *
		// coeffecient^(owned + i). For example, Home Grown starts owned at 1, so its next unit
		// costs 3.738 * 1.07, about 4.00.
		gameState.businesses[0] = new Business(); // Home Grown
		gameState.businesses[0].name = "Home Grown";
		gameState.businesses[0].costPerCycle = 2 * 1.869;// 3.738;
		gameState.businesses[0].cooldownTime = 2 * .3;//.6;
		gameState.businesses[0].profitPerCycle = 1;
		gameState.businesses[0].coeffecient = 1.07;
		gameState.businesses[0].baseAmount = 1;

		gameState.businesses[1] = new Business(); // Maui Waui
		gameState.businesses[1].name = "Maui Waui";
		gameState.businesses[1].costPerCycle = 3 * 20;// 60;
		gameState.businesses[1].cooldownTime = 3;
		gameState.businesses[1].profitPerCycle = 3 * 20;// 60;
		gameState.businesses[1].coeffecient = 1.15;
		
		gameState.businesses[2] = new Business(); // Northern Lights
		gameState.businesses[2].name = "Northern Lights";
		gameState.businesses[2].costPerCycle = 4 * 180;// 720;
		gameState.businesses[2].cooldownTime = 4 * 1.5; //6
		gameState.businesses[2].profitPerCycle = 3 * 180;// 540;
		gameState.businesses[2].coeffecient = 1.14;
		
		gameState.businesses[3] = new Business(); // OG Kush
		gameState.businesses[3].name = "OG Kush";
		gameState.businesses[3].costPerCycle = 5 * 1730;// 8650;
		gameState.businesses[3].cooldownTime = 5 * 2.6; // 13
		gameState.businesses[3].profitPerCycle = 5 * 865;// 4325;
		gameState.businesses[3].coeffecient = 1.13;
		
		gameState.businesses[4] = new Business(); // Purple Kush
		gameState.businesses[4].name = "Purple Kush";
		gameState.businesses[4].costPerCycle = 6 * 17280;// 103680;
		gameState.businesses[4].cooldownTime = 6 * 4; // 24
		gameState.businesses[4].profitPerCycle = 6 * 8640;// 51840;
		gameState.businesses[4].coeffecient = 1.12;
		
		gameState.businesses[5] = new Business(); // Pineapple Expr
		gameState.businesses[5].name = "Pineapple Express";
		gameState.businesses[5].costPerCycle = 1244160;
		gameState.businesses[5].cooldownTime = 96;
		gameState.businesses[5].profitPerCycle = 622080;
		gameState.businesses[5].coeffecient = 1.11;
		
		gameState.businesses[6] = new Business(); // Strawberry
		gameState.businesses[6].name = "Strawberry Cough";
		gameState.businesses[6].costPerCycle = 14929920;
		gameState.businesses[6].cooldownTime = 8 * 48; // 384
		gameState.businesses[6].profitPerCycle = 8 * 933120;// 7464960;
		gameState.businesses[6].coeffecient = 1.10;
		
		gameState.businesses[7] = new Business(); // Banana
		gameState.businesses[7].name = "Banana Kush";
		gameState.businesses[7].costPerCycle = 179159040;
		gameState.businesses[7].cooldownTime = 1536;
		gameState.businesses[7].profitPerCycle = 9 * 9953280;// 89579520;
		gameState.businesses[7].coeffecient = 1.09;
		
		gameState.businesses[8] = new Business(); // Tangerine
		gameState.businesses[8].name = "Tangerine Dream";
		gameState.businesses[8].costPerCycle = 10d * 214990848;//2149908480
		gameState.businesses[8].cooldownTime = 6144;
		gameState.businesses[8].profitPerCycle = 10 * 107495424;// 1074954240;
		gameState.businesses[8].coeffecient = 1.08;
		
		gameState.businesses[9] = new Business(); // Super Skunk
		gameState.businesses[9].name = "Super Skunk";
		gameState.businesses[9].costPerCycle = 25798901760;
		gameState.businesses[9].cooldownTime = 36864;
		gameState.businesses[9].profitPerCycle = 29668737024;
		gameState.businesses[9].coeffecient = 1.07;

		for (int i = 0; i < gameState.upgrades.Length; i++)
		{
			gameState.upgrades[i] = false;
		}

		for (int i = 0; i < gameState.upgradesPuff.Length; i++)
		{
			gameState.upgradesPuff[i] = false;
		}
		
		numTrimmers = 0;
		totalUpgrades = 0;
		totalUpgradesPuff = 0;
		numUnlocked = 0;
		
		if (fromError)
		{
			gameState.totalCash = totalCash;
			gameState.pppEffectiveness = pppEffectiveness;
		}
		
		gameState.gems = gems;
		gameState.guano = guano;
		gameState.gold = gold;
		gameState.profitMultiplier = profitMultiplier;
		gameState.ppp = ppp;
		gameState.weedSuit = weedSuit;
		gameState.lifetimeEarnings = lifetimeEarnings;
		gameState.badge420level = badge420level;
		gameState.badgeJamaicaLevel = badgeJamaicaLevel;
		gameState.badgeLoveLevel = badgeLoveLevel;
		gameState.badgeHorrorLevel = badgeHorrorLevel;
		gameState.badgeGOSLevel = badgeGOSLevel;
		gameState.gotBonusGems = gotBonusGems;
		gameState.totalPuffPuffUsed = totalPuffPuffUsed;
		gameState.numResets = numResets;
		gameState.unlockTutorialShown = unlockTutorialShown;
		gameState.upInSmokeTutorialShown = upInSmokeTutorialShown;
		gameState.goldTutorialShown = goldTutorialShown;
		gameState.guanoTutorialShown = guanoTutorialShown;
		gameState.videoBonusTimeLeft = videoBonusTimeLeft;
		gameState.GOSUnlockTimeLeft = playerGOSUnlockTimeLeft;

		gameState.goldPurchased = gotGold;
		gameState.goldPurchased420 = gotGold420;
		
		gameState.amountMultiplier = amountMultiplier;
		
		gameState.audioOn = audioOn;
		gameState.facebookBonus = facebookBonus;
		gameState.lastWatchedVideoTime = lastWatchedVideoTime;
		gameState.videoWatched = videoWatched;

		gameState.bongTimerCurrentTime = bongTime;
		gameState.bongTimerCooldown = bongCD;
		gameState.purchasedBefore = purchasedBefore;
		
		int idx = 0;
		// Guano captured from the old businesses is re-applied through the bars after the business
		// table has been replaced.
		foreach (BusinessUI b in this.busBars)
		{
			if (guanoStatus[idx])
			{
				b.ActivateGuano(true);
			}

			idx++;
		}
		
		// First whole-farm goal for EntrepreneurUnlockCheck in each mode: 5 in GOS, 1 in the LOVE
		// event, 25 in the main game.
		if (MODE_GOT)
		{
			gameState.nextEntrepreneurUnlock = 5;
		}
		else if (SPECIAL_EVENT)
		{
			gameState.nextEntrepreneurUnlock = 1;
		}
		else
		{
			gameState.nextEntrepreneurUnlock = 25;
		}

		Debug.Log("New Game!");
	}
	
	


        /// <summary>
        /// Resets the current state in place to an event's starting table. With puff false
        /// (entering the event), it first deep-clones the main state into gameStateCopy, since the
        /// same object is then changed. With puff true (up in smoke inside an event), it carries
        /// the prestige fields forward.
        /// </summary>
        public void ResetNewGameEvent(bool puff = false)
	{
		double videoBonusTimeLeft = 0;
		bool audioOn = true;
		double GOSUnlockTimeLeft = 0;
		double profitMultiplier = 1;
		double ppp = 0;
		double lifetimeEarnings = 0;
		double goldPurchased = 0;
		double totalPuffPuffUsed = 0;
		int amountMultiplier = 1;
		bool weedSuit = false;
		double bongTime = 0;
		bool bongCD = false;
		
		double gems = gameState.gems;
		double guano = gameState.guano;
		double gold = gameState.gold;
		
		bool[] guanoStatus = new bool[10];

		if (!puff)
		{
			gameStateCopy = ObjectCopier.Clone(gameState);
		} 
		else 
		{
			videoBonusTimeLeft = gameState.videoBonusTimeLeft;
			audioOn = gameState.audioOn;
			GOSUnlockTimeLeft = gameState.GOSUnlockTimeLeft;
			profitMultiplier = gameState.profitMultiplier;
			ppp = gameState.ppp;
			lifetimeEarnings = gameState.lifetimeEarnings;
			goldPurchased = gameState.goldPurchased;
			totalPuffPuffUsed = gameState.totalPuffPuffUsed;
			amountMultiplier = gameState.amountMultiplier;
			weedSuit = gameState.weedSuit;
			
			gems = gameState.gems;
			guano = gameState.guano;
			gold = gameState.gold;

			// No matter what set the bonus if in jamaica mode
			if (SPECIAL_EVENT && USES_BONG_TAP_BAR)
			{
				BongTimerUI bongTimer = bongTapBar.GetComponent<BongTimerUI>();
				if (bongTimer.tokeTime > 0)
				{
					gameState.bongTimerCurrentTime = UnixTimeNow();
					gameState.bongTimerCooldown = true;
				}
			}

			bongTime = gameState.bongTimerCurrentTime;
			bongCD = gameState.bongTimerCooldown;

			for (int i = 0; i < guanoStatus.Length; i++)
			{
				guanoStatus[i] = gameState.businesses[i].guano;
			}

			
		}
		
		// Fields that every event run restarts from zero. Anything not listed here, such as badges
		// or the tutorial step, is left as it was in the state being reset.
		gameState.simpleUpgrader = false;
		gameState.fastPurchaseUpgrader = false;
		
		gameState.ppp = 0;
		gameState.lifetimeEarnings = 0;
		gameState.totalPuffPuffUsed = 0;
		gameState.amountMultiplier = 1;
		gameState.totalCash = 0;
		gameState.pppEffectiveness = .02;
		gameState.profitMultiplier = 1;
		gameState.nextEntrepreneurUnlock = 1;
		gameState.numResets = 0;
		gameState.videoBonusTimeLeft = 0;
		gameState.audioOn = true;
		
		if (SPECIAL_EVENT)
		{
			gameState.businesses[0] = new Business(); // Smoothie
			gameState.businesses[0].name = "Smoothie";
			gameState.businesses[0].costPerCycle = 2 * 3.5;
			gameState.businesses[0].cooldownTime = 2 * 1f;
			gameState.businesses[0].profitPerCycle = 1;
			gameState.businesses[0].coeffecient = 1.025;
			gameState.businesses[0].baseAmount = 1;

			gameState.businesses[1] = new Business(); // Love Bud
			gameState.businesses[1].name = "Love Bud";
			gameState.businesses[1].costPerCycle = 83;
			gameState.businesses[1].cooldownTime = 6;
			gameState.businesses[1].profitPerCycle = 2 * 10;
			gameState.businesses[1].coeffecient = 1.045;

			gameState.businesses[2] = new Business(); // Swiss Miss
			gameState.businesses[2].name = "Swiss Miss";
			gameState.businesses[2].costPerCycle = 749;
			gameState.businesses[2].cooldownTime = 10;
			gameState.businesses[2].profitPerCycle = 2 * 90;
			gameState.businesses[2].coeffecient = 1.085;

			gameState.businesses[3] = new Business(); // Sweet Dreams
			gameState.businesses[3].name = "Sweet Dreams";
			gameState.businesses[3].costPerCycle = 24195;
			gameState.businesses[3].cooldownTime = 21;
			gameState.businesses[3].profitPerCycle = 6 * 240;
			gameState.businesses[3].coeffecient = 1.165;

			gameState.businesses[4] = new Business(); // Island Sweet Skunk
			gameState.businesses[4].name = "Island Sweet Skunk";
			gameState.businesses[4].costPerCycle = 402667;
			gameState.businesses[4].cooldownTime = 30;
			gameState.businesses[4].profitPerCycle = 6 * 2880;
			gameState.businesses[4].coeffecient = 1.325;

			gameState.businesses[5] = new Business(); // Summer Satori
			gameState.businesses[5].name = "Summer Satori";
			gameState.businesses[5].costPerCycle = 98285656;
			gameState.businesses[5].cooldownTime = 126;
			gameState.businesses[5].profitPerCycle = 2488000;
			gameState.businesses[5].coeffecient = 2.285;

			gameState.businesses[6] = new Business(); // Smoka Cola
			gameState.businesses[6].name = "Smoka Cola";
			gameState.businesses[6].costPerCycle = 174429216;
			gameState.businesses[6].cooldownTime = 216;
			gameState.businesses[6].profitPerCycle = 29859000;
			gameState.businesses[6].coeffecient = 3.565;

			gameState.businesses[7] = new Business(); // Stonedhenge
			gameState.businesses[7].name = "Stonedhenge";
			gameState.businesses[7].costPerCycle = 5758901760;
			gameState.businesses[7].cooldownTime = 375;
			gameState.businesses[7].profitPerCycle = 358318000;
			gameState.businesses[7].coeffecient = 6.125;

			gameState.businesses[8] = new Business(); // Sixty Niner Six
			gameState.businesses[8].name = "Sixty Niner Six";
			gameState.businesses[8].costPerCycle = 33333333333;
			gameState.businesses[8].cooldownTime = 800;
			gameState.businesses[8].profitPerCycle = 15959000000;
			gameState.businesses[8].coeffecient = 12.25;

			gameState.businesses[9] = new Business(); // Sixty Niner Nine
			gameState.businesses[9].name = "Sixty Niner Nine";
			gameState.businesses[9].costPerCycle = 33333333333;
			gameState.businesses[9].cooldownTime = 800;
			gameState.businesses[9].profitPerCycle = 15959000000;
			gameState.businesses[9].coeffecient = 12.25;
		}
		else
		{
			gameState.businesses[0] = new Business(); // Dragonbreath
			gameState.businesses[0].name = "Dragonbreath";
			gameState.businesses[0].costPerCycle = 6;
			gameState.businesses[0].cooldownTime = 2;
			gameState.businesses[0].profitPerCycle = 1;
			gameState.businesses[0].coeffecient = 1.05;
			gameState.businesses[0].baseAmount = 1;
			gameState.businesses[0].guano = false;

			gameState.businesses[1] = new Business(); // Iron Thrown
			gameState.businesses[1].name = "Iron Thrown";
			gameState.businesses[1].costPerCycle = 116;
			gameState.businesses[1].cooldownTime = 7;
			gameState.businesses[1].profitPerCycle = 21;
			gameState.businesses[1].coeffecient = 1.21;
			gameState.businesses[1].guano = false;

			gameState.businesses[2] = new Business(); // Fire&IceTea
			gameState.businesses[2].name = "Fire & Ice Tea";
			gameState.businesses[2].costPerCycle = 2930;
			gameState.businesses[2].cooldownTime = 28;
			gameState.businesses[2].profitPerCycle = 2000;
			gameState.businesses[2].coeffecient = 1.07;
			gameState.businesses[2].guano = false;

			gameState.businesses[3] = new Business(); // Direwolf
			gameState.businesses[3].name = "Direwolf Dill";
			gameState.businesses[3].costPerCycle = 42525;
			gameState.businesses[3].cooldownTime = 2;
			gameState.businesses[3].profitPerCycle = 376;
			gameState.businesses[3].coeffecient = 1.19;
			gameState.businesses[3].guano = false;

			gameState.businesses[4] = new Business(); // King
			gameState.businesses[4].name = "Kingslayer";
			gameState.businesses[4].costPerCycle = 493025;
			gameState.businesses[4].cooldownTime = 45;
			gameState.businesses[4].profitPerCycle = 99000;
			gameState.businesses[4].coeffecient = 1.09;
			gameState.businesses[4].guano = false;

			gameState.businesses[5] = new Business(); // Doorholder
			gameState.businesses[5].name = "Doorholder";
			gameState.businesses[5].costPerCycle = 18753525;
			gameState.businesses[5].cooldownTime = 180;
			gameState.businesses[5].profitPerCycle = 1980000;
			gameState.businesses[5].coeffecient = 1.15;
			gameState.businesses[5].guano = false;

			gameState.businesses[6] = new Business(); // Valerian
			gameState.businesses[6].name = "Valerian Steely Dan";
			gameState.businesses[6].costPerCycle = 393824025;
			gameState.businesses[6].cooldownTime = 600;
			gameState.businesses[6].profitPerCycle = 33000000;
			gameState.businesses[6].coeffecient = 1.13;
			gameState.businesses[6].guano = false;

			gameState.businesses[7] = new Business(); // Winterfell
			gameState.businesses[7].name = "Winterfell Weed";
			gameState.businesses[7].costPerCycle = 8270000000d;
			gameState.businesses[7].cooldownTime = 3000;
			gameState.businesses[7].profitPerCycle = 1152000000;
			gameState.businesses[7].coeffecient = 1.17;
			gameState.businesses[7].guano = false;

			gameState.businesses[8] = new Business(); // Dornish
			gameState.businesses[8].name = "Dornish Doobie";
			gameState.businesses[8].costPerCycle = 173676000000d;
			gameState.businesses[8].cooldownTime = 14400;
			gameState.businesses[8].profitPerCycle = 11067000000;
			gameState.businesses[8].coeffecient = 1.11;
			gameState.businesses[8].guano = false;

			gameState.businesses[9] = new Business(); // Khaleesi
			gameState.businesses[9].name = "Khaleesi Kush";
			gameState.businesses[9].costPerCycle = 1000000000000d;
			gameState.businesses[9].cooldownTime = 86400;
			gameState.businesses[9].profitPerCycle = 332640000000;
			gameState.businesses[9].coeffecient = 1.50;
			gameState.businesses[9].guano = false;
		}
		

		for (int i = 0; i < gameState.upgrades.Length; i++)
		{
			gameState.upgrades[i] = false;
		}

		for (int i = 0; i < gameState.upgradesPuff.Length; i++)
		{
			gameState.upgradesPuff[i] = false;
		}
		
		numTrimmers = 0;
		totalUpgrades = 0;
		totalUpgradesPuff = 0;
		numUnlocked = 0;
		
		// Only the up-in-smoke path writes the captured prestige fields back and re-applies guano
		// through the bars.
		if (puff)
		{
			gameState.profitMultiplier = profitMultiplier;
			gameState.ppp = ppp;
			gameState.lifetimeEarnings = lifetimeEarnings;
			gameState.goldPurchased = goldPurchased;
			gameState.totalPuffPuffUsed = totalPuffPuffUsed;
			gameState.videoBonusTimeLeft = videoBonusTimeLeft;
			gameState.audioOn = audioOn;
			gameState.GOSUnlockTimeLeft = GOSUnlockTimeLeft;
			gameState.amountMultiplier = amountMultiplier;
			gameState.weedSuit = weedSuit;
			
			gameState.bongTimerCurrentTime = bongTime;
			gameState.bongTimerCooldown = bongCD;

			gameState.gems = gems;
			gameState.guano = guano;
			gameState.gold = gold;

			int idx = 0;
			foreach (BusinessUI b in this.busBars)
			{
				if (guanoStatus[idx])
				{
					b.ActivateGuano(true);
				}

				idx++;
			}
		}

		updateBongTimer();
		
		Debug.Log("New 420 Game!");
	}

	/// <summary>
	/// Skipped entirely during a sync. Both event modes save only to the server, every 45 seconds
	/// or when forced. The main game also saves locally at most once a second, or when forced.
	/// </summary>
	public void SaveState(bool force = false)
	{
		// Dont save if doing gamestate sync
		if (!syncComplete)
		{
			return;
		}
		
		if (MODE_GOT)
		{
			// Server save every 45 secs

			if ((Time.realtimeSinceStartup - lastSaveTimeServer > 45 && syncComplete) || force)
			{
				platformUtils.SetUserDataPF(SpecialEvents.GOS);
				lastSaveTimeServer = Time.realtimeSinceStartup;
			}

			return;
		}
		
		if (SPECIAL_EVENT)
		{
			// Server save every 45 secs
			if ((Time.realtimeSinceStartup - lastSaveTimeServer > 45 && syncComplete) || force)
			{
				platformUtils.SetUserDataPF(SpecialEvents.LOVE);
				lastSaveTimeServer = Time.realtimeSinceStartup;
			}

			return;
		}
		
		// Server save every 45 secs
		if ((Time.realtimeSinceStartup - lastSaveTimeServer > 45 && syncComplete) || force)
		{
			platformUtils.SetUserDataPF(SpecialEvents.NONE);
			lastSaveTimeServer = Time.realtimeSinceStartup;
		}

		

		// local save every 1 secs
		if (Time.realtimeSinceStartup - lastSaveTime > 1 || force)
		{
			// The local save is refused unless the first business is the main game's first strain,
			// which keeps an event business table out of the local save.
			if (gameState.businesses[0].name != "Home Grown")
			{
				Debug.Log("NOT Home Grown!" + gameState.businesses[0].name);
				return;
			}
			
			PersistancePays.Save(gameState);
			lastSaveTime = Time.realtimeSinceStartup; 
		}
	}

	/// <summary>
	/// Prestige. Converts lifetime earnings into puff puffs, credits them and counts the reset. It
	/// then either rebuilds a fresh state or, with noReset, keeps the current businesses.
	/// </summary>
	public void UpInSmoke(bool noReset)
	{
		double puffpuffbonus = getNumPuffPuff();
		
		platformUtils.SendCurrencyEvent("puffpuff", (int) puffpuffbonus, "UpInSmoke", null, "UpInSmoke", false, true);
		
		gameState.numResets++;

		if (!MODE_GOT && !SPECIAL_EVENT)
		{
			platformUtils.SetMentorUserLevel();
		}

		// Puffs are credited before the reset because both reset methods copy ppp from the
		// outgoing state, so the new puffs survive it. numResets is incremented before the reset
		// for the same reason.
		UpdatePuff(puffpuffbonus);

		

		platformUtils.SendEvent(noReset ? "Up In Smoke - No Reset" : "Up In Smoke", null, true);

		
		// The animation restarts only when it is idle and its frames have been loaded by
		// LoadUpInSmokeAnim.
		if (upInSmokeAnimation.GetComponent<TestAnimator>().isIdle &&
		    upInSmokeAnimation.GetComponent<TestAnimator>().sprites.Length > 0)
		{
			upInSmokeAnimation.GetComponent<TestAnimator>().Reset();
		}
		
		
		if (!noReset)
		{
			// The overlay panel covers the rebuild. FinalInitMidGame hides it again through
			// EndLoading.
			businessPanel.SetActive(true);
			
			if (MODE_GOT || SPECIAL_EVENT)
			{
				ResetNewGameEvent(true);
			} 
			else 
			{
				ResetNewGame();
			}
			
			FinalInitMidGame(false);
		}
		else
		{
			businessPanel.SetActive(false);

			puffChanged = true;
			moneyChanged = true;
			SaveState(true);
		}
	}

	public void FirstTutorialAppears()
	{
		refreshBusinessUI();
	}

	/// <summary>
	/// Resets every bar and, when the bong bar is used, resizes the business area. The LOVE event
	/// moves the holder down 700 units and gives the main panel a lower offset of -2640 instead of
	/// -2140.
	/// </summary>
	private void resetBusinessUI()
	{
		foreach (BusinessUI b in this.busBars)
		{
			b.Reset();
		}
		
		gui.CheckVideoTimer();
		gui.ChangeTextColor();
		
		if (USES_BONG_TAP_BAR)
		{
			// Show or hide JamaicaBar
			bongTapBar.SetActive(SPECIAL_EVENT);

			if (SPECIAL_EVENT)
			{
				// Three bars visible move below  - 700
				
				
				RectTransform holderRect = businessPanelHolder.transform.GetComponent<RectTransform>();
				holderRect.offsetMax = new Vector2(holderRect.offsetMax.x, -700);

				
				//main
				RectTransform mainRect = businessPanelMain.transform.GetComponent<RectTransform>();
				mainRect.offsetMax = new Vector2(holderRect.offsetMax.x, 0);

				mainRect.offsetMin = new Vector2(holderRect.offsetMin.x, -2640);
				
			}
			else
			{
				// Normal three bars
				RectTransform holderRect = businessPanelHolder.transform.GetComponent<RectTransform>();
				holderRect.offsetMax = new Vector2(holderRect.offsetMax.x, 0);
				
				
				RectTransform mainRect = businessPanelMain.transform.GetComponent<RectTransform>();
				mainRect.offsetMax = new Vector2(holderRect.offsetMax.x, 0);

				mainRect.offsetMin = new Vector2(holderRect.offsetMin.x, -2140);
			}

			updateBongTimer();
		}
	}
	
	/// <summary>
	/// Redraws every bar. firstTime also pushes each business's guano flag and owned amount, which
	/// is needed after the state object has been replaced.
	/// </summary>
	public void refreshBusinessUI(bool firstTime = false)
	{
		foreach (BusinessUI b in this.busBars)
		{
			b.RefreshUI();

			if (firstTime)
			{
				b.GuanoUIUpdate(gameState.businesses[b.myIndex].guano);
				
				b.RefreshUINewAmount();
			}
		}
	}

	public void ShowGuanoButtons(bool show)
	{
		// Asking to show the buttons while they are already showing hides them instead, so
		// repeated show calls toggle the buttons.
		if (show && guanoShowing)
		{
			show = false;
		}

		guanoShowing = show;
		
		foreach (BusinessUI b in this.busBars)
		{
			b.ShowGuanoButton(show);
		}
	}

	public void ActivateGuano()
	{
		ShowGuanoButtons(false);
		SaveState();
	}

	private bool guanoShowing = false;

	/// <summary>
	/// Starts a manual production cycle from zero. A tap while the cycle is running is ignored, so
	/// it cannot restart the timer.
	/// </summary>
	public void beginProfitBar(int idx)
	{
		
		
		if (gameState.businesses[idx].running)
		{
			return;
		}
		else
		{
			gameState.businesses[idx].running = true;
			gameState.businesses[idx].currentTime = 0;
		}
	}

	public void multiplyProfits(int idx, double multiplier)
	{
		// Index 0 means every business. Any other index is 1-based, so 3 multiplies businesses[2].
		// The stored profitPerCycle is changed, and only a reset rebuilds it.
		if (idx == 0) //ALL
		{
			for(int i = 0; i < gameState.businesses.Length; i++)
			{
				gameState.businesses[i].profitPerCycle *= multiplier;
			}
		}
		else
		{
				gameState.businesses[idx - 1].profitPerCycle *= multiplier;
		}
		
		refreshBusinessUI();
	}
	
	public void updatePPPEffectiveness(int idx, double effectiveness)
	{
		// Effectiveness comes as a percentage and is stored as a fraction, so 5 adds 0.05.
		gameState.pppEffectiveness += (effectiveness/100);
	}

	/// <summary>
	/// Profit for one cycle is owned * profitPerCycle * profitMultiplier, plus profit *
	/// effectiveness * puffs, doubled while the video bonus runs. For example, 10 owned at 60 gives
	/// 600; effectiveness 0.02 with 100 puffs adds 2 * 600 for 1800; the video bonus makes 3600.
	/// The facebookBonus flag adds 0.05 effectiveness.
	/// </summary>
	public double getProfitPerPeriod(int idx)
	{
		double effectiveness = gameState.pppEffectiveness;

		if (gameState.facebookBonus)
		{
			effectiveness += .05d; // 5% Increase
		}
		
		double pctBonus = effectiveness * gameState.ppp;

		double profit = gameState.businesses[idx].baseAmount * gameState.businesses[idx].profitPerCycle * gameState.profitMultiplier;

		BongTimerUI bongTimer;
		// In the LOVE event with the bong bar, an active toke bonus multiplies the base profit by
		// 9 before the puff bonus is applied.
		if (SPECIAL_EVENT && !gameState.bongTimerCooldown && USES_BONG_TAP_BAR)
		{
			bongTimer = bongTapBar.GetComponent<BongTimerUI>();

			if (bongTimer.tokeTime > 0)
			{
				profit *= 9;
			}

		}

		profit += (profit * pctBonus);

		double videoBonusTimeLeft = gameState.videoBonusTimeLeft - UnixTimeNow();
		
		// Add in GOLD BONUS if it's alive
		if (videoBonusTimeLeft > 0)
		{
			profit *= 2;
		}
		
		return profit;
	}

	/// <summary>
	/// Zeroes the toke bonus and redraws the bar, only in the LOVE event when the bong bar is used.
	/// </summary>
	public void updateBongTimer()
	{
		if (SPECIAL_EVENT && USES_BONG_TAP_BAR)
		{
			Debug.Log("Update Bong Timer");

			bongTapBar.GetComponent<BongTimerUI>().tokeTime = 0;
			bongTapBar.GetComponent<BongTimerUI>().UpdateUI();
		}
	}
	
	
	/**
	 * Amount = 0 don't buy any but return the next calc
	 */
	public double getCostForNext(int idx, int amount)
	{

		// Amounts above each business's fixed limit return -1 without computing a price.
		if (idx == 0 && amount > 10470)
		{
			return -1;
		}
		else if (idx == 1 && amount > 5049)
		{
			return -1;
		}
		else if (idx == 2 && amount > 5366)
		{
			return -1;
		}
		else if (idx == 3 && amount > 5733)
		{
			return -1;
		}
		else if (idx == 4 && amount > 6161)
		{
			return -1;
		}
		else if (idx == 5 && amount > 6666)
		{
			return -1;
		}
		else if (idx == 6 && amount > 7273)
		{
			return -1;
		}
		else if (idx == 7 && amount > 8015)
		{
			return -1;
		}
		else if (idx == 8 && amount > 8943)
		{
			return -1;
		}
		else if (idx == 9 && amount > 10136)
		{
			return -1;
		}
		
		double costPerCycle = gameState.businesses[idx].costPerCycle;
		double coeffecient = gameState.businesses[idx].coeffecient;
		double baseAmount = gameState.businesses[idx].baseAmount;
		
		double total = 0;
		
		// Sums each unit's price in turn. For example, Home Grown owning 1 and buying 2 costs
		// 3.738 * 1.07 + 3.738 * 1.07^2, about 4.00 + 4.28 = 8.28. An amount of 0 returns 0.
		for (int i = 0; i < amount; i++)
		{
			total += costPerCycle * System.Math.Pow(coeffecient, (baseAmount + i));
		}

		return total;
	}

	/**
	 * How much we need to spend to cover what we have .. we need ot add this to the cost fir the next one
	 */
	public double getAmountSpentOnCurrent(int idx)
	{
		// Closed form of the geometric series costPerCycle * (c^0 + ... + c^(n-1)). For example, c
		// = 1.07 and n = 2 give 3.738 * 2.07, about 7.74. A coefficient of exactly 1 would make
		// the divisor zero; every table in this class uses coefficients above 1.
		double costPerCycle = gameState.businesses[idx].costPerCycle;
		double coeffecient = gameState.businesses[idx].coeffecient;
		int baseAmount = gameState.businesses[idx].baseAmount;
		
		double amountSpent = costPerCycle * (1 - System.Math.Pow(coeffecient, baseAmount));
		double divisor = (1 - coeffecient);

		amountSpent = amountSpent / divisor;
		
		return amountSpent;
	}

	public double getNumPuffPuff()
	{
		// Puff puffs available now are scale * sqrt(lifetime / 1e15) minus every puff already
		// earned, both held and spent. For example, 4e15 lifetime earnings at scale 150 gives 300;
		// holding 100 and having spent 50 leaves 150. A result below 1 becomes 0.
		double earns = gameState.lifetimeEarnings;
		double usedPuffs = gameState.totalPuffPuffUsed + gameState.ppp;
		
		// Below the earnings needed for one whole puff, which is 44444444445 cash at scale 150,
		// nothing is awarded.
		double cashForOnePuff = getCashFromPuffPuff(1);
		
		if (gameState.lifetimeEarnings < cashForOnePuff)
		{
			// Have to get at least one
			return 0;
		}
		
		double puffScale = 150;
		if (MODE_GOT)
		{
			puffScale = 165;
		}
		
		double total = puffScale * System.Math.Sqrt((earns)/System.Math.Pow(10,15));
		
		
		total -= usedPuffs;
			
		if (total < 1)
		{
			total = 0;
		}
		
		
		return total;
	}

	/// <summary>
	/// Inverse of the puff formula: the lifetime earnings at which a given puff total is reached,
	/// rounded up. GOS mode uses scale 165 instead of 150.
	/// </summary>
	public static double getCashFromPuffPuff(double puffpuff)
	{
		if (MODE_GOT)
		{
			return System.Math.Ceiling(System.Math.Pow(puffpuff/165, 2) * System.Math.Pow(10,15));
		}
		
		return System.Math.Ceiling(System.Math.Pow(puffpuff/150, 2) * System.Math.Pow(10,15));
	}

	/// <summary>
	/// Cycles the buy amount x1, x10, x100, Max (stored as 0), then back to x1. Any other stored
	/// value is left unchanged.
	/// </summary>
	public void changeAmountMultiplier()
	{
		if (gameState.amountMultiplier == 0)
		{
			gameState.amountMultiplier = 1;
		}
		else if (gameState.amountMultiplier == 1)
		{
			gameState.amountMultiplier = 10;
		}
		else if (gameState.amountMultiplier == 10)
		{
			gameState.amountMultiplier = 100;
		}
		else if (gameState.amountMultiplier == 100)
		{
			gameState.amountMultiplier = 0;
		}

		moneyChanged = true;
		updateAmountMultiplierLabel();
	}
	
	/// <summary>
	/// Runs after a load or a return from background. The short wait lets the other components
	/// finish their own setup first. The buy amount is put back to x1.
	/// </summary>
	public IEnumerator updateUIPause()
	{
		// We need to wait a tick for everything to link up

		yield return new WaitForSeconds(0.1f);

		gameState.amountMultiplier = 1;
		moneyChanged = true;

		updateAmountMultiplierLabel();

		refreshBusinessUI(true);
		
		// The welcome-back popup needs both more than 120 seconds away and more than 100 cash
		// earned, using the values earnedWhileAway stored.
		if (timePassed > 120 && earnedWhileOffline > 100)
		{
			gui.OpenWelcomeBack(timePassed , earnedWhileOffline);
		}

		StartCoroutine(updateUIPauseAgain());
	}
	
	/// <summary>
	/// Second delayed step: the event notification if not yet shown, then the privacy check.
	/// </summary>
	public IEnumerator updateUIPauseAgain()
	{
		yield return new WaitForSeconds(1f);

		if (!eventNotificationShown)
		{
			gui.OpenNewEventNotification();
		}

		StartCoroutine(showPrivacy());

	}

	/**
	 * Needs delay to activate after new game switch so not on top of top menu
	 */
	public IEnumerator showPrivacy()
	{
		// Half-second delay so the privacy popup opens after a new-game switch rather than under
		// the top menu.
		yield return new WaitForSeconds(.5f);

		if (!gui.showedPrivacy)
		{
			gui.ShowPrivacyPopup();
		}

	}

	public IEnumerator removeOverlayPanel()
	{
		yield return new WaitForSeconds(.5f);
		
		businessPanel.SetActive(false);
	}

	/// <summary>
	/// Exactly one of the four buy-amount labels is active. The save that follows goes through the
	/// usual throttle.
	/// </summary>
	public void updateAmountMultiplierLabel()
	{
		multiplierx1.SetActive( gameState.amountMultiplier == 1);
		multiplierx10.SetActive( gameState.amountMultiplier == 10);
		multiplierx100.SetActive( gameState.amountMultiplier == 100);
		multiplierxMax.SetActive( gameState.amountMultiplier == 0);
		
		SaveState();
	}
	
	/// <summary>
	/// Counts how many units Max mode can buy, adding unit prices while the running total stays
	/// strictly below cash. For example, Home Grown owning 1 with 10 cash: 4.00 fits, 8.28 fits,
	/// and 12.86 does not, giving numCanAfford 2 and costForNext 8.28. With zero cash both are 0.
	/// </summary>
	public void updateNumCanAfford(int idx)
	{
		double costPerCycle = gameState.businesses[idx].costPerCycle;
		double coefficient = gameState.businesses[idx].coeffecient;
		double baseAmount = gameState.businesses[idx].baseAmount;
		
		double total = 0;
		
		int i = 0;
		while (total < gameState.totalCash)
		{
			double totalWithNext = total + costPerCycle * System.Math.Pow(coefficient, baseAmount + i);
			
			if (totalWithNext < gameState.totalCash)
			{
				i++;
				total = totalWithNext;
			}
			else
			{
				break;
			}
		}

		gameState.businesses[idx].costForNext = total;
		gameState.businesses[idx].numCanAfford = i;
	}

	// Buy only 1 or max allowed with amountMultiplier
	public bool buyAnother(int idx)
	{
		// Max mode uses the count and price cached by updateNumCanAfford, which Update refreshes
		// when cash changes. Other modes price the fixed amount through getCostForNext.
		int amountBuy = 1;
		double priceOfAmountBuy = 0;
		
		if (gameState.amountMultiplier == 0)
		{
			amountBuy = gameState.businesses[idx].numCanAfford;
			priceOfAmountBuy = gameState.businesses[idx].costForNext;
			
			if (amountBuy == 0)
			{
				return false;
			}
			

		}
		else
		{
			amountBuy = gameState.amountMultiplier;
			
			priceOfAmountBuy = getCostForNext(idx, gameState.amountMultiplier);



		}
		
		if (gameState.totalCash < priceOfAmountBuy)
		{
			return false;
		}
		
		// Buying the first unit of the last business before earning any puffs triggers a review
		// request.
		if (idx == 9 && (gameState.businesses[idx].baseAmount == 0 && gameState.ppp == 0))
		{
			platformUtils.AskForReviewNow();
		}	
		
		// The units are added, and their unlocks awarded, before the price is taken from cash.
		IncreaseStrainAmount(idx, amountBuy);
		UpdateCash(-priceOfAmountBuy);

		return true;
	}
	
	/// <summary>
	/// Adds units and awards every per-strain and whole-farm unlock that the new amount reaches,
	/// then saves.
	/// </summary>
	public void IncreaseStrainAmount(int idx, int amountBuy)
	{
		gameState.businesses[idx].baseAmount += amountBuy;

		if (gameState.businesses[idx].nextBonusIndex == -1)
		{
			Debug.Log("No more unlocks.");
			Debug.Log("Unlocks List " + idx + " = " + gameState.businesses[idx].nextBonusIndex);
			while (EntrepreneurUnlockCheck()){};
			SaveState();
			return;
		}
		
		// Unlock System
		Unlocks unlock = unlocksList[gameState.businesses[idx].nextBonusIndex];
		
		// Nothing to award unless the new amount reaches this business's next goal or the
		// whole-farm goal.
		if (gameState.businesses[idx].baseAmount < unlock.goal && gameState.businesses[idx].baseAmount < gameState.nextEntrepreneurUnlock )
		{
			//not unlocked yet
			SaveState();
			return;
		}

		if (gameState.businesses[idx].baseAmount >= unlock.goal)
		{
			awardBonus( gameState.businesses[idx].nextBonusIndex );
				
			gameState.businesses[idx].nextBonusIndex = -1;
			// After awarding the current goal, later rows for this business are scanned in list
			// order: goals already reached are awarded, and the first unreached one becomes the
			// next. For example, going from 20 to 110 with goals 25, 50, 100 and 200 awards 25, 50
			// and 100, and 200 becomes next. Each business's rows must be in ascending goal order.
			for (int j = 0; j < unlocksList.Length; j ++)
			{
				Unlocks newUnlock = unlocksList[j];

				if (newUnlock.businessIndex - 1 == idx && newUnlock.goal > unlock.goal)
				{
					if (gameState.businesses[idx].baseAmount >= newUnlock.goal)
					{
						awardBonus(j);
					}
					else
					{
						gameState.businesses[idx].nextBonusIndex = j;
						break;
					}
				}
			}
		}

		while (EntrepreneurUnlockCheck()){};

		if (gameState.businesses[idx].nextBonusIndex > 0)
		{
			Debug.Log("Next Bonus Index " + gameState.businesses[idx].nextBonusIndex + " With Goal " + unlocksList[gameState.businesses[idx].nextBonusIndex].goal);

			if (gameState.businesses[idx].nextBonusIndex != -1)
			{
				UnlockItem[] bonuses = unlocksMainPanel.GetComponentsInChildren<UnlockItem>(true);

				// Repoints the main-panel items: the all-strains item at the new whole-farm goal,
				// and this business's item at its new next row.
				foreach (UnlockItem unlockItem in bonuses)
				{
					if (unlockItem.index == 10 && gameState.nextEntrepreneurUnlock != -1)
					{
						for (int k = 0; k < unlocksList.Length; k++)
						{
							Unlocks allStrainsUnlock = unlocksList[k];
							if (allStrainsUnlock.businessIndex == 0 && allStrainsUnlock.goal == gameState.nextEntrepreneurUnlock)
							{
								unlockItem.achievement = allStrainsUnlock;
								unlockItem.SetTexts();
							}
						}
					}
					else if (unlockItem.achievement != null && unlockItem.achievement.businessIndex - 1 == idx)
					{
						unlockItem.achievement = unlocksList[gameState.businesses[idx].nextBonusIndex];
						unlockItem.SetTexts();
					}
				}
			}
		}
		SaveState();
	}

	/// <summary>
	/// Awards the current whole-farm goal once every business owns at least that many units. It
	/// then moves nextEntrepreneurUnlock to the first larger businessIndex 0 goal in list order and
	/// returns true, or sets it to -1 and returns false. The whole-farm rows must be in ascending
	/// goal order.
	/// </summary>
	private bool EntrepreneurUnlockCheck()
	{
		// Entrepreneur Unlock
		if (gameState.nextEntrepreneurUnlock > -1) // has another avail
		{
				bool unlocked = true;

				for (int j = 0; j < gameState.businesses.Length; j ++ )
				{
					if (gameState.businesses[j].baseAmount < gameState.nextEntrepreneurUnlock)
					{
						unlocked = false;
						break;
					}
				}
				
				if (unlocked)
				{
					int currentGoal = gameState.nextEntrepreneurUnlock;
					bool foundNextGoal = false;
					
					bool currentGoalAwarded = false;
					
					for (int i = 0; i < unlocksList.Length ; i++)
					{
						Unlocks unlock = unlocksList[i];
					
						if (unlock.businessIndex == 0)
						{
							if (unlock.goal == currentGoal && !currentGoalAwarded)
							{
								bool puffInSmokePopup = true;
								
								if (MODE_GOT)
								{
									// In event modes, rows with target -1, -2 or -3 raise the
									// event badge to level 1, 2 or 3, each only once. These rows
									// award without the usual popup.
									if (unlock.targetBusinessIndex == -1)
									{
										// At least Bronze Level  - Stash $10Q

										if (gameState.badgeGOSLevel < 1)
										{
											gameState.badgeGOSLevel = 1;
											gui.ShowBadgePopup((int) SpecialEvents.GOS);
											platformUtils.SendEvent("Trophy", "Bronze", true);
											platformUtils.SavePPI();
											platformUtils.SendGOSAchievement(1);
											
											SaveState(true);
											gui.UpdateTopUI();
										}

										puffInSmokePopup = false;
		                             }
									else if (unlock.targetBusinessIndex == -2)
									{
										// At least Silver Level  - Stash $1000Q

										if (gameState.badgeGOSLevel < 2)
										{
											gameState.badgeGOSLevel = 2;
											gui.ShowBadgePopup((int) SpecialEvents.GOS);
											platformUtils.SendEvent("Trophy", "Silver", true);
											platformUtils.SavePPI();
											platformUtils.SendGOSAchievement(2);
											
											SaveState(true);
											gui.UpdateTopUI();
										}

										puffInSmokePopup = false;
									}
									else if (unlock.targetBusinessIndex == -3)
									{
										// At least Gold Level  - Stash $1Qt

										if (gameState.badgeGOSLevel < 3)
										{
											gameState.badgeGOSLevel = 3;
											gui.ShowBadgePopup((int) SpecialEvents.GOS);
											platformUtils.SendEvent("Trophy", "Gold", true);
											platformUtils.SavePPI();
											platformUtils.SendGOSAchievement(3);
											
											SaveState(true);
											gui.UpdateTopUI();
										}
										
										puffInSmokePopup = false;
									}
								}
								else if (SPECIAL_EVENT)
								{
									if (unlock.targetBusinessIndex == -1)
									{
										// At least Bronze Level  - Stash $10Q

										if (gameState.badgeLoveLevel < 1)
										{
											gameState.badgeLoveLevel = 1;
											gui.ShowBadgePopup((int) SpecialEvents.LOVE);
											platformUtils.SendEvent("Trophy", "Bronze", true);
											platformUtils.SavePPI();
											platformUtils.SendEventAchievement(1);
											
											SaveState(true);
											gui.UpdateTopUI();
										}

										puffInSmokePopup = false;
		                             }
									else if (unlock.targetBusinessIndex == -2)
									{
										// At least Silver Level  - Stash $1000Q

										if (gameState.badgeLoveLevel < 2)
										{
											gameState.badgeLoveLevel = 2;
											gui.ShowBadgePopup((int) SpecialEvents.LOVE);
											platformUtils.SendEvent("Trophy", "Silver", true);
											platformUtils.SavePPI();
											platformUtils.SendEventAchievement(2);
											
											SaveState(true);
											gui.UpdateTopUI();
										}

										puffInSmokePopup = false;
									}
									else if (unlock.targetBusinessIndex == -3)
									{
										// At least Gold Level  - Stash $1Qt

										if (gameState.badgeLoveLevel < 3)
										{
											gameState.badgeLoveLevel = 3;
											gui.ShowBadgePopup((int) SpecialEvents.LOVE);
											platformUtils.SendEvent("Trophy", "Gold", true);
											platformUtils.SavePPI();
											platformUtils.SendEventAchievement(3);
											
											SaveState(true);
											gui.UpdateTopUI();
										}
										
										puffInSmokePopup = false;
									}
								}
								
								// In the main game, reaching the goal of 25 during the first few
								// resets (numResets up to 3) asks for a review.
								if (!MODE_GOT && !SPECIAL_EVENT && unlock.goal == 25 && gameState.numResets <= 3)
								{
									// ask for review after first puffpuff
									platformUtils.AskForReviewNow();
								}
								
								awardBonus(i, puffInSmokePopup);
								
								currentGoalAwarded = true;
								
								if (!MODE_GOT && !SPECIAL_EVENT && unlock.goal == 5000)
								{
									platformUtils.SendEvent("End Game", null, true);
								}
							}

							if (unlock.goal > currentGoal)
							{
								gameState.nextEntrepreneurUnlock = unlock.goal;

								Debug.Log("Next Entrepreneur Bonus: " + gameState.nextEntrepreneurUnlock);
								
								foundNextGoal = true;
								return true;
							}
						}
					}
					
					if (!foundNextGoal)
					{
						gameState.nextEntrepreneurUnlock = -1;
					}
				}
		}
		return false;
	}

	/// <summary>
	/// Applies one unlock row and counts it. Target 0 boosts every business; a positive target is a
	/// 1-based business index; negative targets (the badge rows) change no business. Speed divides
	/// the cooldown, so a cooldown of 3 with speed 2 becomes 1.5.
	/// </summary>
	private void awardBonus(int index, bool showNotif = true)
	{
		numUnlocked++;
		
		Unlocks award = unlocksList[index];
		
		// Business Unlocks
		string title = award.name;
		string description = string.Empty;
		
		if (award.businessIndex > 0)
		{
			// Records the reached goal on the business the row belongs to, for per-strain rows
			// only.
			gameState.businesses[award.businessIndex - 1].lastBonusAmount = award.goal;
		}
		
		if (award.targetBusinessIndex == 0) //All
		{
			//award everybody!
			if (award.profitMultiplier > 0)
			{
				multiplyProfits(0, award.profitMultiplier);
				Debug.Log("Awarded profit ALL *" + award.profitMultiplier);
				description = "*" + award.profitMultiplier + " Profit\nTo All Strains!";
			}
			else if (award.speedMultiplier > 0)
			{
				for (int i = 0; i < gameState.businesses.Length; i++)
				{
					gameState.businesses[i].cooldownTime = gameState.businesses[i].cooldownTime / award.speedMultiplier;
				}
				
				Debug.Log("Awarded speed ALL *" + award.speedMultiplier);
				description = "*" + award.speedMultiplier + " Speed\nTo All Strains!";
			}
		}
		else if (award.targetBusinessIndex >= 0)
		{
			Debug.Log("Setting Last Bonus Amount" +  award.goal );
			
			if (award.profitMultiplier > 0)
			{
				multiplyProfits(award.targetBusinessIndex, award.profitMultiplier);
				Debug.Log("Awarded profit *" + award.profitMultiplier);
				description = "*" + award.profitMultiplier + " Profit\nTo " + gameState.businesses[award.targetBusinessIndex - 1].name;
			}
			else if (award.speedMultiplier > 0)
			{
				gameState.businesses[award.targetBusinessIndex - 1].cooldownTime = gameState.businesses[award.targetBusinessIndex - 1].cooldownTime / award.speedMultiplier;
				Debug.Log("Awarded speed *" + award.speedMultiplier);
				description = "*" + award.speedMultiplier + " Speed\nTo " + gameState.businesses[award.targetBusinessIndex - 1].name;
			}
		}
		
		// Redraws only the matching detail row, found by business and goal, in that business's
		// unlock panel.
		UnlockItemDetail[] bonuses = unlocksPanel[award.businessIndex].GetComponentsInChildren<UnlockItemDetail>(true);

		foreach (UnlockItemDetail detail in bonuses)
		{
			if (detail.achievement.businessIndex == award.businessIndex && detail.achievement.goal == award.goal)
			{
				detail.SetTexts();
				break;
			}
		}

		if (showNotif)
		{
			// The notification's business index is 1-based minus one, so whole-farm rows pass -1.
			gui.OpenNotification(title, description, award.businessIndex - 1);
		}
	}
	
  	private void InstantiateText(string str)
	{
		float posX;
		// Random.Range with int arguments excludes the maximum, so the jitter is from -20 to 19
		// pixels.
		posX = Input.mousePosition.x + UnityEngine.Random.Range(-20, 20);
                GameObject go = ( GameObject ) Instantiate ( Resources.Load ( "GeneratedText" , typeof( GameObject ) ) , new Vector3(posX, Input.mousePosition.y, Input.mousePosition.z) , Quaternion.identity ) ; 
                go.GetComponent<Text>().text = str;
	}
	
	IEnumerator resize()
	{
		CookieTransform.sizeDelta = oldPos;  
		
		yield return new WaitForSeconds(.1f);
	    
		CookieTransform.sizeDelta = newPos;
	}
	
	public void MouseEnter()
	{
		// Vector2.Lerp clamps its factor to 1, so a factor of 3 snaps straight to newPos.
		// MouseExit snaps back to oldPos the same way.
		CookieTransform.sizeDelta = Vector2.Lerp(CookieTransform.sizeDelta, newPos, 3f);
	}
	
	public void MouseExit()
	{
		CookieTransform.sizeDelta = Vector2.Lerp(CookieTransform.sizeDelta, oldPos, 3f);
	}

	/// <summary>
	/// Maps business indexes 0 to 9 to the current mode's strain sprites, loaded by SetupGraphics.
	/// Any other index, such as -1 or 10, gets the all-strains sprite.
	/// </summary>
	public Sprite getSpriteForBusinessIndex(int idx, bool locked = false)
	{
		switch (idx)
		{
			case 0:
			{
				if (locked)
				{
					return homegrownImgLocked;
				}

				return homegrownImg;
			}
			case 1:
			{
				if (locked)
				{
					return maui_wauiImgLocked;
				}

				return maui_wauiImg;
			}
			case 2:
			{
				if (locked)
				{
					return northern_lightsImgLocked;
				}

				return northern_lightsImg;
			}
			case 3:
			{
				if (locked)
				{
					return og_kushLocked;
				}

				return og_kush;
			}
			case 4:
			{
				if (locked)
				{
					return purple_kushImgLocked;
				}

				return purple_kushImg;
			}
			case 5:
			{
				if (locked)
				{
					return pineapple_expressImgLocked;
				}

				return pineapple_expressImg;
			}
			case 6:
			{
				if (locked)
				{
					return strawberry_coughImgLocked;
				}

				return strawberry_coughImg;
			}
			case 7:
			{
				if (locked)
				{
					return banana_kushImgLocked;
				}

				return banana_kushImg;
			}
			case 8:
			{
				if (locked)
				{
					return tangerine_dreamImgLocked;
				}

				return tangerine_dreamImg;
			}
			case 9:
			{
				if (locked)
				{
					return super_skunkImgLocked;
				}

				return super_skunkImg;
			}
		}

		if (locked)
		{
			return allStrainsImgLocked;
		}
		else
		{
			return allStrainsImg;
		}
	}

	/// <summary>
	/// Plays the four celebration animations one after another, 1, 0.75 and 0.5 seconds apart. Each
	/// stage starts the next only if it was idle with frames loaded, so a busy stage ends the
	/// chain.
	/// </summary>
	public void PlayPuffCelebration()
	{
		StartCoroutine(PlayPuff1());
	}
	
	private IEnumerator PlayPuff1()
	{
		if (puffPuffCelebAnimation1.GetComponent<TestAnimator>().isIdle &&
		    puffPuffCelebAnimation1.GetComponent<TestAnimator>().sprites.Length > 0)
		{
			puffPuffCelebAnimation1.GetComponent<TestAnimator>().Reset();
			
			yield return new WaitForSeconds(1f);
			
			StartCoroutine(PlayPuff2());
		}
		
	}
	
	private IEnumerator PlayPuff2()
	{
		if (puffPuffCelebAnimation2.GetComponent<TestAnimator>().isIdle &&
		    puffPuffCelebAnimation2.GetComponent<TestAnimator>().sprites.Length > 0)
		{
			puffPuffCelebAnimation2.GetComponent<TestAnimator>().Reset();

			yield return new WaitForSeconds(.75f);
			
			StartCoroutine(PlayPuff3());
		}
		
	}
	
	private IEnumerator PlayPuff3()
	{
		if (puffPuffCelebAnimation3.GetComponent<TestAnimator>().isIdle &&
		    puffPuffCelebAnimation3.GetComponent<TestAnimator>().sprites.Length > 0)
		{
			puffPuffCelebAnimation3.GetComponent<TestAnimator>().Reset();
			
			yield return new WaitForSeconds(.5f);
			
			StartCoroutine(PlayPuff4());
		}
		
	}
	
	private IEnumerator PlayPuff4()
	{
		if (puffPuffCelebAnimation4.GetComponent<TestAnimator>().isIdle &&
		    puffPuffCelebAnimation4.GetComponent<TestAnimator>().sprites.Length > 0)
		{
			puffPuffCelebAnimation4.GetComponent<TestAnimator>().Reset();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Copies the up-in-smoke frames and the celebration frames into their animators, with all four
	/// celebration animators sharing one frame list. All the work happens before the single yield.
	/// </summary>
	private IEnumerator LoadUpInSmokeAnim()
	{
		TestAnimator upInSmokeAnim = upInSmokeAnimation.GetComponent<TestAnimator>();

		Sprite[] upSmokeSprites = Resources.LoadAll<Sprite>("UpInSmoke");

		upInSmokeAnim.sprites = new Sprite[upSmokeSprites.Length];
		for (var i = 0; i < upSmokeSprites.Length; i++)
		{
			upInSmokeAnim.sprites[i] = upSmokeSprites[i];
		}
		
		Sprite[] celebSprites = Resources.LoadAll<Sprite>("PuffPuffCeleb");

		TestAnimator celebAnim1 = puffPuffCelebAnimation1.GetComponent<TestAnimator>();
		TestAnimator celebAnim2 = puffPuffCelebAnimation2.GetComponent<TestAnimator>();
		TestAnimator celebAnim3 = puffPuffCelebAnimation3.GetComponent<TestAnimator>();
		TestAnimator celebAnim4 = puffPuffCelebAnimation4.GetComponent<TestAnimator>();
		
    	celebAnim1.sprites = new Sprite[celebSprites.Length];
    	celebAnim2.sprites = new Sprite[celebSprites.Length];
    	celebAnim3.sprites = new Sprite[celebSprites.Length];
    	celebAnim4.sprites = new Sprite[celebSprites.Length];
		
		for (var i = 0; i < celebSprites.Length; i++)
		{
			celebAnim1.sprites[i] = celebSprites[i];
			celebAnim2.sprites[i] = celebSprites[i];
			celebAnim3.sprites[i] = celebSprites[i];
			celebAnim4.sprites[i] = celebSprites[i];
		}
		
		yield return null;
	}
}
