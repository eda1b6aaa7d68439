/*
 * Plays the splash animation and caps the frame rate at 60. A coroutine waits for the animation to
 * stop, loads text set 1, waits one more frame, and then loads the Town scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    public Animation anim;


    void Awake()
    {

    }

	void Start () 
    {
        anim.Play();
        StartCoroutine("GotoTown");
        Application.targetFrameRate = 60;

    }

    void OnFinish()
    {
    }

    IEnumerator GotoTown()
    {
        while (anim.isPlaying)
        {
            yield return 1;
        }

        ExternalTextManager.GetSingleton().LoadBaseTextSet(1);
      

        yield return 1;

        SceneManager.LoadScene("Town");
    }
}
