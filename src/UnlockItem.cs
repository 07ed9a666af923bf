/*
 * Fills one unlock card's title, goal, description and image from achievement and from the
 * business list in GameController. Start runs Init, which finds the "System" object and the card's
 * child Text objects by name, and then SetTexts. SetTexts calls Init itself when no controller is
 * known yet, so it also works before Start. businessIndex and targetBusinessIndex count from 1,
 * and 0 or less means all strains.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockItem : MonoBehaviour
{
    GameController gameController;
    SoundManager soundManager;
    public int index;
    public Unlocks achievement;
    private Text titleTxt;
    private Text goalText;
    private Text descTxt;
    public Image itemImg;

    // Use this for initialization
    void Start ()
    {
        Init();
        SetTexts();
	}

    private void Init()
    {
        if (gameController == null)
        {
            gameController = GameObject.Find("System").GetComponent<GameController>();
        }

        titleTxt = transform.Find("Title").GetComponent<Text>();
        goalText = transform.Find("Amount").GetComponent<Text>();
        descTxt = transform.Find("Description").GetComponent<Text>();
    }

    public void SetTexts()
    {
        if (gameController == null)
        {
            Init();
        }

        // Without a controller or an achievement, the card only reads "Done!" and every other
        // field keeps its scene content.
        if (!gameController || achievement == null)
        {
            goalText.text = "Done!";
            return;
        }

        if (achievement.businessIndex < 1)
        {
            // A business index below 1 falls back to the sprite at index 10; otherwise the 1-based
            // index is shifted to 0-based.
            itemImg.sprite = gameController.getSpriteForBusinessIndex(10, false);
        }
        else
        {
            itemImg.sprite = gameController.getSpriteForBusinessIndex(achievement.businessIndex - 1, false);
        }
        
        string typeStr = "All Strains";
        if (achievement.targetBusinessIndex >= 1)
        {
            typeStr = gameController.gameState.businesses[achievement.targetBusinessIndex - 1].name;
        }

        // For all-strains achievements the title keeps its text from the scene.
        if (achievement.businessIndex > 0)
        {
            titleTxt.text = gameController.gameState.businesses[achievement.businessIndex - 1].name;
        }

        // Profit takes precedence over speed. For example, targetBusinessIndex 2 with
        // profitMultiplier 3 gives the name of businesses[1] followed by " *3 Profit".
        if (achievement.profitMultiplier > 0)
            descTxt.text = typeStr + " *" + achievement.profitMultiplier + " Profit";
        else if (achievement.speedMultiplier > 0)
            descTxt.text = typeStr + " *" + achievement.speedMultiplier + " Speed";
        else
            descTxt.text = "Earn an event trophy!";

        goalText.text = "*" + achievement.goal;
    }
}
