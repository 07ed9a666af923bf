/*
 * One row in the cash upgrade shop. It is either a regular upgrade described by upgrade or, when
 * fastPurchase is set, a row that calls GameController.FastPurchaseUpgrade. Start runs Init and
 * then wires the button to GainItem. SetTexts writes the name, effect and price, locks the row
 * when it cannot be paid for, and has updateImages pick the icon. GainItem takes totalCash,
 * applies the effect, marks the upgrade as owned, hides the row and saves, but skips the sound and
 * the save when viaFastPurchase is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeItem : MonoBehaviour
{
    GameController gameController;
    SoundManager soundManager;
    Button myButton;
    Image myButtonImg;
    Image itemImg;
    Image holderImg;
    public int index;
    /// <summary>
    /// Holds the last result computed by checkIfCanAfford.
    /// </summary>
    public bool canAfford;
    public bool showLater;
    public CashUpgrade upgrade;

    Text titleTxt;
    Text costTxt;
    Text costSuffixTxt;
    Text descTxt;
    Image cashImg;

    public bool fastPurchase;

    // Use this for initialization
    void Start ()
    {
        Init();		

        // The listener is added only after Init, because Init is what finds myButton.
        myButton.onClick.AddListener(() => {
            GainItem();
        });
    }
	
    void Init()
    {
        if (gameController == null)
        {
            gameController = GameObject.Find("System").GetComponent<GameController>();
        }

        soundManager = GameObject.Find("System").GetComponent<SoundManager>();

        titleTxt = transform.Find("Title").GetComponent<Text>();
        costTxt = transform.Find("AmtPanel/Cost").GetComponent<Text>();
        descTxt = transform.Find("Desc").GetComponent<Text>();
        itemImg = transform.Find("ItemImg").GetComponent<Image>();
        holderImg = transform.Find("Holder").GetComponent<Image>();

        itemImg.enabled = true;

        myButton = transform.Find("BTN").GetComponent<Button>();
        myButtonImg = transform.Find("BTN").GetComponent<Image>();
        cashImg = transform.Find("AmtPanel/GameObject/CashIcon").GetComponent<Image>();

        SetTexts();
    }

    void updateImages(bool locked)
    {
        // Without an upgrade the row shows the all-strains icon, in its locked variant when
        // locked.
        if (upgrade == null)
        {
            if (locked)
            {
                itemImg.sprite = gameController.allStrainsImgLocked;
            }
            else
            {
                itemImg.sprite = gameController.allStrainsImg;
            }
            return;
        }

        // For businessIndex 0 or less, PPP effectiveness upgrades get their own icon and all
        // others get the global multiplier icon.
        if (upgrade.businessIndex < 1)
        {
            if (upgrade.pppEffectiveness > 0)
            {
                if (locked)
                {
                    itemImg.sprite = gameController.pppEffectivenessImgLocked;
                }
                else
                {
                    itemImg.sprite = gameController.pppEffectivenessImg;
                }
            }
            else
            {
                if (locked)
                {
                    itemImg.sprite = gameController.multiplierImgLocked;
                }
                else
                {
                    itemImg.sprite = gameController.multiplierImg;
                }
            }
        }
        else
        {
            // The 1-based index is shifted to the 0-based sprite lookup, so businessIndex 3 asks
            // for sprite 2.
            itemImg.sprite = gameController.getSpriteForBusinessIndex(upgrade.businessIndex - 1, locked);
        }
    }

    public void GainItem(bool viaFastPurchase = false)
    {
        // Runs Init on demand when GainItem is called before Start has found the controller.
        if (gameController == null)
        {
            Init();
        }

        // A fast purchase row only sends the event and calls FastPurchaseUpgrade on a direct
        // click; a call with viaFastPurchase true does nothing here.
        if (fastPurchase)
        {
            if (!viaFastPurchase)
            {
                gameController.platformUtils.SendEvent("Upgrade", "Fast Purchase", true);
                gameController.FastPurchaseUpgrade();
            }
            return;
        }

        // Equal cash is enough, so a totalCash of 100 buys an upgrade priced 100.
        if (gameController.gameState.totalCash >= upgrade.price)
        {
            gameController.platformUtils.SendEvent("Upgrade", upgrade.name, true);

            gameController.gameState.upgrades[index] = true;

            // Only one effect is applied. A profit multiplier above 1 takes precedence, and a
            // multiplier of exactly 1 falls through to the PPP check.
            if (upgrade.profitMultiplier > 1)
            {
                gameController.multiplyProfits(upgrade.businessIndex, upgrade.profitMultiplier);
            }
            else if (upgrade.pppEffectiveness >= 1)
            {
                gameController.updatePPPEffectiveness(upgrade.businessIndex, upgrade.pppEffectiveness);
            }

            // The row hides itself before removeUpgrade runs and before the cash is deducted.
            gameObject.SetActive(false);
                        
            gameController.removeUpgrade();


            // The price is taken off as a negative cash change, and the fast purchase flag is
            // passed along.
            gameController.UpdateCash(-upgrade.price, viaFastPurchase);

            // The purchase sound and the save happen only for a direct purchase.
            if (!viaFastPurchase)
            {
                soundManager.PlayPurchase();
                gameController.SaveState(false);
            }
        }
        else
        {
            // Not enough cash plays the error sound and changes no state.
            soundManager.PlayErrorSound();
            Debug.Log("Not enough money");
        }
    }

    public bool checkIfCanAfford()
    {
        if (gameController == null)
        {
            Init();
        }

        // Fast purchase rows and rows without an upgrade report false and leave canAfford
        // unchanged.
        if (fastPurchase)
        {
            return false;
        }

        if (upgrade == null)
        {
            return false;
        }


        // Refreshes canAfford as a side effect, so SetTexts keeps the field current.
        canAfford = (gameController.gameState.totalCash >= upgrade.price);

        return canAfford;
    }


    public void SetTexts()
    {
        if(gameController == null)
        {
            return;
        }
        bool locked = false;

        if (fastPurchase)
        {
            titleTxt.text = "Fast Purchase Upgrader";
            descTxt.text = "Buy as many upgrades as you can!";  
            
            // The fast purchase price comes from the controller, and a price of 0 or less locks
            // the row.
            double price = gameController.FastPurchaseUpgradeCost();
            costTxt.text = string.Empty + NumberUtils.StripZeroDecimal(NumberUtils.GetNumberString(price));
            
            locked = (price <= 0);
        }
        else
        {
            if (upgrade == null)
            {
                return;
            }

            titleTxt.text = upgrade.name;

            // businessIndex 0 means all profits, -1 means PPP effectiveness, and a positive value
            // counts from 1, so 2 reads the name of businesses[1].
            if (upgrade.businessIndex == 0)
            {
                descTxt.text = "All Profits *" + upgrade.profitMultiplier;
            }
            else if (upgrade.businessIndex == -1)
            {
                descTxt.text = "Puff Puff Effectiveness: +" + upgrade.pppEffectiveness + "%";
            }
            else
            {
                descTxt.text = gameController.gameState.businesses[upgrade.businessIndex - 1].name + " Profit *" + upgrade.profitMultiplier;
            }

            costTxt.text = string.Empty + NumberUtils.StripZeroDecimal(NumberUtils.GetNumberString(upgrade.price));

            // A regular row locks when totalCash is below its price.
            locked = !checkIfCanAfford();
        }

        if (!locked)
        {
            myButtonImg.sprite = gameController.purpleSm;
            // Disabling the Button component stops clicks from reaching GainItem while the row is
            // locked.
            myButton.enabled = true;
            holderImg.sprite = gameController.unlockBasicWindow;
            costTxt.color = new Color(0.7568628f, 1, 0.4666667f);
            cashImg.sprite = gameController.currencyImage;
        }
        else
        {
            myButtonImg.sprite = gameController.purpleSmLocked;
            myButton.enabled = false;
            holderImg.sprite = gameController.lockedBasicWindow;
            costTxt.color = new Color(0.7843137f, 0.7843137f, 0.7843137f);
            cashImg.sprite = gameController.currencyImageLocked;
        }

        // The icon is picked last so that it matches the final locked state.
        updateImages(locked);
    }

}
