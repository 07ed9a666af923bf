/*
 * Drives one business row, selected by myIndex in the shared gameController.gameState.businesses
 * array. The start and buy buttons call gameController.beginProfitBar and buyAnother, and each is
 * allowed only at certain tutorial steps; a successful purchase repaints the row through
 * RefreshUINewAmount and RefreshUI. Each frame, Update reads the running flag, currentTime and
 * cooldownTime to fill the progress bar and timer, rocks the start button while idle and sweeps
 * the glint on continuous cycles. Guano multiplies a row's profit per cycle by 7.77 and swaps the
 * bar art.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;


public class BusinessUI : MonoBehaviour
{

	#region Public Components
	public Button startBtn;
	public Button startBtn2;
	public Button buyBtn;
	public Button buyBtn2;
	public ProgressBar.ProgressBarBehaviour progressBar;
	public GameController gameController;
	public Image itemImg;
	public GameObject locked;
	public GameObject unlocked;
	public GameObject glintContainer;
	public GameObject glint;
	public GameObject glint2;
	public GameObject underlay;
	public GameObject guanoStuff;
	public GameObject profitBarBg;
	public GameObject profitBarGuanoBg;
	public GameObject profitBarGuanoFg;
	public GameObject underlayGunao;
	public GameObject fillerNormal;
	public GameObject fillerGuanoDirt;
	public GameObject fillerGuanoMask;
	public GameObject bgGuano;
	public Image lockedImage;
	public Image lockedItemImage;
	public GameObject cashImage;
	public GameObject timerImage;
	public GameObject seedImage;
	public GameObject graySeedImage;
	public Image buyBtnImage;

	public int myIndex;
	#endregion

	#region UI Components 
	public Text currentAmtLabel;
	public Text timeLabel;
	public Text nameLabel;
	public Text profitLabel;
	// Buy
	public Text buyAmtText;
	public Text buyText;
	public Text buyTextLocked;
	public Text buySuffixText;
	public ProgressBar.ProgressBarBehaviour amountBar;
	#endregion

	#region properties
	#endregion

	#region Global vars

	/// <summary>
	/// The row's anchored Y captured in Start; Reset positions from it, so repeated resets don't
	/// stack the 300-unit shift.
	/// </summary>
	private float originalY;
	/// <summary>
	/// Update calls Reset on the first loaded frame, and Reset sets this flag so the call happens
	/// once.
	/// </summary>
	private bool wasReset;
	private bool wasRunning;
	/// <summary>
	/// Tracks the change from zero owned to owned, so RefreshUINewAmount swaps to the unlocked
	/// layout once and sets justUnlocked. That makes RefreshUI repaint the buy button even when
	/// buttonWasDisabled already matches.
	/// </summary>
	private bool wasLocked = true;
	private bool rockingRight = true;
	private float baseSpeed = 100;
	private Stopwatch stopwatch = new Stopwatch();
	private bool justUnlocked;
	private bool manuallyTapped;

	/// <summary>
	/// A cycle time at or below this many seconds is treated as continuous: the bar stays full, the
	/// timer reads zero and the glint sweeps.
	/// </summary>
	private const float SHOW_GLINT = .2f;

	/// <summary>
	/// The last affordability state painted; RefreshUI swaps the button sprites only when it
	/// changes.
	/// </summary>
	bool buttonWasDisabled;
	bool glintActive;
	#endregion

	// Use this for initialization
	void Start()
	{
		startBtn.onClick.AddListener(() => {startBusinessUp(true); });
		startBtn2.onClick.AddListener(() => {startBusinessUp(false); });

		buyBtn.onClick.AddListener(() => {buyBusiness(); });
		buyBtn2.onClick.AddListener(() => {buyBusiness(); });

		RectTransform r = transform.GetComponent<RectTransform>();
		Vector3 pos = r.anchoredPosition;
		originalY = pos.y;
	}

	private void startBusinessUp(bool button1){
		// During the tutorial only the first strain may be started, except in Done and
		// WaitingForCash, where any row works. Unowned rows play an error, and rows already
		// running ignore the tap.
		if(gameController.gameState.tutorialStep == GameController.TutorialStep.Done || 
			(gameController.gameState.tutorialStep == GameController.TutorialStep.ClickHomeGrown && myIndex == 0 ) ||
			gameController.gameState.tutorialStep == GameController.TutorialStep.WaitingForCash ||
			(gameController.gameState.tutorialStep == GameController.TutorialStep.KeepClicking && myIndex == 0 )||
			(gameController.gameState.tutorialStep == GameController.TutorialStep.KeepClicking2 && myIndex == 0)
		){
			if(gameController.gameState.businesses[myIndex].baseAmount == 0){
				gameController.soundManager.PlayErrorSound();
				return;
			}
			if(gameController.gameState.businesses[myIndex].running){
				return;
			}
			manuallyTapped = true;
			if(button1){
				// The shared tap animation is moved to whichever button was pressed before it is
				// restarted.
				gameController.tapAnimation.transform.position = startBtn.transform.position;
			}else{
				gameController.tapAnimation.transform.position = startBtn2.transform.position;
			}

			gameController.tapAnimation.GetComponent<TestAnimator>().Reset();
				gameController.soundManager.PlayClickSound();
				gameController.beginProfitBar(myIndex);
				if(gameController.gameState.tutorialStep == GameController.TutorialStep.KeepClicking && myIndex == 0){
					gameController.NextTutorial();
				}
		}
	}

	public void TriggerCashAnimation(){
		// Only an idle cash animation is moved and restarted, so quick successive purchases don't
		// cut one short.
		if(gameController.cashAnimation.GetComponent<TestAnimator>().isIdle){
			manuallyTapped = false;
			gameController.cashAnimation.transform.position = startBtn.transform.position;
			gameController.cashAnimation.GetComponent<TestAnimator>().Reset();
		}
	}

	void buyBusiness(){
		// && binds tighter than ||, so each unparenthesized step and index pair is checked as a
		// unit.
		if(gameController.gameState.tutorialStep == GameController.TutorialStep.Done || 
			gameController.gameState.tutorialStep == GameController.TutorialStep.BuyAnotherHomeGrown && myIndex == 0 ||
			gameController.gameState.tutorialStep == GameController.TutorialStep.BuyNextStrain && myIndex == 1 ||
			gameController.gameState.tutorialStep == GameController.TutorialStep.WaitingForCash ||
			(gameController.gameState.tutorialStep == GameController.TutorialStep.KeepClicking && myIndex == 0 )||
			(gameController.gameState.tutorialStep == GameController.TutorialStep.KeepClicking2 && myIndex == 0)
		){

			gameController.soundManager.PlayClickSound();
			bool success = gameController.buyAnother(myIndex);
			if(success){
				gameController.soundManager.PlayPurchase();
				RefreshUINewAmount();
				RefreshUI();
				TriggerCashAnimation();
				gameController.gui.UpdateAvatar();
			}else{
				gameController.soundManager.PlayErrorSound();
			}
			// These tutorial checks run whether the purchase succeeded or not; BuyAnotherHomeGrown
			// advances only once the first strain owns at least two.
			if(gameController.gameState.tutorialStep == GameController.TutorialStep.BuyAnotherHomeGrown && myIndex == 0 && gameController.gameState.businesses[0].baseAmount >= 2){
				gameController.NextTutorial();
			}else if(gameController.gameState.tutorialStep == GameController.TutorialStep.BuyNextStrain && myIndex == 1){
				gameController.NextTutorial();
			}else if(gameController.gameState.tutorialStep == GameController.TutorialStep.KeepClicking && myIndex == 0){
				gameController.NextTutorial();
			}
		}
	}

	public void ShowGuanoButton(bool show){
		// A row that is already fertilized never shows the guano button, and the button and
		// underlay are always shown opposite each other.
		if(show && gameController.gameState.businesses[myIndex].guano){
			show = false;
		}
		guanoStuff.SetActive(show);
		underlay.SetActive(!show);
	}

	public void ActivateGuano(bool onreset = false){
		// With onreset false, one guano is spent, reported and shown. With onreset true, only the
		// flag, the profit boost and the visuals are applied, and nothing is saved.
		if(!onreset){
			gameController.gameState.guano--;

			gameController.platformUtils.SendCurrencyEvent("guano", 1, "fertilize", null, "strain" + myIndex, true, false);
			gameController.platformUtils.UpdateCurrency(-1, PlatformUtils.CurrencyTypes.GUANO);
			gameController.gui.ShowGuanoEffect(myIndex);
		}
		gameController.gameState.businesses[myIndex].guano = true;
		// Each call multiplies again: 10 per cycle becomes 77.7, and a second call would give
		// about 603.7.
		gameController.gameState.businesses[myIndex].profitPerCycle = 
			7.77f * gameController.gameState.businesses[myIndex].profitPerCycle;
		RefreshUI();
		GuanoUIUpdate(true);

		if(!onreset){
			gameController.ActivateGuano();
			gameController.platformUtils.SavePPI();
			gameController.SaveState(true);
		}
	}

	public void GuanoUIUpdate(bool showGuano){
		profitBarGuanoBg.SetActive(showGuano);
		profitBarGuanoFg.SetActive(showGuano);
		profitBarBg.SetActive(!showGuano);

		fillerGuanoDirt.SetActive(showGuano);
		fillerGuanoMask.SetActive(showGuano);
		fillerNormal.SetActive(!showGuano);

		// The progress bar fills whichever rect m_FillRect names, so switching it makes the same
		// percentages draw into the guano mask or the normal filler.
		if(showGuano){
			progressBar.m_FillRect = fillerGuanoMask.GetComponent<RectTransform>();
		}else{
			progressBar.m_FillRect = fillerNormal.GetComponent<RectTransform>();
		}

		if(showGuano){
			profitLabel.color = new Color(154f/255, 225f/255, 70f/255, 255f/255);//#9AE146
		}else{
			profitLabel.color = new Color(255f/255, 225f/255f, 255f/255, 255f/255);//#FFE1FF
		}
	}

	public void Reset(){
		wasReset = true;
		buttonWasDisabled = false;
		glintActive = false;
		wasLocked = true;
		// Every row returns to the locked layout except index 0, which is always shown unlocked.
		locked.SetActive(true);
		unlocked.SetActive(false);
		glintContainer.SetActive(false);
		if(myIndex == 0){
			wasLocked = false;
			locked.SetActive(false);
			unlocked.SetActive(true);
		}
		lockedItemImage.sprite = gameController.getSpriteForBusinessIndex(myIndex);
		itemImg.sprite = gameController.getSpriteForBusinessIndex(myIndex);
		// In MODE_GOT the row rises 300 units above its Start position only when the bong tap bar
		// is used, and otherwise keeps its current position; other modes restore originalY.
		if(GameController.MODE_GOT){
			timeLabel.color = new Color(199f/255, 226f/255, 58f/255, 255f/255);//#C7E23A
			fillerNormal.GetComponent<Image>().sprite =  gameController.greenFill420;
			if(gameController.USES_BONG_TAP_BAR){
				RectTransform r = transform.GetComponent<RectTransform>();
				Vector3 pos = r.anchoredPosition;
				pos.y = originalY + 300;
				r.anchoredPosition = pos;
			}
		}else{
			timeLabel.color = new Color(177f/255, 1f, 82f/255, 255f/255);//#B1FF52
			fillerNormal.GetComponent<Image>().sprite = gameController.greenFill;
			RectTransform r = transform.GetComponent<RectTransform>();
			Vector3 pos = r.anchoredPosition;
			pos.y = originalY;
			r.anchoredPosition = pos;
		}
	
	}

	public void RefreshUINewAmount(){
		if(gameController == null){
			// When the reference is not set, falls back to the GameController on the object named
			// System.
			gameController = GameObject.Find("System").GetComponent<GameController>();
		}
		int businessAmount = gameController.gameState.businesses[myIndex].baseAmount;
		if(businessAmount > 0){
			currentAmtLabel.text = "" + businessAmount;
			if(wasLocked){
				wasLocked = false;
				locked.SetActive(false);
				unlocked.SetActive(true);
				justUnlocked = true;
			}
				int nextBonusIndex = gameController.gameState.businesses[myIndex].nextBonusIndex;
				// Progress toward the next unlock goal counts from the last goal reached. With no
				// previous bonus, 10 owned of a 25 goal gives 40%. With a last bonus of 25, a goal
				// of 50 and 30 owned, it is 5/25 = 20%. The int cast truncates the decimal result.
				if(nextBonusIndex >= 0){
					// A missing unlocks list stops here, after the amount label has already been
					// updated.
					if(gameController.unlocksList == null){
						return;
					}
					Unlocks bonus = gameController.unlocksList[nextBonusIndex];
					int lastBonusAmount = gameController.gameState.businesses[myIndex].lastBonusAmount;
					int amountPercent = 0;
					if(lastBonusAmount == 0){
						amountPercent = (int)((decimal)(gameController.gameState.businesses[myIndex].baseAmount) / new decimal(bonus.goal) * new decimal(100));
					}else{
						// When the goal minus the last bonus is not positive, the bar gets 0; the
						// equal case is also logged.
						if(bonus.goal - lastBonusAmount == 0){
							UnityEngine.Debug.LogError("Divided by Zero Here" + myIndex + " nexeUnlockGoal " + bonus.goal + " lastBonus " + lastBonusAmount);
						}
						if(bonus.goal - lastBonusAmount > 0){
							amountPercent = (int)((decimal)(gameController.gameState.businesses[myIndex].baseAmount - lastBonusAmount) / new decimal(bonus.goal - lastBonusAmount) * new decimal(100));
						}
					}
						amountBar.SetFillerSizeAsPercentage(amountPercent, false);
				}
			}
		}

	public void RefreshUI(){
		if(gameController == null){
			gameController = GameObject.Find("System").GetComponent<GameController>();
		}
		// An index outside the businesses array logs an error and repaints nothing.
		if(myIndex < 0 || myIndex >= gameController.gameState.businesses.Length){
			UnityEngine.Debug.LogError("RefreshUI Exception - No Index" + myIndex);
			return;
		}

		int businessAmount = gameController.gameState.businesses[myIndex].baseAmount;
		// totalCost returns the price and the unit count for the current buy multiplier, packed as
		// [cost, amount].
		double[] costAndAmount = this.totalCost();
		double totalCost = costAndAmount[0];
		int bulkAmount = (int) costAndAmount[1];
		// With none owned, the row shows the locked card, and its button is enabled and brightly
		// tinted only when cash covers the first purchase.
		if(businessAmount == 0){
			nameLabel.text = gameController.gameState.businesses[myIndex].name;
			//cost of first 
			buyTextLocked.text = NumberUtils.GetNumberString(totalCost, false, false, NumberUtils.MIL);
			//Can we buy a business?  Paint it green or gray
			Button lockedBtn = locked.transform.Find("LockedBtn").GetComponent<Button>();
			if(totalCost <= gameController.gameState.totalCash){
				lockedBtn.enabled = true;
				lockedItemImage.color = Color.white;
				if(GameController.MODE_GOT){
					buyTextLocked.color = new Color(199f/255, 226f/255, 58f/255, 255f/255);//#C7E23A
				}else{
					buyTextLocked.color = new Color(193f/255, 1, 119f/255, 255f/255);//#C1FF77
				}
				lockedImage.sprite = gameController.purpleLg;
				cashImage.GetComponent<Image>().sprite = gameController.currencyImage;
			}else{
				lockedBtn.enabled = false;
				lockedItemImage.color = new Color(0,0,0,.7f);
				buyTextLocked.color = new Color(183f/255, 183f/255, 183f/255, 255f/255);//#B7B7B7
				lockedImage.sprite = gameController.timerOverlay;
				cashImage.GetComponent<Image>().sprite = gameController.currencyImageLocked;
			}

		}else{
			if(locked.activeSelf){
				locked.SetActive(false);
				unlocked.SetActive(true);
			}
			timerImage.GetComponent<Image>().sprite = gameController.timerImage;
			// Can we afford to buy more?  
			if(totalCost > gameController.gameState.totalCash){
				// justUnlocked forces one repaint after unlocking, even when the cached state
				// already matches.
				if(!buttonWasDisabled || justUnlocked){
					justUnlocked = false;
					buttonWasDisabled = true;
					buyBtn.enabled = false;
					buyBtnImage.sprite = gameController.purpleLgLocked;
					graySeedImage.SetActive(true);
					seedImage.SetActive(false);
				}

			}else{
				if(buttonWasDisabled || justUnlocked){
					justUnlocked = false;
					buttonWasDisabled = false;
					buyBtn.enabled = true;
					buyBtnImage.sprite = gameController.purpleLg;
					graySeedImage.SetActive(false);
					seedImage.SetActive(true);
				}
			}


			// Cost To buy
			buyAmtText.text = "*" + bulkAmount;
			// A cost at or beyond double.MaxValue, including positive infinity, reads as Maxed!.
			if(totalCost >= double.MaxValue){
				buyText.text = "Maxed!";
				buySuffixText.text = "";
			}else{
				buyText.text = NumberUtils.GetNumberString(totalCost, false, true, 1000);
				buySuffixText.text = NumberUtils.GetNumberString(totalCost, true, false, 1000);
			}


			if(gameController.gameState.businesses[myIndex].analyst){
				double pPerPer = gameController.getProfitPerPeriod(myIndex);
				// With an analyst, profit is shown per second: 120 per 4-second cycle reads
				// 30/sec.
				double profitPerSecond = gameController.getProfitPerPeriod(myIndex) / gameController.gameState.businesses[myIndex].cooldownTime;

				profitLabel.text = NumberUtils.GetNumberString(profitPerSecond, false, false, NumberUtils.MIL) + "/sec";
				profitLabel.fontSize = 70;
			}else{
				profitLabel.text = NumberUtils.GetNumberString(gameController.getProfitPerPeriod(myIndex), false, false, NumberUtils.MIL);
			}
			// The glint container is turned on once for a running continuous cycle; only Reset
			// clears glintActive.
			if(gameController.gameState.businesses[myIndex].cooldownTime <= SHOW_GLINT && gameController.gameState.businesses[myIndex].running && !glintActive){
				glintActive = true;
				glintContainer.SetActive(true);
			}

		}
	}

	private double[] totalCost(){
		double[] retVals = new double[2];
		int amount = 1;
		double cost = 0;
		double totalCost = gameController.gameState.businesses[myIndex].costForNext;

		if(gameController.gameState.amountMultiplier == 0){ //0 means max
			// With max selected but nothing affordable, the price of a single unit is shown, so
			// the row still displays a cost.
			int max = gameController.gameState.businesses[myIndex].numCanAfford;
			if(max == 0){
				max = 1;
				totalCost = gameController.getCostForNext(myIndex, 1);
			}
			amount = max;
			cost = totalCost;
		}else{
			// A fixed multiplier prices exactly that many units, whether or not they are
			// affordable.
			amount = gameController.gameState.amountMultiplier;
			cost = gameController.getCostForNext(myIndex, amount);
		}
		retVals[0] = cost;
		retVals[1] = amount;
		return retVals;
	}

	// Update is called once per frame
	void Update()
	{
		if(gameController == null){
			gameController = GameObject.Find("System").GetComponent<GameController>();
		}
		// Nothing is drawn until the controller has loaded its state.
		if(!gameController.loaded){
			return;
		}
		if(gameController.gameState.businesses[myIndex].running){
			startBtn.gameObject.transform.rotation = Quaternion.identity; //No rotation while running so it stops rocking
			if(gameController.gameState.businesses[myIndex].cooldownTime <= SHOW_GLINT){
				progressBar.SetFillerSizeAsPercentage(100, false);
				timeLabel.text = "" + NumberUtils.TimeFormat(0);
			}else{
				wasRunning = true;
				// The bar percent is elapsed time over cycle time: 3 of 10 seconds gives 30. The
				// label shows 10 - 3 + 1 = 8, and the clamp keeps it at 10 rather than 11 at the
				// start of a cycle.
				int percent = (int)((float)gameController.gameState.businesses[myIndex].currentTime / (float)gameController.gameState.businesses[myIndex].cooldownTime * 100d);
				progressBar.SetFillerSizeAsPercentage(percent, false);
				double timeRemaining = gameController.gameState.businesses[myIndex].cooldownTime - gameController.gameState.businesses[myIndex].currentTime + 1;
				if(timeRemaining > gameController.gameState.businesses[myIndex].cooldownTime){
					timeRemaining = gameController.gameState.businesses[myIndex].cooldownTime;
				}
				timeLabel.text = "" + NumberUtils.TimeFormat(timeRemaining);
			}
		}else if(gameController.gameState.businesses[myIndex].baseAmount > 0){			
			if(gameController.gameState.businesses[myIndex].cooldownTime <= SHOW_GLINT){
				progressBar.SetFillerSizeAsPercentage(100, false);
				timeLabel.text = "" + NumberUtils.TimeFormat(0);
			}else if(wasRunning){
				wasRunning = false;
			}else{
				progressBar.SetFillerSize(0);
				timeLabel.text = "" + NumberUtils.TimeFormat(gameController.gameState.businesses[myIndex].cooldownTime);
			}

			float speed = baseSpeed;
			// Idle owned rows rock the start button. Quaternion z is sin(angle/2), so direction
			// flips near ±11.5 degrees, and the part of each swing before it crosses zero runs at
			// 75% speed.
			Quaternion rotation = startBtn.gameObject.transform.rotation;
			if(rockingRight){ //positive
				if(rotation.z > 0){
					speed = baseSpeed;
				}else{
					speed = baseSpeed * .75f;
				}
			}else{//negative
				if(rotation.z < 0){
					speed = -baseSpeed;
				}else{
					speed = -(baseSpeed * .75f);
				}
			}
			if(rotation.z >= .1){
				rockingRight = false;
			}
			if(rotation.z <= -.1){
				rockingRight = true;
			}
			startBtn.gameObject.transform.Rotate(0, 0, speed * Time.deltaTime);
		}
		if(gameController.gameState.businesses[myIndex].cooldownTime <= SHOW_GLINT && gameController.gameState.businesses[myIndex].running){
			moveGlint(glint);
			moveGlint(glint2);
		}
		// This sits after the loaded check, so the first Reset happens only once state has loaded.
		if(!wasReset){
			Reset();
		}
	}

	private void moveGlint(GameObject g){
		Vector3 tempPos = g.transform.localPosition;
		// The glint advances 15 units per frame regardless of frame time, and wraps to the
		// container's left edge once it is 100 units past the right edge.
		tempPos.x += 15;
		RectTransform containerRect = glintContainer.GetComponent<RectTransform>();
		if(tempPos.x > (containerRect.rect.x + containerRect.rect.width + 100)){
			tempPos.x = containerRect.rect.x;
		}
		g.transform.localPosition = tempPos;

	}
}
