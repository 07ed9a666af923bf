/*
 * Drives one shop row that sells a one-time purchase, either tied to the business at businessIndex
 * or a global upgrader. Start runs Init, which finds the shared controller, the sound manager and
 * the row's child widgets, then calls SetTexts to fill the row and pick its affordable or locked
 * look; the button is wired to BuyItem only after that. A completed purchase sets a flag on
 * gameState, hides the row and saves.
 */
using System;
using UnityEngine;
using System.Text;


public class ManagerItem : MonoBehaviour
{
	/// <summary>
	/// Normal and Discount are priced in cash; Analyst and both upgrader types are priced in ppp.
	/// </summary>
	public enum TrimmerType {Normal, Analyst, Discount, UpgradeSimple, UpgradeFastPurchase};
	
	/// <summary>
	/// A null gameController means Init has not run yet; checkIfCanAfford and SetTexts test it to
	/// initialize lazily.
	/// </summary>
	private GameController gameController;
	private SoundManager soundManager;

	private UnityEngine.UI.Button myButton;
	private UnityEngine.UI.Image myButtonImg;

	public string title;
	public double cost;
	
	public int businessIndex;
	public TrimmerType type;
	
	public bool canAfford;
	public bool showLater;

	[HideInInspector]
	private UnityEngine.UI.Text titleTxt;
	private UnityEngine.UI.Text costSuffixTxt;
	private UnityEngine.UI.Text costTxt;
	private UnityEngine.UI.Text descTxt;
	private UnityEngine.UI.Image itemImg;

	private UnityEngine.UI.Image dudeImg;
	private UnityEngine.UI.Image cashImg;
	private UnityEngine.UI.Image puffImg;
	private UnityEngine.UI.Image holderImg;
	
	void Start () 
	{
		Init();
		
		myButton.onClick.AddListener(() => { BuyItem(); });
	}

	void Init()
	{
		if(gameController == null)
		{
			gameController = GameObject.Find("System").GetComponent<GameController>();		
		}
		
		soundManager = GameObject.Find("System").GetComponent<SoundManager>();
		
		// Widgets are found by name path under this row, so renaming or moving a child in the
		// prefab makes the lookup return null and Init throw.
		myButton = transform.Find("BTN").GetComponent<UnityEngine.UI.Button>();
		myButtonImg = transform.Find("BTN").GetComponent<UnityEngine.UI.Image>();
	
		titleTxt = transform.Find( "Title" ).GetComponent<UnityEngine.UI.Text>();
		costTxt = transform.Find( "AmtPanel/Cost" ).GetComponent<UnityEngine.UI.Text>();
		costSuffixTxt = transform.Find( "CostSuffix" ).GetComponent<UnityEngine.UI.Text>();
		descTxt = transform.Find("Desc").GetComponent<UnityEngine.UI.Text>();
		itemImg = transform.Find("ItemImg").GetComponent<UnityEngine.UI.Image>();
	
		dudeImg = transform.Find("DudeImg").GetComponent<UnityEngine.UI.Image>();
		cashImg = transform.Find("AmtPanel/Currency/CashIcon").GetComponent<UnityEngine.UI.Image>();
		puffImg = transform.Find("AmtPanel/Currency/PuffIcon").GetComponent<UnityEngine.UI.Image>();
		holderImg = transform.Find( "Holder" ).GetComponent<UnityEngine.UI.Image>();
	
		SetTexts();
	}

    /// <summary>
    /// Builds a Resources path from the title: lowercased, dots dropped, spaces turned into
    /// underscores, so a title of Big Trim Co. gives Trimmers/hp_trimmer_big_trim_co, plus _locked
    /// when isLocked.
    /// </summary>
    public Sprite GetImageSprite(bool isLocked)
    {
        
        StringBuilder spriteName = new StringBuilder();
		var lower = title.ToLower();
		
		for(var i =0; i < lower.Length;i++)
		{
			if (lower[i] == '.') {continue;}
			if (lower[i] == ' ')
			{
				spriteName.Append('_');
			}
			else
			{
				spriteName.Append(lower[i]);
			}
		}

		string lockedSuffix = string.Empty;
		if (isLocked) {lockedSuffix = "_locked"; }

        string imageDir = "Trimmers";
        string modeSuffix = string.Empty;
        // The mode flags only affect non-upgrader types; when both are set, the event directory
        // wins but the suffix from this first check is kept.
        if (GameController.MODE_GOT && type != TrimmerType.UpgradeSimple && type != TrimmerType.UpgradeFastPurchase)
        {
            imageDir = "Trimmers420";
            modeSuffix = "_gos";
        }
        if (GameController.SPECIAL_EVENT && type != TrimmerType.UpgradeSimple && type != TrimmerType.UpgradeFastPurchase)
        {
            imageDir = "TrimmersEvent";
        }

        return Resources.Load<Sprite>(imageDir+"/hp_trimmer_" + spriteName + modeSuffix + lockedSuffix);
    }

	void SetImage(bool isLocked)
	{
		Sprite sprite = GetImageSprite(isLocked);

		if (sprite != null)
		{
			dudeImg.sprite = sprite;
		}

	}

	/// <summary>
	/// Cash purchases finish here and send the Manager event; ppp purchases go through DoSpendPuff,
	/// which calls PurchaseOk itself, so purchasedItem stays false on that path.
	/// </summary>
	public void BuyItem()
	{
		bool purchasedItem = false;
		//cost in cash
		if(type == TrimmerType.Normal || type == TrimmerType.Discount)
		{
			if(gameController.gameState.totalCash >= cost)
			{
								
				gameController.UpdateCash(-cost);
				
				if(type == TrimmerType.Normal)
				{
					gameController.gameState.businesses[businessIndex].automatic = true;
					gameController.beginProfitBar(businessIndex);
				}
				else
				{
					gameController.gameState.businesses[businessIndex].discount = true;
					// Scales the cycle cost by 0.00001, the 99.999% reduction the Discount
					// description shows.
					gameController.gameState.businesses[businessIndex].costPerCycle *= .00001;
				}
				purchasedItem = true;
			}
			else
			{
				soundManager.PlayErrorSound();
				Debug.Log("Not enough money");
			}
		}
		else
		{
			//cost in puffpuff
			if(gameController.gameState.ppp >= cost)
			{
                // Asks for confirmation only when the price exceeds 1% of the ppp balance: with
                // 5000 ppp, a cost of 60 shows the dialog and a cost of 40 is spent at once.
                if (cost > gameController.gameState.ppp*0.01)
                {
                    // DoSpendPuff is passed as the callback; nothing is deducted at this point.
                    gameController.gui.ShowConfirmGem("Are You Sure?", "Want to spend " + cost + " Puff Puff?", 0, cost, HighGUI.ConfirmGemType.PUFF, DoSpendPuff);
                }
                else
                {
                    DoSpendPuff(0, cost, HighGUI.ConfirmGemType.PUFF);
                }
				
			}
			else
			{
				soundManager.PlayErrorSound();
				Debug.Log("Not enough money");
			}
		}
		if(purchasedItem)
        {
            gameController.platformUtils.SendEvent("Manager", title, true);

            PurchaseOk();
        }
	}
    /// <summary>
    /// Plays the sound, tells the controller a trimmer was removed, hides this row and then saves,
    /// so the flag set by the caller is persisted.
    /// </summary>
    private void PurchaseOk()
    {
        soundManager.PlayPurchase();

        gameController.removeTrimmer();
        this.gameObject.SetActive(false);
        gameController.SaveState();
    }
    /// <summary>
    /// Deducts the cost field from ppp, reports it truncated to int, applies the effect for this
    /// row's type, and finishes through PurchaseOk.
    /// </summary>
    private void DoSpendPuff(int amt, double price, HighGUI.ConfirmGemType confirmType)
    {
        gameController.UpdatePuff(-cost);
        gameController.platformUtils.SendCurrencyEvent("puffpuff", (int)cost, "Trimmer", null, title, true);
        if (type == TrimmerType.Analyst)
        {
            gameController.gameState.businesses[businessIndex].analyst = true;
            gameController.gameState.businesses[businessIndex].costPerCycle *= .9;
        }
        else if (type == TrimmerType.UpgradeFastPurchase)
        {
            gameController.gameState.fastPurchaseUpgrader = true;
            gameController.ActivateFastPurchaseUpgradePuff();
            gameController.ActivateFastPurchaseUpgrade();
        }
        else if (type == TrimmerType.UpgradeSimple)
        {
            gameController.gameState.simpleUpgrader = true;
            gameController.updateSimpleUpgrader();
        }
        PurchaseOk();
    }

	
	/// <summary>
	/// On a call before Init it initializes and returns false without checking, although Init's
	/// SetTexts call has already stored the real answer in canAfford.
	/// </summary>
	public bool checkIfCanAfford()
	{
		if(gameController == null)
		{
			Init();
			return false;
		}
		if(type == TrimmerType.Normal || type == TrimmerType.Discount)
		{
			canAfford =  gameController.gameState.totalCash >= cost;
		}
		else
		{
			canAfford = gameController.gameState.ppp >= cost;
		}
		return canAfford;
	}

	/// <summary>
	/// Fills the title, currency icon, cost and description, hides the row once its purchase flag
	/// is set, then applies the affordable or locked look.
	/// </summary>
	public void SetTexts()
	{
		if(gameController == null)
		{
			Init();
			return;
		}
		
		titleTxt.text = title;
		
		if(this.type == TrimmerType.Normal || type == TrimmerType.Discount)
		{
			puffImg.enabled = false;
			cashImg.enabled = true;
		}
		else
		{
			puffImg.enabled = true;
			cashImg.enabled = false;
		}
		// Costs of one billion or more split into number and suffix, so 2,500,000,000 shows 2.5
		// and Billion; smaller costs use N format with a trailing .00 stripped, and the suffix is
		// empty.
		costTxt.text = ""+NumberUtils.StripZeroDecimal(NumberUtils.GetNumberString(cost, false, true, 1000000000));
		costSuffixTxt.text = ""+NumberUtils.GetNumberString(cost,true,false,1000000000);
		
		if (this.type == TrimmerType.Normal)
		{
			descTxt.text = "- Trims " + gameController.gameState.businesses[businessIndex].name;
			// Whenever SetTexts runs again, a row whose flag is already set stays inactive.
			this.gameObject.SetActive(!gameController.gameState.businesses[businessIndex].automatic);
		}
		else if(type == TrimmerType.Analyst)
		{
			descTxt.text = "- "+gameController.gameState.businesses[businessIndex].name +" 10% Off\n- Displays Cash/Sec";
			this.gameObject.SetActive(!gameController.gameState.businesses[businessIndex].analyst);
		}
		else if (type == TrimmerType.Discount)
		{
			descTxt.text = "- "+gameController.gameState.businesses[businessIndex].name +" Cost Reduced 99.999%";
			this.gameObject.SetActive(!gameController.gameState.businesses[businessIndex].discount);
		}
		else if (type == TrimmerType.UpgradeSimple)
		{
			descTxt.text = "- UNLOCKS SIMPLE UPGRADER";
			this.gameObject.SetActive(!gameController.gameState.simpleUpgrader);
		}
        else
		{
            descTxt.text = "- UNLOCKS QUICK UPGRADER";
			this.gameObject.SetActive(!gameController.gameState.fastPurchaseUpgrader);
		}
		
		checkIfCanAfford();
		
		// Only an affordable row gets an enabled button; the locked branch swaps every sprite and
		// greys the cost text.
		if(canAfford)
		{
			myButtonImg.sprite = gameController.purpleSm;
			holderImg.sprite = gameController.unlockBasicWindow;
			myButton.enabled = true;
			costTxt.color = new Color(193/255f, 1, 119/255f);
			costSuffixTxt.color = new Color(193/255f, 1, 119/255f);
			itemImg.sprite = gameController.getSpriteForBusinessIndex(businessIndex, false);
			cashImg.sprite = gameController.currencyImage;
			puffImg.sprite = gameController.puffImage;
			SetImage(false);
		}
		else
		{
			myButtonImg.sprite = gameController.purpleSmLocked;
			holderImg.sprite = gameController.lockedBasicWindow;
			myButton.enabled = false;
			costTxt.color = new Color(200/255f, 200/255f, 200/255f);
			costSuffixTxt.color = new Color(200/255f, 200/255f, 200/255f);
			cashImg.sprite = gameController.currencyImageLocked;
			itemImg.sprite = gameController.getSpriteForBusinessIndex(businessIndex, true);
			puffImg.sprite = gameController.puffImageLocked;
			SetImage(true);
		}
		
	}
}
