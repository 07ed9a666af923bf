/*
 * Flip-book animation for a UI Image. Update moves to the next sprite each time
 * secondsBetweenFrames of real time have passed. Reset has to run first, because it fetches the
 * Image and shows frame 0. A run that does not loop hides the object and sets isIdle after one
 * full pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestAnimator : MonoBehaviour
{
    public Sprite[] sprites;
 
    public bool loop = true;
    public bool isIdle = true;
    public float secondsBetweenFrames;

    private float lastTickTime = 0;
    private Image spriteRenderer;
    private int timesAnimated = 0;
    private int index = 0;
    
    // Use this for initialization
    void Start()
    {
        
    }

    public void Reset()
    {
        timesAnimated = 0;
        // With lastTickTime at 0, the first Update after Reset usually ticks at once.
        lastTickTime = 0;
        index = 0;

        gameObject.SetActive(true);
        isIdle = false;

        spriteRenderer = GetComponent<Image>();
        spriteRenderer.sprite = sprites[0];
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.realtimeSinceStartup - lastTickTime > secondsBetweenFrames)
        {
            lastTickTime = Time.realtimeSinceStartup;

            if (!loop && timesAnimated > 0)
            {
                gameObject.SetActive(false);
                isIdle = true;
                return;
            }

            spriteRenderer.sprite = sprites[index];
            index++;
            // With 3 sprites, index goes 0, 1, 2 and then wraps to 0 while timesAnimated becomes
            // 1. A run that does not loop then hides the object on its next tick.
            if (index >= sprites.Length)
            {
                index = 0;
                timesAnimated++;
            }
        }
    }
}
