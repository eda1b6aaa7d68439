/*
 * Keeps child particle renderers' render queue one step in front of or behind the parent widget's
 * draw call. In LateUpdate it gathers renderers when none are set, reads finalRenderQueue, and
 * writes that value plus or minus 1 into each material. OnEnable and OnDisable reset the synced
 * value to 0, and OnEnable restarts the 30-step countdown, so a re-enabled effect syncs again.
 */
using UnityEngine;

public class UIParticles : MonoBehaviour
{
    public Renderer[] rendererArray;
    public UIWidget parentWiget;
    bool isRenderArrayOk;
    bool isWidgetOk;
    public bool isForward;
    public bool alwawysUpdate;
    /// <summary>
    /// Public, but Start and OnEnable set it back to 30.
    /// </summary>
    public int updated = 30;
    bool hasrender;
    /// <summary>
    /// The last recorded queue; materials are written only while it differs from the draw call's
    /// queue.
    /// </summary>
    int renderQueue;
    Renderer temp;

    void Start()
    {
        updated = 30;
    }

    void LateUpdate()
    {
        if (rendererArray == null || rendererArray.Length == 0)
        {
            rendererArray = GetComponentsInChildren<Renderer>(true);
        }
        isWidgetOk = parentWiget != null && parentWiget.drawCall != null;
        isRenderArrayOk = rendererArray != null && rendererArray.Length > 0;
        if (isRenderArrayOk)
        {
            if (hasrender)
            {
                OnChangeShareRenderQueue();
            }
            else
            {
                OnChangeRenderQueue();
            }
        }
    }

    void OnDisable()
    {
        renderQueue = 0;
    }

    void OnEnable()
    {
        renderQueue = 0;
        updated = 30;
    }

    void OnChangeRenderQueue()
    {
        // Without a widget draw call, tempQueue equals renderQueue and nothing changes.
        int tempQueue = !isWidgetOk ? renderQueue : parentWiget.drawCall.finalRenderQueue;
        if (tempQueue != renderQueue)
        {
            // Unless alwawysUpdate is set, renderQueue records the new value only after updated
            // counts down from 30, so materials are rewritten for those frames and then left
            // alone. With alwawysUpdate set, they are rewritten on every LateUpdate while the
            // values differ.
            if (!alwawysUpdate)
            {
                if (updated == 0)
                {
                    renderQueue = tempQueue;
                }
                else
                {
                    updated--;
                }
            }
            for (int i = 0; i < rendererArray.Length; i++)
            {
                temp = rendererArray[i];
                if (temp != null)
                {
                    for (int j = 0; j < temp.materials.Length; j++)
                    {
                        if (isForward)
                        {
                            // For example, a draw call at 3000 gives 3001 forward and 2999
                            // backward.
                            temp.materials[j].renderQueue = tempQueue + 1;
                        }
                        else
                        {
                            temp.materials[j].renderQueue = tempQueue - 1;
                        }

                    }
                }
            }
        }
    }

    void OnChangeShareRenderQueue()
    {
        // Writes through sharedMaterials, which changes the materials the renderer shares instead
        // of creating per-renderer copies the way reading materials does.
        int tempQueue = !isWidgetOk ? renderQueue : parentWiget.drawCall.finalRenderQueue;
        if (tempQueue != renderQueue)
        {
            if (!alwawysUpdate)
            {
                if (updated == 0)
                {
                    renderQueue = tempQueue;
                }
                else
                {
                    updated--;
                }
            }

            for (int i = 0; i < rendererArray.Length; i++)
            {
                temp = rendererArray[i];
                if (temp != null)
                {
                    for (int j = 0; j < temp.sharedMaterials.Length; j++)
                    {
                        if (isForward)
                        {
                            temp.sharedMaterials[j].renderQueue = tempQueue + 1;
                        }
                        else
                        {
                            temp.sharedMaterials[j].renderQueue = tempQueue - 1;
                        }
                    }
                }
            }
        }
    }
}
