/*
 * Loops a clip loaded from Resources/Sound on this object's AudioSource. PlayWav activates the
 * object and stamps the start time. Update measures elapsed time with realtimeSinceStartup, which
 * ignores Time.timeScale, and deactivates the object when time runs out. An inactive object counts
 * as idle for reuse.
 */
using UnityEngine;

// A looping sound: plays until hidden, or for hideTime seconds when hideTime is above 0.
public class GameAudioLoop : MonoBehaviour
{
    public float mLastPlayTime;

    private AudioSource mAudio;
    private string mAudioName = string.Empty;
    private float mHideTime;

    void Awake()
    {
        mAudio = GetComponent<AudioSource>();
    }

    void Update()
    {
        // E.g. hideTime 2 stops the loop 2 seconds after PlayWav.
        if (mHideTime > 0 && Time.realtimeSinceStartup - mLastPlayTime >= mHideTime)
        {
            HideGameObject();
        }
    }

    public void PlayWav(string name, float hideTime)
    {
        gameObject.SetActive(true);
        mAudioName = name;
        mHideTime = hideTime;
        mAudio.clip = Resources.Load("Sound/" + name) as AudioClip;
        mAudio.loop = true;
        mAudio.Play();
        mLastPlayTime = Time.realtimeSinceStartup;
    }

    public string GetClipName()
    {
        return mAudioName;
    }

    public void HideGameObject()
    {
        mAudio.Stop();
        mHideTime = 0;
        gameObject.SetActive(false);
    }

    public bool IsEdle()
    {
        return !gameObject.activeSelf;
    }
}
