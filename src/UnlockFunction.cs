/*
 * Serializable, so Unity can edit it as a field in the inspector: an object paired with an unlock
 * level.
 */
using System;
using UnityEngine;

[Serializable]
public class UnlockFunction
{
    public GameObject obj_unlock;
    public int unlockLevel;
}
