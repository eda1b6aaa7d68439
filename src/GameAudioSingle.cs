/*
 * Plays a clip once, either passed in or loaded by name from Resources/Sound after a delay. A
 * bgLow play asks AudioManager to lower the background, and Update restores it once the source
 * stops. mBgLow pairs each HideBg with one ShowBg. Idle means the source is not playing.
 */
using UnityEngine;

// A one-shot sound; AudioManager reuses it once it is idle.
public class GameAudioSingle : MonoBehaviour
{
    public string mAudioName;
    public float mLastPlayTime;

    private AudioSource mAudio;
    // Set while a bgLow sound plays: the background music is lowered until the sound ends.
    private bool mBgLow = false;

    void Awake()
    {
        mAudio = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (mBgLow && !mAudio.isPlaying)
        {
            mBgLow = false;
            AudioManager.Instance.ShowBg();
        }
    }

    public void PlayWav(AudioClip clip)
    {
        // This overload leaves mBgLow alone, so a lowered background waits for this clip to end.
        mAudioName = clip.name;
        mAudio.clip = clip;
        mAudio.loop = false;
        mAudio.Play();
        mLastPlayTime = Time.realtimeSinceStartup;
    }

    public void PlayWav(string name, float delayTime, bool bgLow)
    {
        mAudioName = name;
        mAudio.clip = Resources.Load("Sound/" + name) as AudioClip;
        mAudio.loop = false;
        mAudio.PlayDelayed(delayTime);
        mLastPlayTime = Time.realtimeSinceStartup;
        if (bgLow && !mBgLow)
        {
            mBgLow = true;
            AudioManager.Instance.HideBg();
        }
    }

    public float GetClipLength()
    {
        if (mAudio.clip == null)
        {
            return 0;
        }
        return mAudio.clip.length;
    }

    public bool IsEdle()
    {
        return !mAudio.isPlaying;
    }
}
