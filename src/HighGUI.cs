/*
 * Runs the game's heads-up interface from one component: currency and timer text refreshed every
 * frame by Update, plus the shop, upgrade, stats, event, tutorial and confirm popups. Popups open
 * through OpenStuff and close through CloseStuff, which share popupOpen and the showingModal flags
 * as a shallow stack, so closing a confirm or a sub-shop returns to the panel beneath it. A
 * purchase flows from a Buy method to a confirm dialog whose button closes the dialog and then
 * runs a Do method, which changes gameController.gameState, reports through platformUtils and
 * saves. Start must run first, because Init fills soundManager and audioSource and hides every
 * panel. Most panel parts are found by child path at call time, so renaming a child in the scene
 * breaks the matching lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VoxelBusters.NativePlugins;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Init falls back to a lookup only for gameController, shop, settings and exit, so every other
/// GameObject and Text field must be assigned in the inspector or its first use throws.
/// </summary>
public class HighGUI : MonoBehaviour
{
    public GameController gameController;

    /// <summary>
    /// Filled by FindObjectsOfType in Init; index 1 is treated as the music source by SetAudio,
    /// SwitchSoundForAds and the fade coroutines, so the scene needs at least two AudioSources, and
    /// the order the lookup returns them in decides which one is used.
    /// </summary>
    private AudioSource[] audioSource;
    /// <summary>
    /// Taken from the object named "System" in Init and used for every click, release, back and
    /// purchase sound played here.
    /// </summary>
    private SoundManager soundManager;
    public Text totalText;
    public Text totalTextShadow;
    public Text totalTextSuffix;
    public Text totalTextSuffixShadow;

    public Text goldText;
    public Text diamondText;
    public Text guanoText;

    public Text videoText;

    public Text eventCountdownTextGOS;
    public Text eventCountdownTextTop;
    public Text eventCountdownTextNewEvent;
    public Text eventCountdownTextSpecialEvent;

    public GameObject mask;
    public GameObject maskConfirm;

    public GameObject shop;
    public GameObject shopGems;
    public GameObject shopGold;
    public GameObject shopGuano;
    public GameObject upgrades;
    public GameObject managers;
    public GameObject unlocks;
    public GameObject unlockDetails;
    /// <summary>
    /// Set to true only by AgreedPrivacy, after the agreement has been saved through platformUtils.
    /// </summary>
    public bool showedPrivacy = false;
    public GameObject settings;
    public GameObject exit;
    public GameObject stats;
    public GameObject menu;
    public GameObject puffpuff;
    public GameObject welcomeback;
    public GameObject notification;
    public GameObject confirmVideo;
    public GameObject confirmGem;
    public GameObject confirmPuff;
    public GameObject confirmSmall;
    /// <summary>
    /// The unlock grid chosen by OpenUnlockDetails; CloseStuff hides it again when the details view
    /// is closed.
    /// </summary>
    private GameObject unlockDetailsPanel;
    /// <summary>
    /// The single popup that CloseStuff and the Escape key act on; null means nothing is open,
    /// which makes Escape quit the application.
    /// </summary>
    private GameObject popupOpen;

    public GameObject gemStorePanel;
    public GameObject upgradeGemPanel;
    public GameObject eventsPanel;
    public GameObject badgePopup;
    public GameObject badgeProgressPopup;
    public GameObject eventComingPopup;
    public GameObject newEventNotif;
    public GameObject privacyPopup;

    public GameObject tutorial;
    public GameObject tutorial2;
    public GameObject guanoEffect;

    public GameObject tutorialArrow1;
    public GameObject tutorialArrow2;
    public GameObject tutorialArrow3;
    public GameObject tutorialArrow5;
    public GameObject videoTimer;

    public GameObject AmountButton;
    public GameObject VideoButton;
    public GameObject ShopButton;

    public GameObject VideoButton2;
    public GameObject ShopButton2;

    public GameObject cashTabButton;

    public GameObject eventButton1;
    public GameObject eventButton2;

    public GameObject AudioOnButton;
    public GameObject AudioOffButton;

    public GameObject goldIcon;
    public GameObject guanoIcon;

    public GameObject badge;
    public GameObject trimmerBadge;
    public GameObject upgradeBadge;

    public GameObject saleBadge;
    public GameObject saleBadge2;
    public GameObject saleBadge3;

    public GameObject avatar1;
    public GameObject avatar2;
    public GameObject avatar3;
    public GameObject avatar4;
    public GameObject avatar5;
    public GameObject avatar6;
    public GameObject avatar7;
    public GameObject avatar8;

    public GameObject avatar1xGOS;
    public GameObject avatar2xGOS;
    public GameObject avatar3xGOS;
    public GameObject avatar4xGOS;

    public GameObject avatar1xEvent;
    public GameObject avatar2xEvent;
    public GameObject avatar3xEvent;
    public GameObject avatar4xEvent;
    public GameObject avatar5xEvent;
    public GameObject avatar6xEvent;
    public GameObject avatar7xEvent;

    public GameObject stashTab;
    public GameObject statsTab;
    public GameObject socialTab;
    public GameObject helpTab;

    public GameObject landscapeGoodiesTab;

    public GameObject socialSpread;
    public GameObject socialPanel;

    public GameObject multiplierShopItem;
    public GameObject multiplierShopItemGOS;
    public GameObject multiplierShopItemEvent;
    public GameObject blingUpgradeItemShop;

    public GameObject multiplierUpgradeItem;
    public GameObject multiplierUpgradeItemGOS;
    public GameObject multiplierUpgradeItemEvent;

    public GameObject badgeBarGOS;
    public GameObject badgeBarEvent;

    private int avatarShowing = 1;

    private Vector3 tutorialPos = new Vector3(0, 0, 0);

    /// <summary>
    /// Blink phase for BlinkBadge: the badge is set to this value and then it flips, so the first
    /// tick after a badge appears hides it; StopBadges resets it to false.
    /// </summary>
    bool showBadge = false;
    /// <summary>
    /// Handle used by StopBadges to stop the blink; only ShowUpgradeBadge stores its coroutine
    /// here.
    /// </summary>
    Coroutine blink;

    /// <summary>
    /// True while an unlock details grid sits over the unlocks list; CloseStuff uses it to return
    /// to the list instead of clearing the mask.
    /// </summary>
    public bool showingModalUnlockDetails;
    /// <summary>
    /// True while the gold, guano or gem sub-shop was opened from the main shop; CloseStuff then
    /// reopens the main shop.
    /// </summary>
    public bool showingModalShop;
    /// <summary>
    /// Holds the popup that was open when a confirm dialog appeared; non-null also makes
    /// ShowConfirmGem, ShowConfirmPuff and ShowConfirmSmall refuse to open another confirm.
    /// </summary>
    public GameObject showingModalConfirm;

    /// <summary>
    /// Event title placed in badge texts, coming-soon text, the events panel and the gems-won
    /// analytics label.
    /// </summary>
    const string EVENT_NAME = "SUMMER OF LOVE";

    /// <summary>
    /// Flips the stored audio flag and applies it at once through SetAudio.
    /// </summary>
    public void ToggleAudio()
    {
        gameController.gameState.audioOn = !gameController.gameState.audioOn;
        SetAudio();
    }
    /// <summary>
    /// Shows only the button that matches the flag, enables or disables the music AudioSource
    /// component, which stops or allows its playback, and passes the same flag to soundManager for
    /// sound effects.
    /// </summary>
    public void SetAudio()
    {
        AudioOnButton.SetActive(gameController.gameState.audioOn);
        AudioOffButton.SetActive(!gameController.gameState.audioOn);
        audioSource[1].enabled = gameController.gameState.audioOn;
        soundManager.SetEnabled(gameController.gameState.audioOn);
    }

    void Start()
    {
        Init();
    }
    /// <summary>
    /// The order matters: gameController comes first because the other methods reach gameState
    /// through it, and GameObject.Find only returns active objects, so the name lookups must run
    /// while those panels are still active in the loaded scene.
    /// </summary>
    private void Init()
    {
        if (gameController == null)
        {
            gameController = GetComponent<GameController>();
        }
        // Throws if no object named "System" exists or it lacks a SoundManager, because
        // GetComponent is called on the Find result directly.
        soundManager = GameObject.Find("System").GetComponent<SoundManager>();

        if (shop == null)
        {
            shop = GameObject.Find("Shop");
        }

        if (settings == null)
        {
            settings = GameObject.Find("Settings");
        }
        if (exit == null)
        {
            exit = GameObject.Find("Exit");
        }

        
        audioSource = FindObjectsOfType<AudioSource>();
        
        // Hiding everything comes after the lookups above, since Find could no longer see the
        // panels once they are inactive.
        SetEverythingActive(false);
        badge.SetActive(false);
        trimmerBadge.SetActive(false);
        upgradeBadge.SetActive(false);

    }
    /// <summary>
    /// Shows or hides every panel and popup together; the menu stays on in landscape whatever the
    /// argument, and the privacy popup is always hidden, even when active is true.
    /// </summary>
    public void SetEverythingActive(bool active)
    {
        shop.SetActive(active);
        shopGems.SetActive(active);
        shopGold.SetActive(active);
        shopGuano.SetActive(active);
        managers.SetActive(active);
        eventsPanel.SetActive(active);
        unlocks.SetActive(active);
        upgrades.SetActive(active);
        if (GameController.LANDSCAPE)
        {
            menu.SetActive(true);
        }
        else
        {
            menu.SetActive(active);
        }
        settings.SetActive(active);
        puffpuff.SetActive(active);
        exit.SetActive(active);
        welcomeback.SetActive(active);
        unlockDetails.SetActive(active);
        notification.SetActive(active);
        newEventNotif.SetActive(active);
        tutorial.SetActive(active);
        stats.SetActive(active);

        confirmVideo.SetActive(active);
        confirmGem.SetActive(active);
        confirmPuff.SetActive(active);
        confirmSmall.SetActive(active);
        privacyPopup.SetActive(false);
        badgePopup.SetActive(active);
        badgeProgressPopup.SetActive(active);
        eventComingPopup.SetActive(active);

        maskConfirm.SetActive(active);

    }
    /// <summary>
    /// Returns true when any of the six full-screen panels (shop, managers, unlocks, upgrades, puff
    /// puff, stats) is active; settings, events, the welcome screen and the confirms do not count.
    /// </summary>
    public bool ShowingFullPopup()
    {
        if (shop.gameObject.activeSelf)
        {
            return true;
        }
        if (managers.gameObject.activeSelf)
        {
            return true;
        }
        if (unlocks.gameObject.activeSelf)
        {
            return true;
        }
        if (upgrades.gameObject.activeSelf)
        {
            return true;
        }
        if (puffpuff.gameObject.activeSelf)
        {
            return true;
        }
        if (stats.gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Records dialog as popupOpen, replacing any earlier value without closing that popup, which
    /// is why the confirm methods copy popupOpen into showingModalConfirm before calling this. In
    /// portrait the menu is hidden, the mask is always shown, and the animation runs only when
    /// animate is true; slideup picks the slide over the scale pop.
    /// </summary>
    void OpenStuff(GameObject dialog, bool slideup = false, bool animate = false)
    {
        popupOpen = dialog;
        menu.SetActive(GameController.LANDSCAPE ? true : false);
        mask.SetActive(true);
        soundManager.PlayRelease();
        dialog.SetActive(true);
        if (animate)
        {
            if (slideup)
            {
                StartCoroutine(SlideUpDialog(dialog));
            }
            else
            {
                StartCoroutine(AnimateOpenDialog(dialog));
            }
        }
        

    }
    /// <summary>
    /// Pops a dialog in: scale grows from 0 to 1.2 over 0.4 s, then settles to 1 over 0.1 s. Lerp
    /// clamps its fraction to 0..1, so a last frame that passes the end time stays at the target;
    /// at 60 fps the first phase runs about 25 frames and the second about 7.
    /// </summary>
    private IEnumerator AnimateOpenDialog(GameObject dialog)
    {
        dialog.transform.localScale = new Vector3(0, 0, 1);
        Vector3 originalPos = dialog.transform.localPosition;


        Vector3 destinationScale = new Vector3(1.2f,1.2f,1f);
        Vector3 destinationScale2 = new Vector3(1f, 1f, 1f);

        float currentTime = 0.0f;
        float totalTime = .4f;
        do
        {
            dialog.transform.localScale = Vector3.Lerp(new Vector3(0, 0, 1), destinationScale, currentTime / totalTime);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= totalTime);
        currentTime = 0.0f;
        do
        {
            dialog.transform.localScale = Vector3.Lerp(destinationScale, destinationScale2, currentTime / .1f);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= .1f);
        // Snaps to the exact final scale and puts back the position captured at the start, because
        // the loops stop on frame boundaries short of exactly 1.
        dialog.transform.localScale = destinationScale2;
        dialog.transform.localPosition = originalPos;
    }
    /// <summary>
    /// Slides a dialog up from y = -1400 to the local position it had on entry, which is read
    /// before the dialog is moved, over 0.2 s.
    /// </summary>
    private IEnumerator SlideUpDialog(GameObject dialog)
    {
        Vector3 startPos = new Vector3(0,-1400,0);
        Vector3 destinationPos = dialog.transform.localPosition;
        dialog.transform.localPosition = startPos;

        float currentTime = 0.0f;
        float totalTime = .2f;
        do
        {
            dialog.transform.localPosition = Vector3.Lerp(startPos, destinationPos, currentTime / totalTime);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= totalTime);
    }
    /// <summary>
    /// Closes popupOpen, plays the back sound, then decides what is current next: the unlocks list
    /// after an unlock details view, the saved popup after a confirm, the reopened main shop after
    /// a sub-shop, or nothing, in which case the mask is hidden.
    /// </summary>
    void CloseStuff()
    {
        // Returning early makes repeated close taps or Escape presses harmless once nothing is
        // open.
        if (popupOpen == null) { return; }

        popupOpen.SetActive(false);
        popupOpen = null;
        soundManager.PlayBackSound();

        // The unlocks list stayed active under the details grid, so only the grid is hidden and
        // unlocks becomes current again with the mask still on.
        if (showingModalUnlockDetails)
        {
            showingModalUnlockDetails = false;
            unlockDetailsPanel.SetActive(false);

            popupOpen = unlocks;

        }
        else if (showingModalConfirm != null)
        {
            // A confirm opened over another popup: the confirm mask goes away and the saved popup
            // becomes current, so the next close or Escape closes it; the main mask stays on.
            maskConfirm.SetActive(false);

            popupOpen = showingModalConfirm;
            showingModalConfirm = null;

        }
        else if (showingModalShop)
        {
            // The flag is cleared first, then OpenCloseShop finds the shop inactive and reopens it
            // through OpenStuff, which also shows the mask again.
            showingModalShop = false;
            OpenCloseShop();
            
        }
        else { mask.SetActive(false); }
    }
    public bool TrimmerBadgeActive()
    {
        return trimmerBadge.gameObject.activeSelf;
    }
    public bool UpgradeBadgeActive()
    {
        return upgradeBadge.gameObject.activeSelf;
    }
    /// <summary>
    /// Adds the trimmer badge and starts the blinking main badge, but not in landscape, not while
    /// the managers panel is open, and not twice; if the main badge is already showing, its blink
    /// is already running and only the sub-badge is added.
    /// </summary>
    public void ShowTrimmerBadge()
    {
        if (GameController.LANDSCAPE)
        {
            return;
        }
        if (managers.gameObject.activeSelf)
        {
            return;
        }
        if (TrimmerBadgeActive())
        {
            return;
        }
        trimmerBadge.SetActive(true);
        if (badge.gameObject.activeSelf)
        {
            return;
        }
        badge.SetActive(true);
        StartCoroutine(BlinkBadge(.5f));
    }
    /// <summary>
    /// Unlike ShowTrimmerBadge this still sets the upgrade sub-badge in landscape; only the main
    /// badge and its blink are limited to portrait.
    /// </summary>
    public void ShowUpgradeBadge()
    {
        if (upgrades.gameObject.activeSelf)
        {
            return;
        }
        if (UpgradeBadgeActive())
        {
            return;
        }
        upgradeBadge.SetActive(true);

        if (badge.gameObject.activeSelf)
        {
            return;
        }
        if (!GameController.LANDSCAPE)
        {
            badge.SetActive(true);
            blink = StartCoroutine(BlinkBadge(.5f));
        }
    }
    /// <summary>
    /// Toggles the main badge every seconds while either sub-badge is active, and ends on its own
    /// on the first tick after both are off.
    /// </summary>
    private IEnumerator BlinkBadge(float seconds)
    {
        if (GameController.LANDSCAPE) { yield return true; }
        while (UpgradeBadgeActive() || TrimmerBadgeActive())
        {
            badge.SetActive(showBadge);
            showBadge = !showBadge;
            yield return new WaitForSeconds(seconds);
        }
    }
    /// <summary>
    /// Hides all three badges and stops the stored blink; resetting showBadge makes the next blink
    /// start from the hidden phase.
    /// </summary>
    public void StopBadges()
    {
        showBadge = false;
        badge.SetActive(false);
        trimmerBadge.SetActive(false);
        upgradeBadge.SetActive(false);
        if (blink != null)
        {
            StopCoroutine(blink);
            blink = null;
        }

    }
    /// <summary>
    /// The main badge keeps blinking while the upgrade badge still needs it; StopBadges runs only
    /// when neither sub-badge is left.
    /// </summary>
    public void StopTrimmerBadge()
    {
        trimmerBadge.SetActive(false);
        if (!UpgradeBadgeActive())
        {
            StopBadges();
        }
    }
    public void StopUpgradesBadge()
    {
        upgradeBadge.SetActive(false);
        if (!TrimmerBadgeActive())
        {
            StopBadges();
        }

    }
    /// <summary>
    /// UpdateUpgradesUI must come after OpenStuff, since it returns early while the upgrades panel
    /// is inactive.
    /// </summary>
    public void OpenUpgrades()
    {
        StopUpgradesBadge();
        OpenStuff(upgrades);

        UpdateUpgradesUI();

        // Sends a submit event to the cash tab button, so it reacts as if it had been pressed and
        // the cash tab is the one shown on open.
        ExecuteEvents.Execute(cashTabButton, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);

    }
    public void CloseUpgrades()
    {
        CloseStuff();
    }

    public void OpenVideoad()
    {
        // The video ad call is passed as the confirm callback, so it only runs after the player
        // taps Yes and the dialog has closed.
        ShowConfirm("Dude!\nWanna Get Higher?", "Check out this ad and all your strains will be twice as profitable for the next 4 hours!", gameController.platformUtils.ShowVideoAd) ;
    }
    void NoMoreVideos()
    {
    }
    /// <summary>
    /// Callback run by the Yes or OK button of ShowConfirm and ShowConfirmSmall.
    /// </summary>
    public delegate void ConfirmDelegate();
    /// <summary>
    /// Fills and opens the shared confirmVideo dialog with the given texts. It does not save the
    /// popup beneath into showingModalConfirm, so its close follows whichever showingModal flag is
    /// set and otherwise hides the mask.
    /// </summary>
    public void ShowConfirm(string title, string msg, ConfirmDelegate confirmYes)
    {
        OpenStuff(confirmVideo,false,true);

        Text bonusInfoText = confirmVideo.transform.Find("BonusesLeftTxt").GetComponent<Text>();

        Text title_txt = confirmVideo.transform.Find("Title").GetComponent<Text>();
        Text sub_text = confirmVideo.transform.Find("Container/Subtext").GetComponent<Text>();
        title_txt.text = title;
        sub_text.text = msg;

        bonusInfoText.text = "Watch another video to refresh your bonus timer dude!";

        Button ok_btn = confirmVideo.transform.Find("YesBtn").GetComponent<Button>();
        // The button object is reused for every call, so old listeners are removed first; without
        // this every earlier callback would run again on each tap.
        ok_btn.onClick.RemoveAllListeners();
        // CloseStuff runs before the callback, so a popup the callback opens becomes popupOpen and
        // is not closed by this same tap.
        ok_btn.onClick.AddListener(() => { CloseStuff(); confirmYes(); });

    }
    /// <summary>
    /// Receives the three values passed to ShowConfirmGem unchanged; BuyGemUpgrade and PlayEvent
    /// put a package index in amt and the gem cost in price.
    /// </summary>
    public delegate void ConfirmGemDelegate(int amt, double price, ConfirmGemType type);
    /// <summary>
    /// Picks which icons and which button ShowConfirmGem shows, and in DoBuyGuano which currency is
    /// charged.
    /// </summary>
    public enum ConfirmGemType
    {
        GEM,
        PUFF,
        GUANO_GOLD,
        GUANO_GEMS,
        GUANO_BIG_GOLD,
        GUANO_BIG_GEMS
    }
    /// <summary>
    /// Opens the purchase confirm over the current popup, which is saved so CloseStuff returns to
    /// it. Returns at once while another confirm saved over a popup is showing; when nothing was
    /// open, showingModalConfirm stays null and the guard does not block.
    /// </summary>
    public void ShowConfirmGem(string title, string msg, int amt, double price, ConfirmGemType type, ConfirmGemDelegate confirmYes)
    {
        if (showingModalConfirm != null) { return; }
        showingModalConfirm = popupOpen;
        OpenStuff(confirmGem,false,true);


        Text title_txt = confirmGem.transform.Find("Title").GetComponent<Text>();
        Text sub_text = confirmGem.transform.Find("Container/Subtext").GetComponent<Text>();
        Text price_txt = confirmGem.transform.Find("AmtPanel/Price").GetComponent<Text>();
        Image gemImgRoot = confirmGem.transform.Find("GemImg").GetComponent<Image>();
        Image puffImgRoot = confirmGem.transform.Find("PuffImg").GetComponent<Image>();
        Image guanoImgRoot = confirmGem.transform.Find("GuanoImg").GetComponent<Image>();
        Image guanoImgRoot1 = confirmGem.transform.Find("GuanoImg1").GetComponent<Image>();


        Image gemImg = confirmGem.transform.Find("AmtPanel/Holder/GemIcon").GetComponent<Image>();
        Image puffImg = confirmGem.transform.Find("AmtPanel/Holder/PuffIcon").GetComponent<Image>();
        Image goldImg = confirmGem.transform.Find("AmtPanel/Holder/GoldIcon").GetComponent<Image>();
        Button buyBtn = confirmGem.transform.Find("BuyBtn").GetComponent<Button>();
        Button okBtn = confirmGem.transform.Find("BuyBtnCtr").GetComponent<Button>();
        title_txt.text = title;
        sub_text.text = msg;
        // The price is shown as the plain double text, so 55 shows as "55" with no grouping or
        // suffix.
        price_txt.text = string.Empty+price;
        // Each type shows its own set of images: GEM the large gem and the gem icon, PUFF the puff
        // image only, guano-for-gems the gem icon, guano-for-gold the gold icon.
        if (type == ConfirmGemType.GEM)
        {
            gemImgRoot.gameObject.SetActive(true);
            gemImg.gameObject.SetActive(true);

            puffImgRoot.gameObject.SetActive(false);
            puffImg.gameObject.SetActive(false);

            guanoImgRoot.gameObject.SetActive(false);
            guanoImgRoot1.gameObject.SetActive(false);
            goldImg.gameObject.SetActive(false);
        }
        else if (type == ConfirmGemType.PUFF)
        {
            gemImgRoot.gameObject.SetActive(false);
            gemImg.gameObject.SetActive(false);

            puffImgRoot.gameObject.SetActive(true);
            puffImg.gameObject.SetActive(false);

            guanoImgRoot.gameObject.SetActive(false);
            guanoImgRoot1.gameObject.SetActive(false);
            goldImg.gameObject.SetActive(false);
            // Puff confirms show no price, because the puff flow does not charge from this dialog.
            price_txt.text = string.Empty;
        } else if (type == ConfirmGemType.GUANO_GEMS || type == ConfirmGemType.GUANO_BIG_GEMS)
        {
            gemImgRoot.gameObject.SetActive(false);
            gemImg.gameObject.SetActive(true);

            puffImgRoot.gameObject.SetActive(false);
            puffImg.gameObject.SetActive(false);

            // The big guano image is for ten-packs and the small one for single guano; the same
            // split is used in the gold branch below.
            guanoImgRoot.gameObject.SetActive(type== ConfirmGemType.GUANO_BIG_GEMS);
            guanoImgRoot1.gameObject.SetActive(!(type == ConfirmGemType.GUANO_BIG_GEMS));
            goldImg.gameObject.SetActive(false);

        }
        else if (type == ConfirmGemType.GUANO_GOLD || type == ConfirmGemType.GUANO_BIG_GOLD)
        {
            gemImgRoot.gameObject.SetActive(false);
            gemImg.gameObject.SetActive(false);

            puffImgRoot.gameObject.SetActive(false);
            puffImg.gameObject.SetActive(false);

            guanoImgRoot.gameObject.SetActive(type == ConfirmGemType.GUANO_BIG_GOLD);
            guanoImgRoot1.gameObject.SetActive(!(type == ConfirmGemType.GUANO_BIG_GOLD));
            goldImg.gameObject.SetActive(true);

        }

        // Puff confirms use the OK-style button and every other type uses the buy button; only the
        // visible button gets the new listener.
        okBtn.gameObject.SetActive(type == ConfirmGemType.PUFF);
        buyBtn.gameObject.SetActive(type != ConfirmGemType.PUFF);
        if (type == ConfirmGemType.PUFF)
        {

            okBtn.onClick.RemoveAllListeners();
            okBtn.onClick.AddListener(() => { CloseConfirm(); confirmYes(amt, price, type); });
        }
        else
        {
            buyBtn.onClick.RemoveAllListeners();
            buyBtn.onClick.AddListener(() => { CloseConfirm(); confirmYes(amt, price, type); });
        }
        

    }
    /// <summary>
    /// Asks whether to claim puff puff: Buy takes the gem route through BuyGemUpgrade(1) and Reset
    /// takes the start-over route through GoUpInSmoke. The count shown comes from getNumPuffPuff,
    /// the same value ResetAll and BuyGemUpgrade check.
    /// </summary>
    public void ShowConfirmPuff()
    {
        if (showingModalConfirm != null) { return; }
        showingModalConfirm = popupOpen;
        // The confirm mask is shown over the main mask; CloseStuff hides it again when it returns
        // to the saved popup.
        maskConfirm.SetActive(true);
        OpenStuff(confirmPuff,false,true);

        Text sub_text = confirmPuff.transform.Find("Container/Subtext").GetComponent<Text>();

        double ppp = gameController.getNumPuffPuff();
        sub_text.text = "You have "+NumberUtils.StripDecimal(NumberUtils.GetNumberString(ppp, false, false, NumberUtils.MIL), ppp) + " Puff Puff waiting to be claimed for a huge boost!";

        Button buyBtn = confirmPuff.transform.Find("BuyBtn").GetComponent<Button>();
        buyBtn.onClick.RemoveAllListeners();
        // CloseConfirm runs first, which clears showingModalConfirm when a popup was saved, so the
        // gem confirm BuyGemUpgrade then opens is not refused by its guard.
        buyBtn.onClick.AddListener(() => { CloseConfirm(); BuyGemUpgrade(1); });

        Button resetBtn = confirmPuff.transform.Find("ResetBtn").GetComponent<Button>();
        resetBtn.onClick.RemoveAllListeners();
        resetBtn.onClick.AddListener(() => { CloseConfirm(); GoUpInSmoke(); });

    }
    /// <summary>
    /// Generic message box. With yesno the Yes button runs the callback and No is shown beside it;
    /// otherwise a single OK button runs the callback, which is how DoNothing is used for plain
    /// notices.
    /// </summary>
    public void ShowConfirmSmall(string title, string msg, ConfirmDelegate confirmYes,bool yesno)
    {
        if (showingModalConfirm != null) { return; }
        showingModalConfirm = popupOpen;
        OpenStuff(confirmSmall,false,true);

        Text title_txt = confirmSmall.transform.Find("Title").GetComponent<Text>();
        Text sub_text = confirmSmall.transform.Find("Container/Subtext").GetComponent<Text>();
        title_txt.text = title;
        sub_text.text = msg;

        Button okbtn    = confirmSmall.transform.Find("OkBtn").GetComponent<Button>();
        Button yesbtn   = confirmSmall.transform.Find("YesBtn").GetComponent<Button>();
        Button nobtn    = confirmSmall.transform.Find("NoBtn").GetComponent<Button>();
        if (yesno)
        {
            yesbtn.onClick.RemoveAllListeners();
            yesbtn.onClick.AddListener(() => { CloseConfirm(); confirmYes(); });

            okbtn.gameObject.SetActive(false);
            yesbtn.gameObject.SetActive(true);
            nobtn.gameObject.SetActive(true);
        }
        else
        {
            okbtn.gameObject.SetActive(true);
            yesbtn.gameObject.SetActive(false);
            nobtn.gameObject.SetActive(false);
            okbtn.onClick.RemoveAllListeners();
            okbtn.onClick.AddListener(() => { CloseConfirm(); confirmYes(); });
        }

    }
    /// <summary>
    /// Opens the privacy popup over the current popup, saving it like the confirms but without
    /// their already-showing guard.
    /// </summary>
    public void ShowPrivacyPopup()
    {
        maskConfirm.SetActive(true);

        showingModalConfirm = popupOpen;
        OpenStuff(privacyPopup, false,true);
    }
    public void CloseConfirm()
    {
        CloseStuff();
    }
    /// <summary>
    /// Marks the privacy agreement as seen, saves through platformUtils, then closes the popup;
    /// CloseStuff returns to the popup saved by ShowPrivacyPopup.
    /// </summary>
    public void AgreedPrivacy()
    {
        maskConfirm.SetActive(false);
        showedPrivacy = true;
        gameController.platformUtils.SavePPI();
        CloseStuff();
    }
    /// <summary>
    /// Opens the stats screen on the stash tab in portrait or the goodies tab in landscape, hides
    /// any badge popups left open, refreshes the cash numbers, shows the trophy shelf for the
    /// current mode with each item earned by business counts, and fills the puff, version and id
    /// texts.
    /// </summary>
    public void OpenStats()
    {
        gameController.platformUtils.SendEvent("Stats Opened");

        OpenStuff(stats);

        if (!GameController.LANDSCAPE)
        {
            OpenStatsStashTab();
        }
        else
        {
            OpensStatsGoodiesTab();
        }

        badgePopup.SetActive(false);
        badgeProgressPopup.SetActive(false);
        eventComingPopup.SetActive(false);

        // UpdateStatsUI needs OpenStuff to have run first, because it returns early while the
        // stats panel is inactive.
        UpdateStatsUI();
        GameObject statsGOS = stats.transform.Find("GOS").GetComponent<Transform>().gameObject;
        GameObject statsEvent = stats.transform.Find("Event").GetComponent<Transform>().gameObject;
        GameObject statsMain = stats.transform.Find("Main").GetComponent<Transform>().gameObject;

        // One shelf is visible when at most one of MODE_GOT and SPECIAL_EVENT is set; the main
        // shelf shows only when neither is.
        statsGOS.SetActive(GameController.MODE_GOT);
        statsEvent.SetActive(GameController.SPECIAL_EVENT);
        statsMain.SetActive(!GameController.MODE_GOT && !GameController.SPECIAL_EVENT);

        // This branch reads businesses up to index 9, so it expects at least ten businesses in the
        // state.
        if (GameController.MODE_GOT)
        {
            GameObject statsGOS_Giant = stats.transform.Find("GOS/Giant").GetComponent<Transform>().gameObject;
            statsGOS_Giant.SetActive(gameController.gameState.businesses[0].baseAmount >= 320);

            GameObject statsGOS_Dragon = stats.transform.Find("GOS/Dragon").GetComponent<Transform>().gameObject;
            statsGOS_Dragon.SetActive(gameController.gameState.businesses[1].baseAmount >= 500);

            GameObject statsGOS_SmokeyPuff = stats.transform.Find("GOS/SmokeyPuff").GetComponent<Transform>().gameObject;
            statsGOS_SmokeyPuff.SetActive(gameController.gameState.ppp > 0);

            GameObject statsGOS_Cat = stats.transform.Find("GOS/Catapault").GetComponent<Transform>().gameObject;
            statsGOS_Cat.SetActive(gameController.gameState.businesses[2].baseAmount >= 2000);

            GameObject statsGOS_Door = stats.transform.Find("GOS/Door").GetComponent<Transform>().gameObject;
            statsGOS_Door.SetActive(gameController.gameState.businesses[4].baseAmount >= 200);

            GameObject statsGOS_Sword = stats.transform.Find("GOS/Sword").GetComponent<Transform>().gameObject;
            statsGOS_Sword.SetActive(gameController.gameState.businesses[5].baseAmount >= 1000);

            GameObject statsGOS_Eggs = stats.transform.Find("GOS/Eggs").GetComponent<Transform>().gameObject;
            statsGOS_Eggs.SetActive(gameController.gameState.businesses[6].baseAmount >= 150);

            GameObject statsGOS_Wolf = stats.transform.Find("GOS/Wolf").GetComponent<Transform>().gameObject;
            statsGOS_Wolf.SetActive(gameController.gameState.businesses[7].baseAmount >= 2000);

            GameObject statsGOS_Throne = stats.transform.Find("GOS/Throne").GetComponent<Transform>().gameObject;
            statsGOS_Throne.SetActive(gameController.gameState.businesses[9].baseAmount >= 555);

            // Crown needs every business at 250 or more and hand every business at 10 or more;
            // with counts such as 300 and 9 the hand stays hidden. An empty list leaves both true,
            // since the loop never runs.
            bool crownEarned = true;
            bool handEarned = true;
            for (int i = 0; i < gameController.gameState.businesses.Length; i++)
            {
                if (gameController.gameState.businesses[i].baseAmount < 250)
                {
                    crownEarned = false;
                }
                if (gameController.gameState.businesses[i].baseAmount < 10)
                {
                    handEarned = false;
                }
            }

            GameObject statsGOS_Hand = stats.transform.Find("GOS/Hand").GetComponent<Transform>().gameObject;
            statsGOS_Hand.SetActive(handEarned);

            GameObject statsGOS_Crown = stats.transform.Find("GOS/Crown").GetComponent<Transform>().gameObject;
            statsGOS_Crown.SetActive(crownEarned);

        }
        else if (GameController.SPECIAL_EVENT)
        {
            // The event branch reads businesses up to index 8.
            GameObject statsE_Cash = stats.transform.Find("Event/CashPile").GetComponent<Transform>().gameObject;
            statsE_Cash.SetActive(gameController.gameState.businesses[0].baseAmount >= 100);

            GameObject statsE_Cash2 = stats.transform.Find("Event/CashPile2").GetComponent<Transform>().gameObject;
            statsE_Cash2.SetActive(gameController.gameState.businesses[1].baseAmount >= 50);


            GameObject statsE_SmokeyPuff = stats.transform.Find("Event/SmokeyPuff").GetComponent<Transform>().gameObject;
            statsE_SmokeyPuff.SetActive(gameController.gameState.businesses[2].baseAmount >= 125);

            GameObject statsE_Lighter = stats.transform.Find("Event/Lighter").GetComponent<Transform>().gameObject;
            statsE_Lighter.SetActive(gameController.gameState.businesses[3].baseAmount >= 100);

            GameObject statsE_Bong = stats.transform.Find("Event/Bong").GetComponent<Transform>().gameObject;
            statsE_Bong.SetActive(gameController.gameState.businesses[4].baseAmount >= 75);

            GameObject statsE_Dreamcatcher = stats.transform.Find("Event/Dreamcatcher").GetComponent<Transform>().gameObject;
            statsE_Dreamcatcher.SetActive(gameController.gameState.businesses[5].baseAmount >= 100);


            GameObject statsE_Guitar = stats.transform.Find("Event/Guitar").GetComponent<Transform>().gameObject;
            statsE_Guitar.SetActive(gameController.gameState.businesses[6].baseAmount >= 50);

            GameObject statsE_Beer = stats.transform.Find("Event/Beer").GetComponent<Transform>().gameObject;
            statsE_Beer.SetActive(gameController.gameState.businesses[7].baseAmount >= 75);

            GameObject statsE_Balloon = stats.transform.Find("Event/Balloon").GetComponent<Transform>().gameObject;
            statsE_Balloon.SetActive(gameController.gameState.businesses[8].baseAmount >= 50);

            // Glasses need every business at 10 or more and the suit every business at 35 or more;
            // Dave and DaveSuit use opposite values, so exactly one of the two figures shows.
            bool glassesEarned = true;
            bool suitEarned = true;
            for (int i = 0; i < gameController.gameState.businesses.Length; i++)
            {
                if (gameController.gameState.businesses[i].baseAmount < 10)
                {
                    glassesEarned = false;
                }
                if (gameController.gameState.businesses[i].baseAmount < 35)
                {
                    suitEarned = false;
                }
            }

            GameObject statsE_Dave = stats.transform.Find("Event/Dave").GetComponent<Transform>().gameObject;
            statsE_Dave.SetActive(!suitEarned);

            GameObject statsE_DaveSuit = stats.transform.Find("Event/DaveSuit").GetComponent<Transform>().gameObject;
            statsE_DaveSuit.SetActive(suitEarned);


            GameObject statsE_Glasses = stats.transform.Find("Event/Glasses420").GetComponent<Transform>().gameObject;
            statsE_Glasses.SetActive(glassesEarned);

            GameObject statsE_Medallion = stats.transform.Find("Event/Medallion420").GetComponent<Transform>().gameObject;
            statsE_Medallion.SetActive(gameController.gameState.weedSuit);
        }
        else
        {
            // The main branch reads businesses up to index 9 and uses the whole-list checks below
            // for its two largest items.
            GameObject statsM_SmokeyPuff = stats.transform.Find("Main/SmokeyPuff").GetComponent<Transform>().gameObject;
            statsM_SmokeyPuff.SetActive(gameController.gameState.ppp > 0);

            // Hot tub needs every business at 900 or more and the giant bong every business at
            // 2000 or more.
            bool rich_rich_done = true;
            bool royale_done = true;
            for (int i = 0; i < gameController.gameState.businesses.Length; i++)
            {
                if (gameController.gameState.businesses[i].baseAmount < 900)
                {
                    rich_rich_done = false;
                }
                if (gameController.gameState.businesses[i].baseAmount < 2000)
                {
                    royale_done = false;
                }
            }

            GameObject statsM_HotTub = stats.transform.Find("Main/HotTub").GetComponent<Transform>().gameObject;
            statsM_HotTub.SetActive(rich_rich_done);

            GameObject statsM_GiantBong = stats.transform.Find("Main/GiantBong").GetComponent<Transform>().gameObject;
            statsM_GiantBong.SetActive(royale_done);

            GameObject statsM_LavaLamp = stats.transform.Find("Main/LavaLamp").GetComponent<Transform>().gameObject;
            statsM_LavaLamp.SetActive(gameController.gameState.businesses[8].baseAmount >= 800);

            GameObject statsM_Motorcycle = stats.transform.Find("Main/Motorbike").GetComponent<Transform>().gameObject;
            statsM_Motorcycle.SetActive(gameController.gameState.businesses[2].baseAmount >= 1000);

            GameObject statsM_Clip = stats.transform.Find("Main/RoachClip").GetComponent<Transform>().gameObject;
            statsM_Clip.SetActive(gameController.gameState.businesses[5].baseAmount >= 400);

            GameObject statsM_Stairway = stats.transform.Find("Main/Stairway").GetComponent<Transform>().gameObject;
            statsM_Stairway.SetActive(gameController.gameState.businesses[9].baseAmount >= 1300);

            GameObject statsM_Vault = stats.transform.Find("Main/Vault").GetComponent<Transform>().gameObject;
            statsM_Vault.SetActive(gameController.gameState.businesses[6].baseAmount >= 400);

            GameObject statsM_Cash = stats.transform.Find("Main/CashPile").GetComponent<Transform>().gameObject;
            statsM_Cash.SetActive(gameController.gameState.businesses[0].baseAmount >= 25);

            GameObject statsM_Cash2 = stats.transform.Find("Main/CashPile2").GetComponent<Transform>().gameObject;
            statsM_Cash2.SetActive(gameController.gameState.businesses[4].baseAmount >= 300);

            GameObject statsM_Bling = stats.transform.Find("Main/StatsBling").GetComponent<Transform>().gameObject;
            statsM_Bling.SetActive(gameController.gameState.weedSuit);

            GameObject statsM_Glasses = stats.transform.Find("Main/Sunglasses").GetComponent<Transform>().gameObject;
            statsM_Glasses.SetActive(gameController.gameState.businesses[7].baseAmount >= 100);

            GameObject statsM_Dave = stats.transform.Find("Main/Dave").GetComponent<Transform>().gameObject;
            // Dave shows below 600 of business 1 and DaveSuit at 600 or more, the same threshold
            // UpdateAvatar uses for businessGold2.
            statsM_Dave.SetActive(gameController.gameState.businesses[1].baseAmount < 600);

            GameObject statsM_DaveSuit = stats.transform.Find("Main/DaveSuit").GetComponent<Transform>().gameObject;
            statsM_DaveSuit.SetActive(gameController.gameState.businesses[1].baseAmount >= 600);

        }

        Text totalPufText = stats.transform.Find("Tabs/StatsTab/Panel/Panel/TotalPuffPanel/TotalTEXT").GetComponent<Text>();
        Text totalPufSuffix = stats.transform.Find("Tabs/StatsTab/Panel/Panel/TotalPuffPanel/TotalTEXTSuffix").GetComponent<Text>();

        // Three tiers: above NumberUtils.MIL the value and suffix are formatted directly, from 1
        // up to MIL the decimals are stripped, and below 1 the text is "0" with an empty suffix,
        // so 0.4 shows as "0".
        double ppp = gameController.gameState.ppp;
        if (ppp > NumberUtils.MIL)
        {
            totalPufText.text = NumberUtils.GetNumberString(ppp, false, true, NumberUtils.MIL);
            totalPufSuffix.text = NumberUtils.GetNumberString(ppp, true, false, NumberUtils.MIL);
        }
        else if (ppp >= 1)
        {
            totalPufText.text = NumberUtils.StripDecimal( NumberUtils.GetNumberString(gameController.gameState.ppp, false, true, NumberUtils.MIL),gameController.gameState.ppp);
            totalPufSuffix.text = NumberUtils.GetNumberString(ppp, true, false, NumberUtils.MIL);
        }
        else
        {
            totalPufText.text = "0";
            totalPufSuffix.text = string.Empty;
        }

        Text totalPufUsedText = stats.transform.Find("Tabs/StatsTab/Panel/Panel/TotalPuffUsedPanel/TotalTEXT").GetComponent<Text>();
        Text totalPufUsedTextSuffix = stats.transform.Find("Tabs/StatsTab/Panel/Panel/TotalPuffUsedPanel/TotalTEXTSuffix").GetComponent<Text>();

        totalPufUsedText.text = NumberUtils.StripDecimal( NumberUtils.GetNumberString(gameController.gameState.totalPuffPuffUsed, false, true, NumberUtils.MIL) , gameController.gameState.totalPuffPuffUsed);
        totalPufUsedTextSuffix.text = NumberUtils.GetNumberString(gameController.gameState.totalPuffPuffUsed, true, false, NumberUtils.MIL);

        Text versionTxt = stats.transform.Find("Tabs/HelpTab/Panel/Panel/VersionTxt").GetComponent<Text>();
        // The Dev tag is appended only when GameController.DEVELOPMENT is set.
        versionTxt.text = "Version " + GameController.VERSION + (GameController.DEVELOPMENT ? " Dev" : String.Empty);

        Text idTxt = stats.transform.Find("Tabs/HelpTab/Panel/Panel/WhiteField/IDTxt").GetComponent<Text>();
        idTxt.text = SystemInfo.deviceUniqueIdentifier;

        Text playfabID = stats.transform.Find("Tabs/HelpTab/Panel/Panel/WhiteField2/InputID").GetComponent<Text>();

        // A null or empty platform id shows a prompt to sync instead of the id.
        if (gameController.platformUtils.PlayFabId == null || gameController.platformUtils.PlayFabId == string.Empty)
        {
            playfabID.text = "Sync First!";
        }else
        {
            playfabID.text = gameController.platformUtils.PlayFabId;
        }

        GameObject checkBox = stats.transform.Find("Tabs/StatsTab/Panel/Panel/PlayGrassBtn").GetComponent<Transform>().gameObject;
        GameObject checkBox2 = stats.transform.Find("Tabs/StatsTab/Panel/Panel/PlayTxt").GetComponent<Transform>().gameObject;
    }
    /// <summary>
    /// Hides all four portrait tabs; only in landscape is the goodies tab shown, so in portrait
    /// this leaves no tab visible.
    /// </summary>
    public void OpensStatsGoodiesTab()
    {
        gameController.soundManager.PlayClickSound();
        stashTab.SetActive(false);
        statsTab.SetActive(false);
        socialTab.SetActive(false);
        helpTab.SetActive(false);
        if (GameController.LANDSCAPE)
        {
            landscapeGoodiesTab.SetActive(true);
        }

    }

    /// <summary>
    /// Shows the stash tab, hides every badge image for the five events, then shows one image per
    /// event chosen by its stored level.
    /// </summary>
    public void OpenStatsStashTab()
    {
        gameController.soundManager.PlayClickSound();
        stashTab.SetActive(true);
        statsTab.SetActive(false);
        socialTab.SetActive(false);
        helpTab.SetActive(false);
        if (GameController.LANDSCAPE)
        {
            landscapeGoodiesTab.SetActive(false);
        }

        Text stat_title = stats.transform.Find("Bar/TopTitle").GetComponent<Text>();
        stat_title.text = "Swag";


        Text Stash_Badge_txt = stats.transform.Find("Tabs/StashTab/Panel/Panel/BadgeText").GetComponent<Text>();

    
        GameObject no420 = stats.transform.Find("Tabs/StashTab/Panel/Panel/NoBadge").GetComponent<Transform>().gameObject;
        GameObject bronze420 = stats.transform.Find("Tabs/StashTab/Panel/Panel/Bronze").GetComponent<Transform>().gameObject;
        GameObject silver420 = stats.transform.Find("Tabs/StashTab/Panel/Panel/Silver").GetComponent<Transform>().gameObject;
        GameObject gold420 = stats.transform.Find("Tabs/StashTab/Panel/Panel/Gold").GetComponent<Transform>().gameObject;
        no420.SetActive(false);
        bronze420.SetActive(false);
        silver420.SetActive(false);
        gold420.SetActive(false);

        GameObject noJamaica = stats.transform.Find("Tabs/StashTab/Panel/Panel/NoBadgeJamaica").GetComponent<Transform>().gameObject;
        GameObject bronzeJamaica = stats.transform.Find("Tabs/StashTab/Panel/Panel/BronzeJamaica").GetComponent<Transform>().gameObject;
        GameObject silverJamaica = stats.transform.Find("Tabs/StashTab/Panel/Panel/SilverJamaica").GetComponent<Transform>().gameObject;
        GameObject goldJamaica = stats.transform.Find("Tabs/StashTab/Panel/Panel/GoldJamaica").GetComponent<Transform>().gameObject;
        noJamaica.SetActive(false);
        bronzeJamaica.SetActive(false);
        silverJamaica.SetActive(false);
        goldJamaica.SetActive(false);

        GameObject noLove = stats.transform.Find("Tabs/StashTab/Panel/Panel/NoBadgeLove").GetComponent<Transform>().gameObject;
        GameObject bronzeLove = stats.transform.Find("Tabs/StashTab/Panel/Panel/BronzeLove").GetComponent<Transform>().gameObject;
        GameObject silverLove = stats.transform.Find("Tabs/StashTab/Panel/Panel/SilverLove").GetComponent<Transform>().gameObject;
        GameObject goldLove = stats.transform.Find("Tabs/StashTab/Panel/Panel/GoldLove").GetComponent<Transform>().gameObject;
        noLove.SetActive(false);
        bronzeLove.SetActive(false);
        silverLove.SetActive(false);
        goldLove.SetActive(false);


        GameObject noHorror = stats.transform.Find("Tabs/StashTab/Panel/Panel/NoBadgeHorror").GetComponent<Transform>().gameObject;
        GameObject bronzeHorror = stats.transform.Find("Tabs/StashTab/Panel/Panel/BronzeHorror").GetComponent<Transform>().gameObject;
        GameObject silverHorror = stats.transform.Find("Tabs/StashTab/Panel/Panel/SilverHorror").GetComponent<Transform>().gameObject;
        GameObject goldHorror = stats.transform.Find("Tabs/StashTab/Panel/Panel/GoldHorror").GetComponent<Transform>().gameObject;
        noHorror.SetActive(false);
        bronzeHorror.SetActive(false);
        silverHorror.SetActive(false);
        goldHorror.SetActive(false);

        GameObject noGOT = stats.transform.Find("Tabs/StashTab/Panel/Panel/NoBadgeGOT").GetComponent<Transform>().gameObject;
        GameObject bronzeGOT = stats.transform.Find("Tabs/StashTab/Panel/Panel/BronzeGOT").GetComponent<Transform>().gameObject;
        GameObject silverGOT = stats.transform.Find("Tabs/StashTab/Panel/Panel/SilverGOT").GetComponent<Transform>().gameObject;
        GameObject goldGOT = stats.transform.Find("Tabs/StashTab/Panel/Panel/GoldGOT").GetComponent<Transform>().gameObject;
        noGOT.SetActive(false);
        bronzeGOT.SetActive(false);
        silverGOT.SetActive(false);
        goldGOT.SetActive(false);

        Stash_Badge_txt.text = "Earn Exclusive Badges and Swag From Events!";
        // Level 0 shows the empty badge, 1 bronze, 2 silver, and any other value, 3 included,
        // shows gold; the four blocks below use the same mapping.
        if (gameController.gameState.badge420level == 0)
        {

            no420.SetActive(true);
        }
        else if (gameController.gameState.badge420level == 1)
        {
            bronze420.SetActive(true);
        }
        else if (gameController.gameState.badge420level == 2)
        {
            silver420.SetActive(true);
        }
        else
        {
            gold420.SetActive(true);
        }

        if (gameController.gameState.badgeJamaicaLevel == 0)
        {
            noJamaica.SetActive(true);
        }
        else if (gameController.gameState.badgeJamaicaLevel == 1)
        {
            bronzeJamaica.SetActive(true);
        }
        else if (gameController.gameState.badgeJamaicaLevel == 2)
        {
            silverJamaica.SetActive(true);
        }
        else
        {
            goldJamaica.SetActive(true);
        }

        if (gameController.gameState.badgeLoveLevel == 0)
        {
            noLove.SetActive(true);
        }
        else if (gameController.gameState.badgeLoveLevel == 1)
        {
            bronzeLove.SetActive(true);
        }
        else if (gameController.gameState.badgeLoveLevel == 2)
        {
            silverLove.SetActive(true);
        }
        else
        {
            goldLove.SetActive(true);
        }

        if (gameController.gameState.badgeHorrorLevel == 0)
        {
            noHorror.SetActive(true);
        }
        else if (gameController.gameState.badgeHorrorLevel == 1)
        {
            bronzeHorror.SetActive(true);
        }
        else if (gameController.gameState.badgeHorrorLevel == 2)
        {
            silverHorror.SetActive(true);
        }
        else
        {
            goldHorror.SetActive(true);
        }

        if (gameController.gameState.badgeGOSLevel == 0)
        {
            noGOT.SetActive(true);
        }
        else if (gameController.gameState.badgeGOSLevel == 1)
        {
            bronzeGOT.SetActive(true);
        }
        else if (gameController.gameState.badgeGOSLevel == 2)
        {
            silverGOT.SetActive(true);
        }
        else
        {
            goldGOT.SetActive(true);
        }

    }
    /// <summary>
    /// Builds a fixed instant with a -5 hour offset and returns it as a UTC DateTime, so every
    /// countdown compares it with DateTime.UtcNow on the same time base.
    /// </summary>
    private DateTime GetEventStartTime()
    {
        var todayPacific = new DateTimeOffset(2017, 7, 20, 1, 0, 0, new TimeSpan(-5, 0, 0));
        var todayUtc = todayPacific.UtcDateTime;
        return todayUtc;
    }
    /// <summary>
    /// End instant for the same checks, built the same way; OpenEvents, PlayEvent,
    /// OpenNewEventNotification and UpdateText treat the event as running while now is between
    /// start and end.
    /// </summary>
    private DateTime GetEventEndTime()
    {
        var todayPacific = new DateTimeOffset(2017, 8, 12, 1, 0, 0, new TimeSpan(-5, 0, 0));
        var todayUtc = todayPacific.UtcDateTime;
        return todayUtc;
    }
    /// <summary>
    /// Fills the event-coming popup by code: -1 shows a long intro in a smaller font; 4 picks a
    /// not-started, running or after text from the fixed times; any other value shows a
    /// missed-event line.
    /// </summary>
    public void ShowEventComingPopup(int events)
    {
        maskConfirm.SetActive(true);

        eventComingPopup.SetActive(true);

        eventComingPopup.SetActive(true);

        Text sub_text = eventComingPopup.transform.Find("Main/Title").GetComponent<Text>();
        if (events == -1)
        {
            sub_text.fontSize = 44;
            sub_text.text = "It's hot! Get nekkid!\nTry to get the strains to strike a balance.\nUnlocking new levels fills you with mega groovy love, man.";
            return;
        }
        sub_text.fontSize = 55;

        if(events == 4)
        {
            DateTime startTime = GetEventStartTime();
            DateTime nowTime = DateTime.UtcNow;
            TimeSpan timeLeft = startTime.Subtract(nowTime);
            double totalSecondsToStart = timeLeft.TotalSeconds;

            DateTime endTime = GetEventEndTime();
            TimeSpan timeLeft2 = endTime.Subtract(nowTime);
            double totalSecs2 = timeLeft2.TotalSeconds;

            // Cheat mode skips the not-started text; that case then falls through to the running
            // check or the final text.
            if (totalSecondsToStart > 0 && !gameController.cheatMode)
            {
                sub_text.text = "EARN SOME EXCLUSIVE SWAG YO! BE A PART OF THE " + EVENT_NAME +" EVENT IN JULY!";
            }
            else if (totalSecondsToStart <= 0 && totalSecs2 > 0)
            {
                // While the event runs, this popup closes itself and opens the badge progress
                // popup instead.
                CloseEventComing();
                ShowBadgeProgressPopup(true);
            }
            else
            {
                sub_text.text = "STAY TUNED DUDE! IT'S ALMOST TIME TO START TRIPPIN' AGAIN!";
            }
            return;
        }
        // Codes 1, 2 and 3 pick their own event names; 0 and any other value keep the default
        // name.
        string eventname = "FOUR TWENTY";
        if(events == 1)
        {
            eventname = "JAMAICA ME HAZY";
        }else if(events == 2)
        {
            eventname = "SUMMER OF LOVE";
        }else if (events == 3)
        {
            eventname = "OH THE HORROR";
        }
        sub_text.text = "SORRY! YOU MISSED THE " + eventname + " EVENT!";
    }
    /// <summary>
    /// Opens the badge popup for one event: all twenty trophy images are looked up and hidden, then
    /// one image and text are shown for the event's stored level. Codes not matching GOS, HORROR,
    /// FOUR_TWENTY or JAMAICA fall into the final branch for the current event.
    /// </summary>
    public void ShowBadgePopup(int events)
    {
        maskConfirm.SetActive(true);

        Text subText = badgePopup.transform.Find("Container/Subtext").GetComponent<Text>();

        GameObject noTrophy = badgePopup.transform.Find("NoTrophyGOS").GetComponent<Transform>().gameObject;
        GameObject bronzeTrophy = badgePopup.transform.Find("BronzeImgGOS").GetComponent<Transform>().gameObject;
        GameObject silverTrophy = badgePopup.transform.Find("SilverImgGOS").GetComponent<Transform>().gameObject;
        GameObject goldTrophy = badgePopup.transform.Find("GoldImgGOS").GetComponent<Transform>().gameObject;

        GameObject noJamaica = badgePopup.transform.Find("NoTrophyJamaica").GetComponent<Transform>().gameObject;
        GameObject bronzeJamaica = badgePopup.transform.Find("BronzeImgJamaica").GetComponent<Transform>().gameObject;
        GameObject silverJamaica = badgePopup.transform.Find("SilverImgJamaica").GetComponent<Transform>().gameObject;
        GameObject goldJamaica = badgePopup.transform.Find("GoldImgJamaica").GetComponent<Transform>().gameObject;

        GameObject noLove = badgePopup.transform.Find("NoTrophyLove").GetComponent<Transform>().gameObject;
        GameObject bronzeLove = badgePopup.transform.Find("BronzeImgLove").GetComponent<Transform>().gameObject;
        GameObject silverLove = badgePopup.transform.Find("SilverImgLove").GetComponent<Transform>().gameObject;
        GameObject goldLove = badgePopup.transform.Find("GoldImgLove").GetComponent<Transform>().gameObject;

        GameObject noHorror = badgePopup.transform.Find("NoTrophyHorror").GetComponent<Transform>().gameObject;
        GameObject bronzeHorror = badgePopup.transform.Find("BronzeImgHorror").GetComponent<Transform>().gameObject;
        GameObject silverHorror = badgePopup.transform.Find("SilverImgHorror").GetComponent<Transform>().gameObject;
        GameObject goldHorror = badgePopup.transform.Find("GoldImgHorror").GetComponent<Transform>().gameObject;

        GameObject no420 = badgePopup.transform.Find("NoTrophy420").GetComponent<Transform>().gameObject;
        GameObject bronze420 = badgePopup.transform.Find("BronzeImg420").GetComponent<Transform>().gameObject;
        GameObject silver420 = badgePopup.transform.Find("SilverImg420").GetComponent<Transform>().gameObject;
        GameObject gold420 = badgePopup.transform.Find("GoldImg420").GetComponent<Transform>().gameObject;

        // The popup is activated after the lookups; Transform.Find also finds inactive children,
        // so the order does not affect them.
        badgePopup.SetActive(true);
        soundManager.PlayRelease();

        noTrophy.SetActive(false);
        bronzeTrophy.SetActive(false);
        silverTrophy.SetActive(false);
        goldTrophy.SetActive(false);

        noJamaica.SetActive(false);
        bronzeJamaica.SetActive(false);
        silverJamaica.SetActive(false);
        goldJamaica.SetActive(false);

        noLove.SetActive(false);
        bronzeLove.SetActive(false);
        silverLove.SetActive(false);
        goldLove.SetActive(false);

        noHorror.SetActive(false);
        bronzeHorror.SetActive(false);
        silverHorror.SetActive(false);
        goldHorror.SetActive(false);

        no420.SetActive(false);
        bronze420.SetActive(false);
        silver420.SetActive(false);
        gold420.SetActive(false);
        if (events == (int)GameController.SpecialEvents.GOS)
        {
            if (gameController.gameState.badgeGOSLevel == 0)
            {
                // The GOS texts quote the GOS thresholds, so level 0 asks for 3 of each strain,
                // level 1 for 110 and level 2 for 1001.
                subText.text = "Earn the exclusive bronze egg by achieving *"+BADGE_1_THRESHOLD_GOS+" of each strain in the Game of Stoned event!";
                noTrophy.SetActive(true);
            }
            else if (gameController.gameState.badgeGOSLevel == 1)
            {
                subText.text = "You secured a bronze egg!\nWin silver by unlocking:\n\nAll Strains *"+BADGE_2_THRESHOLD_GOS;
                bronzeTrophy.SetActive(true);
                // Reaching a GOS level also refreshes the top bar so its badge icons brighten.
                UpdateTopUI();
            }
            else if (gameController.gameState.badgeGOSLevel == 2)
            {
                subText.text = "Silver dragon egg!\nWin gold by unlocking:\n\nAll Strains *"+BADGE_3_THRESHOLD_GOS;
                silverTrophy.SetActive(true);
                UpdateTopUI();
            }
            else
            {
                subText.text = "The great golden dragon egg!\nYou're total royalty!";
                goldTrophy.SetActive(true);
                UpdateTopUI();
            }
        }
        else if (events==(int)GameController.SpecialEvents.HORROR)
        {
            if (gameController.gameState.badgeHorrorLevel == 0)
            {
                subText.text = "The Oh the Horror event is dead. Stay tuned for more.";
                noHorror.SetActive(true);
            }
            else if (gameController.gameState.badgeHorrorLevel == 1)
            {
                subText.text = "Boo! You've got bronze!";
                bronzeHorror.SetActive(true);
            }
            else if (gameController.gameState.badgeHorrorLevel == 2)
            {
                subText.text = "Silver bullet, killer!";
                silverHorror.SetActive(true);
            }
            else
            {
                subText.text = "The great golden pumpkin!\nYou deserve some rest in peace!";
                goldHorror.SetActive(true);
            }
        }
        else if (events == (int)GameController.SpecialEvents.FOUR_TWENTY)
        {
            if (gameController.gameState.badge420level == 0)
            {
                subText.text = "The four twenty event has smoked! Come back next year!";
                no420.SetActive(true);
            }
            else if (gameController.gameState.badge420level == 1)
            {
                subText.text = "You scored the bronze, man!";
                bronze420.SetActive(true);
            }
            else if (gameController.gameState.badge420level == 2)
            {
                subText.text = "You've got silver, man!";
                silver420.SetActive(true);
            }
            else
            {
                subText.text = "You're golden, man!";
                gold420.SetActive(true);
            }

        }
        else if (events == (int)GameController.SpecialEvents.JAMAICA)
        {
            if (gameController.gameState.badgeJamaicaLevel == 0)
            {
                subText.text = "The Jamaica Me Hazy event is over. Next time, mon!";
                noJamaica.SetActive(true);
            }
            else if (gameController.gameState.badgeJamaicaLevel == 1)
            {
                subText.text = "You got bronze, mon!";
                bronzeJamaica.SetActive(true);
            }
            else if (gameController.gameState.badgeJamaicaLevel == 2)
            {
                subText.text = "You got silver, mon!";
                silverJamaica.SetActive(true);
            }
            else
            {
                subText.text = "You're golden, my mon!";
                goldJamaica.SetActive(true);
            }

        }
        else
        {
            if (gameController.gameState.badgeLoveLevel == 0)
            {
                subText.text = "Earn the exclusive bronze trophy by achieving *"+ BADGE_1_THRESHOLD +" of each strain in the "+ EVENT_NAME + " event!";
                noLove.SetActive(true);
            }
            else if (gameController.gameState.badgeLoveLevel == 1)
            {
                subText.text = "You got bronze, sweetness!\nSexy silver is only "+ BADGE_2_THRESHOLD +" strains away.";
                bronzeLove.SetActive(true);
            }
            else if (gameController.gameState.badgeLoveLevel == 2)
            {
                subText.text = "You got silver, honey pot pie!\nGroovy gold by hitting *" + BADGE_3_THRESHOLD + " of each strain.";
                silverLove.SetActive(true);
            }
            else
            {
                subText.text = "You're golden, sugar lips!";
                goldLove.SetActive(true);
            }

        }


    }
    /// <summary>
    /// Closes the badge popup directly, not through CloseStuff, so popupOpen is left as it was.
    /// </summary>
    public void CloseBadgePopup()
    {
        maskConfirm.SetActive(false);
        badgePopup.SetActive(false);
    }

    /// <summary>
    /// These thresholds appear only in the texts of ShowBadgePopup and ShowBadgeProgressPopup;
    /// changing them changes what the player is told here, nothing more.
    /// </summary>
    int BADGE_1_THRESHOLD = 10;
    int BADGE_2_THRESHOLD = 30;
    int BADGE_3_THRESHOLD = 55;
    int BADGE_1_THRESHOLD_GOS = 3;
    int BADGE_2_THRESHOLD_GOS = 110;
    int BADGE_3_THRESHOLD_GOS = 1001;

    /// <summary>
    /// Lists the three badge tiers with the matching requirement and icon line: gos true gives 3,
    /// 110 and 1001 of every strain, false gives 10, 30 and 55.
    /// </summary>
    public void ShowBadgeProgressPopup(bool gos)
    {
        maskConfirm.SetActive(true);

        Text subText = badgeProgressPopup.transform.Find("Subtext").GetComponent<Text>();
        if (gos)
        {
            subText.text = "Must time travel to the \"game of stoned\" world";
        }
        else
        {
            subText.text = "Can only be earned in the "+ EVENT_NAME + " event";
        }
        badgeProgressPopup.SetActive(true);

        Text bronzeSubText = badgeProgressPopup.transform.Find("ContainerB/Subtext").GetComponent<Text>();
        GameObject bronzeLineGOS = badgeProgressPopup.transform.Find("ContainerB/GOS").GetComponent<Transform>().gameObject;
        GameObject bronzeLineEvent = badgeProgressPopup.transform.Find("ContainerB/Event").GetComponent<Transform>().gameObject;
        bronzeLineGOS.SetActive(gos);
        bronzeLineEvent.SetActive(!gos);
        bronzeSubText.text = "Buy "+(gos ? BADGE_1_THRESHOLD_GOS : BADGE_1_THRESHOLD)+" of every strain";

        Text silverSubText = badgeProgressPopup.transform.Find("ContainerS/Subtext").GetComponent<Text>();
        GameObject silverLineGOS = badgeProgressPopup.transform.Find("ContainerS/GOS").GetComponent<Transform>().gameObject;
        GameObject silverLineEvent = badgeProgressPopup.transform.Find("ContainerS/Event").GetComponent<Transform>().gameObject;
        silverLineGOS.SetActive(gos);
        silverLineEvent.SetActive(!gos);
        silverSubText.text = "Buy " + (gos ? BADGE_2_THRESHOLD_GOS : BADGE_2_THRESHOLD) + " of every strain";

        Text goldSubText = badgeProgressPopup.transform.Find("ContainerG/Subtext").GetComponent<Text>();
        GameObject goldLineGOS = badgeProgressPopup.transform.Find("ContainerG/GOS").GetComponent<Transform>().gameObject;
        GameObject goldLineEvent = badgeProgressPopup.transform.Find("ContainerG/Event").GetComponent<Transform>().gameObject;
        goldLineGOS.SetActive(gos);
        goldLineEvent.SetActive(!gos);
        goldSubText.text = "Buy " + (gos ? BADGE_3_THRESHOLD_GOS : BADGE_3_THRESHOLD) + " of every strain";

        soundManager.PlayRelease();
    }
    /// <summary>
    /// Like the other small popups, this closes without CloseStuff, so popupOpen is not changed.
    /// </summary>
    public void CloseBadgeProgressPopup()
    {
        maskConfirm.SetActive(false);
        badgeProgressPopup.SetActive(false);
    }
    public void CloseEventComing()
    {
        maskConfirm.SetActive(false);
        eventComingPopup.SetActive(false);
    }

    /// <summary>
    /// Each tab method shows one tab, hides the others, hides the landscape goodies tab and sets
    /// the bar title.
    /// </summary>
    public void OpenStatsStatsTab()
    {
        gameController.soundManager.PlayClickSound();
        stashTab.SetActive(false);
        statsTab.SetActive(true);
        socialTab.SetActive(false);
        helpTab.SetActive(false);
        if (GameController.LANDSCAPE)
        {
            landscapeGoodiesTab.SetActive(false);
        }

        Text stat_title = stats.transform.Find("Bar/TopTitle").GetComponent<Text>();
        stat_title.text = "Stats";


    }
    public void OpenStatsSocialTab()
    {
        gameController.soundManager.PlayClickSound();
        stashTab.SetActive(false);
        statsTab.SetActive(false);
        socialTab.SetActive(true);
        helpTab.SetActive(false);
        if (GameController.LANDSCAPE)
        {
            landscapeGoodiesTab.SetActive(false);
        }


        // vertical is fixed at false, so the social panel always shows and the spread layout stays
        // hidden.
        bool vertical = false;
        socialSpread.SetActive(vertical);
        socialPanel.SetActive(!vertical);

        Text social_title = stats.transform.Find("Bar/TopTitle").GetComponent<Text>();
        social_title.text = "Social Media";


    }
    public void OpenStatsHelpTab()
    {
        gameController.soundManager.PlayClickSound();
        stashTab.SetActive(false);
        statsTab.SetActive(false);
        socialTab.SetActive(false);
        helpTab.SetActive(true);
        if (GameController.LANDSCAPE)
        {
            landscapeGoodiesTab.SetActive(false);
        }

        Text help_title = stats.transform.Find("Bar/TopTitle").GetComponent<Text>();
        help_title.text = "Help";

    }
    /// <summary>
    /// Refreshes puff and gem counts and picks the multiplier item for the current mode; returns at
    /// once while the upgrades panel is closed, so it is cheap to call after any purchase.
    /// </summary>
    public void UpdateUpgradesUI()
    {
        if (!upgrades.activeSelf) { return; }

        Text puffAmountText = upgrades.transform.Find("UpgradesPuff/Tab/ActiveTab/PuffAmtUpgrades").GetComponent<Text>();
        puffAmountText.text = "*"+NumberUtils.StripDecimal( NumberUtils.GetNumberString(gameController.gameState.ppp, false, false, NumberUtils.MIL) , gameController.gameState.ppp);
        Text gemAmountText = upgrades.transform.Find("UpgradeGems/Tab/ActiveTab/GemAmtUpgrades").GetComponent<Text>();
        gemAmountText.text = "*" + gameController.gameState.gems;

        // Only one multiplier item shows: GOS in MODE_GOT, event in SPECIAL_EVENT, the plain one
        // when neither is set.
        multiplierUpgradeItem.SetActive(!(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
        multiplierUpgradeItemGOS.SetActive(GameController.MODE_GOT);
        multiplierUpgradeItemEvent.SetActive(GameController.SPECIAL_EVENT);
    }
    /// <summary>
    /// Runs every frame through UpdateText; the early return keeps it cheap while stats are closed.
    /// </summary>
    void UpdateStatsUI()
    {
        if (!stats.activeSelf) { return; }

        Text stats_title = stats.transform.Find("TopBar/Title").GetComponent<Text>();
        Text cashInHandText = stats.transform.Find("Tabs/StatsTab/Panel/Panel/CashHandAmtPanel/TotalTEXT").GetComponent<Text>();
        Text cashInHandTextSuffix = stats.transform.Find("Tabs/StatsTab/Panel/Panel/CashHandAmtPanel/TotalTEXTSuffix").GetComponent<Text>();
        Text cashCurrentRunText = stats.transform.Find("Tabs/StatsTab/Panel/Panel/SessionAmtPanel/TotalTEXT").GetComponent<Text>();
        Text cashCurrentRunTextSuffix = stats.transform.Find("Tabs/StatsTab/Panel/Panel/SessionAmtPanel/TotalTEXTSuffix").GetComponent<Text>();
        Text cashTotalLifetime = stats.transform.Find("Tabs/StatsTab/Panel/Panel/LifetimeAmtPanel/TotalTEXT").GetComponent<Text>();
        Text cashTotalLifetimeSuffix = stats.transform.Find("Tabs/StatsTab/Panel/Panel/LifetimeAmtPanel/TotalTEXTSuffix").GetComponent<Text>();

        double lifetimeEarnings = gameController.gameState.lifetimeEarnings;
        stats_title.text = "Your Stash";
        cashInHandText.text = NumberUtils.GetNumberString(gameController.gameState.totalCash, false, true, NumberUtils.MIL);
        cashInHandTextSuffix.text = NumberUtils.GetNumberString(gameController.gameState.totalCash, true, false, NumberUtils.MIL);
        // Current-run earnings come from the GOS, event or main session counter, matching the
        // active mode.
        cashCurrentRunText.text = NumberUtils.GetNumberString(GameController.MODE_GOT ? gameController.sessionEarningsGOS : (GameController.SPECIAL_EVENT ? gameController.sessionEarningsEvent : gameController.sessionEarnings), false, true, NumberUtils.MIL);
        cashCurrentRunTextSuffix.text = NumberUtils.GetNumberString(GameController.MODE_GOT ? gameController.sessionEarningsGOS : (GameController.SPECIAL_EVENT ? gameController.sessionEarningsEvent : gameController.sessionEarnings), true, false, NumberUtils.MIL);
        cashTotalLifetime.text = NumberUtils.GetNumberString(lifetimeEarnings, false, true, NumberUtils.MIL);
        cashTotalLifetimeSuffix.text = NumberUtils.GetNumberString(lifetimeEarnings, true, false, NumberUtils.MIL);
    }
    public void CloseStats()
    {
        CloseStuff();
    }
    /// <summary>
    /// Opening the trimmers advances the tutorial in the main game only: portrait at
    /// ShowTrimmersMenu, also hiding its arrow, and landscape at ShowTrimmers.
    /// </summary>
    public void OpenManagers()
    {
        if(!GameController.LANDSCAPE && gameController.gameState.tutorialStep == GameController.TutorialStep.ShowTrimmersMenu && !GameController.MODE_GOT && !GameController.SPECIAL_EVENT)
        {
            tutorialArrow5.SetActive(false);
            gameController.NextTutorial();
        }
        if (GameController.LANDSCAPE && gameController.gameState.tutorialStep == GameController.TutorialStep.ShowTrimmers && !GameController.MODE_GOT && !GameController.SPECIAL_EVENT)
        {
            gameController.NextTutorial(false,false);
        }
        OpenStuff(managers,false,false);
        // Clearing the trimmer badge comes after the panel opens, since the player is now looking
        // at the trimmers.
        StopTrimmerBadge();
    }
    public void CloseManager()
    {
        CloseStuff();
    }
    /// <summary>
    /// Shows the unlocked count, e.g. "12 / 40", and opens the list; the first time it opens in the
    /// main game after the intro tutorial it starts the unlock tutorial, and unlockTutorialShown
    /// keeps that to once.
    /// </summary>
    public void OpenUnlocks()
    {
        Text total_text = unlocks.transform.Find("TotalAmount").GetComponent<Text>();
        total_text.text = gameController.numUnlocked + " / " + gameController.unlocksList.Length;
        OpenStuff(unlocks);
        if(!gameController.gameState.unlockTutorialShown && gameController.gameState.tutorialStep == GameController.TutorialStep.Done && !GameController.MODE_GOT && !GameController.SPECIAL_EVENT){
            gameController.gameState.tutorialStep = GameController.TutorialStep.UnlockScreen;
            gameController.gameState.unlockTutorialShown = true;
            OpenTutorial2();
        }

    }
    public void CloseUnlocks()
    {
        CloseStuff();
    }
    /// <summary>
    /// Picks the grid for a strain, with index 10 mapping to panel 0 and any other index to index +
    /// 1, so 0 shows panel 1. The flag is set before OpenStuff so CloseStuff later returns to the
    /// unlocks list.
    /// </summary>
    public void OpenUnlockDetails(int index)
    {
        unlockDetailsPanel = gameController.unlocksPanel[index == 10 ? 0 : index + 1];
        showingModalUnlockDetails = true;
        OpenStuff(unlockDetails);
        unlockDetailsPanel.SetActive(true);
        ScrollRect sr = unlockDetails.GetComponentInChildren<ScrollRect>();
        RectTransform rt = unlockDetailsPanel.GetComponent<RectTransform>();
        sr.content = rt;
        GridLayoutGroup grid = unlockDetailsPanel.GetComponent<GridLayoutGroup>();
        // The grid is turned on only to read its cell size and spacing, the content is sized to
        // fit, and the grid is then turned off again.
        grid.enabled = true;
        if (grid.isActiveAndEnabled)
        {
            // Rows are children / 3 + 1: 7 children give 3 rows, and with a cell height of 300 and
            // spacing of 20 the content height is 3 * 300 + 2 * 20 = 940.
            int rows = (grid.transform.childCount / 3) + 1;
            float yheight = (rows * grid.cellSize.y) + ((rows - 1) * grid.spacing.y);
            rt.localPosition = new Vector3(-590, -1400, 0);
            rt.sizeDelta = new Vector2(0, yheight);
            // A normalized position of 1 scrolls the list to its top.
            sr.verticalNormalizedPosition = 1;
            grid.enabled = false;
        }

        Text total_text = unlockDetails.transform.Find("TotalAmount").GetComponent<Text>();
        total_text.text = gameController.numUnlocked + " / " + gameController.unlocksList.Length;

        UnlockItemDetail[] items = unlockDetailsPanel.GetComponentsInChildren<UnlockItemDetail>(true);
        // The first detail item fills the header, which also selects it; the lookup includes
        // inactive items, and an empty grid would throw here.
        items[0].SetTopHeader();

    }
    /// <summary>
    /// The item last selected in the details header, so the next selection can deselect it.
    /// </summary>
    UnlockItemDetail lastUid;
    /// <summary>
    /// Moves the highlight from the previous item to uid, then shows its title and text; unlocked
    /// items get the unlocked frame, green title and an outline, locked ones the locked frame,
    /// black title and no outline.
    /// </summary>
    public void UpdateUnlockDetailHeader(string title, string subtext, bool unlocked, UnlockItemDetail uid)
    {
        if (lastUid != null)
        {
            lastUid.Select(false);
        }
        lastUid = uid;
        uid.Select(true);

        Image holder = unlockDetails.transform.Find("Holder").GetComponent<Image>();

        Text txt = unlockDetails.transform.Find("SelectedTxt").GetComponent<Text>();
        Text txtsub = unlockDetails.transform.Find("SelectedSubtext").GetComponent<Text>();
        txt.text = title;
        txtsub.text = subtext;

        if (unlocked)
        {
            holder.sprite = gameController.unlockBasicWindow;
            txt.color = new Color(193f / 255, 1, 119f / 255);
            txt.GetComponent<Outline>().effectDistance = new Vector2(2, -3);
        }
        else
        {
            holder.sprite = gameController.lockedBasicWindow;
            txt.color = new Color(0, 0, 0);
            txt.GetComponent<Outline>().effectDistance = new Vector2(0, 0);
        }
    }
    public void CloseUnlockDetails()
    {
        CloseStuff();
    }
    /// <summary>
    /// Hides every panel, closes whatever was current, and opens the welcome-back screen with the
    /// offline earnings and time away.
    /// </summary>
    public void OpenWelcomeBack(double timePassed, double earnedWhileOffline)
    {
        SetEverythingActive(false);
        CloseStuff();
        OpenStuff(welcomeback,false,false);

        // GameObject.Find only finds active objects, so these lookups must come after OpenStuff
        // has activated the welcome-back screen.
        Text welcome_back_total = GameObject.Find("Canvas/Panels/WelcomeBack/BigPuff/AmtPanel/TotalWelcome").GetComponent<Text>();
        Text welcome_back_suffix = GameObject.Find("Canvas/Panels/WelcomeBack/BigPuff/TotalWelcomeSuffix").GetComponent<Text>();
        Text welcome_back_time = GameObject.Find("Canvas/Panels/WelcomeBack/TimeAway").GetComponent<Text>();
        GameObject highLogo = welcomeback.transform.Find("HighLogo").GetComponent<Transform>().gameObject;
        GameObject mainLogo = welcomeback.transform.Find("Logo").GetComponent<Transform>().gameObject;
        GameObject gotLogo = welcomeback.transform.Find("GOTLogo").GetComponent<Transform>().gameObject;

        highLogo.SetActive(false);
        mainLogo.SetActive(true);
        // The main logo always shows; the GOS logo is added only in MODE_GOT.
        gotLogo.SetActive(GameController.MODE_GOT);

        welcome_back_total.text = NumberUtils.GetNumberString(earnedWhileOffline, false, true, NumberUtils.MIL);
        welcome_back_suffix.text = NumberUtils.GetNumberString(earnedWhileOffline, true, false, NumberUtils.MIL);
        Debug.Log("timePassed" + timePassed);
        welcome_back_time.text = NumberUtils.TimeFormat(timePassed, true);
    }
    public void CloseWelcomeBack()
    {
        CloseStuff();
    }
    /// <summary>
    /// Shows a pop-up toast for a business with its sprite. If one is already visible, its open and
    /// close animations are stopped so the new one restarts from scale 0.
    /// </summary>
    public void OpenNotification(string title, string subtitle, int bizIndex)
    {
        if (notification.activeSelf)
        {
            // These coroutines are started by name, so they can be stopped by name here.
            StopCoroutine("NotifyAnimation");
            StopCoroutine("NotifyAnimationClose");
        }
        soundManager.PlayPurchase();
        notification.SetActive(true);
        Text ntitle = notification.transform.Find("Title").GetComponent<Text>();
        Text nsubtitle = notification.transform.Find("Subtitle").GetComponent<Text>();
        Image nimg = notification.transform.Find("ItemImg").GetComponentInChildren<Image>();
        ntitle.text = title;
        nsubtitle.text = subtitle;
        notification.transform.localScale = new Vector3(0, 0, 1);
        nimg.sprite = gameController.getSpriteForBusinessIndex(bizIndex, false);

        StartCoroutine("NotifyAnimation");
    }
    /// <summary>
    /// Set when the player closes the toast by hand, so NotifyAnimation does not start a second
    /// close after its wait.
    /// </summary>
    bool notificationClosedEarly = false;
    /// <summary>
    /// Pops the toast to 1.1 over 0.4 s, settles to 1 over 0.1 s, holds it, then closes it unless
    /// it was closed early.
    /// </summary>
    IEnumerator NotifyAnimation()
    {
        // Reset at the start of every toast so an early close from an earlier toast does not
        // cancel this one's auto-close.
        notificationClosedEarly = false;
        Vector3 destinationScale = new Vector3(1.1f, 1.1f, 1f);
        Vector3 destinationScale2 = new Vector3(1f, 1f, 1f);

        float currentTime = 0.0f;
        float totalTime = .4f;
        do
        {
            notification.transform.localScale = Vector3.Lerp(new Vector3(0, 0, 1), destinationScale, currentTime / totalTime);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= totalTime);
        currentTime = 0.0f;
        do
        {
            notification.transform.localScale = Vector3.Lerp(destinationScale, destinationScale2, currentTime / .1f);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= .1f);

        yield return new WaitForSeconds(4);
        if (!notificationClosedEarly)
        {
            StartCoroutine("NotifyAnimationClose");
        }
    }
    public void CloseNotificationEarly()
    {
        notificationClosedEarly = true;
        StartCoroutine("NotifyAnimationClose");
    }
    /// <summary>
    /// Shrinks by 20% toward zero each frame for 0.2 s and then hides the toast; at 60 fps that is
    /// about 12 frames, leaving 0.8^12, about 7% of the size, when it is hidden.
    /// </summary>
    IEnumerator NotifyAnimationClose()
    {
        float currentTime = 0.0f;
        do
        {
            notification.transform.localScale = Vector3.Lerp(notification.transform.localScale, new Vector3(0, 0, 1), .2f);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= .2f);
        notification.SetActive(false);
    }

    /// <summary>
    /// Shows the new-event toast only in the main game, past the WaitingForCash tutorial step, and
    /// only while now is between the event start and end.
    /// </summary>
    public void OpenNewEventNotification()
    {
        if ((int)gameController.gameState.tutorialStep <= (int)GameController.TutorialStep.WaitingForCash || GameController.MODE_GOT || GameController.SPECIAL_EVENT) { return; }

        DateTime startTime = GetEventStartTime();
        DateTime endTime = GetEventEndTime();
        DateTime nowTime = DateTime.UtcNow;
        TimeSpan timeLeft = startTime.Subtract(nowTime);
        TimeSpan timeTillEnd = endTime.Subtract(nowTime);
        double totalSecondsToStart = timeLeft.TotalSeconds;
        double totalSecondsToEnd = timeTillEnd.TotalSeconds;
        if (totalSecondsToStart > 0 || totalSecondsToEnd <= 0)
        {
            return;
        }
        newEventNotif.SetActive(true);
        StartCoroutine("NotifyEventAnimation");
    }
    /// <summary>
    /// gameController.eventNotificationShown is set only after the pop-in finishes.
    /// </summary>
    IEnumerator NotifyEventAnimation()
    {
        Vector3 destinationScale = new Vector3(1.1f, 1.1f, 1f);
        Vector3 destinationScale2 = new Vector3(1f, 1f, 1f);

        float currentTime = 0.0f;
        float totalTime = .4f;
        do
        {
            newEventNotif.transform.localScale = Vector3.Lerp(new Vector3(0, 0, 1), destinationScale, currentTime / totalTime);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= totalTime);
        currentTime = 0.0f;
        do
        {
            newEventNotif.transform.localScale = Vector3.Lerp(destinationScale, destinationScale2, currentTime / .1f);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= .1f);


        gameController.eventNotificationShown = true;
    }
    public void CloseEventNotification()
    {
        StartCoroutine("NotifyEventAnimationClose");
    }
    /// <summary>
    /// Same 20%-per-frame shrink as NotifyAnimationClose, then hides the toast.
    /// </summary>
    IEnumerator NotifyEventAnimationClose()
    {
        float currentTime = 0.0f;
        do
        {
            newEventNotif.transform.localScale = Vector3.Lerp(newEventNotif.transform.localScale, new Vector3(0, 0, 1), .2f);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= .2f);
        newEventNotif.SetActive(false);
    }

    /// <summary>
    /// Shows the guano effect with the sprite of the business that received it and starts its
    /// animation from scale 0.
    /// </summary>
    public void ShowGuanoEffect(int bizIndex)
    {
        guanoEffect.SetActive(true);
        Image nimg = guanoEffect.transform.Find("ItemImg").GetComponentInChildren<Image>();
        nimg.sprite = gameController.getSpriteForBusinessIndex(bizIndex, false);
        guanoEffect.transform.localScale = new Vector3(0.0f, 0.0f, 1);
        StartCoroutine("GuanoEffectAnimation");
    }

    /// <summary>
    /// Pops to 2.1 over 0.6 s and settles to 2 over 0.1 s, spins the rays for 4 s, then shrinks and
    /// hides the effect.
    /// </summary>
    IEnumerator GuanoEffectAnimation()
    {
        Vector3 destinationScale = new Vector3(2.1f, 2.1f, 2f);
        Vector3 destinationScale2 = new Vector3(2f, 2f, 1f);

        float currentTime = 0.0f;
        float totalTime = .6f;
        do
        {
            guanoEffect.transform.localScale = Vector3.Lerp(new Vector3(0, 0, 1), destinationScale, currentTime / totalTime);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= totalTime);
        currentTime = 0.0f;
        do
        {
            guanoEffect.transform.localScale = Vector3.Lerp(destinationScale, destinationScale2, currentTime / .1f);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= .1f);

        Transform rays = guanoEffect.transform.Find("Rays").GetComponent<Transform>();
        currentTime = 0f;
        do
        {
            // Turns 5 degrees per frame rather than per second, so the total spin depends on frame
            // rate: about 240 frames and 1200 degrees at 60 fps.
            rays.Rotate(Vector3.forward * -5);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= 4);

        currentTime = 0.0f;
        do
        {
            guanoEffect.transform.localScale = Vector3.Lerp(guanoEffect.transform.localScale, new Vector3(0, 0, 1), .2f);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= .2f);
        guanoEffect.SetActive(false);

    }
    /// <summary>
    /// The second video and shop buttons are checked with Unity's object truth test, so unassigned
    /// fields are skipped.
    /// </summary>
    public void ShowAllButtons(bool show)
    {
        AmountButton.SetActive(show);
        VideoButton.SetActive(show);
        ShopButton.SetActive(show);
        if (VideoButton2)
        {
            VideoButton2.SetActive(show);
        }
        if (ShopButton2)
        {
            ShopButton2.SetActive(show);
        }
    }
    public void ShowEventButtons(bool show)
    {
        eventButton1.SetActive(show);
        eventButton2.SetActive(show);
    }
    /// <summary>
    /// True once the tutorial has reached Done.
    /// </summary>
    public bool CheckTutorial()
    {
        return gameController.gameState.tutorialStep == GameController.TutorialStep.Done;
    }
    /// <summary>
    /// Hides all tutorial arrows, reports the step, sets the bubble text, position and arrow for
    /// the current step, then pops the bubble in. Steps not listed leave the text empty.
    /// </summary>
    public void OpenTutorial()
    {
        tutorial.SetActive(true);
        Text tute_Txt = tutorial.transform.Find("Main/Title").GetComponent<Text>();

        Transform tutePos = tutorial.transform.Find("Main").GetComponent<Transform>();
        Transform tutePosArrow4 = tutorial.transform.Find("Arrow4").GetComponent<Transform>();
        tutorialArrow1.gameObject.SetActive(false);
        tutorialArrow2.gameObject.SetActive(false);
        tutorialArrow3.gameObject.SetActive(false);
        tutePosArrow4.gameObject.SetActive(false);
        tutorialArrow5.gameObject.SetActive(false);


        Transform pos1 = tutorial.transform.Find("Pos1").GetComponent<Transform>();
        Transform pos2 = tutorial.transform.Find("Pos2").GetComponent<Transform>();
        Transform pos3 = tutorial.transform.Find("Pos3").GetComponent<Transform>();



        gameController.platformUtils.SendTutorialEvent(gameController.gameState.tutorialStep.ToString(),(int) gameController.gameState.tutorialStep);
        string message = string.Empty;

        switch (gameController.gameState.tutorialStep)
        {
            case GameController.TutorialStep.ClickHomeGrown:
                tutorialPos = tutePos.localPosition;
                message = "Tap the Home Grown strain to trim your plant and make cash.";

                StartCoroutine(AnimateArrow(tutorialArrow1.gameObject,true));
                break;
            case GameController.TutorialStep.BuyAnotherHomeGrown:
                message = "You now have enough money to buy another Home Grown plant! Tap here!";
                StartCoroutine(AnimateArrow(tutorialArrow2.gameObject,true));

                ShowAllButtons(true);
                break;
            case GameController.TutorialStep.KeepClicking:
                string click = "tapping!";
                message = "Don’t forget to continue " + click;
                StartCoroutine(AnimateArrow(tutorialArrow1.gameObject,true));
                break;
            case GameController.TutorialStep.KeepClicking2:
                // This step hides the bubble while the arrow keeps running; BuyNextStrain shows it
                // again.
                tutePos.gameObject.SetActive(false);
                break;
            case GameController.TutorialStep.BuyNextStrain:
                tutePos.gameObject.SetActive(true);
                tutePos.localPosition = pos2.localPosition;
                message = "Let's expand your business. Buy this Maui Waui strain!";
                // Adds 70 cash when the player has less than 70, so a balance of 20 becomes 90 and
                // this step can always be completed.
                if (gameController.gameState.totalCash < 70)
                {
                    gameController.UpdateCash(70);
                }

                // The buy amount is reset to 1 and its label refreshed before the player is
                // pointed at the next strain.
                gameController.gameState.amountMultiplier = 1;
                gameController.updateAmountMultiplierLabel();

                StartCoroutine(AnimateArrow(tutorialArrow3.gameObject,true));
                break;
            case GameController.TutorialStep.WaitingForCash:
                message = "Tap, buy, and earn!";
                tutePos.gameObject.SetActive(false);
                break;
            case GameController.TutorialStep.ShowTrimmers:
                string trimm = "tapping";
                message = "Getting sick of " + trimm + "? Hire a trimmer and they’ll do that!";
                // The trimmer arrow moves up and down rather than sideways, because false is
                // passed for rightleft.
                StartCoroutine(AnimateArrow(tutePosArrow4.gameObject,false));
                tutePos.gameObject.SetActive(true);
                tutePos.localPosition = pos3.localPosition;
                break;
            case GameController.TutorialStep.ShowTrimmersMenu:
                if (!GameController.LANDSCAPE)
                {
                    StartCoroutine(AnimateArrow(tutorialArrow5.gameObject, true));
                }
                tutePos.gameObject.SetActive(false);
                break;
        }
        tute_Txt.text = message;
        tutorial.transform.localScale = new Vector3(0, 0, 1);
        StartCoroutine(TutorialAnimation(tutorial));
    }
    /// <summary>
    /// True once a tutorial bubble has finished opening; AnimateArrow waits for it and runs only
    /// while it stays true, and DismissTute2 ignores taps while it is false.
    /// </summary>
    bool tutorialUp = false;
    /// <summary>
    /// Handles a tap on the second tutorial bubble. Last steps of a chain set the tutorial to Done;
    /// other steps store the next step in openStepAfterClose and ask for the quick shrink, and
    /// TutorialAnimationClose then opens that next step.
    /// </summary>
    public void DismissTute2()
    {
        // Clearing the flag at once means a second tap during the close animation does nothing.
        if (!tutorialUp) { return; }
        tutorialUp = false;
        bool immediately = false;
        switch (gameController.gameState.tutorialStep)
        {
            case GameController.TutorialStep.UnlockScreen:
                gameController.gameState.tutorialStep = GameController.TutorialStep.Done;
                break;
            case GameController.TutorialStep.UpInSmokeScreen:
                openStepAfterClose = GameController.TutorialStep.UpInSmokeScreen2;
                immediately = true;
                break;
            case GameController.TutorialStep.UpInSmokeScreen2:
                openStepAfterClose = GameController.TutorialStep.UpInSmokeScreen3;
                immediately = true;
                break;
            case GameController.TutorialStep.UpInSmokeScreen3:
                gameController.gameState.tutorialStep = GameController.TutorialStep.Done;
                break;

            case GameController.TutorialStep.CashToGold:
                openStepAfterClose = GameController.TutorialStep.CashToGold2;
                immediately = true;
                break;
            case GameController.TutorialStep.CashToGold2:
                openStepAfterClose = GameController.TutorialStep.CashToGold3;
                immediately =true;
                break;
            case GameController.TutorialStep.CashToGold3:
                gameController.gameState.tutorialStep = GameController.TutorialStep.Done;
                break;
            case GameController.TutorialStep.Guano:
                openStepAfterClose = GameController.TutorialStep.Guano2;
                immediately = true;
                break;
            case GameController.TutorialStep.Guano2:
                gameController.gameState.tutorialStep = GameController.TutorialStep.Done;
                break;
        }

        StartCoroutine(TutorialAnimationClose(tutorial2, immediately));
    }
    /// <summary>
    /// The running pop-in for tutorial2, kept so a new bubble can stop it before starting its own.
    /// </summary>
    IEnumerator tuteAnimation;
    /// <summary>
    /// Shows the second tutorial bubble with the text for the current step; the first step of each
    /// chain also moves the bubble in portrait, and the steps after it keep that position.
    /// </summary>
    public void OpenTutorial2()
    {
        tutorial2.SetActive(true);
        Text tute_Txt = tutorial2.transform.Find("Main/Title").GetComponent<Text>();
        Transform tutePos = tutorial2.transform.Find("Main").GetComponent<Transform>();

        string message = string.Empty;

        gameController.platformUtils.SendTutorialEvent(gameController.gameState.tutorialStep.ToString(), (int)gameController.gameState.tutorialStep);
        switch (gameController.gameState.tutorialStep)
        {
            case GameController.TutorialStep.UnlockScreen:
                message = "Hit these quotas to unlock special bonuses for all your strains!";
                if (!GameController.LANDSCAPE)
                {
                    tutePos.localPosition = new Vector3(164, -415, 0);
                }
                break;
            case GameController.TutorialStep.UpInSmokeScreen:
                message = "Puff Puff give you huge bonuses by multiplying your profits.";
                if (!GameController.LANDSCAPE)
                {
                    tutePos.localPosition = new Vector3(164, -415, 0);
                }
                break;
            case GameController.TutorialStep.UpInSmokeScreen2:
                message = "To collect your Puff Puff you must reset all strains to 0, or spend some Gems.";
                break;
            case GameController.TutorialStep.UpInSmokeScreen3:
                message = "Should you do this? Yes! You will earn everything much faster than before.";
                break;
            case GameController.TutorialStep.CashToGold:
                message = "Go for the Gold!! When piles of cash just won't do!";
                if (!GameController.LANDSCAPE)
                {
                    tutePos.localPosition = new Vector3(164, -415, 0);
                }
                break;
            case GameController.TutorialStep.CashToGold2:
                message = "Exchange tons of your cash for these awesome Gold Bars!";
                break;
            case GameController.TutorialStep.CashToGold3:
                message = "Gold can be used to purchase Guano for major profit boosts!";
                break;
            case GameController.TutorialStep.Guano:
                message = "This is where you buy Guano! Trust me you want Guano!!";
                if (!GameController.LANDSCAPE)
                {
                    tutePos.localPosition = new Vector3(164, -415, 0);
                }
                break;
            case GameController.TutorialStep.Guano2:
                message = "One Guano boosts any strain by 777% permanently!";
                break;
        }

        tute_Txt.text = message;

        // Stops a pop-in still running from the previous bubble, so two coroutines do not scale
        // the same object.
        if(tuteAnimation!=null){ StopCoroutine(tuteAnimation); }
        tutorial2.transform.localScale = new Vector3(0, 0, 1);
        tuteAnimation = TutorialAnimation(tutorial2);
        StartCoroutine(tuteAnimation);
    }

    
    /// <summary>
    /// Pops a tutorial bubble in, to 1.2 and then 1, or 0.7 and then 0.5 in landscape, then marks
    /// the tutorial as up.
    /// </summary>
    IEnumerator TutorialAnimation(GameObject tute)
    {
        Vector3 destinationScale2 = new Vector3(1f, 1f, 1f);
        if (GameController.LANDSCAPE)
        {
            destinationScale2 = new Vector3(.5f, .5f, 1f);
        }

        bool animate = true;
        // Follow-up steps of a chain skip the pop, so the next bubble replaces the last one at
        // full size without popping again.
        if (gameController.gameState.tutorialStep == GameController.TutorialStep.Guano2 || gameController.gameState.tutorialStep == GameController.TutorialStep.UpInSmokeScreen2 || gameController.gameState.tutorialStep == GameController.TutorialStep.UpInSmokeScreen3 || gameController.gameState.tutorialStep == GameController.TutorialStep.CashToGold2 || gameController.gameState.tutorialStep == GameController.TutorialStep.CashToGold3)
        {
            animate = false;
        }
        if (animate)
        {
            Vector3 destinationScale = new Vector3(1.2f, 1.2f, 1f);
            if (GameController.LANDSCAPE)
            {
                destinationScale = new Vector3(.7f, .7f, 1f);
            }


            float currentTime = 0.0f;
            float totalTime = .3f;
            do
            {
                tute.transform.localScale = Vector3.Lerp(new Vector3(0, 0, 1), destinationScale, currentTime / totalTime);
                currentTime += Time.deltaTime;
                yield return null;
            } while (currentTime <= totalTime);
            currentTime = 0.0f;
            do
            {
                tute.transform.localScale = Vector3.Lerp(destinationScale, destinationScale2, currentTime / .05f);
                currentTime += Time.deltaTime;
                yield return null;
            } while (currentTime <= .05f);
        }
        tute.transform.localScale = destinationScale2;

        tutorialUp = true;

        // The very first tutorial step also tells the controller that the first tutorial is now
        // visible.
        if (gameController.gameState.tutorialStep == GameController.TutorialStep.ClickHomeGrown)
        {
            gameController.FirstTutorialAppears();
        }

    }

    /// <summary>
    /// Waits until the bubble is up, then moves the arrow 60 units left, or up when rightleft is
    /// false, over 0.8 s and back over 0.6 s, repeating.
    /// </summary>
    IEnumerator AnimateArrow(GameObject arrowG, bool rightleft)
    {
        while (!tutorialUp)
        {
            yield return null;
        }
        arrowG.SetActive(true);
        Transform arrow = arrowG.transform;
        Vector3 origPos = arrow.localPosition;
        Vector3 destPos = arrow.localPosition;
        if (rightleft)
        {
            destPos.x = destPos.x - 60;
        }
        else
        {
            destPos.y = destPos.y + 60;
        }
        // The flag is checked only between cycles, so once the tutorial closes the arrow finishes
        // its current cycle and stops at its start position.
        while (tutorialUp)
        {
            float currentTime = 0.0f;
            do
            {
                arrowG.transform.localPosition = Vector3.Lerp(origPos, destPos, currentTime / .8f);
                currentTime += Time.deltaTime;
                yield return null;
            } while (currentTime <= .8f);
            arrowG.transform.localPosition = destPos;
            currentTime = 0.0f;
            do
            {
                arrowG.transform.localPosition = Vector3.Lerp(destPos, origPos, currentTime / .6f);
                currentTime += Time.deltaTime;
                yield return null;
            } while (currentTime <= .6f);
            arrowG.transform.localPosition = origPos;
        }


    }
    
    /// <summary>
    /// Hides both tutorial bubbles at once; clearing tutorialUp also ends any arrow loop.
    /// </summary>
    public void CloseTutorial()
    {
        tutorialUp = false;
        tutorial.SetActive(false);
        tutorial2.SetActive(false);
    }
    /// <summary>
    /// With immediately true the bubble first shrinks by 10% per frame for 0.1 s; with false it is
    /// hidden at once. It then opens the pending next step, if any.
    /// </summary>
    IEnumerator TutorialAnimationClose(GameObject tute,bool immediately)
    {
        if (immediately)
        {
            float currentTime = 0.0f;
            do
            {
                tute.transform.localScale = Vector3.Lerp(tute.transform.localScale, new Vector3(0, 0, 1), .1f);
                currentTime += Time.deltaTime;
                yield return null;
            } while (currentTime <= .1f);
        }
        tute.SetActive(false);

        // Done means no next step is pending; it is reset before OpenTutorial2 so the chain
        // advances once per dismiss.
        if (openStepAfterClose != GameController.TutorialStep.Done)
        {
            gameController.gameState.tutorialStep = openStepAfterClose;
            openStepAfterClose = GameController.TutorialStep.Done;
            OpenTutorial2();
        }
    }
    /// <summary>
    /// Next chained tutorial step to open after a bubble closes; Done when none is pending.
    /// </summary>
    GameController.TutorialStep openStepAfterClose = GameController.TutorialStep.Done;
    /// <summary>
    /// Toggles the main shop. UpdateGemPrices must run after OpenStuff because it only refreshes
    /// panels that are active; the gold and guano buttons are hidden during special events.
    /// </summary>
    public void OpenCloseShop()
    {
        CloseOtherWindows(shop);
        bool isActive = shop.activeSelf ? false : true;
        if (isActive)
        {
            OpenStuff(shop);

            UpdateGemPrices();
            goldShopButton.SetActive(!GameController.SPECIAL_EVENT);
            guanoShopButton.SetActive(!GameController.SPECIAL_EVENT);

        }
        else
        {
            CloseStuff();
        }
    }
    public GameObject goldShopButton;
    public GameObject guanoShopButton;
    /// <summary>
    /// Price ladder for one trade: entry i is the cash cost of the (i + 1)-th gold bar added to the
    /// trade.
    /// </summary>
    private double[] cashToTrade = new double[100];
    /// <summary>
    /// Last ladder entry included in the trade; goldForCash is always this plus one.
    /// </summary>
    private int cashToTradeIndex;
    private int goldForCash = 1;
    /// <summary>
    /// Opens the cash-to-gold trade, refused during special events. fromhud false means it came
    /// from the main shop, which is closed and marked to come back; fromhud true closes whatever
    /// popup is current.
    /// </summary>
    public void OpenCloseShopGold(bool fromhud = false)
    {
        if (GameController.SPECIAL_EVENT)
        {
            ShowConfirmSmall("Whoah!", "This is a special event.\nTrade Gold from your shack.", DoNothing,false);
            return;
        }
        bool isActive = shopGold.activeSelf ? false : true;
        if (isActive)
        {
            if (!fromhud)
            {
                OpenCloseShop();
                showingModalShop = true;
            }
            else
            {
                showingModalShop = false;
                CloseStuff();
            }

            UpdateGemPrices();
            // The first bar costs 10^33, multiplied by 999 (809 in MODE_GOT) once per bar already
            // bought; after 2 bars in the main game it is 10^33 * 999^2, about 9.98e38.
            double exPrice = Math.Pow(10, 33);
            for (int i = 0; i < cashToTrade.Length; i++)
            {
                cashToTrade[i] = 0;
            }
            cashToTradeIndex = 0;
            double goldPurchased = gameController.gameState.goldPurchased;
            if (GameController.MODE_GOT)
            {
                goldPurchased = gameController.gameState.goldPurchased420;
            }
            
            for (int i = 0; i < goldPurchased; i++)
            {
                // The limit is checked before each multiply; once the price passes 10^303 the shop
                // closes and a maxed-out message shows instead.
                if(exPrice> Math.Pow(10, 303)){
                    CloseStuff();
                    ShowConfirmSmall("Hey man!", "You're maxed out on gold!", CloseStuff, false);
                    return;
                }
                if (GameController.MODE_GOT)
                {
                    exPrice = exPrice *809;    
                }
                else
                {
                    exPrice = exPrice * 999;
                }
            }
            cashToTrade[0] = exPrice;
            // Each entry is the previous one times the same factor: 1e33, 9.99e35, about 9.98e38
            // and so on; entries past the double range become infinity, and IncrementGold's 10^303
            // limit stops the player before reaching them.
            for (int i = 1; i < cashToTrade.Length; i++)
            {
                if (GameController.MODE_GOT)
                {
                    cashToTrade[i] = cashToTrade[i - 1] * 809;    
                }
                else
                {
                    cashToTrade[i] = cashToTrade[i - 1] * 999;
                }
            }
            goldForCash = 1;
            OpenStuff(shopGold,false,true);

            UpdateGoldDisplay();
            Button minusBtn = shopGold.transform.Find("GoldArea/MinusBtn").GetComponent<Button>();
            // The minus button starts disabled because the trade starts at one bar.
            minusBtn.enabled = false;

            // The gold tutorial opens the first time this shop is seen in the main game after the
            // intro tutorial.
            if (!gameController.gameState.goldTutorialShown && gameController.gameState.tutorialStep == GameController.TutorialStep.Done && !GameController.MODE_GOT)
            {
                gameController.gameState.tutorialStep = GameController.TutorialStep.CashToGold;
                gameController.gameState.goldTutorialShown = true;
                OpenTutorial2();
            }
        }
        else
        {
            CloseStuff();
        }

    }

    /// <summary>
    /// Sums the ladder from entry 0 to cashToTradeIndex inclusive; with index 1 that is 1e33 +
    /// 9.99e35, about 1.0e36.
    /// </summary>
    private double TotalCashToTrade()
    {
        double total = 0;
        for (int i = 0; i <= cashToTradeIndex; i++)
        {
            total += cashToTrade[i];
        }
        return total;
    }
    /// <summary>
    /// Affordability is checked again at tap time, since cash changes every frame. On success cash
    /// is taken, gold added, both saves run, the popup closes and the gold score is reported;
    /// otherwise a small message shows.
    /// </summary>
    public void TradeGold()
    {
        bool canAfford = (TotalCashToTrade() <= gameController.gameState.totalCash);
        if (canAfford)
        {
            gameController.UpdateCash(-TotalCashToTrade());
            gameController.UpdateGold(goldForCash);
            gameController.platformUtils.SavePPI();
            gameController.SaveState(true);
            CloseStuff();
            gameController.platformUtils.ReportScore(GameController.LeaderBoardType.GOLD);
        }
        else
        {
            ShowConfirmSmall("Hey man!", "You don't have enough cash to make that deal!", CloseStuff, false);
        }

    }
    /// <summary>
    /// Refreshes the multiplier item, bling item and every gem item text in whichever of the shop
    /// and upgrade gem panels are active; the bling item is hidden once the suit is owned, and the
    /// lookup includes inactive items.
    /// </summary>
    void UpdateGemPrices()
    {
        if (shop.activeSelf)
        {
            multiplierShopItem.SetActive(!(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
            multiplierShopItemGOS.SetActive(GameController.MODE_GOT);
            multiplierShopItemEvent.SetActive(GameController.SPECIAL_EVENT);

            blingUpgradeItemShop.gameObject.SetActive(!gameController.gameState.weedSuit);
            UpgradeGemItem[] gitems = shop.GetComponentsInChildren<UpgradeGemItem>(true);
            foreach (UpgradeGemItem gi in gitems)
            {
                gi.SetTexts();
            }
            Text multi = shop.transform.Find("TotalTxtAmt").GetComponent<Text>();
            // Shows the current profit multiplier, e.g. "*6".
            multi.text = "*" + gameController.gameState.profitMultiplier;
        }
        if (upgradeGemPanel.activeSelf)
        {
            multiplierUpgradeItem.SetActive(!(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
            multiplierUpgradeItemGOS.SetActive(GameController.MODE_GOT);
            multiplierUpgradeItemEvent.SetActive(GameController.SPECIAL_EVENT);

            UpgradeGemItem[] gitems = upgradeGemPanel.GetComponentsInChildren<UpgradeGemItem>(true);
            foreach (UpgradeGemItem gi in gitems)
            {
                gi.SetTexts();
            }
        }
    }

    /// <summary>
    /// Adds one bar to the trade unless the running total already passes 10^303, in which case the
    /// plus button is disabled instead; adding a bar also enables the minus button.
    /// </summary>
    public void IncrementGold()
    {
        if (TotalCashToTrade() > System.Math.Pow(10, 303) || (cashToTradeIndex >= cashToTrade.Length))
        {
            Button plusBtn = shopGold.transform.Find("GoldArea/PlusBtn").GetComponent<Button>();
            plusBtn.enabled = false;
            return;
        }
        cashToTradeIndex++;
        goldForCash++;
        Button minusBtn = shopGold.transform.Find("GoldArea/MinusBtn").GetComponent<Button>();
        minusBtn.enabled = true;
        UpdateGoldDisplay();


    }
    /// <summary>
    /// Removes one bar unless the trade is already at one bar, where the minus button is disabled;
    /// removing a bar also enables the plus button.
    /// </summary>
    public void DecrementGold()
    {
        if (cashToTradeIndex <= 0)
        {
            Button minusBtn = shopGold.transform.Find("GoldArea/MinusBtn").GetComponent<Button>();
            minusBtn.enabled = false;
            return;
        }
        cashToTradeIndex--;
        goldForCash--;
        Button plusBtn = shopGold.transform.Find("GoldArea/PlusBtn").GetComponent<Button>();
        plusBtn.enabled = true;
        UpdateGoldDisplay();
    }
    /// <summary>
    /// Shows the trade's cash total and bar count, green when the player can afford it and red when
    /// not.
    /// </summary>
    private void UpdateGoldDisplay()
    {
        
        Text cashAmountText = shopGold.transform.Find("CashArea/TotalCash").GetComponent<Text>();
        Text goldAmountText = shopGold.transform.Find("GoldArea/TotalGold").GetComponent<Text>();
        cashAmountText.text = NumberUtils.GetNumberString(TotalCashToTrade(), false, false, NumberUtils.MIL);
        goldAmountText.text = string.Empty + goldForCash;

        bool canAfford = (TotalCashToTrade() <= gameController.gameState.totalCash);
        if (canAfford)
        {
            cashAmountText.color = new Color(193f / 255, 1, 119f / 255);
        }
        else
        {
            cashAmountText.color = new Color(255f / 255, 119f / 255, 119f / 255);
        }

        Button buyTrade = shopGold.transform.Find("TradeBtn").GetComponent<Button>();
        Image imgBorder = shopGold.transform.Find("TradeBtn").GetComponent<Image>();

    }


    /// <summary>
    /// Opens the guano shop, refused during special events. From the HUD with guano already owned
    /// it shows the guano buttons instead; from the HUD with none it opens over the current popup
    /// without closing it.
    /// </summary>
    public void OpenCloseShopGuano(bool fromhud = false)
    {
        if (GameController.SPECIAL_EVENT)
        {
            ShowConfirmSmall("Whoah!", "This is a special event.\nBuy Guano from your shack.", DoNothing, false);
            return;
        }
        bool isActive = shopGuano.activeSelf ? false : true;
        if (isActive)
        {
            if (!fromhud)
            {
                OpenCloseShop();
                showingModalShop = true;
            }
            else if(gameController.gameState.guano > 0)
            {
                gameController.ShowGuanoButtons(true);
                return;
            }
            OpenStuff(shopGuano, false, true);
            // The guano tutorial opens the first time this shop is seen in the main game after the
            // intro tutorial.
            if(!gameController.gameState.guanoTutorialShown && gameController.gameState.tutorialStep == GameController.TutorialStep.Done && !GameController.MODE_GOT && !GameController.SPECIAL_EVENT){
                gameController.gameState.tutorialStep = GameController.TutorialStep.Guano;
                gameController.gameState.guanoTutorialShown = true;
                OpenTutorial2();
            }
        }
        else
        {
            CloseStuff();
        }

    }
    /// <summary>
    /// Opens the gem shop from the main shop or the HUD, lays out the six packages, fills store
    /// prices and shows the first-purchase banner until a purchase has been made.
    /// </summary>
    public void OpenCloseShopGems(bool fromhud = false)
    {
        bool isActive = shopGems.activeSelf ? false : true;
        if (isActive)
        {
            if (!fromhud)
            {
                OpenCloseShop();
                showingModalShop = true;
            }
            else
            {
                showingModalShop = false;
                CloseStuff();
            }

            OpenStuff(shopGems,false,true);

            // Only portrait changes the layout; the landscape branch just reads each package
            // position.
            for (int i = 0; i < 6; i++)
            {
                if (GameController.LANDSCAPE)
                {
                    RectTransform rt = shopGems.transform.Find("Package" + (i + 1)).GetComponent<RectTransform>();
                    Vector3 pos = rt.anchoredPosition;
                }
                else
                {
                    RectTransform rt = shopGems.transform.Find("Panel/Panel/Package" + (i + 1)).GetComponent<RectTransform>();
                    Vector3 pos = rt.anchoredPosition;
                    // Packages sit in pairs on three rows at -407, -827 and -1247; after a first
                    // purchase each moves up 280, so package 3 goes from -827 to -547.
                    if (i == 0 || i == 1)
                    {
                        pos.y = -407;
                    }
                    if (i == 2 || i == 3)
                    {
                        pos.y = -827;
                    }
                    if (i == 4 || i == 5)
                    {
                        pos.y = -1247;
                    }
                    if (gameController.gameState.purchasedBefore)
                    {
                        pos.y = pos.y + 280;
                    }
                    rt.anchoredPosition = pos;
                }
                
            }
           

            // These texts stay when the product list is null.
            string starterPrice = "$4.99 USD";
            string bundlePrice = "$3.99";
            if (gameController.platformUtils.m_products != null)
            {
                for (int i = 0; i < gameController.platformUtils.m_products.Length; i++)
                {

                    BillingProduct product = gameController.platformUtils.m_products[i];
                    // Product 6 is the bundle; its price goes to the banner and the loop stops
                    // there, so products 0 to 5 are the only ones written to package prices.
                    if (i == 6)
                    {
                        //bundle
                        bundlePrice = product.LocalizedPrice;
                        break;
                    }
                    if (i > 5)
                    {
                        break;
                    }
                    // Product 1's price is also kept as starterPrice for the banner's Price text.
                    if (i == 1)
                    {
                        starterPrice = product.LocalizedPrice;
                    }
                    
                    Text priceCoins;
                    if (GameController.LANDSCAPE)
                    {
                        priceCoins = shopGems.transform.Find("Package" + (i + 1) + "/Price").GetComponent<Text>();
                    }
                    else
                    {
                        priceCoins = shopGems.transform.Find("Panel/Panel/Package" + (i + 1) + "/Price").GetComponent<Text>();
                    }
                    priceCoins.text = product.LocalizedPrice;
                }
            }

            GameObject firstTime;
            if (GameController.LANDSCAPE)
            {
                firstTime = shopGems.transform.Find("FirstTime").GetComponent<Transform>().gameObject;
            }
            else
            {
                firstTime = shopGems.transform.Find("Panel/Panel/FirstTime").GetComponent<Transform>().gameObject;
            }
            if (!gameController.gameState.purchasedBefore)
            {
                firstTime.SetActive(true);
                Text price = firstTime.transform.Find("Price").GetComponent<Text>();
                price.text = starterPrice;
                Text priceNew = firstTime.transform.Find("PriceNew").GetComponent<Text>();
                priceNew.text = bundlePrice;

            }
            else
            {
                firstTime.SetActive(false);
            }
        }
        else
        {
            CloseStuff();
        }
    }
    /// <summary>
    /// Opening the menu during ShowTrimmers moves the tutorial on to its next step.
    /// </summary>
    public void OpenMenu()
    {
        OpenStuff(menu);

        if (gameController.gameState.tutorialStep == GameController.TutorialStep.ShowTrimmers)
        {
            gameController.NextTutorial();
        }
        GameObject getroots = menu.transform.Find("RootsBTN").GetComponent<Transform>().gameObject;
    }
    /// <summary>
    /// Closing the menu while the tutorial waits at ShowTrimmersMenu advances it before the menu
    /// closes.
    /// </summary>
    public void CloseMenu()
    {
        if (gameController.gameState.tutorialStep == GameController.TutorialStep.ShowTrimmersMenu)
        {
            gameController.NextTutorial(false, true);
        }
        CloseStuff();
    }
    /// <summary>
    /// Toggles settings through OpenStuff and CloseStuff, so Escape can close it.
    /// </summary>
    public void OpenCloseSettings()
    {
        CloseOtherWindows(settings);
        bool isActive = settings.activeSelf ? false : true;
        if (isActive)
        {
            OpenStuff(settings);
        }
        else
        {
            CloseStuff();
        }
    }
    /// <summary>
    /// Opens the puff puff screen with the banked count, the bonus per puff and the claim amount,
    /// and starts the puff tutorial the first time in the main game.
    /// </summary>
    public void OpenPuffPuf()
    {
        OpenStuff(puffpuff);
        Text total = puffpuff.transform.Find("TotalPuff").GetComponent<Text>();
        Text totalShadow = puffpuff.transform.Find("TotalPuffShadow").GetComponent<Text>();
        Text subtitle = puffpuff.transform.Find("Subtitle").GetComponent<Text>();

        Image resetBtnImage = puffpuff.transform.Find("BigPuff/ResetBtn").GetComponent<Image>();
        Button resetBtn = puffpuff.transform.Find("BigPuff/ResetBtn").GetComponent<Button>();

        Button fbBtn = puffpuff.transform.Find("FbBtn").GetComponent<Button>();
        fbBtn.gameObject.SetActive(false);
        Button fbfollowBtn = puffpuff.transform.Find("FBfollowBtn").GetComponent<Button>();
        fbfollowBtn.gameObject.SetActive(false);

        double ppeffective = gameController.gameState.pppEffectiveness;
        if (gameController.gameState.facebookBonus)
        {
            ppeffective += .05;

        }
        // Bonus text is the effectiveness, plus 0.05 when facebookBonus is set, times 100: an
        // effectiveness of 0.25 without the bonus shows "Bonus = 25% per".
        subtitle.text = "Bonus = " + (ppeffective*100) +"% per";
        total.text = NumberUtils.StripDecimal(NumberUtils.GetNumberString(gameController.gameState.ppp, false, false, NumberUtils.MIL) , gameController.gameState.ppp);
        totalShadow.text = NumberUtils.StripDecimal(NumberUtils.GetNumberString(gameController.gameState.ppp, false, false, NumberUtils.MIL), gameController.gameState.ppp);

        resetBtn.enabled = true;
        resetBtnImage.sprite = gameController.purpleLg;
        // Must follow OpenStuff, since UpdatePuffPuffUI returns early while the screen is
        // inactive.
        UpdatePuffPuffUI();
        if (!gameController.gameState.upInSmokeTutorialShown && gameController.gameState.tutorialStep == GameController.TutorialStep.Done && !GameController.MODE_GOT && !GameController.SPECIAL_EVENT)
        {
            gameController.gameState.tutorialStep = GameController.TutorialStep.UpInSmokeScreen;
            gameController.gameState.upInSmokeTutorialShown = true;
            OpenTutorial2();
        }
    }
    /// <summary>
    /// Shows the claimable count on the reset button; values below 1 show "0".
    /// </summary>
    public void UpdatePuffPuffUI()
    {
        if (!puffpuff.activeSelf) { return; }

        Text resetTxt = puffpuff.transform.Find("BigPuff/ResetBtn/ClaimTxt").GetComponent<Text>();
        Text resetTxtSuffix = puffpuff.transform.Find("BigPuff/ResetBtn/ClaimTxtSuffix").GetComponent<Text>();
        double ppp = gameController.getNumPuffPuff();
        if (ppp >= 1)
        {
            resetTxt.text = NumberUtils.StripDecimal( NumberUtils.GetNumberString(ppp, false, true, NumberUtils.MIL) ,ppp);
        }
        else
        {
            resetTxt.text = "0";
        }
        resetTxtSuffix.text = NumberUtils.GetNumberString(ppp, true, false, NumberUtils.MIL); 
    }
    public void ClosePuffPuff()
    {
        CloseStuff();
    }
    /// <summary>
    /// Toggles the exit popup directly, not through OpenStuff, so it is not recorded in popupOpen
    /// and Escape does not close it.
    /// </summary>
    public void OpenCloseExit()
    {
        CloseOtherWindows(exit);
        bool isActive = exit.activeSelf ? false : true;

        exit.SetActive(isActive);
    }
    public void ExitGameBtn()
    {
        // Application.Quit has no effect in the Unity editor, so the log line is what shows there.
        Application.Quit();
        Debug.Log("Exit");
    }
    public void CloseOtherWindows(GameObject _windows)
    {
    }

    /// <summary>
    /// With at least one claimable puff the claim choice opens; otherwise a message says there is
    /// none yet.
    /// </summary>
    public void ResetAll()
    {
        if (gameController.getNumPuffPuff() >= 1)
        {
            ShowConfirmPuff();
        }
        else
        {
            ShowConfirmSmall("Dude! No Puff Puff!", "Keep earning money and check back here later.", DoNothing, false);
        }
    }

    void DoNothing()
    {

    }
    /// <summary>
    /// Closes the puff screen and calls UpInSmoke(false), the start-over claim; the gem claim in
    /// DoBuyGemUpgrade calls UpInSmoke(true).
    /// </summary>
    void GoUpInSmoke()
    {
        ClosePuffPuff();
        gameController.UpInSmoke(false);
    }
    /// <summary>
    /// Looks up the gem cost of a package and opens the gem confirm, or offers the gem shop when
    /// gems fall short. Package 1 also needs at least one claimable puff.
    /// </summary>
    public void BuyGemUpgrade(int package)
    {
        int amt = 0;

        if (gameController.getNumPuffPuff() < 1 && package==1)
        {
            ShowConfirmSmall("Dude! No Puff Puff!", "Keep earning money and check back later.", DoNothing, false);
            return;
        }
        // Costs: 0 is 50 gems, or 20 in MODE_GOT or SPECIAL_EVENT; 1 is 30; 2 is 15; 3 is 35; 4 is
        // 50; 5 is 20. Any other package keeps a cost of 0.
        switch (package)
        {
            case 0:
                if (GameController.MODE_GOT || GameController.SPECIAL_EVENT)
                {
                    amt = 20;
                    break;
                }
                amt = 50;
                break;
            case 1:
                amt = 30;
                break;
            case 2:
                amt = 15;
                break;
            case 3:
                amt = 35;
                break;
            case 4:
                amt = 50;
                break;
            case 5:
                amt = 20;
                break;
        }

        if (amt <= gameController.gameState.gems)
        {
            // GetGemPackageName sets descrip as a side effect, so it must run before descrip is
            // read on the next line. The package index goes into the amt slot and the cost into
            // price, which is how DoBuyGemUpgrade receives them.
            string packageName = GetGemPackageName(package);
            ShowConfirmGem("Confirm", packageName+"\n"+descrip, package, amt, ConfirmGemType.GEM, DoBuyGemUpgrade);
        }
        else
        {
            ShowConfirmSmall("Not Enough Gems", "Wanna go get some?",OpenGemShop ,true);
        }
    }

    /// <summary>
    /// The bong relight is package 6 at a fixed 20 gems and uses the same confirm and purchase
    /// path.
    /// </summary>
    public void BuyBongRelight()
    {
        int amt = 20;

        if (amt <= gameController.gameState.gems)
        {
            ShowConfirmGem("Confirm", GetGemPackageName(6), 6, amt, ConfirmGemType.GEM, DoBuyGemUpgrade);
        }
        else
        {
            ShowConfirmSmall("Not Enough Gems", "Wanna go get some?", OpenGemShop, true);
        }
        
    }

    void OpenGemShop()
    {
        OpenCloseShopGems(true);
    }
    void OpenGoldShop()
    {
        OpenCloseShopGold(true);
    }
    /// <summary>
    /// Description of the last package named by GetGemPackageName; read right after that call.
    /// </summary>
    string descrip = "?";
    /// <summary>
    /// Returns the display name for a package and sets descrip to its description; the multiplier
    /// text differs in GOS and event modes. Unknown indexes return "?" and leave descrip unchanged.
    /// </summary>
    string GetGemPackageName(int index)
    {
        string name = "?";

        switch (index)
        {
            case 0:
                if (GameController.MODE_GOT || GameController.SPECIAL_EVENT)
                {
                    name = "Profit Multiplier";
                    descrip = "Boost Your Event Strains 300%";
                }
                else
                {
                    name = "Profit Multiplier";
                    descrip = "Permanent *3 Multiplier";
                }
                break;
            case 1:
                name = "Collect Puff Puff";
                descrip = "Without starting over!";
                break;
            case 2:
                name = "1 Day Time Trippin";
                descrip = "Skip ahead 1 day!";
                break;
            case 3:
                name = "7 Day Time Trippin";
                descrip = "Skip ahead 7 days!";
                break;
            case 4:
                name = "14 Day Time Trippin";
                descrip = "Skip ahead 14 days!";
                break;
            case 5:
                name = "Gold Bling";
                descrip = "Be the man with this awesome Gold Bling!";
                break;
            case 6:
                name = "Light the Bong?";
                descrip = "And earn some sick multiples?";
                break;
        }
        return name;
    }
    /// <summary>
    /// Charges price in gems, refreshes the texts, then applies the package; analytics and both
    /// saves run after every branch.
    /// </summary>
    void DoBuyGemUpgrade(int package,double price,ConfirmGemType type)
    {
        gameController.gameState.gems -= price;
        soundManager.PlayPurchase();
        UpdateText();
        UpdateUpgradesUI();
        string bundle = GetGemPackageName(package);

        if (package == 0)
        {
            BuyMultiplier();
            UpdateGemPrices();
        }
        else if (package == 1)
        {
            gameController.UpInSmoke(true);
        }
        else if (package == 2)
        {
            // Skip-ahead packages pass seconds to earnedWhileAway: 86,400 for one day, 604,800 for
            // seven and 1,209,600 for fourteen.
            double t = 1 * 24 * 60 * 60;
            gameController.earnedWhileAway(t);
            ShowConfirmSmall("Woah man, whata trip!", "You travelled 1 day into the future!",OpenGemShop,false);
        }
        else if (package == 3)
        {
            double t = 7 * 24 * 60 * 60;
            gameController.earnedWhileAway(t);

            ShowConfirmSmall("Woah man, whata trip!", "You travelled 7 days into the future!", OpenGemShop, false);
        }
        else if (package == 4)
        {
            double t = 14 * 24 * 60 * 60;
            gameController.earnedWhileAway(t);
            ShowConfirmSmall("Woah man, whata trip!", "You travelled 14 days into the future!", OpenGemShop, false);
        }
        else if (package == 5)//bling
        {
            gameController.gameState.weedSuit = true;
            UpdateAvatar();
        }
        else if (package == 6)
        {
            // Relighting resets the bong timer and its cooldown flag, then lets the controller
            // refresh the timer.
            gameController.gameState.bongTimerCurrentTime = 0;
            gameController.gameState.bongTimerCooldown = false;
            gameController.updateBongTimer();
        }else if(package == 10)
        {
            // Package 10 comes from the GOS speed-up in PlayEvent; GOSUnlockTimeLeft holds a Unix
            // time, so subtracting 86,400 moves the unlock one day sooner.
            gameController.gameState.GOSUnlockTimeLeft -= 86400;
        }

        gameController.platformUtils.SendCurrencyEvent("gems", (int)price, "GemUpgrade", null, bundle, true, true);
        gameController.platformUtils.UpdateCurrency(-price, PlatformUtils.CurrencyTypes.GEM);
        gameController.moneyChanged = true;
        gameController.SaveState(true);
        gameController.platformUtils.SavePPI();

    }
    /// <summary>
    /// The first purchase raises the multiplier from 1 to 3 and each later one adds 3, so it goes
    /// 1, 3, 6, 9.
    /// </summary>
    void BuyMultiplier()
    {
        if (GameController.MODE_GOT || GameController.SPECIAL_EVENT)
        {
            if (gameController.gameState.profitMultiplier == 1)
            {
                gameController.gameState.profitMultiplier = 3;
            }
            else
            {
                gameController.gameState.profitMultiplier = gameController.gameState.profitMultiplier + 3;
            }
        }
        else
        {
            if (gameController.gameState.profitMultiplier == 1)
            {
                gameController.gameState.profitMultiplier = 3;
            }
            else              
            {
                gameController.gameState.profitMultiplier = gameController.gameState.profitMultiplier + 3;
            }
        }
    }
    public void buyNextUpgrade()
    {

    }

    public void BuyGems(int amt)
    {
        DoBuyGems(amt);
    }
    /// <summary>
    /// Gem pack waiting for its purchase result; -1 means none, which GemPurchaseSuccess treats as
    /// nothing to grant.
    /// </summary>
    int gemPack = -1;
    /// <summary>
    /// Remembers the pack for the result callback, then in cheat mode grants it at once with no
    /// transaction; otherwise it starts the store purchase. m_products must hold an entry at pack,
    /// or the lookup throws.
    /// </summary>
    void DoBuyGems(int pack)
    {
        gemPack = pack;
        if (gameController.cheatMode)
        {
            GemPurchaseSuccess(null,0);
            return;
        }
        BillingProduct product = gameController.platformUtils.m_products[pack];
        if (product != null)
        {
            Debug.Log("Buying " + product.ProductIdentifier);

            gameController.platformUtils.BuyProduct(pack);
        }
    }
    /// <summary>
    /// Grants the pending gem pack and reports the sale. Packs 0 to 5 give 20, 55, 115, 240, 625
    /// and 1300 gems; pack 6 gives 55 gems plus a profit multiplier step.
    /// </summary>
    public void GemPurchaseSuccess(string transactionId, float price = 0)
    {
        if(gemPack == -1)
        {
            Debug.Log("Pack at -1");
            return;
        }
        int gems = 0;
        string Currency = "USD";

        // Price and currency are read from the product only for a real transaction that arrived
        // without a price.
        if (transactionId != null && price == 0)
        {

            BillingProduct product = gameController.platformUtils.m_products[gemPack];
            if (product != null)
            {
                price = product.Price;
                Currency = product.CurrencyCode;
                Debug.Log("Success Purchased "+product.Name+" ..  "+product.Price+" ..  "+product.LocalizedPrice+" ... "+product.CurrencyCode);
            }
        }

        switch (gemPack)
        {
            case 0:
                gems = 20;
                // A price under 0.5 is replaced by the pack's list price with currency CAD; a
                // cheat-mode grant of pack 2 reports 9.99 CAD for 115 gems.
                if (price < .5f)
                {
                    Currency = "CAD";
                    price = 1.99f;
                }
                break;
            case 1:
                gems = 55;
                if (price < .5f)
                {
                    Currency = "CAD";
                    price = 4.99f;
                }
                break;
            case 2:
                gems = 115;
                if (price < .5f)
                {
                    Currency = "CAD";
                    price = 9.99f;
                }
                break;
            case 3:
                gems = 240;
                if (price < .5f)
                {
                    Currency = "CAD";
                    price = 19.99f;
                }
                break;
            case 4:
                gems = 625;
                if (price < .5f)
                {
                    Currency = "CAD";
                    price = 49.99f;
                }
                break;
            case 5:
                gems = 1300;
                if (price < .5f)
                {
                    Currency = "CAD";
                    price = 99.99f;
                }
                break;
            case 6:
                gems = 55;
                if (price < .5f)
                {
                    Currency = "CAD";
                    price = 3.99f;
                }
                // The bundle also raises the profit multiplier and closes the current popup.
                BuyMultiplier();
                CloseStuff();
                break;
        }

        // gemPack is cleared before the gems are granted, so a second callback for the same
        // purchase stops at the -1 guard.
        int purchasedPack = gemPack;
        gemPack = -1;

        gameController.platformUtils.SendPurchaseEvent(Currency, price, transactionId, gems, purchasedPack == 6 ? "bundle" : Currency);
        gameController.platformUtils.SetStatsPF(price, false);

        string voice = gems + "xgems";
        if (purchasedPack == 6)
        {
             voice = "Starter Pack";
        }
        // fromPurchase true skips the gems-won message and the event analytics inside
        // IncrementGems.
        IncrementGems(gems, true);
        gameController.platformUtils.SendCurrencyEvent("gems", gems, "purchase", transactionId, voice, false, false);
        gameController.gameState.purchasedBefore = true;

        gameController.platformUtils.UpdateCurrency(gems, PlatformUtils.CurrencyTypes.GEM);
        soundManager.PlayPurchase();
        UpdateText();
        UpdateGemPrices();
        UpdateTopUI();
    }


    /// <summary>
    /// Adds gems and saves. More than 100 at once also grants the suit and updates the avatar, so
    /// 115 does and 55 does not; calls not from a purchase also show a gems-won message and report
    /// them as an event reward.
    /// </summary>
    public void IncrementGems(double amt, bool fromPurchase)
    {
        soundManager.PlayPurchase();

        gameController.gameState.gems += amt;
        if (amt > 100)
        {
            gameController.gameState.weedSuit = true;
            UpdateAvatar();
        }
        if (!fromPurchase)
        {
            ShowConfirmSmall("Holy Mother!", "You just won " + amt + "\nGems!", DoNothing, false);
            gameController.platformUtils.SendCurrencyEvent("gems", (int)amt, "event", string.Empty, EVENT_NAME, false, false);
            gameController.platformUtils.UpdateCurrency(amt, PlatformUtils.CurrencyTypes.GEM);
        }
        gameController.platformUtils.SavePPI();
        gameController.SaveState(true);
    }
    /// <summary>
    /// Sets amount and price per package: 0 is 1 guano for 10 gold, 1 is 1 for 55 gems, 2 is 10 for
    /// 90 gold, 3 is 10 for 400 gems, then opens the matching confirm.
    /// </summary>
    public void BuyGuano(int package)
    {
        int price = 0;
        int guanoAmount =  0;

        if (package == 0)
        {
            guanoAmount = 1;
            price =  10;
        }else if(package == 1)
        {
            guanoAmount = 1;
            price =  55;
        }
        else if (package == 2)
        {
            guanoAmount = 10;
            price =  90;
        }else if(package == 3)
        {
            guanoAmount = 10;
            price =  400;
        }
        bool gold = false;
        // Packages 0 and 2 cost gold; every other package costs gems, and unknown packages keep
        // amount and price at 0.
        if (package == 0 || package == 2)
        {
            gold = true;
            if (price > gameController.gameState.gold)
            {
                ShowConfirmSmall("Not Enough Gold", "Wanna go get some?", OpenGoldShop, true);
                return;
            }
        }else
        {
            if (price > gameController.gameState.gems)
            {
                ShowConfirmSmall("Not Enough Gems", "Wanna go get some?", OpenGemShop, true);
                return;
            }
        }

        // The confirm type encodes both currency and pack size: ten-packs use the BIG types, so
        // DoBuyGuano can tell gems from gold and the confirm picks the right image.
        ShowConfirmGem("Confirm", "Want to buy "+guanoAmount+" guano?", guanoAmount, price, gold?(guanoAmount!=10? ConfirmGemType.GUANO_GOLD: ConfirmGemType.GUANO_BIG_GOLD) :(guanoAmount!=10? ConfirmGemType.GUANO_GEMS : ConfirmGemType.GUANO_BIG_GEMS), DoBuyGuano);
    }
    /// <summary>
    /// Adds the guano, then takes price from gems for the gem types and from gold for the rest,
    /// reporting each change and saving.
    /// </summary>
    void DoBuyGuano(int amt,double price,ConfirmGemType type)
    {
        gameController.gameState.guano += amt;
        gameController.platformUtils.SendCurrencyEvent("guano", amt, "BuyGuano", type == ConfirmGemType.GUANO_GEMS || type == ConfirmGemType.GUANO_BIG_GEMS ? "gems" : "gold", amt+ "xguano", false, false);
        gameController.platformUtils.UpdateCurrency(amt, PlatformUtils.CurrencyTypes.GUANO);

        if (type == ConfirmGemType.GUANO_GEMS || type == ConfirmGemType.GUANO_BIG_GEMS)
        {
            gameController.gameState.gems -= price;
            gameController.platformUtils.SendCurrencyEvent("gems", (int)price, "BuyGuano", null, amt + "xguano", true, true);
            gameController.platformUtils.UpdateCurrency(-price, PlatformUtils.CurrencyTypes.GEM);

        }
        else
        {
            gameController.gameState.gold -= price;
            gameController.platformUtils.SendCurrencyEvent("gold", (int)price, "BuyGuano", null, amt + "xguano", true, false);
            gameController.platformUtils.UpdateCurrency(-price, PlatformUtils.CurrencyTypes.GOLD);
        }
        soundManager.PlayPurchase();
        UpdateText();
        gameController.moneyChanged = true;
        gameController.SaveState(true);
        gameController.platformUtils.SavePPI();

    }
    public void RefreshMaximum()
    {
    }
    /// <summary>
    /// Flips the stored tracking flag and updates its check mark in the help tab.
    /// </summary>
    public void TrackFacebookToggle()
    {
        gameController.gameState.trackFacebookOff = !gameController.gameState.trackFacebookOff;
        UpdateTrackFacebookCheck();
    }
    public void UpdateTrackFacebookCheck()
    {
        // The check mark shows while tracking is on, that is while trackFacebookOff is false.
        GameObject fbCheck = stats.transform.Find("Tabs/HelpTab/Panel/Panel/FbBtn/FBCheck").GetComponent<Transform>().gameObject;
        fbCheck.SetActive(!gameController.gameState.trackFacebookOff);
    }
    /// <summary>
    /// Each external page link sets goingToBackgroundForAd before handing the address to the
    /// system, so platformUtils sees the app losing focus as expected.
    /// </summary>
    public void StatsFacebook()
    {
        gameController.platformUtils.goingToBackgroundForAd = true;
        Application.OpenURL("https://www.facebook.com/examplegame");
    }
    public void SyncFacebook()
    {
    }
    public void StatsInstagram()
    {
        gameController.platformUtils.goingToBackgroundForAd = true;
        Application.OpenURL("https://www.instagram.com/examplegame/");
    }
    public void StatsTwitter()
    {
        gameController.platformUtils.goingToBackgroundForAd = true;
        Application.OpenURL("https://twitter.com/examplegame/");
    }
    public void StatsMassroots()
    {
        gameController.platformUtils.goingToBackgroundForAd = true;
        Application.OpenURL("https://massroots.com/user/examplegame");
    }
    public void OpenTerms()
    {
        gameController.platformUtils.goingToBackgroundForAd = true;
        Application.OpenURL("http://www.studio.example/terms-of-service/#tos");
    }
    public void OpenPrivacy()
    {
        gameController.platformUtils.goingToBackgroundForAd = true;
        Application.OpenURL("http://www.studio.example/privacy-policy/#privacy");
    }

    public void StatsCustomerService()
    {
        Application.OpenURL("https://support.example");
    }
    public void ShareFacebook()
    {
    }
    public void OpenGrassRoots()
    {
        gameController.platformUtils.SendEvent("Grass Roots");
        Application.OpenURL("market://details?id=com.example.grassroots");
        gameController.TurnOnCheatMode();
    }
    public void OpenHelp()
    {
        Application.OpenURL("https://support.example");
    }

    /// <summary>
    /// Set by OpenEvents when the event has not started yet; PlayEvent reads it, so OpenEvents must
    /// have run before an event button is handled.
    /// </summary>
    private bool startsSoon;
    /// <summary>
    /// Set by OpenEvents while the event has not ended; PlayEvent refuses the event when it is
    /// false, and UpdateText shows the countdown only while it is true.
    /// </summary>
    private bool stillValidTime420;
    /// <summary>
    /// Opens the events panel, sets titles, graphics and the GOS timer or buy section for the
    /// current mode, records whether the event is before, during or after its window, and shows
    /// each event's badge count.
    /// </summary>
    public void OpenEvents(bool immediate = false)
    {
        // immediate is always reset to false, so every call opens the panel and fills its texts.
        immediate = false;
        startsSoon = false;
        stillValidTime420 = false;

        DateTime startTime = GetEventStartTime();
        DateTime endTime = GetEventEndTime();
        DateTime nowTime = DateTime.UtcNow;
        TimeSpan timeLeft = startTime.Subtract(nowTime);
        TimeSpan timeTillEnd = endTime.Subtract(nowTime);
        double totalSecondsToStart = timeLeft.TotalSeconds;
        double totalSecondsToEnd = timeTillEnd.TotalSeconds;

        // Cheat mode treats the event as already started, whatever the time.
        if (gameController.cheatMode)
        {
            totalSecondsToStart = -100;
        }
        Debug.Log("Time To Start "+ totalSecondsToStart+" TotalEvent Time: "+totalSecondsToEnd);

        GameObject eventCountdownEvent = eventsPanel.transform.Find("Panel/Panel/EventModule/EndsIn").GetComponent<Transform>().gameObject;

        if (!immediate)
        {
            OpenStuff(eventsPanel);
            Text title = eventsPanel.transform.Find("NextModule/EventTitle").GetComponent<Text>();
            Text titleMain = eventsPanel.transform.Find("Panel/Panel/EventModule/EventTitle").GetComponent<Text>();
            GameObject mainGraphic = eventsPanel.transform.Find("NextModule/MainGraphic").GetComponent<Transform>().gameObject;        
            GameObject mainGraphicMain = eventsPanel.transform.Find("Panel/Panel/EventModule/MainGraphic").GetComponent<Transform>().gameObject;

            GameObject buySection = eventsPanel.transform.Find("NextModule/BuySection").GetComponent<Transform>().gameObject;
            GameObject timerSection = eventsPanel.transform.Find("NextModule/TimerSection").GetComponent<Transform>().gameObject;


            mainGraphic.SetActive(GameController.MODE_GOT);
            mainGraphicMain.SetActive(GameController.SPECIAL_EVENT);

            eventCountdownEvent.SetActive(!GameController.SPECIAL_EVENT);


            eventCountdownTextGOS.gameObject.SetActive(!GameController.MODE_GOT);
            eventCountdownTextSpecialEvent.gameObject.SetActive(!GameController.SPECIAL_EVENT);

            if (GameController.MODE_GOT || GameController.SPECIAL_EVENT)
            {
                if (GameController.MODE_GOT)
                {
                    title.text = "Back to Your Shack";
                    timerSection.SetActive(false);
                    buySection.SetActive(false);
                }
                else
                {
                    titleMain.text = "Back to Your Shack";
                }
            }
            else
            {
                title.text = "Game of Stoned";
                titleMain.text = EVENT_NAME;
                // GOSUnlockTimeLeft uses three states: -1 unlocked, above 0 the Unix time the
                // unlock finishes, and 0 not bought yet, which shows the buy section.
                if (gameController.gameState.GOSUnlockTimeLeft == -1)
                {
                    timerSection.SetActive(false);

                    buySection.SetActive(false);
                }
                else
                {
                    if (gameController.gameState.GOSUnlockTimeLeft > 0)
                    {
                        // An unlock time already in the past switches the state to unlocked and
                        // hides both sections.
                        double seconds = gameController.gameState.GOSUnlockTimeLeft - GameController.UnixTimeNow();
                        if (seconds <= 0)
                        {
                            gameController.gameState.GOSUnlockTimeLeft = -1;
                            timerSection.SetActive(false);
                            buySection.SetActive(false);
                        }
                        else
                        {
                            timerSection.SetActive(true);

                            buySection.SetActive(false);
                        }
                        UpdateText();
                    }
                    else
                    {
                        timerSection.SetActive(false);
                        buySection.SetActive(true);
                    }
                }
            }
            
        }
       
        // Before the start both flags are set and the countdown shows a fixed text; after the end
        // the love badge count shows instead; in between only stillValidTime420 is set.
        if (totalSecondsToStart > 0)
        {
            startsSoon = true;
            stillValidTime420 = true;
            if (!immediate)
            {

                eventCountdownTextSpecialEvent.text = "End Of July";
                eventCountdownEvent.SetActive(false);

            }
        }
        else if(totalSecondsToEnd <= 0)
        {
            if (!immediate)
            {
                eventCountdownEvent.SetActive(false);

                eventCountdownTextSpecialEvent.text = "" + gameController.gameState.badgeLoveLevel + " / 3";
            }
        }
        else
        {
            eventCountdownEvent.SetActive(!GameController.SPECIAL_EVENT);
            stillValidTime420 = true;
        }

        // Each module shows its event's badge level out of 3, e.g. "2 / 3".
        Text horrorBadges = eventsPanel.transform.Find("Panel/Panel/HorrorModule/Amount").GetComponent<Text>();
        horrorBadges.text = "" + gameController.gameState.badgeHorrorLevel + " / 3";

        Text fourTwentyBadges = eventsPanel.transform.Find("Panel/Panel/420Module/Amount").GetComponent<Text>();
        fourTwentyBadges.text = "" + gameController.gameState.badge420level + " / 3";

        Text jamaicaBadges = eventsPanel.transform.Find("Panel/Panel/JamaicaModule/Amount").GetComponent<Text>();
        jamaicaBadges.text = "" + gameController.gameState.badgeJamaicaLevel + " / 3";

        Text loveBadges = eventsPanel.transform.Find("Panel/Panel/LoveModule/Amount").GetComponent<Text>();
        loveBadges.text = "" + gameController.gameState.badgeLoveLevel + " / 3";
    }
    public void CloseEvents()
    {
        CloseStuff();
    }

    public void ShowOfflineMsg()
    {
        ShowConfirmSmall("Offline!", "You must be online to play this game. Try again?",TryPFAgain,false);
    }
    void TryPFAgain()
    {
        Debug.Log("Try Playfab Login");
        gameController.TryPFAgain();
    }
    /// <summary>
    /// Starts or leaves an event. From the main game it needs a connection, and event 4 runs the
    /// GOS unlock flow while the others check the event window; inside GOS or an event it either
    /// refuses or returns home.
    /// </summary>
    public void PlayEvent(int eventnum)
    {
        if (!GameController.MODE_GOT && !GameController.SPECIAL_EVENT)
        {
            if (!gameController.connectedPF || Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowConfirmSmall("Offline!", "You must be online and connected to play special events!", DoNothing, false);
                return;
            }

            if (eventnum == 4)
            {
                // State 0 buys the unlock for 10^33 cash and starts a three-day timer of 259,200
                // seconds, then reopens the events panel to show it.
                if (gameController.gameState.GOSUnlockTimeLeft == 0)
                {
                    double unlockPrice = Math.Pow(10, 33);
                    if (gameController.gameState.totalCash >= unlockPrice)
                    {
                        gameController.UpdateCash(-unlockPrice);
                        gameController.gameState.GOSUnlockTimeLeft = GameController.UnixTimeNow() + (3 * 24 * 60 * 60);
                        OpenEvents();
                        soundManager.PlayPurchase();
                    }
                    else
                    {
                        ShowConfirmSmall("Holy Smoke!", "You'll need more cash.\nGet growin'!!!", DoNothing, false);
                    }
                    return;
                }
                else if (gameController.gameState.GOSUnlockTimeLeft > 0)
                {
                    double seconds = gameController.gameState.GOSUnlockTimeLeft - GameController.UnixTimeNow();
                    if (seconds <= 0)
                    {
                        gameController.gameState.GOSUnlockTimeLeft = -1;
                    }
                    else
                    {
                        // While the unlock timer runs, 15 gems buy package 10, which moves the
                        // unlock a day sooner in DoBuyGemUpgrade.
                        if (gameController.gameState.gems >= 15)
                        {
                            ShowConfirmGem("Confirm", "Speed Up\nTime Machine\nBy One Day", 10, 15, ConfirmGemType.GEM, DoBuyGemUpgrade);
                        }
                        else
                        {
                            ShowConfirmSmall("Not Enough Gems", "Wanna go get some?", OpenGemShop, true);
                        }
                        return;
                    }
                }   
            }
            else
            {
                // Uses the flags set by the last OpenEvents call; in cheat mode the not-started
                // popup is skipped.
                if (startsSoon && !gameController.cheatMode)
                {
                    ShowEventComingPopup(4);
                    return;
                }
                else if (!stillValidTime420)
                {
                    ShowConfirmSmall("Bummer!", "Special Event Is Over. Stay Tuned for Our Next One!", DoNothing, false);
                    return;
                }
            }
        }
        
        CloseEvents();

        if(GameController.MODE_GOT || GameController.SPECIAL_EVENT)
        {
            // Event 4 is refused inside a special event and event 2 inside GOS; any other choice
            // goes back to the main game.
            if ((eventnum == 4 && GameController.SPECIAL_EVENT) || (eventnum == 2 && GameController.MODE_GOT))
            {
                ShowConfirmSmall("Slow Down Partner!", "Head back home first before kicking off on another journey.", DoNothing, false);
            }
            else
            {
                BackHome();
            }

        }
        else
        {
            // Loads GOS when eventnum is 4 and the special event otherwise.
            gameController.LoadSpecialEvent(eventnum == 4);
        }
    }

    void BackHome()
    {
        gameController.BackToMainGame();
    }
    /// <summary>
    /// Does nothing until the controller has loaded, then refreshes the HUD text every frame.
    /// </summary>
    void Update()
    {
        if (!gameController.loaded) { return; }
        UpdateText();

        // Escape, which the Android back button also sends, closes the current popup, or quits
        // when none is recorded.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (popupOpen == null)
            {
                Application.Quit();
            }
            else
            {
                CloseStuff();
            }
        }

    }
    public void NotConnected()
    {

        ShowConfirmSmall("Problem Connecting!", "Try again with a better data connection.", DoNothing, false);
    }
    public void Banned()
    {
        ShowConfirmSmall("Uh Oh!", "This account has been banned.", DoNothing, false);
    }
    public void ChangeOrientation(bool toLandscape)
    {
    }
    /// <summary>
    /// Restores the music to the saved setting after an ad and thanks the player.
    /// </summary>
    public void ShowVideoBonus()
    {
        SwitchSoundForAds(true);
        ShowConfirmSmall("Thanks for tuning in!", "Enjoy your bonus!\nWatch ads any time to reset the timer.", DoNothing, false);
    }
    /// <summary>
    /// Music comes back only if audio is switched on; turning it off for an ad ignores the setting.
    /// </summary>
    public void SwitchSoundForAds(bool on)
    {
        if (on)
        {
            audioSource[1].enabled = gameController.gameState.audioOn;
        }
        else
        {
            audioSource[1].enabled = false;
        }
    }
    /// <summary>
    /// Fades the current music out and, when that finishes, fades in the track for eventon.
    /// </summary>
    public void SwitchEventSound(bool eventon)
    {
        StartCoroutine(FadeOut(eventon));
    }
    private IEnumerator FadeIn(bool eventon, bool immediate)
    {
        // eventon false loads the main track; eventon true loads the event track for SPECIAL_EVENT
        // or the GOS track otherwise.
        AudioClip theClip = Resources.Load<AudioClip>(!eventon?"mus_highprofits_mastered":(!GameController.SPECIAL_EVENT?"gamestone": "70stune"));
        audioSource[1].clip = theClip;
        audioSource[1].volume = 0;
        audioSource[1].Play();
        float t = 0;
        // Volume rises with elapsed time and reaches 1 after about one second; WaitForSeconds(0)
        // waits about one frame.
        while (t < 1f)
        {
            t += Time.deltaTime;
            audioSource[1].volume = t;
            yield return new WaitForSeconds(0);
        }
    }
    private IEnumerator FadeOut(bool eventon)
    {
        float t = 1;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            audioSource[1].volume = t;
            yield return new WaitForSeconds(0);
        }
        audioSource[1].volume = 0;
        // The fade-in starts only after the volume is fully down, so the two fades never overlap.
        StartCoroutine(FadeIn(eventon, false));
    }
    /// <summary>
    /// Shows the video bonus timer only while its end time is still in the future.
    /// </summary>
    public void CheckVideoTimer()
    {
        double time = gameController.gameState.videoBonusTimeLeft - GameController.UnixTimeNow();
        ShowVideoTimer( time > 0);
    }

    public void ShowVideoTimer(bool show)
    {
        videoTimer.SetActive(show);
    }
    /// <summary>
    /// Picks the avatar from three flags. In the main game they are the suit, 100 of business 7 and
    /// 600 of business 1; GOS replaces the first two with every business at 10 and at 250, and the
    /// event replaces the last two with every business at 10 and at 35.
    /// </summary>
    public void UpdateAvatar()
    {
        bool weedSuit = gameController.gameState.weedSuit;
        bool businessGold = gameController.gameState.businesses[7].baseAmount >= 100;
        bool businessGold2 = gameController.gameState.businesses[1].baseAmount >= 600;
        if (GameController.MODE_GOT)
        {
            businessGold = true;
            weedSuit = true;
            for (int i = 0; i < gameController.gameState.businesses.Length; i++)
            {
                if (gameController.gameState.businesses[i].baseAmount < 250)
                {
                    businessGold = false;
                }
                if (gameController.gameState.businesses[i].baseAmount < 10)
                {
                    weedSuit = false;
                }
            }
        }
        if (GameController.SPECIAL_EVENT)
        {
            businessGold = true;
            businessGold2 = true;
            for (int i = 0; i < gameController.gameState.businesses.Length; i++)
            {
                if (gameController.gameState.businesses[i].baseAmount < 10)
                {
                    businessGold = false;
                }
                if (gameController.gameState.businesses[i].baseAmount < 35)
                {
                    businessGold2 = false;
                }
            }
        }

        // The eight main avatars cover every mix of the three flags, so exactly one shows in the
        // main game; the GOS and event sets cover every mix of the suit and businessGold in the
        // same way.
        avatar1.SetActive(!weedSuit && !businessGold && !businessGold2 && !(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
        avatar2.SetActive(weedSuit && !businessGold && !businessGold2 && !(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
        avatar3.SetActive(!weedSuit && businessGold && !businessGold2 && !(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
        avatar4.SetActive(weedSuit && businessGold && !businessGold2 && !(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
        avatar5.SetActive(!weedSuit && !businessGold && businessGold2 && !(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
        avatar6.SetActive(weedSuit && !businessGold && businessGold2 && !(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
        avatar7.SetActive(!weedSuit && businessGold && businessGold2 && !(GameController.MODE_GOT || GameController.SPECIAL_EVENT));
        avatar8.SetActive(weedSuit && businessGold && businessGold2 && !(GameController.MODE_GOT || GameController.SPECIAL_EVENT));

        avatar1xGOS.SetActive(!weedSuit && !businessGold && GameController.MODE_GOT);
        avatar2xGOS.SetActive(!weedSuit && businessGold && GameController.MODE_GOT);
        avatar3xGOS.SetActive(weedSuit && !businessGold && GameController.MODE_GOT);
        avatar4xGOS.SetActive(weedSuit && businessGold && GameController.MODE_GOT);

        avatar1xEvent.SetActive(!weedSuit && !businessGold && GameController.SPECIAL_EVENT);
        avatar2xEvent.SetActive(!weedSuit && businessGold && GameController.SPECIAL_EVENT);
        avatar3xEvent.SetActive(weedSuit && !businessGold && GameController.SPECIAL_EVENT);
        avatar4xEvent.SetActive(weedSuit && businessGold && GameController.SPECIAL_EVENT);
    }

    /// <summary>
    /// Shows the gold and guano icons outside events, the badge bar for the current mode and the
    /// sale badges. Badges are only brightened to white up to the current level and are never
    /// dimmed here.
    /// </summary>
    public void UpdateTopUI()
    {
        
        goldIcon.SetActive(!GameController.SPECIAL_EVENT);
        guanoIcon.SetActive(!GameController.SPECIAL_EVENT);

        badgeBarGOS.SetActive(GameController.MODE_GOT);
        badgeBarEvent.SetActive(GameController.SPECIAL_EVENT);
        if (GameController.MODE_GOT)
        {
            if (gameController.gameState.badgeGOSLevel >= 1)
            {
                Image badge1 = badgeBarGOS.transform.Find("Badge1").GetComponent<Image>();
                badge1.color = new Color(1, 1, 1, 1);
            }
            if (gameController.gameState.badgeGOSLevel >= 2)
            {
                Image badge2 = badgeBarGOS.transform.Find("Badge2").GetComponent<Image>();
                badge2.color = new Color(1, 1, 1, 1);
            }
            if (gameController.gameState.badgeGOSLevel >= 3)
            {
                Image badge3 = badgeBarGOS.transform.Find("Badge3").GetComponent<Image>();
                badge3.color = new Color(1, 1, 1, 1);
            }
        }
        else if (GameController.SPECIAL_EVENT)
        {
            if (gameController.gameState.badgeLoveLevel >= 1)
            {
                Image badge1 = badgeBarEvent.transform.Find("Badge1").GetComponent<Image>();
                badge1.color = new Color(1, 1, 1, 1);
            }
            if (gameController.gameState.badgeLoveLevel >= 2)
            {
                Image badge2 = badgeBarEvent.transform.Find("Badge2").GetComponent<Image>();
                badge2.color = new Color(1, 1, 1, 1);
            }
            if (gameController.gameState.badgeLoveLevel >= 3)
            {
                Image badge3 = badgeBarEvent.transform.Find("Badge3").GetComponent<Image>();
                badge3.color = new Color(1, 1, 1, 1);
            }
        }
        // Sale badges show until the first purchase; the second one is left alone in landscape.
        saleBadge.SetActive(!gameController.gameState.purchasedBefore);
        if (!GameController.LANDSCAPE)
        {
            saleBadge2.SetActive(!gameController.gameState.purchasedBefore);
        }
        saleBadge3.SetActive(!gameController.gameState.purchasedBefore);

    }

    /// <summary>
    /// Uses a yellow-green for the cash total in GOS and events and a light green in the main game.
    /// </summary>
    public void ChangeTextColor()
    {
        if (GameController.MODE_GOT || GameController.SPECIAL_EVENT)
        {
            totalText.color = new Color(199f / 255f, 226f / 255f, 58f / 255f);
            totalTextSuffix.color = new Color(199f / 255f, 226f / 255f, 58f / 255f);
        }
        else
        {
            totalText.color = new Color(193f / 255f, 1, 119f / 255f);
            totalTextSuffix.color = new Color(193f / 255f, 1, 119f / 255f);
        }
    }
    /// <summary>
    /// Per-frame HUD refresh of cash, video and event timers and currency counts, which also runs
    /// UpdateStatsUI.
    /// </summary>
    private void UpdateText()
    {

        totalText.text = NumberUtils.GetNumberString(gameController.gameState.totalCash, false, true, NumberUtils.MIL);
        string suffix = NumberUtils.GetNumberString(gameController.gameState.totalCash, true, false, NumberUtils.MIL);
        // The suffix is cut to its first 10 characters so long number names fit the label.
        if (suffix.Length > 10)
        {
            suffix = suffix.Substring(0, 10);
        }
        totalTextSuffix.text = suffix;

        double videoCountdown = gameController.gameState.videoBonusTimeLeft - GameController.UnixTimeNow();
        // The video text is written only while time remains; after that it keeps its last value,
        // and CheckVideoTimer hides the timer.
        if (videoCountdown > 0)
        {
            videoText.text = NumberUtils.TimeFormat(videoCountdown, false);
        }

        DateTime endTime = GetEventEndTime();
        DateTime nowTime = DateTime.UtcNow;
        TimeSpan timeLeft = endTime.Subtract(nowTime);
        double totalSeconds = timeLeft.TotalSeconds;

        // The event countdown runs only on the events panel in the main game, while the event has
        // started and not ended, as recorded by OpenEvents.
        if (eventsPanel.activeSelf && !GameController.SPECIAL_EVENT && stillValidTime420 && !startsSoon)
        {
            eventCountdownTextSpecialEvent.text = NumberUtils.TimeFormat(totalSeconds, true);
        }
        if (eventsPanel.activeSelf && !GameController.MODE_GOT && !GameController.SPECIAL_EVENT && gameController.gameState.GOSUnlockTimeLeft > 0)
        {
            double seconds = gameController.gameState.GOSUnlockTimeLeft - GameController.UnixTimeNow();
            // An unlock time that has passed switches GOS to unlocked and shows READY; the events
            // panel then hides the timer the next time it opens.
            if (seconds <= 0)
            {
                gameController.gameState.GOSUnlockTimeLeft = -1;
                eventCountdownTextGOS.text = "READY!";
            }
            else
            {
                eventCountdownTextGOS.text = NumberUtils.TimeFormat(seconds, true);
            }

        }

        if (GameController.SPECIAL_EVENT)
        {
            eventCountdownTextTop.text = NumberUtils.TimeFormat(totalSeconds, true);
        }
        if (newEventNotif.activeSelf)
        {
            eventCountdownTextNewEvent.text = NumberUtils.TimeFormat(totalSeconds, true);
        }
        // Currency counts are shown as plain numbers with no suffix.
        goldText.text = string.Empty + gameController.gameState.gold;
        diamondText.text = string.Empty + gameController.gameState.gems;
        guanoText.text = string.Empty + gameController.gameState.guano;


        UpdateStatsUI();
    }
}
