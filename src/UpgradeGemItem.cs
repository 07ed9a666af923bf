/*
 * Shows one gem-priced upgrade card from its serialized name, description and price. Start runs
 * Init, which finds the controller on the "System" object and the card's children by path, and
 * then SetTexts. SetTexts writes the texts and sets the card to its purchasable look with no
 * locked state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeGemItem : MonoBehaviour
{
    GameController gameController;
    SoundManager soundManager;
    Button myButton;
    public Image itemImg;
    Image myButtonImg;
    Image holderImg;
    public int index;
    public string name;
    public string description;
    public int price;

    Text titleTxt;
    Text costTxt;
    Text descTxt;
    
    // Use this for initialization
    void Start ()
    {
        Init();		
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

        SetTexts();
    }

    public void SetTexts()
    {
        // Returns without touching the card if Init has not found a live controller.
        if (!gameController)
        {
            return;
        }

        titleTxt.text = name;
        descTxt.text = description;

        // Concatenating with string.Empty turns the int price into its decimal text, so 50 becomes
        // "50".
        costTxt.text = string.Empty + price;

        myButtonImg.sprite = gameController.purpleSm;
        // The white holder, enabled button and light cost colour are applied on every call,
        // whatever the price.
        holderImg.color = Color.white;
        myButton.enabled = true;
        costTxt.color = new Color(0.6705883f, 0.8627451f, 1);
        
    }

}
