/*
 * Connects the game to its platform services from one Unity component: rewarded video ads, in-app
 * billing, leaderboards and achievements, local and push notifications, Mentor analytics events
 * and PlayFab cloud saves. Unity calls OnEnable first, which hooks the billing and ad events,
 * selects the first configured leaderboard and achievement IDs and requests the store product
 * list; Start then logs into PlayFab with the device ID and starts the IronSource SDK. Most
 * methods read and write the shared GameController and its gameState, so that reference has to be
 * set before ads, saves or achievements run. Cloud sync loads through GetUserDataPF and uploads
 * through SetUserDataPF, and both report back through the controller's syncComplete and syncError
 * flags. A positive Reset statistic on the server drives SetStatsPF through a chain of data wipes
 * that ends in ResetGame, while LoadPPI and SavePPI round-trip currencies, badges and timers
 * through local storage.
 */
using UnityEngine;
using System.Collections;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.DemoApp;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using SoltaVex.Mentor;
using System;

/// <summary>
/// The started flag and the OneSignal handler are static, so every instance shares them and they
/// outlive scene loads; all other state belongs to the instance.
/// </summary>
public class PlatformUtils : MonoBehaviour
{
	/// <summary>
	/// Nearly every method uses this for game state, GUI calls and sync flags; if it is not
	/// assigned in the inspector, Init looks for a GameController on the same GameObject.
	/// </summary>
	public GameController gameController;

	[SerializeField]
	private int m_maxScoreResults = 20;

	/// <summary>
	/// Index into m_leaderboardGIDList; -1 means nothing is selected yet, which OnEnable checks
	/// before stepping to index 0.
	/// </summary>
	private int m_curLeaderboardGIDIndex = -1;
	/// <summary>
	/// Filled by ExtractGID with one global ID per entry of the plugin's leaderboard ID collection,
	/// in the same order.
	/// </summary>
	private string[] m_leaderboardGIDList = new string[]{};

	/// <summary>
	/// Index into m_achievementGIDList, with -1 meaning nothing is selected yet.
	/// </summary>
	private int m_curAchievementGIDIndex = -1;
	/// <summary>
	/// Filled by ExtractGID from the plugin's achievement ID collection, in the same order.
	/// </summary>
	private string[] m_achievementGIDList = new string[]{};

	private int m_productIter;

	/// <summary>
	/// Starts as the product list from the plugin settings and is replaced by the store's list once
	/// the product request returns; BuyProduct indexes whichever list is current.
	/// </summary>
	public BillingProduct[]	m_products;

	/// <summary>
	/// Cleared in OnEnable when a product request starts and set once a request returns a non-null
	/// list.
	/// </summary>
	private bool			m_productRequestFinished;


	//	Leaderboard
	[SerializeField]
	[Header ("Leaderboard Properties")]
	private eLeaderboardTimeScope	m_timeScope;

	/// <summary>
	/// Leaderboard that LoadPlayerCenteredScores, LoadTopScores and LoadMoreScores act on; it stays
	/// null until CreateLeaderboardWithGlobalID runs.
	/// </summary>
	private Leaderboard 			m_curLeaderboard;

	/// <summary>
	/// Static, so one value is shared by every instance and it is set by the first Awake in the
	/// process.
	/// </summary>
	public static bool 				started = false;
	/// <summary>
	/// Global ID last chosen by ChangeLeaderboardGID.
	/// </summary>
	private string					m_curLeaderboardGID;

	//	Achievements
	private string					m_curAchievementGID;
	/// <summary>
	/// Counter that ShowVideoAd moves through 0, 1 and 2; it is -1 before the first call, which
	/// replaces it with 2.
	/// </summary>
	private	int						adProvider = -1;

	/// <summary>
	/// Account ID returned by the PlayFab login; GetUserDataPF sends it with its request, so it
	/// stays empty until the login callback has run.
	/// </summary>
	public	string					PlayFabId = "";

	/// <summary>
	/// Created once and kept static, so repeated OneSignal setups reuse the same delegate.
	/// </summary>
	static OneSignal.NotificationOpened notificationOpenedHandler = null;


	/// <summary>
	/// In-memory copy of the locally persisted items; LoadPPI fills it from PersistancePays or
	/// creates a fresh one, and SavePPI and the notification setup write it back.
	/// </summary>
	public PlatformUtilItems ppi;
	/// <summary>
	/// Ad network name sent as the value of the Saw Video analytics event.
	/// </summary>
	string source = "Ironsource";
	/// <summary>
	/// Guards the notification setup so it runs once per component instance.
	/// </summary>
	bool setupNotifications = false;

	/// <summary>
	/// Analytics user handed to Mentor in StartAnalytics; its level is taken from the reset count.
	/// </summary>
	MentorUser theUser = new MentorUser();

	/// <summary>
	/// Marks that the current ad request has already failed once, which limits AdFailed to a single
	/// retry per ShowVideoAd() call.
	/// </summary>
	bool failed = false;
	/// <summary>
	/// True from the ad-opened event until the ad closes, rewards or fails; ShowVideoAd refuses to
	/// start another ad while it is set.
	/// </summary>
	public bool showingAdNow = false;
	/// <summary>
	/// Set when an ad opens and cleared again on close, reward or failure.
	/// </summary>
	public bool goingToBackgroundForAd = false;
	/// <summary>
	/// JSON of the special-event state as last loaded from or uploaded to PlayFab under the Love
	/// key; ResetGame empties it.
	/// </summary>
	public string pfEventGameState = string.Empty;
	/// <summary>
	/// JSON of the GOS state as last loaded from or uploaded to PlayFab under the GOS key;
	/// ResetGame empties it.
	/// </summary>
	public string pfGOSGameState = string.Empty;

	/// <summary>
	/// Lifetime earnings seen at the previous CheckAchievements call; 0 means there is no baseline
	/// yet, so the next call only records one.
	/// </summary>
	double lastLifetimeEarnings = 0;
	/// <summary>
	/// Highest DataVersion statistic seen on the server; the reads only raise it, and SetStatsPF
	/// sets it to 1 when it writes version 1.
	/// </summary>
	int dataVersion = 0;
	/// <summary>
	/// Set when the server's Reset statistic is above zero; it makes SetUserDataPF skip uploads and
	/// lets SetStatsPF run the data-wipe chain, and ResetGame clears it again.
	/// </summary>
	public bool fullReset = false;


	void Awake()
	{
		// Only the first Awake in the process flips the static flag; later instances return here
		// with nothing else to do.
		if (started)
			return;

		started = true;
	}

	void InitCallback()
	{
	}

	/// <summary>
	/// Stops Unity's time scale while the game is hidden and restores normal speed once it is shown
	/// again.
	/// </summary>
	void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	void Start()
	{
		Init();
		
	}

	/// <summary>
	/// Resolves the controller reference, then starts the PlayFab device login and the IronSource
	/// SDK for rewarded video only; both finish asynchronously, so PlayFabId and ad availability
	/// are not ready when this returns.
	/// </summary>
	public void Init()
	{
		if(gameController == null){
		gameController = GetComponent<GameController>();
		}

		Debug.Log("Playfab Login");
		PlayfabLogin("YOUR_PLAYFAB_TITLE_ID");
		string appKey = "YOUR_IRONSOURCE_APP_KEY";
       	IronSource.Agent.init (appKey, IronSourceAdUnits.REWARDED_VIDEO);


	}

	// notification extra items
	public void LoadExtraItemsAndSetupNotifications()
	{
		
		// A careful load restores badges and timers but only raises currencies, and it replaces a
		// missing local record with a new one.
		LoadPPI (true);

		if (ppi == null) {
			ppi = new PlatformUtilItems ();
		}
		// Only the first call per instance schedules notifications; later calls just reload the
		// local items.
		if (!setupNotifications) {
			setupNotifications = true;
			if (ppi != null) {
				// cancel anything and all saved earlier
				NPBinding.NotificationService.CancelLocalNotification (ppi.id1);
				NPBinding.NotificationService.CancelLocalNotification (ppi.id2);
				NPBinding.NotificationService.CancelLocalNotification (ppi.id3);
				NPBinding.NotificationService.CancelLocalNotification (ppi.id4);
				NPBinding.NotificationService.CancelLocalNotification (ppi.id5);
			}

			// After the saved IDs are cancelled one by one, every pending local notification is
			// cancelled and the delivered ones are cleared as well.
			NPBinding.NotificationService.CancelAllLocalNotification();
			NPBinding.NotificationService.ClearNotifications();
			// Schedules five one-off reminders at 1, 3, 7, 14 and 25 days; each delay is days
			// times 86400 seconds, for example 3*60*60*24 = 259200, and each returned ID goes into
			// ppi so the next launch can cancel it.
			ppi.id1 = ScheduleLocalNotification(CreateNotification("Hey Bud! You have substantial cash waiting. Fire it up and check it out!", 1*60*60*24, eNotificationRepeatInterval.NONE));
			ppi.id2 = ScheduleLocalNotification(CreateNotification("Mucho mucho marijuana money man!", 3*60*60*24, eNotificationRepeatInterval.NONE));
			ppi.id3 = ScheduleLocalNotification(CreateNotification("Pssst... Don't forget there is a lot of cash waiting for you. Head back and spend those High Profits!", 7*60*60*24, eNotificationRepeatInterval.NONE));
			ppi.id4 = ScheduleLocalNotification(CreateNotification("You have been earning some major cake while away. Go check it out now!", 14*60*60*24, eNotificationRepeatInterval.NONE));
			ppi.id5 = ScheduleLocalNotification(CreateNotification("You're stinkin' rich man...", 25*60*60*24, eNotificationRepeatInterval.NONE));
			// The new IDs are written to local storage at once, so the next launch can cancel them
			// even if SavePPI is not called in between.
			PersistancePays.SavePlatformUtils(ppi);

			// Starts the OneSignal push setup; the opened-notification handler is attached before
			// EndInit completes the builder.
			var oneSignalBuilder = OneSignal.StartInit ("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER");
			if (notificationOpenedHandler == null) {
				notificationOpenedHandler = new OneSignal.NotificationOpened (HandleNotificationOpened);
			}
			oneSignalBuilder.HandleNotificationOpened (notificationOpenedHandler).EndInit ();

		}

	}

	public void LoadPPI(bool carefulcheck = false)
	{
		ppi = PersistancePays.LoadPlatformUtils();
		if (ppi != null) {
            // With carefulcheck false, a record whose savedMostRecentlyFromEvent is 5, the value
            // SavePPI writes outside the GOS and special-event modes, is ignored; with
            // carefulcheck true any loaded record is applied.
            if (carefulcheck || ppi.savedMostRecentlyFromEvent != 5) {
				gameController.gameState.videoBonusTimeLeft420 = ppi.videoBonusTimeLeft420;

				gameController.gameState.badge420level = ppi.badge420level;
				gameController.gameState.badgeJamaicaLevel = ppi.badgeJamaicaLevel;
				gameController.gameState.badgeLoveLevel = ppi.badgeLoveLevel;
				gameController.gameState.badgeHorrorLevel = ppi.badgeHorrorLevel;
				gameController.gameState.badgeGOSLevel = ppi.badgeGOSLevel;

				// A careful load keeps the larger currency value, so an older local file cannot
				// lower it; saved gems 50 against current 80 leaves 80, while a normal load sets
				// 50. Gold and guano follow the same rule.
				if (!carefulcheck || ppi.gems > gameController.gameState.gems) {
					gameController.gameState.gems = ppi.gems;
				}

				if (!carefulcheck || ppi.gold > gameController.gameState.gold) {
					gameController.gameState.gold = ppi.gold;
				}

				if (!carefulcheck || ppi.guano > gameController.gameState.guano) {
					gameController.gameState.guano = ppi.guano;
				}

				gameController.gameState.bongTimerCurrentTime = ppi.bongTimerCurrentTime;
				gameController.gameState.bongTimerCooldown = ppi.bongTimerCooldown;
				gameController.gameState.purchasedBefore = ppi.purchasedBefore;
				gameController.gameState.goldPurchased420 = ppi.goldPurchased420;
				gameController.gameState.weedSuit = ppi.weedSuit;
				gameController.gui.showedPrivacy = ppi.showedPrivacy;
			}
		} else {
			Debug.Log("PPI is null");
			// A missing record is replaced with a fresh default so later code can use ppi without
			// null checks.
			ppi = new PlatformUtilItems ();
		}
	}

	/// <summary>
	/// Copies back out of gameState and the GUI the same fields that LoadPPI reads, tags the record
	/// with the current mode and writes it to local storage; nothing is saved while ppi is null.
	/// </summary>
	public void SavePPI()
	{
		if (ppi != null) {
			ppi.videoBonusTimeLeft420 = gameController.gameState.videoBonusTimeLeft420;

			ppi.badge420level = gameController.gameState.badge420level;
			ppi.badgeJamaicaLevel = gameController.gameState.badgeJamaicaLevel;
			ppi.badgeLoveLevel = gameController.gameState.badgeLoveLevel;
			ppi.badgeHorrorLevel = gameController.gameState.badgeHorrorLevel;
			ppi.badgeGOSLevel = gameController.gameState.badgeGOSLevel;

			ppi.gems = gameController.gameState.gems;
			ppi.gold = gameController.gameState.gold;
			ppi.guano = gameController.gameState.guano;
			ppi.bongTimerCurrentTime = gameController.gameState.bongTimerCurrentTime;
			ppi.bongTimerCooldown = gameController.gameState.bongTimerCooldown;
			ppi.purchasedBefore = gameController.gameState.purchasedBefore;
			ppi.goldPurchased420 = gameController.gameState.goldPurchased420;
			ppi.weedSuit = gameController.gameState.weedSuit;
			ppi.showedPrivacy = gameController.gui.showedPrivacy;

			// Mode tag read by LoadPPI: 4 in GOS mode, 2 during a special event and 5 otherwise;
			// MODE_GOT wins when both flags are set.
			if (GameController.MODE_GOT) {
				ppi.savedMostRecentlyFromEvent = 4; 
			} else if (GameController.SPECIAL_EVENT) {
				ppi.savedMostRecentlyFromEvent = 2; 
			} else {
				ppi.savedMostRecentlyFromEvent = 5; 
			}

			PersistancePays.SavePlatformUtils(ppi);
		} else {
			Debug.Log("PPI Null");
		}
	}

	// IronSource

	//	Billing
	// Subscribe to events
	protected void OnEnable()
	{
		// Unity runs this before Start. The handlers added here match the removals in OnDisable,
		// and the ad show-failure event goes to RewardedVideoInitFailEvent, which starts the retry
		// logic in AdFailed.
		Billing.DidFinishProductPurchaseEvent						+= OnDidFinishTransaction;
		Billing.DidFinishRequestForBillingProductsEvent			+= OnDidFinishRequestForBillingProducts;

		// IronSource

		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoInitFailEvent;
		IronSourceEvents.onRewardedVideoAdOpenedEvent 	  += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent 	  += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent 	  += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent += VideoStartEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += VideoEndEvent;


		//		Leaderboards
		// Extract leaderboard information
		ExtractGID();
		// ExtractGID has just rebuilt both lists from the plugin settings; when entries exist, the
		// first enable steps the index from -1 to 0 and later enables keep the current selection.
		if (m_leaderboardGIDList.Length == 0)
			Debug.Log("Could not find leaderboard id information. Please configure it.");
		else
		{
            if (m_curLeaderboardGIDIndex == -1)
                ChangeLeaderboardGID(true);
		}
		// Extract achievement information
		if (m_achievementGIDList.Length == 0)
			Debug.Log("Could not find achievement id information. Please configure it.");
		else
		{
            if (m_curAchievementGIDIndex == -1)
                ChangeAchievementGID(true);
		}

		// Starts from the configured products and asks the store for live details;
		// DidFinishProductsRequestEvent replaces m_products when the answer arrives.
		m_products = NPSettings.Billing.Products;
		m_productRequestFinished = false;
		RequestBillingProducts(m_products);
	}

	void Update()
	{
	}

	void OnDisable()
	{
		
		// Removes the same handlers that OnEnable added.
		Billing.DidFinishProductPurchaseEvent							-= OnDidFinishTransaction;
		Billing.DidFinishRequestForBillingProductsEvent				-= OnDidFinishRequestForBillingProducts;

		IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoInitFailEvent;
		IronSourceEvents.onRewardedVideoAdOpenedEvent 	  -= RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent 	  -= RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent 	  -= RewardedVideoAdClosedEvent;


		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent -= VideoStartEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent -= VideoEndEvent;

	}

	// Call this to run the next ad
	public void ShowVideoAd()
	{
		// Entry point for a fresh request: it passes false, which clears the failed flag so one
		// automatic retry is available again.
		ShowVideoAd (false);
	}

	public void ShowVideoAd(bool onfail = false)
	{
		// A retry from AdFailed passes true and keeps failed set, so a second failure ends the
		// attempt instead of looping.
		if (!onfail) {
			failed = false;
		}
		if (showingAdNow) {
			Debug.Log ("Showing Ad Already");
			return;
		}
		
		// adProvider is only cycled here; IronSource is the only network that gets asked.
		if(adProvider == -1){
			adProvider = 2;
		}

        // A ready video is shown and counted at once, before it opens or rewards: videoWatched,
        // the last-watch timestamp and the analytics event record the attempt.
        bool isIronSourceReady = IronSource.Agent.isRewardedVideoAvailable();

        if (isIronSourceReady) {
            source = "IronSource";
            IronSource.Agent.showRewardedVideo();
            Debug.Log("IronSource Ads");
            gameController.gameState.videoWatched++;
            gameController.gameState.lastWatchedVideoTime = GameController.UnixTimeNow ();
            SendEvent ("Saw Video", source);
        } else {
            // With no video ready the attempt is marked failed without going through AdFailed, so
            // no retry is made on this path.
            Debug.Log("IronSource Ads Not Ready");
            adProvider++;
            failed = true;
		}

		// Steps the counter and wraps it at 3; starting from 2, a shown ad gives 3 and then 0, and
		// a missing ad gives 3, 4 and then 0.
		adProvider++;
		if(adProvider >= 3)
		{
			adProvider = 0;
		}

	}

	/// <summary>
	/// Called when an ad opens: it mutes game audio through the GUI and flags that the app is going
	/// to the background for the ad.
	/// </summary>
	void ShowingAd()
	{
		goingToBackgroundForAd = true;
		gameController.gui.SwitchSoundForAds (false);
	}

	/// <summary>
	/// Handles a show failure: it clears the ad flags, then either retries once through
	/// ShowVideoAd(true) or, if this request has already failed, restores sound and stops.
	/// </summary>
	void AdFailed()
	{
		showingAdNow = false;
		goingToBackgroundForAd = false;

		if (failed) {
			gameController.gui.SwitchSoundForAds (true);
			return;
		}
		failed = true;
		ShowVideoAd (true);
	}

	/// <summary>
	/// Grants the rewarded-video bonus: it clears the ad flags, sets the bonus to expire 14400
	/// seconds from now, and shows the timer and bonus UI.
	/// </summary>
	void AwardVideoBonus()
	{
		showingAdNow = false;
		goingToBackgroundForAd = false;

		gameController.gameState.videoBonusTimeLeft = GameController.UnixTimeNow () + 14400; //  4 hours
		// In GOS mode the expiry is also copied into the 420 timer and saved locally so that
		// LoadPPI can restore it.
		if (GameController.MODE_GOT) {
			gameController.gameState.videoBonusTimeLeft420 = gameController.gameState.videoBonusTimeLeft;
			SavePPI();
		}
		gameController.gui.ShowVideoTimer (true);
		gameController.gui.ShowVideoBonus ();
	}

	/**
	 *  OneSignal
	 */
	private static void HandleNotificationOpened(OSNotificationOpenedResult result) {
		 
	}

	#region IronSource
	void RewardedVideoInitSuccessEvent()
	{
		Debug.Log("IronSource Init Success");
	}

	/// <summary>
	/// Subscribed to the rewarded-video show-failed event; it passes the failure on to AdFailed.
	/// </summary>
	void RewardedVideoInitFailEvent(IronSourceError error)
	{
		Debug.Log("IronSource Init rewarded video error " );
		AdFailed ();

	}

	/// <summary>
	/// Opening an ad sets showingAdNow, which blocks further ShowVideoAd calls until the ad closes,
	/// rewards or fails.
	/// </summary>
	void RewardedVideoAdOpenedEvent()
	{
		showingAdNow = true;
		Debug.Log("IronSource Reward Video Start");
		ShowingAd ();
	}

	/// <summary>
	/// Closing restores sound and clears the ad flags; the bonus itself comes only from the
	/// rewarded event.
	/// </summary>
	void RewardedVideoAdClosedEvent()
	{
		Debug.Log("IronSource Video End");
		showingAdNow = false;
		goingToBackgroundForAd = false;
		gameController.gui.SwitchSoundForAds (true);
	}

	void VideoAvailabilityChangedEvent (bool available)
	{
		bool isVideoAvailable = available;
	}

	void VideoStartEvent()
	{
		Debug.Log("IronSource Video Start");
	}

	void VideoEndEvent()
	{
		Debug.Log("IronSource Plain Video End");
	}

	/// <summary>
	/// IronSource reward callback; this is the only place the video bonus is granted.
	/// </summary>
	void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
	{
		Debug.Log("IronSource Video Bonus");
		AwardVideoBonus();
	}

#endregion IronSource

	#region Game Services USED FOR LEADERBOARDS AND ACHIEVEMENTS

	/// <summary>
	/// Starts a coroutine that waits for cloud sync to finish before signing in to the platform
	/// game service.
	/// </summary>
	public void GameServicesSignOn()
	{
		StartCoroutine (SignGooglePlay());
	}

	/// <summary>
	/// Checks every 10 seconds: once gameController.syncComplete is true it authenticates,
	/// otherwise it starts a fresh copy of itself, so the wait lasts until sync finishes.
	/// </summary>
	IEnumerator SignGooglePlay()
	{
		yield return new WaitForSeconds (10f);
		if (gameController.syncComplete) {
			AuthenticateUser ();
		} else {
			StartCoroutine (SignGooglePlay ());
		}

	}

	/// <summary>
	/// type 1 opens the cash leaderboard, type 2 the puff leaderboard and any other value the gold
	/// one; when the user is not signed in, it starts sign-in instead and shows nothing.
	/// </summary>
	public void ShowLeaderboard(int type)
	{
		if(NPBinding.GameServices.IsAvailable())
		{
			if (IsAuthenticated ()) {
				var leaderboardWithGID = "YOUR_LEADERBOARD_ID_GOLD";
				if (type == 1) {
					leaderboardWithGID = "YOUR_LEADERBOARD_ID_CASH";
				} else if (type == 2) {
					leaderboardWithGID = "YOUR_LEADERBOARD_ID_PUFF";
				}

				// The callback runs when the native leaderboard view is dismissed and only logs.
				NPBinding.GameServices.ShowLeaderboardUIWithID (leaderboardWithGID, m_timeScope, _error => {
					Debug.Log ("Leaderboard view dismissed.");
					Debug.Log (string.Format ("Error= {0}.", _error.GetPrintableString ()));
				});
			} else {
				AuthenticateUser ();
			}
		}
	}

	/// <summary>
	/// Same sign-in rule as ShowLeaderboard: it shows the achievements UI if the user is
	/// authenticated, otherwise it only starts authentication.
	/// </summary>
	public void ShowAchievement()
	{
		if(NPBinding.GameServices.IsAvailable())
		{
			if (IsAuthenticated ()) {
				NPBinding.GameServices.ShowAchievementsUI(_error => {
					Debug.Log ("Achievements view dismissed.");
					Debug.Log (string.Format ("Error= {0}.", _error.GetPrintableString ()));
				});
			} else {
				Debug.Log ("Achievements - not authenticated.");
				AuthenticateUser ();
			}
		}
	}

	/// <summary>
	/// Gold sends goldPurchased as a plain whole number; puff and cash compress very large doubles
	/// with specialDecFormat and are skipped when that returns 0, which covers any total of
	/// 1,000,000 or less.
	/// </summary>
	public void ReportScore(GameController.LeaderBoardType type)
	{
		if(NPBinding.GameServices.IsAvailable())
		{
			if (type == GameController.LeaderBoardType.GOLD) {
				// Convert.ToInt64 rounds the double to the nearest whole number and throws if the
				// value is outside the long range.
				ReportScoreWithGlobalID ("YOUR_LEADERBOARD_ID_GOLD", System.Convert.ToInt64(gameController.gameState.goldPurchased));
			}

			if (type == GameController.LeaderBoardType.PUFF) {
				var puffScore = specialDecFormat(gameController.gameState.totalPuffPuffUsed + gameController.gameState.ppp);
				if (puffScore > 0) {
					ReportScoreWithGlobalID("YOUR_LEADERBOARD_ID_PUFF", System.Convert.ToInt64(puffScore));
				}

			}

			if (type == GameController.LeaderBoardType.CASH) {

				var cashScore = specialDecFormat(gameController.gameState.lifetimeEarnings);
				if (cashScore > 0) {
					ReportScoreWithGlobalID("YOUR_LEADERBOARD_ID_CASH", System.Convert.ToInt64(cashScore));
				}
			}
		}
	}

	/// <summary>
	/// Turns a very large double into a sortable long by writing its digit count followed by its
	/// first three digits. For 12,345,678 the count is 8 and the digits start 123, giving 8123; for
	/// 1.5e30 the count is 31 and the digits start 150, giving 31150. Because the count comes
	/// first, a number with more digits gives a larger result.
	/// </summary>
	long specialDecFormat(double num)
	{
		// double.MaxValue and positive infinity return 0 here; NaN fails both comparisons and
		// reaches the final 0.
		if (num >= double.MaxValue) {
			return 0;
		}

		if (num > 1000000) {
			double digitCount = System.Math.Floor(System.Math.Log10(System.Math.Floor(num)) + 1);
			// Rounds, formats with 15 significant digits and parses the result as a BigInteger, so
			// values far beyond the long range still give a plain digit string; the G15 form can
			// carry an exponent, which NumberStyles.Float accepts.
			string digits = System.Numerics.BigInteger.Parse(System.Math.Round(num).ToString("G15"), System.Globalization.NumberStyles.Float).ToString();
			string firstThreeDigits = digits.Substring (0, 3);
			string total = digitCount.ToString () + firstThreeDigits;
			Debug.Log ("pre: " + digitCount + " post: " + firstThreeDigits + " .. " + "total: " + total );
			return System.Convert.ToInt64 (total);
		}
		return 0;
	}

	#endregion Game Services

	#region BILLING

	/// <title>Billing</title>
	/// <description>
	/// Billing module enables you to sell products via applications. This module contains APIs 
	///	that enable you to specify list of products and track order transactions.
	///	\images{Billing_TransitionDiagram.png}</description>
	private void RequestBillingProducts(BillingProduct[] _products)
	{
		 // The result arrives later through DidFinishRequestForBillingProductsEvent, which
		 // OnDidFinishRequestForBillingProducts handles.
		 NPBinding.Billing.RequestForBillingProducts(_products);
	}

	private void RestoreCompletedTransactions()
	{
		NPBinding.Billing.RestoreCompletedTransactions();
	}

	/// <summary>
	/// num indexes m_products, so it refers to the configured list until the store's reply replaces
	/// it.
	/// </summary>
	public void BuyProduct(int num)
	{
		var _product = m_products [num];
		NPBinding.Billing.BuyProduct(_product);
	}

	private bool IsProductPurchased(string _productIdentifier)
	{ 
		return NPBinding.Billing.IsProductPurchased(_productIdentifier); 
	}

	void OnDidFinishRequestForBillingProducts (BillingProduct[] _products, string _error)
	{
		DidFinishProductsRequestEvent(_products, _error);
	}

	private void DidFinishProductsRequestEvent(BillingProduct[] _regProductsList, string _error)
	{
		// A null list leaves m_products and the finished flag untouched; any returned list
		// replaces the configured one, including its order.
		Debug.Log (string.Format("Billing products request finished. Error = {0}.", _error.GetPrintableString()));

		if (_regProductsList != null)
		{
			m_productRequestFinished = true;

			Debug.Log (string.Format("Totally {0} billing products information were received.", _regProductsList.Length));

			foreach (BillingProduct _product in _regProductsList)
			{
				Debug.Log (_product.ToString());
			}

			m_products	= _regProductsList;
		}
	}

	private void DidReceiveTransactionInfoEvent(BillingTransaction[] _transactionList, string _error)
	{
		Debug.Log (string.Format("Billing transaction info. Error = {0}.", _error.GetPrintableString()));

		if (_transactionList != null)
		{
			Debug.Log (string.Format("Count of transaction information received = {0}.", _transactionList.Length));

			foreach (BillingTransaction _transaction in _transactionList)
			{
				Debug.Log ("Product Identifier = " + _transaction.ProductIdentifier);
				Debug.Log ("Transaction State = " + _transaction.TransactionState);
				Debug.Log ("Verification State = " + _transaction.VerificationState);
				Debug.Log ("Transaction Date[UTC] = " + _transaction.TransactionDateUTC);
				Debug.Log ("Transaction Date[Local] = " + _transaction.TransactionDateLocal);
				Debug.Log ("Transaction Identifier = " + _transaction.TransactionIdentifier);
				Debug.Log ("Transaction Receipt = " + _transaction.TransactionReceipt);
				Debug.Log ("Error = " + _transaction.Error.GetPrintableString());

				if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
				{
					// *** IMPORTANT NOTE
					// >> If you are using Apple In-App, it is recommended that you save received transaction receipt in your server.
					// >> If you are using Google Play Store, developer payload can be used to store data that should be delivered with the product (for example, a unique user ID).
				}
			}
		}
	}

	/// <summary> 
	/// <para>Raises the finish transaction event.</para>
	/// </summary>
	/// <param name="_transaction">Billing transaction.</param>
	private void OnDidFinishTransaction(BillingTransaction _transaction)
	{
		Debug.Log ("Billing transaction finished");

		if (_transaction != null)
		{
			Debug.Log ("Product Identifier = " + _transaction.ProductIdentifier);
			Debug.Log ("Transaction State = " + _transaction.TransactionState);
			Debug.Log ("Verification State = " + _transaction.VerificationState);
			Debug.Log ("Transaction Date[UTC] = " + _transaction.TransactionDateUTC);
			Debug.Log ("Transaction Date[Local] = " + _transaction.TransactionDateLocal);
			Debug.Log ("Transaction Identifier = " + _transaction.TransactionIdentifier);
			Debug.Log ("Transaction Receipt = " + _transaction.TransactionReceipt);
			Debug.Log ("Error = " + _transaction.Error.GetPrintableString());

			// Gems are granted only when the state is PURCHASED and verification has not FAILED,
			// after which the transaction is marked SUCCESS through custom verification; all other
			// states are only logged.
			if (_transaction.VerificationState != eBillingTransactionVerificationState.FAILED && _transaction.TransactionState == eBillingTransactionState.PURCHASED)
			{
				gameController.gui.GemPurchaseSuccess (_transaction.TransactionIdentifier);
				_transaction.OnCustomVerificationFinished(eBillingTransactionVerificationState.SUCCESS);
			}
		}
	}

	#endregion

	#region Game Services
	/// <title>GameServices</title>
	/// <description>
	///  Game services module enables you to connect with OpenFeint and Game center. You can perform tasks such as submitting scores/achievements, loading scores/achievements, authenticating user, loading user information from user ID.
	/// </description>
	private bool IsAuthenticated()
	{
		return NPBinding.GameServices.LocalUser.IsAuthenticated;
	}

	public void AuthenticateUser()
	{
		// Asynchronous, and the result is only logged, so callers such as ShowLeaderboard have to
		// be invoked again after sign-in succeeds.
		NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => {
			Debug.Log ("Local user authentication finished.");
			Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));
			if (_success)
			{
				Debug.Log (string.Format("Local user details= {0}.", NPBinding.GameServices.LocalUser));
			}
		});
	}

	private void SignOut()
	{
		// Signs the local user out; success and failure are only logged.
		NPBinding.GameServices.LocalUser.SignOut((bool _success, string _error) => {
			if (_success)
			{
				Debug.Log ("Local user is signed out successfully!");
			}
			else
			{
				Debug.Log ("Request to signout local user failed.");
				Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));
			}
		});
	}

	private void LoadFriends()
	{
		// Loads the local user's friends and logs each entry.
		NPBinding.GameServices.LocalUser.LoadFriends ((User[] _friends, string _error) => {
			Debug.Log ("Load friends info request finished.");
			Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));

			if (_friends != null)
			{
				foreach (User _friend in _friends)
				{
					Debug.Log (_friend.ToString());
				}
			}
		});
	}

	private void LoadUsers(string[] _userIDList)
	{
		NPBinding.GameServices.LoadUsers(_userIDList, (User[] _users, string _error) => {
			Debug.Log ("Load users info request finished.");
			Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));

			if (_users != null)
			{
				foreach (User _user in _users)
				{
					Debug.Log (_user.ToString());
				}
			}
		});
	}

	private Leaderboard CreateLeaderboardWithGlobalID(string _leaderboardGID)
	{
		// Also stores the leaderboard in m_curLeaderboard with MaxResults taken from
		// m_maxScoreResults, so the score loaders act on it.
		m_curLeaderboard	= NPBinding.GameServices.CreateLeaderboardWithGlobalID(_leaderboardGID);
		m_curLeaderboard.MaxResults = m_maxScoreResults;

		return m_curLeaderboard;
	}

	private void LoadPlayerCenteredScores()
	{
		// Each score loader logs and does nothing while m_curLeaderboard is null; results go to
		// OnLoadScoresFinished.
		if (m_curLeaderboard == null)
		{
			Debug.Log ("The requested operation could not be completed because leaderboard instance is null. Please create new leaderboard instance.");
		}
		else
		{
			m_curLeaderboard.LoadPlayerCenteredScores(OnLoadScoresFinished);
		}
	}

	private void LoadTopScores()
	{
		if (m_curLeaderboard == null)
		{
			Debug.Log ("The requested operation could not be completed because leaderboard instance is null. Please create new leaderboard instance.");
		}
		else
		{
			m_curLeaderboard.LoadTopScores(OnLoadScoresFinished);
		}
	}

	private void LoadMoreScores(eLeaderboardPageDirection _direction)
	{
		if (m_curLeaderboard == null)
		{
			Debug.Log ("The requested operation could not be completed because leaderboard instance is null. Please create new leaderboard instance.");
		}
		else
		{
			m_curLeaderboard.LoadMoreScores(_direction, OnLoadScoresFinished);
		}
	}

	private void ReportScoreWithGlobalID(string _leaderboardGID, long score)
	{
		Debug.Log("Reporting Leader Board " + score);
		// When the local user is not authenticated, the score is logged above but not sent.
		if(IsAuthenticated())
		{
			NPBinding.GameServices.ReportScoreWithID(_leaderboardGID,score, (_success, _error) => {
				if (_success)
				{
					Debug.Log (string.Format("Request to report score to leaderboard with GID= {0} finished successfully.", _leaderboardGID));
				}
				else
				{
					Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} failed.", _leaderboardGID));
					Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));
				}
			});
		}
	}

	private Achievement CreateAchievementWithGlobalID(string _achievementGID)
	{
		return NPBinding.GameServices.CreateAchievementWithGlobalID(_achievementGID);
	}

	private void LoadAchievementDescriptions()
	{
		NPBinding.GameServices.LoadAchievementDescriptions((AchievementDescription[] _descriptions, string _error) => {
			Debug.Log ("Request to load achievement descriptions finished.");
			Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));
			if (_descriptions != null)
			{
				int _totalLoadedMetadatas	= _descriptions.Length;

				Debug.Log (string.Format("Total loaded descriptions= {0}.", _totalLoadedMetadatas));

				for (int _iter = 0; _iter < _totalLoadedMetadatas; _iter++)
				{
					Debug.Log (string.Format("[Index {0}]: {1}", _iter, _descriptions[_iter]));
				}
			}
		});
	}

	private void LoadAchievements()
	{
		NPBinding.GameServices.LoadAchievements((Achievement[] _achievements, string _error) => {
			Debug.Log ("Request to load achievements finished.");
			Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));
			if (_achievements != null)
			{
				int _totalLoadedAchievements	= _achievements.Length;

				Debug.Log (string.Format("Total loaded achievements= {0}.", _totalLoadedAchievements));

				for (int _iter = 0; _iter < _totalLoadedAchievements; _iter++)
				{
					Debug.Log (string.Format("[Index {0}]: {1}", _iter, _achievements[_iter]));
				}
			}
		});
	}

	public void CheckAchievements()
	{
		// Fires each lifetime-earnings achievement when earnings cross its threshold between two
		// calls; it does nothing in GOS mode. Baseline 5e26 and current 2e27 cross 1e27, so
		// achievement 1 is sent; a jump from 5e26 to 1e50 sends the first two in one call.
		if (!GameController.MODE_GOT) {
			// The first call only stores a baseline, and while earnings are still 0 every call
			// ends here.
			if (lastLifetimeEarnings == 0) {
				lastLifetimeEarnings = this.gameController.gameState.lifetimeEarnings;
				return;
			}

			if (gameController.gameState.lifetimeEarnings >= Math.Pow (10, 27) && lastLifetimeEarnings < Math.Pow (10, 27)) {
				SendAchievementEvent ("achievement_1", 1);

				ReportProgressWithGlobalID ("YOUR_ACHIEVEMENT_ID_EARNINGS_1");

			}
			if (gameController.gameState.lifetimeEarnings >= Math.Pow (10, 48) && lastLifetimeEarnings < Math.Pow (10, 48)) {
				SendAchievementEvent ("achievement_2", 1);

				ReportProgressWithGlobalID ("YOUR_ACHIEVEMENT_ID_EARNINGS_2");
			}
			if (gameController.gameState.lifetimeEarnings >= Math.Pow (10, 69) && lastLifetimeEarnings < Math.Pow (10, 69)) {
				SendAchievementEvent ("achievement_3", 1);

				ReportProgressWithGlobalID ("YOUR_ACHIEVEMENT_ID_EARNINGS_3");
			}
			if (gameController.gameState.lifetimeEarnings >= Math.Pow (10, 84) && lastLifetimeEarnings < Math.Pow (10, 84)) {
				SendAchievementEvent ("achievement_4", 1);

				ReportProgressWithGlobalID ("YOUR_ACHIEVEMENT_ID_EARNINGS_4");
			}
			if (gameController.gameState.lifetimeEarnings >= Math.Pow (10, 102) && lastLifetimeEarnings < Math.Pow (10, 102)) {
				SendAchievementEvent ("achievement_5", 1);

				ReportProgressWithGlobalID ("YOUR_ACHIEVEMENT_ID_EARNINGS_5");
			}

			// The baseline is updated after the checks, so each threshold fires once per crossing.
			lastLifetimeEarnings = this.gameController.gameState.lifetimeEarnings;
		}
	}

	public void SendGOSAchievement(int badgeLevel)
	{
		// Levels 1 to 3 send both an analytics achievement and platform progress; other values do
		// nothing.
		switch (badgeLevel) {
		case 1:
			SendAchievementEvent ("achievement_6", 1);
			ReportProgressWithGlobalID ("gos_bronze");
			break;
		case 2:
			SendAchievementEvent ("achievement_7", 1);
			ReportProgressWithGlobalID ("gos_silver");
			break;
		case 3:
			SendAchievementEvent ("achievement_8", 1);
			ReportProgressWithGlobalID ("gos_gold");
			break;
		}
	}

	public void SendEventAchievement(int badgeLevel)
	{
		// Same pattern as SendGOSAchievement, with the 420 badge IDs.
		switch (badgeLevel) {
		case 1:
			SendAchievementEvent ("achievement_9", 1);
			ReportProgressWithGlobalID ("420_bronze");
			break;
		case 2:
			SendAchievementEvent ("achievement_10", 1);
			ReportProgressWithGlobalID ("420_silver");
			break;
		case 3:
			SendAchievementEvent ("achievement_11", 1);
			ReportProgressWithGlobalID ("420_gold");
			break;
		}
	}

	private void ReportProgressWithGlobalID(string _achievementGID)
	{
		// Sends a progress value of 1 for the achievement, and only when the user is
		// authenticated; otherwise nothing is sent or logged.
		if(IsAuthenticated())
		{
			NPBinding.GameServices.ReportProgressWithID(_achievementGID, 1, (_status, _error) => {
				if (_status)
				{
					Debug.Log (string.Format("Request to report progress of achievement with GID= {0} finished successfully.", _achievementGID));
				}
				else
				{
					Debug.Log (string.Format("Request to report progress of achievement with GID= {0} failed.", _achievementGID));
					Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));
				}
			});
		}
	}

	private void OnLoadScoresFinished(Score[] _scores, Score _localUserScore, string _error)
	{
		// Shared callback for every leaderboard load; it only logs the entries and the local
		// user's score.
		Debug.Log ("Load leaderboard scores request finished.");
		Debug.Log (string.Format("Error= {0}.", _error.GetPrintableString()));

		if (_scores != null)
		{
			int _totalLoadedScores	= _scores.Length;

			Debug.Log (string.Format("Totally {0} score entries were loaded.", _totalLoadedScores));
			Debug.Log (string.Format("Local user score= {0}.", _localUserScore != null ? _localUserScore.ToString() : "NULL"));

			for (int _iter = 0; _iter < _totalLoadedScores; _iter++)
			{
				Debug.Log (string.Format("[Index {0}]: {1}.", _iter, _scores[_iter]));
			}
		}
	}

	private void ExtractGID()
	{
		// Copies the global IDs from the plugin's game-services settings into string arrays of the
		// same length and order, replacing any earlier lists.
		IDContainer[] _curLeaderboardGIDCollection	= NPSettings.GameServicesSettings.LeaderboardIDCollection;
		IDContainer[] _curAchievementGIDCollection	= NPSettings.GameServicesSettings.AchievementIDCollection;

		m_leaderboardGIDList					= new string[_curLeaderboardGIDCollection.Length];
		m_achievementGIDList					= new string[_curAchievementGIDCollection.Length];

		for (int _iter = 0; _iter < _curLeaderboardGIDCollection.Length; _iter++)
		{
			m_leaderboardGIDList[_iter]		= _curLeaderboardGIDCollection[_iter].GlobalID;
		}

		for (int _iter = 0; _iter < _curAchievementGIDCollection.Length; _iter++)
		{
			m_achievementGIDList[_iter]		= _curAchievementGIDCollection[_iter].GlobalID;
		}
	}

	private void ChangeLeaderboardGID(bool _gotoNext)
	{
		// Steps the selection forward or back with wraparound: with three IDs, index 2 moves next
		// to 0 and index 0 moves back to 2. The list must not be empty, which OnEnable checks
		// before calling.
		int _totalGIDCount	= m_leaderboardGIDList.Length;

		if (_gotoNext)
		{
			m_curLeaderboardGIDIndex++;

			if (m_curLeaderboardGIDIndex >= _totalGIDCount)
			{
				m_curLeaderboardGIDIndex	= 0;
			}
		}
		else
		{
			m_curLeaderboardGIDIndex--;

			if (m_curLeaderboardGIDIndex < 0)
			{
				m_curLeaderboardGIDIndex	= _totalGIDCount - 1;
			}
		}
		
		m_curLeaderboardGID					= m_leaderboardGIDList[m_curLeaderboardGIDIndex];
	}

	private void ChangeAchievementGID(bool _gotoNext)
	{
		// Same wraparound rules as ChangeLeaderboardGID, applied to the achievement list.
		int _totalGIDCount		= m_achievementGIDList.Length;

		if (_gotoNext)
		{
			m_curAchievementGIDIndex++;

			if (m_curAchievementGIDIndex >= _totalGIDCount)
			{
				m_curAchievementGIDIndex	= 0;
			}
		}
		else
		{
			m_curAchievementGIDIndex--;

			if (m_curAchievementGIDIndex < 0)
			{
				m_curAchievementGIDIndex	= _totalGIDCount - 1;
			}
		}

		m_curAchievementGID					= m_achievementGIDList[m_curAchievementGIDIndex];
	}


	#endregion

	#region NOTIFICATIONS

	/// <title>Service/Local Notifications</title>
	/// <description>
	/// Local notifications module enables you to schedule a local alert or notification on iPhone/iPad, Android, Windows and Mac App store app.
	/// \images{Notifications_Local_Architecture.png}</description>
	private CrossPlatformNotification CreateNotification(string text, long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
	{
		// Custom data
		IDictionary _customData				= new Dictionary<string, string>();
		// Builds a one-off notification that fires _fireAfterSec seconds after the current local
		// time, with fixed custom data and per-platform display properties; nothing is scheduled
		// until ScheduleLocalNotification runs.
		_customData["data"]				= "custom data";

		// iOS specific properties
		CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties()
		{
			HasAction							= true,
			AlertAction							= "alert action",
		};

		// Android specific properties
		CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties()
		{
			ContentTitle						= "High Profits",
			LargeIcon							= "hp_app_notification_icon",
		};

		return new CrossPlatformNotification()
		{
			AlertBody							= text,
			FireDate							= DateTime.Now.AddSeconds (_fireAfterSec),
			RepeatInterval						= _repeatInterval,
			UserInfo							= _customData,
			iOSProperties						= _iOSProperties,
			AndroidProperties					= _androidProperties,
		};
	}

	private string ScheduleLocalNotification(CrossPlatformNotification _notification)
	{
		// Returns the plugin's ID for the scheduled notification, which the setup stores in ppi
		// for later cancellation.
		return NPBinding.NotificationService.ScheduleLocalNotification(_notification);
	}
	#endregion

	#region Facebook 
	public void ShareFacebook()
	{
	}



	private void FinishedSharing(eShareResult _result)
	{
		// Any share result other than CLOSED sets facebookBonus.
		if (_result != eShareResult.CLOSED) {
			gameController.gameState.facebookBonus = true;
		}
	}
	#endregion

	#region Mentor
	// MENTOR ADDITIONS

	public void StartAnalytics()
	{
		// The user level is set before Setup, so the user object handed to Mentor already carries
		// the current reset count.
		SetMentorUserLevel ();

		var _mentorConfig			= new MentorConfig ();
		_mentorConfig.showDebugEvents = false;
		_mentorConfig.showEventResponse = false;
		_mentorConfig.showInternalLogs = false;


		// Analytics keys
		_mentorConfig.appId			= !GameController.DEVELOPMENT ? "YOUR_MENTOR_APP_ID" : "YOUR_MENTOR_DEV_APP_ID";
		_mentorConfig.appSecret		= !GameController.DEVELOPMENT ? "YOUR_MENTOR_APP_SECRET" : "YOUR_MENTOR_DEV_APP_SECRET";

		_mentorConfig.clientVersion = GameController.VERSION;
		_mentorConfig.platform		= "android";
		// Store revenue share passed to Mentor as a fraction, here 30 percent.
		_mentorConfig.platformRevenueCutPercent = 0.3f;
		_mentorConfig.maxSavedCachedEvents = 10000;

		Mentor.Instance.Setup (_mentorConfig, theUser);
		Mentor.Instance.AddLogger<MentorLogger>();
		// Setup and the logger are in place before the session-start event is sent.
		SendSessionStartEvent ();

}

public void SetMentorUserLevel()
{
		// Mirrors numResets into the analytics user's level; it does not follow later changes to
		// numResets on its own.
		theUser.level = gameController.gameState.numResets;
}

	public void SendInstallEvent()
	{
		// Reports a new install with null for the two remaining arguments.
		var installEvent			= new InstallEvent (InstallEvent.InstallType.New, null, null);
		Mentor.Instance.SendEvent (installEvent);
	}

	public void SendEvent(string name, string val = null, bool prefixtag = true)
	{
		// With prefixtag false no tag is added; otherwise GOS mode adds one tag and a special
		// event another, and the special-event tag wins when both flags are set. Saw Video in GOS
		// mode is sent as GOS - Saw Video.
		string prefix = string.Empty;
		if (prefixtag) {
			if (GameController.MODE_GOT) {
				prefix = "GOS - ";
			} 
			if (GameController.SPECIAL_EVENT) {
				prefix = "Four Twenty - ";
			}
		}
		Mentor.Instance.SendEvent(new ActionEvent(prefix + name, val));
	}

	public void SendAchievementEvent(string name, int points)
	{
		Mentor.Instance.SendEvent(new AchievmentEvent(name, points));
	}

	public void SendTutorialEvent(string name, int step)
	{
		// Reports a tutorial step as a begin event and a completed end event in one batch; the
		// step total is the number of names in GameController.TutorialStep.
		List< MentorEvent > events = new List< MentorEvent >();

		int stepCount = Enum.GetNames(typeof(GameController.TutorialStep)).Length;
		events.Add (new QuestBeginEvent(name, "tutorial", step, stepCount));
		events.Add (new QuestEndEvent(name, "tutorial", step, stepCount, true));

		Mentor.Instance.SendBatchEvents(events);
	}

	public void SendSessionStartEvent()
	{
		var sessionEvent				= new SessionBeginEvent ();
		Mentor.Instance.SendEvent (sessionEvent);
	}

	public void SendSessionEndEvent(string reason)
	{
		var sessionEvent				= new SessionEndEvent(string.Empty, string.Empty, reason);
		Mentor.Instance.SendEvent (sessionEvent);
	}

	public void SendCurrencyEvent(string type, int amount, string source, string subSource, string name, bool curOut, bool prefixtag = false)
	{
		// curOut chooses between currency out and currency in; subSource is replaced with the
		// event tag only when MODE_GOT and prefixtag are both true, and the currency type is
		// passed twice.
		var currencyEvent					= new CurrencyEvent ();
		if (GameController.MODE_GOT) {
			if (prefixtag) {
				subSource = "Four Twenty";
			}
		}
		if (curOut) {
			currencyEvent.AddCurrencyOut (type, amount, source, subSource, type, null, name);
		}
		else {
			currencyEvent.AddCurrencyIn (type, amount, source, subSource, type, null, name);
		}
		Mentor.Instance.SendEvent (currencyEvent);
	}

	public void SendPurchaseEvent(string currency, float amount, string transactionid, int gemAmt, string currencyType)
	{
		// Sends the purchase to Mentor and a matching PlayFab player event; the bundle label is
		// firstime when currencyType is bundle, otherwise the gem count, such as 500 gems.
		var eventt					= new PurchaseEvent (currency, amount, transactionid, currencyType, "premium", gemAmt + " Gems", gemAmt, 0, gemAmt + " Gems");
		Mentor.Instance.SendEvent (eventt);
		WriteEvent("Purchase Gems", amount, (currencyType == "bundle") ? "firstime" : gemAmt + " gems");
	}

	/// PlayFab functions
		private void PlayfabLogin(string titleId)
	{
		// Logs in with this device's unique identifier and creates a PlayFab account if none
		// exists; the callback stores PlayFabId, and a failure is only logged, leaving it empty.
		LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest() {
			TitleId = titleId,
			CreateAccount = true,
			AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
		};
		PlayFabClientAPI.LoginWithAndroidDeviceID(request, (result) => {
			PlayFabId = result.PlayFabId;
			Debug.Log("Got PlayFabID: " + PlayFabId);
			if (result.NewlyCreated) {
				Debug.Log("(new account)");
			} else {
				Debug.Log("(existing account)");
			}
		}, (error) => {
			Debug.Log("Error logging in player with custom ID:");
			Debug.Log(error.ErrorMessage);
		});

	}

	void WriteEvent(string eventname, float price, string gembundle)
	{
		// Writes a PlayFab player event whose body holds the price and bundle label; the outcome
		// is only logged.
		Dictionary<string, object> body = new Dictionary<string, object>
		{
			{ "price", price },
			{ "bundle", gembundle }
		};

		var request = new WriteClientPlayerEventRequest()
		{
			EventName = eventname,
			Body = body
		};
		PlayFabClientAPI.WritePlayerEvent(request, result2 => {
			Debug.Log("Successfully updated user data");
		},
		error => {
			Debug.Log("Got error setting user data Ancestor to Arthur");
			Debug.Log(error.ErrorDetails);
		});
	
	}

	public void GetDataVersionPF()
	{
		// Reads the player's statistics without waiting on other requests. DataVersion raises
		// dataVersion if it is larger, and a positive Reset flags a full reset: in GOS or
		// special-event mode it returns to the main game, otherwise SetStatsPF clears Reset and
		// runs the data-wipe chain.
		var requestData = new GetPlayerStatisticsRequest();

		PlayFabClientAPI.GetPlayerStatistics(requestData, result =>
			{
				int highestDataVersion = 0;
				foreach (var eachStat in result.Statistics)
				{
					if (eachStat.StatisticName == "DataVersion")
					{
						highestDataVersion = eachStat.Value;
					}
					if (eachStat.StatisticName == "Reset")
					{
						if (eachStat.Value > 0) {
							fullReset = true;
							Debug.Log("Got Reset Bit 1");
							if (GameController.MODE_GOT || GameController.SPECIAL_EVENT) {
								gameController.BackToMainGame(false);
							} else {
								SetStatsPF (0f, false, true);
							}
						}
					}
				}

				if (highestDataVersion > dataVersion) {
					dataVersion = highestDataVersion;
				}
			}
			, error =>
			{
				Debug.Log("Got error setting stats");
				Debug.Log(error.ErrorDetails);
			}
		);
	}

	public void SetUserDataPF(GameController.SpecialEvents spevent)
	{
		// Uploads the current game state under one user-data key after checking the server
		// statistics; it returns without uploading when not logged in, and during a pending full
		// reset it only marks sync complete.
		Debug.Log ("ser user data" + spevent);
		if (!PlayFabClientAPI.IsClientLoggedIn ()) {
			Debug.Log ("Not Online / Not Logged In");
			return;
		}

		if (fullReset) {
			gameController.syncError = false;
			gameController.syncComplete = true;
			return;
		}

		var requestData = new GetPlayerStatisticsRequest();

		PlayFabClientAPI.GetPlayerStatistics(requestData, result =>
			{
				int highestDataVersion = 0;
				foreach (var eachStat in result.Statistics)
				{
					// A positive Reset stops the upload here and is handled the same way as in
					// GetDataVersionPF.
					if (eachStat.StatisticName == "Reset" && eachStat.Value > 0)
					{
						fullReset = true;
						Debug.Log("Got Reset Bit 1");
						if (GameController.MODE_GOT || GameController.SPECIAL_EVENT) {
							gameController.BackToMainGame(false);
						} else {
							SetStatsPF (0f, false, true);
						}
						return;
					}
					if (eachStat.StatisticName == "DataVersion")
					{
						highestDataVersion = eachStat.Value;
					}
				}

				Debug.Log("Here Once");
				// A newer server version means this client's copy is behind: it adopts the number,
				// asks the controller to retry through TryPFAgain and uploads nothing. With local
				// 1 and server 2, dataVersion becomes 2 and the method stops.
				if (highestDataVersion > dataVersion) {
					Debug.Log("New Version DATA" + highestDataVersion);
					dataVersion = highestDataVersion;
					gameController.TryPFAgain();
					return;
				}
				// With no DataVersion on the server yet, SetStatsPF writes version 1 in the
				// background while the upload goes on.
				if (highestDataVersion == 0) {
					Debug.Log("Got Version " + highestDataVersion);
					SetStatsPF (0f, true, false);
				}

				Debug.Log("Set user data - paused " + gameController.paused);
				Dictionary<string, string> data = null;
				string gameStateJson = JsonUtility.ToJson(gameController.gameState);
				// Key choice: Love needs spevent LOVE with SPECIAL_EVENT and a first business
				// named Smoothie; GOS needs spevent GOS with MODE_GOT and Dragonbreath; otherwise
				// Maingame needs spevent NONE, both modes off and Home Grown. Any mismatch logs an
				// error and uploads nothing, so one mode's state does not overwrite another mode's
				// key.
				string dataKey = "Maingame";

				if (spevent == GameController.SpecialEvents.LOVE && GameController.SPECIAL_EVENT) {
					dataKey = "Love";

					if (gameController.gameState.businesses [0].name != "Smoothie") {
						Debug.LogError ("Whoah HOSS! Saving Love but not home grown!");
						return;
					}
					// Caches the JSON being sent, so the event state held here matches the upload.
					pfEventGameState = gameStateJson;
				} else if (spevent == GameController.SpecialEvents.GOS && GameController.MODE_GOT) {
					if (gameController.gameState.businesses [0].name != "Dragonbreath") {
						Debug.LogError ("Whoah HOSS! Saving GOT but not home grown!");
						return;
					}
					dataKey = "GOS";
					pfGOSGameState = gameStateJson;
				} else {
					if (spevent != GameController.SpecialEvents.NONE || GameController.MODE_GOT || GameController.SPECIAL_EVENT) {
						Debug.LogError ("Saved event Not NONE");
						return;
					}
					if (gameController.gameState.businesses [0].name != "Home Grown") {
						Debug.LogError ("Whoah HOSS! Not home grown!");
						return;
					}
				}

				data = new Dictionary<string, string>
				{
					{ dataKey, gameStateJson },
				};
				Debug.Log ("Forced local save PF UpdateUserDataR");

				var request = new UpdateUserDataRequest()
				{
					Data = data
				};

				// Success clears syncError, marks sync complete and resumes a pending
				// special-event load; failure marks sync complete with syncError set.
				PlayFabClientAPI.UpdateUserData(request, updateResult =>
					{
						Debug.Log("Successfully updated user data - paused " + gameController.paused);
						gameController.syncError = false;
						gameController.syncComplete = true;
						if (gameController.loadSpecialEvent > 0) {
							Debug.Log("Continuing to load special event now..");
							gameController.ContinueLoadSpecialEvent();
						}
					},
					error =>
					{
						Debug.Log("Got error setting user" + error.Error + " .. " + error.ErrorDetails);
						gameController.syncError = true;
						gameController.syncComplete = true;
					}
				);
			}
			, error =>
			{
				Debug.Log("Got error setting stats");
				Debug.Log(error.ErrorDetails);
			}
		);


	}

	public void LinkSteamPF()
	{

	}

	void ResetGame()
	{
		// Last step of the server-driven reset: it clears the cached event states and the
		// fullReset flag before asking the controller for a full reset.
		Debug.Log ("FULL RESET requested from server.");
		pfEventGameState = string.Empty;
		pfGOSGameState = string.Empty;
		fullReset = false;
		gameController.FullResetGame ();
	}

	public void LinkCustomPF(string cognito)
	{
		// Links a custom ID to the logged-in PlayFab account; success does nothing further and
		// errors are logged.
		var request = new LinkCustomIDRequest
		{ 
			CustomId = cognito
		};
		PlayFabClientAPI.LinkCustomID(request, lsresult => {
			return;
		},
		(error) => {
			Debug.Log("Error linking player with custom ID:");
			Debug.Log(error.ErrorMessage);
		});
	}

	public void SetStatsPF(float totalSpentAmt, bool setVersion, bool updateReset = false )
	{
		// Adds the spent amount in cents to the server's TotalSpent: 2.5 becomes 250, and with
		// 1000 already stored it sends 1250. Only one statistic goes out per call, because
		// setVersion replaces TotalSpent with DataVersion 1 and updateReset replaces either with
		// Reset 0.
		var totalSpent = (totalSpentAmt > 0);
		// The int cast truncates toward zero after the multiplication by 100.
		var iamt = (int)(totalSpentAmt * 100);

		var requestData = new GetPlayerStatisticsRequest();

		PlayFabClientAPI.GetPlayerStatistics(requestData, result =>
			{
				foreach (var eachStat in result.Statistics)
				{
					if (eachStat.StatisticName == "TotalSpent")
					{
						iamt += eachStat.Value;
					}
				}
				StatisticUpdate thestat = null;
				if (totalSpent) {
					thestat = new StatisticUpdate();
					thestat.StatisticName = "TotalSpent";
					thestat.Value = iamt;
				}
				if (setVersion) {
					thestat = new StatisticUpdate();
					thestat.StatisticName = "DataVersion";
					thestat.Value = 1;
					dataVersion = 1;
				}
				if (updateReset) {
					thestat = new StatisticUpdate();
					thestat.StatisticName = "Reset";
					thestat.Value = 0;
				}
				if (thestat != null) {
					var request = new UpdatePlayerStatisticsRequest
					{
						Statistics = new List<StatisticUpdate>()
					};
					request.Statistics.Add(thestat);
					PlayFabClientAPI.UpdatePlayerStatistics(request, updateStatsResult => {

						Debug.Log("Successfully updated user stats");
						// During a full reset the Love, GOS and 420 user-data keys are each sent
						// as null, one after another and each only after the previous one
						// succeeds; the last success calls ResetGame. fullReset is checked again
						// before each request, and any error stops the chain after logging.
						if (fullReset) {
							Dictionary<string, string> loveData = new Dictionary<string, string>
							{
								{ "Love", null },
							};
							var loveResetRequest = new UpdateUserDataRequest()
							{
								Data = loveData
							};
							if (fullReset) {
								PlayFabClientAPI.UpdateUserData(loveResetRequest, loveResetResult => {
									Debug.Log ("Successfully reset user data summer love");
									Dictionary<string, string> gosData = new Dictionary<string, string>
									{
										{ "GOS", null },
									};
									var gosResetRequest = new UpdateUserDataRequest()
									{
										Data = gosData
									};
									if (fullReset) {
										PlayFabClientAPI.UpdateUserData(gosResetRequest, gosResetResult => {
											Debug.Log ("Successfully reset user data GOS");
											Dictionary<string, string> fourTwentyData = new Dictionary<string, string>
											{
												{ "420", null },
											};
											var fourTwentyResetRequest = new UpdateUserDataRequest()
											{
												Data = fourTwentyData
											};
											if (fullReset) {
												PlayFabClientAPI.UpdateUserData(fourTwentyResetRequest, fourTwentyResetResult => {
													Debug.Log ("Successfully reset user data 420");
													ResetGame ();
												},
													error => {
														Debug.Log("Got error UpdateUserData reset " + error.Error + " .. " + error.ErrorDetails);
													});
												return;

											} 

										},
											error => {
												Debug.Log("Got error UpdateUserData reset " + error.Error + " .. " + error.ErrorDetails);
											});
										return;
									} 


								},
								error => {
									Debug.Log("Got error UpdateUserData reset " + error.Error + " .. " + error.ErrorDetails);
								});
								return;
							}
						}
					},
						error => {
							Debug.Log("Got error setting stats");
						Debug.Log(error.ErrorDetails + " ..  " + error.ErrorMessage + " ...  " + error.Error);
						});
		
					}
			}
			, error =>
			{
				Debug.Log("Got error setting stats");
				Debug.Log(error.ErrorDetails);
			}
		);

	}

	public void GetUserDataPF()
	{
		// Loads all user data for PlayFabId and applies it, marking loading and resetting the sync
		// flags first; completion is reported through syncComplete and syncError, with syncError
		// set when not logged in or when the request fails.
		if (!PlayFabClientAPI.IsClientLoggedIn()) {
			Debug.Log ("Not Online / Not Logged In");
			gameController.syncError = true;
			gameController.syncComplete = true;
			return;
		}

		// GetDataVersionPF runs in parallel and is not awaited, so dataVersion and fullReset may
		// change before or after this data arrives.
		GetDataVersionPF ();

		var request = new GetUserDataRequest()
		{
			PlayFabId = PlayFabId,
			Keys = null
		};

		gameController.BeginLoading ();
		gameController.syncComplete = false;
		gameController.syncError = false;
		PlayFabClientAPI.GetUserData(request, result =>
			{
				Debug.Log("Got user data:");
				// No saved data means a new cloud player: outside the event modes the current
				// state is uploaded as Maingame, the three currencies are pushed to PlayFab, and
				// sync is marked complete without waiting for those requests.
				if ((result.Data == null) || (result.Data.Count == 0))
				{
					Debug.Log("No user data available");
					this.gameController.gameState.synchedPlayfab = true;
					if (GameController.MODE_GOT || GameController.SPECIAL_EVENT) {
						Debug.LogError ("Trying to save user data but in wrong spot");
						gameController.syncComplete = true;
						return;
					}
					SetUserDataPF(GameController.SpecialEvents.NONE);
					UpdateCurrency (gameController.gameState.gems, CurrencyTypes.GEM);
					UpdateCurrency (gameController.gameState.guano, CurrencyTypes.GUANO);
					UpdateCurrency (gameController.gameState.gold, CurrencyTypes.GOLD);
					gameController.syncError = false;
					gameController.syncComplete = true;
				}
				else
				{
					foreach (var item in result.Data)
					{
						Debug.Log ("    " + item.Key + " == " + item.Value.Value);
						if (item.Key == "Maingame")
						{
							try
							{
								// stopTime is kept first because a downloaded state with stopTime
								// 0 falls back to this local value.
								double savedStopTime = gameController.gameState.stopTime;
								Debug.Log("Old Stop Time " + savedStopTime);
								GameState savedState = JsonUtility.FromJson<GameState>(item.Value.Value);
								// A main-game save whose first business is not Home Grown is not
								// applied; outside the event modes the controller is reset through
								// UpInSmoke.
								if (savedState.businesses [0].name != "Home Grown") {
									Debug.LogError ("Whoah HOSS! We got us a live one here! Main Game reset");
									if (!GameController.MODE_GOT && ! GameController.SPECIAL_EVENT) {
										gameController.UpInSmoke(false);
									}
								} else {
									gameController.gameState = savedState;
									Debug.Log("New Stop Time " + gameController.gameState.stopTime);
									if (gameController.gameState.stopTime == 0) {
										gameController.gameState.stopTime = savedStopTime;
									}
								}
								gameController.newGameGlobal = false;
							} catch (Exception e)
							{
								Debug.Log("Issue moving gameState from PlayFab " + e);
								// After a parse failure, only a missing gameState starts a new
								// game; otherwise the current local state is kept.
								if (gameController.gameState == null) {
									gameController.ResetNewGame(false);
									gameController.syncError = false;
									gameController.syncComplete = true;
									return;
								}
							}
							this.gameController.gameState.synchedPlayfab = true;
						}
						if (item.Key == "Love")
						{
							// Event saves are only cached as JSON for later use; a mismatched
							// first business triggers UpInSmoke only while that event mode is
							// active.
							GameState savedState = JsonUtility.FromJson<GameState>(item.Value.Value);
							if (savedState.businesses [0].name != "Smoothie") {
								Debug.LogError ("Whoah HOSS! We got us a live one here! Summer of love reset");
								if (GameController.SPECIAL_EVENT ) {
									gameController.UpInSmoke(false);
								}
							} else {
								pfEventGameState = item.Value.Value;
							}


						}
						if (item.Key == "GOS")
						{
							GameState savedState = JsonUtility.FromJson<GameState>(item.Value.Value);
							if (savedState.businesses [0].name != "Dragonbreath") {
								Debug.LogError ("Whoah HOSS! We got us a live one here! GOS reset");
								if (GameController.MODE_GOT ) {
									gameController.UpInSmoke(false);
								}
							} else {
								pfGOSGameState = item.Value.Value;
							}
						}
					}
					gameController.syncError = false;
					gameController.syncComplete = true;
				}


				
			},
			(error) => {
				Debug.Log("Got error retrieving user data:");
				Debug.Log(error.ErrorMessage);

				gameController.syncError = true;
				gameController.syncComplete = true;
			}
		);

	}

 /// <summary>
 /// Selects which virtual currency code UpdateCurrency sends.
 /// </summary>
 public enum CurrencyTypes
	{
		GEM,
		GOLD,
		GUANO
	}

	public void UpdateCurrency (double amount, CurrencyTypes currencyType)
	{
		// Pushes a currency amount to PlayFab: a negative amount subtracts its absolute value and
		// any other amount adds, both truncated to whole units, so -12.7 subtracts 12 and 12.7
		// adds 12. Results other than errors are ignored.
		var currencyCode = "";
		switch (currencyType) {
		case CurrencyTypes.GEM:
			currencyCode = "GE";
			break;
		case CurrencyTypes.GOLD:
			currencyCode = "GO";
			break;
		case CurrencyTypes.GUANO:
			currencyCode = "GU";
			break;
		default:
			break;
		}

		Debug.Log ("Deal with currency " + currencyCode + " = " + amount);
		if (amount < 0) {
			var request = new SubtractUserVirtualCurrencyRequest
			{
				VirtualCurrency = currencyCode,
				Amount = (int)Math.Abs(amount)
			};
			PlayFabClientAPI.SubtractUserVirtualCurrency(request, subresult => {
				},
				(error) => {
					Debug.Log("Got error retrieving user data:");
					Debug.Log(error.ErrorMessage);
				}
			);

		} else {
			var request = new AddUserVirtualCurrencyRequest
			{
				VirtualCurrency = currencyCode,
				Amount = (int)Math.Floor(amount)
			};
			PlayFabClientAPI.AddUserVirtualCurrency(request, result => {
					return;
				},
				(error) => {
					Debug.Log("Got error retrieving user data:");
					Debug.Log(error.ErrorMessage);
				}
			);
		}
	}

	public void ClientGetTitleDataPF()
	{
		// Fetches title data and only logs each key and value.
		var request = new GetTitleDataRequest();
		PlayFabClientAPI.GetTitleData(request, result => {
			Debug.Log("Got the following titleData:");
			foreach (var eachKey in result.Data)
			{
				Debug.Log(eachKey.Key + ": " + eachKey.Value);
			}
		}, error => {
			Debug.Log("Got error getting titleData:");
			Debug.Log(error.ErrorMessage);
		});
	}
	#endregion MENTOR
	
		public void AskForReviewNow()
    {
        // Asks for a store review only when rating prompts are enabled in the plugin settings and
        // the plugin reports that a review can be requested now.
        if (NPSettings.Utility.RateMyApp.IsEnabled)
        {
            if (!NPBinding.Utility.RateMyApp.CanAskForReview())
            {
                return;
            }

            NPBinding.Utility.RateMyApp.AskForReviewNow();
        }
    }

}
