/*
 * Keeps a list of AudioSource components set on this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundDevice : MonoBehaviour
{
    public List<AudioSource> mAuidoSource = new List<AudioSource>();
}
