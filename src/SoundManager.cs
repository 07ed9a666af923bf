/*
 * Plays short interface sounds through the AudioSource that RequireComponent puts on the same
 * object. Start loads six clips from Resources by name, so the clip fields are null until it has
 * run. Each Play method plays its clip as a one-shot, and only while the source is enabled, so
 * SetEnabled works as the mute switch.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    AudioClip clickClip;
    AudioClip errorClip;
    AudioClip backClip;
    AudioClip releaseClip;
    AudioClip purchaseClip;
    AudioClip transitionClip;

    // Use this for initialization
    void Start()
    {
        // Resources.Load returns null for a missing asset, and the as cast turns an asset of
        // another type into null, so any clip field can end up null.
        clickClip = Resources.Load("mouse_left_click") as AudioClip;
        errorClip = Resources.Load("error") as AudioClip;
        backClip = Resources.Load("ui_button_back") as AudioClip;
        releaseClip = Resources.Load("ui_button_release") as AudioClip;
        purchaseClip = Resources.Load("sfx_asset_buy") as AudioClip;
        transitionClip = Resources.Load("sfx_transition") as AudioClip;
    }

    public void SetEnabled(bool enabled)
    {
        // The enabled flag is the only mute state; every Play method checks it before playing.
        GetComponent<AudioSource>().enabled = enabled;
    }

    public void PlayClickSound()
    {
        // PlayOneShot lets repeated calls overlap instead of cutting off a sound that is still
        // playing.
        if (GetComponent<AudioSource>().enabled)
        {
            GetComponent<AudioSource>().PlayOneShot(clickClip);
        }
    }

    public void PlayErrorSound()
    {
        if (GetComponent<AudioSource>().enabled)
        {
            GetComponent<AudioSource>().PlayOneShot(errorClip);
        }
    }

    public void PlayBackSound()
    {
        if (GetComponent<AudioSource>().enabled)
        {
            GetComponent<AudioSource>().PlayOneShot(backClip);
        }
    }

    public void PlayRelease()
    {
        if (GetComponent<AudioSource>().enabled)
        {
            GetComponent<AudioSource>().PlayOneShot(releaseClip);
        }
    }

    public void PlayPurchase()
    {
        if (GetComponent<AudioSource>().enabled)
        {
            GetComponent<AudioSource>().PlayOneShot(purchaseClip);
        }
    }

    public void PlayTransition()
    {
        if (GetComponent<AudioSource>().enabled)
        {
            GetComponent<AudioSource>().PlayOneShot(transitionClip);
        }
    }
}
