/*
 * Drives one selectable card in the unlock list and feeds the shared unlock header through
 * gameController.gui. Init, run from Start, finds the controller, the sound manager and the card's
 * child images by name, wires the button to SetTopHeader and calls SetTexts. SetTexts works out
 * achieved by comparing business baseAmount with the goal and styles the card to match.
 * SetTopHeader can be called before Init has run; it then sets setTopWhenReady, and Init repeats
 * the call. Select swaps the scale, holder sprite and title style between the chosen and unchosen
 * looks.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockItemDetail : MonoBehaviour
{
    GameController gameController;
    SoundManager soundManager;

    private Image itemImg;
    public int index;
    public Unlocks achievement;
    private Text titleTxt;
    private Text goalText;
    
    private Image holder;
    private Image checkIcon;

    private Button myButton;

    private string title;
    private string subtext;

    private bool achieved = false;

    /// <summary>
    /// Set when SetTopHeader runs before the controller is known; Init then sends the header once
    /// and clears the flag.
    /// </summary>
    private bool setTopWhenReady = false;

    // Use this for initialization
    void Start ()
    {
        Init();
    }

	private void Init()
    {
        if (gameController == null)
        {
            gameController = GameObject.Find("System").GetComponent<GameController>();
        }

        soundManager = GameObject.Find("System").GetComponent<SoundManager>();

        titleTxt = transform.Find("Title").GetComponent<Text>();
        goalText = transform.Find("Amount").GetComponent<Text>();
        itemImg = transform.Find("ItemImg").GetComponent<Image>();       
        checkIcon = transform.Find("CheckIcon").GetComponent<Image>();
        holder = transform.Find("Holder").GetComponent<Image>();

        myButton = gameObject.GetComponent<Button>();
        // Clicking the card sends its title, subtext and achieved state to the header.
        myButton.onClick.AddListener(() => {
            SetTopHeader();
        });
        
        SetTexts();

        // The header is sent only after SetTexts has filled title and subtext, so it receives the
        // computed text.
        if (setTopWhenReady)
        {
            setTopWhenReady = false;
            SetTopHeader();
        }
    }


    public void SetTopHeader()
    {
        if (gameController == null)
        {
            setTopWhenReady = true;
            return;
        }
        // title and subtext are the values last written by SetTexts, and they are null before it
        // has run.
        gameController.gui.UpdateUnlockDetailHeader(title, subtext, achieved, this);
    }

    public void Select(bool selected)
    {
        if (selected)
        {
            // A selected card grows by 10% in x and y, while z stays 1.
            transform.localScale = new Vector3(1.1f, 1.1f, 1f);

            if (achieved)
            {
                holder.sprite = gameController.unlockedUnlockedActive;
            }
            else
            {
                holder.sprite = gameController.unlocksLockedActive;
            }

            // When selected, only achieved cards turn the title white; the outline stays as it
            // was.
            if (achieved)
            {
                titleTxt.color = new Color(1, 1, 1);
            }
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);

            // The unselected styling matches what SetTexts applies, so deselecting restores the
            // card's resting look.
            if (achieved)
            {
                holder.sprite = gameController.unlockBasicWindow;
                titleTxt.color = new Color(0.7568628f, 1, 0.4666667f);
                titleTxt.GetComponent<Outline>().effectDistance = new Vector2(2, -3);
            }
            else
            {
                holder.sprite = gameController.unlocksLockedInactive;
                titleTxt.color = new Color(0, 0, 0);
                titleTxt.GetComponent<Outline>().effectDistance = new Vector2(0, 0);
            }
        }
    }

    public void SetTexts()
    {
        // Unity's bool test also treats a destroyed controller as missing, so nothing is drawn
        // until Init has found a live controller and an achievement is set.
        if (!gameController || achievement == null)
        {
            return;
        }

        goalText.text = "*" + achievement.goal;

        achieved = false;

        // A positive businessIndex counts from 1. The goal is reached when that business's
        // baseAmount is at least goal, so goal 25 with baseAmount 30 counts as achieved.
        if (achievement.businessIndex > 0)
        {
            title = gameController.gameState.businesses[achievement.businessIndex - 1].name;


            if (gameController.gameState.businesses[achievement.businessIndex - 1].baseAmount >= achievement.goal)
            {
                achieved = true;
            }
        }
        else
        {
            title = "All Strains";

            // For all strains, every business must reach the goal, and the first one below it ends
            // the loop with achieved false. An empty business list leaves achieved true.
            achieved = true;
            for(int i = 0; i < gameController.gameState.businesses.Length; i++)
            {
                if(gameController.gameState.businesses[i].baseAmount < achievement.goal)
                {
                    achieved = false;
                    break;
                }
            }

        }

        
        // The card shows the business name, but title is then replaced by the achievement's own
        // name, which is what the header receives.
        titleTxt.text = title;
                
        title = achievement.name;

        string typeStr = "All Strains";
        if (achievement.targetBusinessIndex >= 1)
        {
            typeStr = gameController.gameState.businesses[achievement.targetBusinessIndex - 1].name;
        }

        // For a targetBusinessIndex of -666 or less, the subtext reports profitMultiplier as a
        // number of free gems.
        if (achievement.targetBusinessIndex <= -666)
        {
            subtext = "Win " + achievement.profitMultiplier + " Free Gems!";
        }
        else if (achievement.profitMultiplier > 0)
        {
            subtext = "Profit of " + typeStr + " *" + achievement.profitMultiplier;
        }
        else if(achievement.speedMultiplier > 0)
        {
            subtext = "Profit Speed of " + typeStr + " *" + achievement.speedMultiplier;
        }
        else
        {
            subtext = "Earn an event trophy!";
        }

        if (achieved)
        {
            holder.sprite = gameController.unlockBasicWindow;
            checkIcon.gameObject.SetActive(true);
            titleTxt.color = new Color(0.7568628f, 1, 0.4666667f);
            titleTxt.GetComponent<Outline>().effectDistance = new Vector2(2, -3);
        }
        else
        {
            holder.sprite = gameController.unlocksLockedInactive;
            checkIcon.gameObject.SetActive(false);
            titleTxt.color = new Color(0, 0, 0);
            titleTxt.GetComponent<Outline>().effectDistance = new Vector2(0, 0);
        }

        // Cards whose goal is 25 send themselves to the header each time SetTexts runs.
        if (achievement.goal == 25)
        {
            SetTopHeader();
        }

        // businessIndex - 1 is passed as it is, so all-strains cards ask for index -1 or lower.
        // The second argument requests the locked sprite while the goal is not reached.
        itemImg.sprite = gameController.getSpriteForBusinessIndex(achievement.businessIndex - 1, !achieved);      
    }
}
