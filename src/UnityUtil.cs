/*
 * Engine helpers. CreateObject clones a prefab under a parent the way NGUI adds a child: local
 * position zero, no rotation, scale one; with sameLayer the clone and all its children take the
 * parent's layer. DelayFrameCall and DelayTimeCall run an action after so many frames or seconds,
 * on a coroutine of the given MonoBehaviour. ReleaseResource is a coroutine that waits a frame,
 * then unloads unused assets and collects garbage as asked.
 */
using System;
using System.Collections;
using UnityEngine;

public static class UnityUtil
{
    public static GameObject CreateObject(GameObject prefab, Transform parent, bool sameLayer = false)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        Transform t = go.transform;
        t.SetParent(parent);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        if (sameLayer)
        {
            UpdateLayer(go, parent.gameObject.layer, true);
        }
        return go;
    }

    public static T CreateObject<T>(GameObject prefab, Transform parent, bool sameLayer = false) where T : Component
    {
        return CreateObject(prefab, parent, sameLayer).GetComponent<T>();
    }

    public static IEnumerator ReleaseResource(bool unloadAssets = false, bool collect = false)
    {
        yield return null;
        if (unloadAssets)
        {
            yield return Resources.UnloadUnusedAssets();
        }
        if (collect)
        {
            GC.Collect();
        }
    }

    public static void DelayFrameCall(int frames, MonoBehaviour owner, Action callback)
    {
        owner.StartCoroutine(WaitFrames(frames, callback));
    }

    public static void DelayTimeCall(float seconds, MonoBehaviour owner, Action callback)
    {
        owner.StartCoroutine(WaitSeconds(seconds, callback));
    }

    private static IEnumerator WaitFrames(int frames, Action callback)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        callback();
    }

    private static IEnumerator WaitSeconds(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }

    public static void UpdateLayer(GameObject go, int layer, bool withChildren)
    {
        go.layer = layer;
        if (withChildren)
        {
            foreach (Transform child in go.transform)
            {
                UpdateLayer(child.gameObject, layer, true);
            }
        }
    }
}
