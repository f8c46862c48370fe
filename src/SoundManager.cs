using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Music and sound effects for every scene. The first instance is kept across scene loads and later
/// copies destroy themselves. The mute state is the saved SaveAndLoad.muteMusic (1 = muted).
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager m_instance;
    public static SoundManager instance
    {
        get
        {
            return m_instance;
        }
    }

    public AudioSource efxSource;
    public AudioSource musicSource;
    public AudioClip buttonClick, purchaseDone, itemDone, gunBuyed, explosion;
    public AudioClip shot1, shot2, shot3;
    public AudioClip mshot1, mshot2, mshot3, mshot4;
    public Sprite soundOnSprite, soundOffSprite;
    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;
    [HideInInspector]
    public bool mute;

    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void PlaySingle(AudioClip clip)
    {
        if (mute || clip == null)
            return;
        efxSource.pitch = 1f;
        efxSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Plays the clip with a slightly random pitch, so repeated shots do not sound the same.
    /// </summary>
    public void RandomizeSfx(AudioClip clip)
    {
        if (mute || clip == null)
            return;
        efxSource.pitch = Random.Range(lowPitchRange, highPitchRange);
        efxSource.clip = clip;
        efxSource.Play();
    }

    /// <summary>
    /// Looping background music.
    /// </summary>
    public void PlayBack(AudioClip clip)
    {
        PlayMusic(clip, true);
    }

    /// <summary>
    /// The end-of-mission track, played once.
    /// </summary>
    public void PlayBack2(AudioClip clip)
    {
        PlayMusic(clip, false);
    }

    private void PlayMusic(AudioClip clip, bool loop)
    {
        musicSource.Stop();
        musicSource.clip = clip;
        musicSource.loop = loop;
        musicSource.mute = mute;
        musicSource.Play();
    }

    public void ButtonClick()
    {
        PlaySingle(buttonClick);
    }

    public void PurchaseDone()
    {
        PlaySingle(purchaseDone);
    }

    public void ItemDone()
    {
        PlaySingle(itemDone);
    }

    public void GunBuyed()
    {
        PlaySingle(gunBuyed);
    }

    public void Exclusion()
    {
        PlaySingle(explosion);
    }

    /// <summary>
    /// Lets the last shot ring briefly, then stops the firing sound.
    /// </summary>
    public IEnumerator StopShoting()
    {
        yield return new WaitForSeconds(0.1f);
        efxSource.Stop();
    }

    public void CheckMuteInStart()
    {
        ApplyMute(StartSceneUIManager.instance.muteMusic);
    }

    public void CheckMuteInGame()
    {
        ApplyMute(UIManager.instance.muteMusic);
    }

    public void SetMuteInStart()
    {
        SaveAndLoad.instance.SaveMutted(SaveAndLoad.instance.muteMusic == 1 ? 0 : 1);
        CheckMuteInStart();
    }

    public void SetMuteInGame()
    {
        SaveAndLoad.instance.SaveMutted(SaveAndLoad.instance.muteMusic == 1 ? 0 : 1);
        CheckMuteInGame();
    }

    private void ApplyMute(Button muteButton)
    {
        mute = SaveAndLoad.instance.muteMusic == 1;
        musicSource.mute = mute;
        efxSource.mute = mute;
        if (muteButton != null)
        {
            muteButton.GetComponent<Image>().sprite = mute ? soundOffSprite : soundOnSprite;
        }
    }
}
