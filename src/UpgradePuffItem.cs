/*
 * Drives one shop entry for a Puff Puff upgrade, or for the fast-purchase entry when fastPurchase
 * is set. Start runs Init, which looks up the shared GameController and SoundManager and the child
 * UI elements, then SetTexts. SetTexts sets the labels and the locked look, and SetSpriteImages
 * picks the icon. A button click calls GainItem, which checks the ppp balance and may ask for
 * confirmation. DoSpendPuff then applies the effect, records the purchase, hides the entry and
 * deducts the price.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UpgradePuffItem : MonoBehaviour
{

	GameController gameController;
	SoundManager soundManager;
	Button myButton;
	Image itemImg, myButtonImg, holderImg, cashImg;
	public int index;
	public PuffPuffUpgrade upgrade;
	public bool canAfford = false;
	public bool showLater = false;
	Text titleTxt, costTxt, descTxt;
	public bool fastPurchase = false;

	// Use this for initialization
	void Start ()
	{
		Init ();
		myButton.onClick.AddListener (() => {
			GainItem ();
		});

	}

	/// <summary>
	/// GameController is looked up only when it is not yet set, but SoundManager is fetched again
	/// on every call. The children are found by fixed paths under this transform.
	/// </summary>
	void Init ()
	{
		if (gameController == null) {
			gameController = GameObject.Find ("System").GetComponent<GameController> ();
		}
		soundManager = GameObject.Find ("System").GetComponent<SoundManager> ();

		titleTxt = this.transform.Find ("Title").GetComponent<Text> ();
		costTxt = this.transform.Find ("AmtPanel/Cost").GetComponent<Text> ();
		descTxt = this.transform.Find ("Desc").GetComponent<Text> ();
		itemImg = this.transform.Find ("ItemImg").GetComponent<Image> ();

		holderImg = this.transform.Find ("Holder").GetComponent<Image> ();
	
		itemImg.enabled = true;
		myButton = transform.Find ("BTN").GetComponent<Button> ();
		myButtonImg = transform.Find ("BTN").GetComponent<Image> ();

		cashImg = this.transform.Find ("AmtPanel/GameObject/CashIcon").GetComponent<Image> ();


		SetTexts ();
	}


	void SetSpriteImages (bool locked)
	{

		if (upgrade == null) {
			if (locked) {
				itemImg.sprite = gameController.allStrainsImgLocked;
			} else {
				itemImg.sprite = gameController.allStrainsImg;
			}
			return;
		}
			
		// businessIndex 0 and -1 are global upgrades, and their icon depends on whether
		// pppEffectiveness is positive. Positive indices are 1-based, so index 3 asks for sprite
		// 2.
		if (upgrade.businessIndex < 1) {
			if (upgrade.pppEffectiveness > 0) {
				if (locked) {
					itemImg.sprite = gameController.pppEffectivenessImgLocked;
				} else {
					itemImg.sprite = gameController.pppEffectivenessImg;
				}
			} else {
				if (locked) {
					itemImg.sprite = gameController.multiplierImgLocked;
				} else { 
					itemImg.sprite = gameController.multiplierImg;
				}
			}
		} else {
			itemImg.sprite = gameController.getSpriteForBusinessIndex (upgrade.businessIndex - 1, locked);

		} 

	}

	public void GainItem (bool viaFastPurchase = false)
	{
		
		// Before initialization a click only initializes and buys nothing.
		if (gameController == null) {
			Init ();
			return;
		} 

		// The fast-purchase entry hands the work to the controller; when it is reached with
		// viaFastPurchase true, it returns without acting.
		if (fastPurchase) {

			if (!viaFastPurchase) {
				gameController.FastPurchaseUpgradePuff ();
				gameController.platformUtils.SendEvent ("UpgradePuff", "Fast Purchase", true);
			}
			return;
		}
		if (gameController.gameState.ppp >= upgrade.price) 
		{
			
			// A price above 1% of the balance needs confirmation: with 10,000 ppp, a price of 150
			// opens the dialog and a price of 80 buys at once.
			if (upgrade.price > (gameController.gameState.ppp * 0.01)) {
				gameController.gui.ShowConfirmGem ("Are You Sure?", "Want to spend " + NumberUtils.StripDecimal (NumberUtils.GetNumberString (upgrade.price), upgrade.price) + " Puff Puff?", 0, upgrade.price, HighGUI.ConfirmGemType.PUFF, DoSpendPuff);
			} else {
				DoSpendPuff (0, upgrade.price, HighGUI.ConfirmGemType.PUFF, viaFastPurchase);
			}
		} else {
			soundManager.PlayErrorSound ();
			Debug.Log ("Not enough money");
		}


	}

	/// <summary>
	/// This overload has the shape the confirmation dialog calls back, and it forwards as a normal,
	/// non-fast purchase.
	/// </summary>
	void DoSpendPuff (int amt, double price, HighGUI.ConfirmGemType type)
	{
		DoSpendPuff (amt, price, type, false);
	}


	void DoSpendPuff (int amt, double price, HighGUI.ConfirmGemType type, bool viaFastPurchase = false)
	{
		gameController.platformUtils.SendEvent ("UpgradePuff", upgrade.name, true);
		gameController.platformUtils.SendCurrencyEvent ("puffpuff", (int)price, "Upgrade", null, upgrade.name, true);

		// The effect depends on businessIndex. With 0, profits of every business are multiplied,
		// using the 1-based indices 1..Length. With -1, pppEffectiveness rises by the percent
		// divided by 100. A positive index uses its profit multiplier if that is nonzero, and
		// otherwise adds commodities through the 0-based index.
		if (upgrade.businessIndex == 0) {
			for (int i = 0; i < gameController.gameState.businesses.Length; i++) {
				gameController.multiplyProfits (i + 1, upgrade.profitMultiplier);
			}
		} else if (upgrade.businessIndex == -1) {
			gameController.gameState.pppEffectiveness += (upgrade.pppEffectiveness / 100);
		} else if (upgrade.profitMultiplier != 0) {
			gameController.multiplyProfits (upgrade.businessIndex, upgrade.profitMultiplier);
		} else if (upgrade.addCommodities > 0) {
			Debug.Log ("Add Commodities " + upgrade.addCommodities);
			gameController.IncreaseStrainAmount (upgrade.businessIndex - 1, upgrade.addCommodities);
			gameController.refreshBusinessUI (true);
			gameController.moneyChanged = true;
		}

		Debug.Log ("Successfully");
		// The purchase is recorded, the entry hidden and the price deducted whichever effect
		// branch ran.
		gameController.gameState.upgradesPuff [index] = true;

		this.gameObject.SetActive (false);

		gameController.removeUpgradePuff ();

		gameController.UpdatePuff (-price, viaFastPurchase);

		// During fast purchase the sound and save are skipped for each item.
		if (!viaFastPurchase) {
			soundManager.PlayPurchase ();
			gameController.SaveState (false);
		}
	}

	public bool checkIfCanAfford ()
	{

		if (gameController == null) {
			Init ();
			return false;
		}

		if (gameController == null || upgrade == null) {
			return false;
		}
				
		// The fast-purchase entry never counts as affordable here; SetTexts locks it by its cost
		// instead.
		if (fastPurchase) {
			return false;
		}

		this.canAfford = gameController.gameState.ppp >= upgrade.price;
		return this.canAfford;

	}

	public void SetTexts ()
	{
		if (gameController == null) {
			Init ();
			return;
		}

		bool locked = false;

		if (fastPurchase) {
			titleTxt.text = "Fast Purchase Upgrader";
			descTxt.text = "Buy as many upgrades as you can!";
			double cost = gameController.FastPurchaseUpgradePuffCost ();
			costTxt.text = "" + NumberUtils.StripDecimal (NumberUtils.GetNumberString (cost), cost);
			// A cost of zero or less locks the fast-purchase entry.
			locked = cost <= 0;
		} else { 
			if (upgrade == null) {
				return;
			}

			if (upgrade.businessIndex == 0) {
				titleTxt.text = "Upgrade ALL";
				descTxt.text = ("All Profits *" + upgrade.profitMultiplier);
			} else if (upgrade.businessIndex == -1) {
				titleTxt.text = "PuffPuff Upgrade";
				descTxt.text = ("Puff Puff Effectiveness: +" + upgrade.pppEffectiveness + "%");
			} else {
				titleTxt.text = upgrade.name;
				if (upgrade.profitMultiplier != 0) {
					// businessIndex is 1-based, so businesses[businessIndex - 1] names the target
					// business.
					descTxt.text = (gameController.gameState.businesses [upgrade.businessIndex - 1].name + " Profit *" + upgrade.profitMultiplier);
				} else if (upgrade.pppEffectiveness != 0) {
					descTxt.text = (gameController.gameState.businesses [upgrade.businessIndex - 1].name + " PPP +" + upgrade.pppEffectiveness + "%");
				} else {
					descTxt.text = (gameController.gameState.businesses [upgrade.businessIndex - 1].name + " Add " + upgrade.addCommodities);
				}
			}

			costTxt.text = "" + NumberUtils.StripDecimal (NumberUtils.GetNumberString (upgrade.price), upgrade.price);
			locked = !checkIfCanAfford ();
		}

		// The locked state disables the button and greys the cost text to 200/255. The unlocked
		// branch restores the active sprites.
		if (locked) {
			myButtonImg.sprite = gameController.purpleSmLocked;
			myButton.enabled = false;
			canAfford = false;
			holderImg.sprite = gameController.lockedBasicWindow;
			costTxt.color = new Color (200f / 255f, 200f / 255f, 200f / 255f);
			cashImg.sprite = gameController.puffImageLocked;
		} else {
			myButtonImg.sprite = gameController.purpleSm;
			myButton.enabled = true;
			canAfford = true;
			holderImg.sprite = gameController.unlockBasicWindow;
			costTxt.color = new Color (255f, 255f, 255f);
			cashImg.sprite = gameController.puffImage;

		}

		SetSpriteImages (locked);
	
	}


}
