/*
 * On Awake, moves target to the second entry of the project's sorting layer list and gives it
 * targetSort as its order.
 */
using UnityEngine;

public class RenderSortChanger : MonoBehaviour
{
    public Renderer target;
    public int targetSort;

    public SortingLayer layer;

    void Awake()
    {
        if (target != null)
        {
            target.sortingLayerID = SortingLayer.layers[1].id;
            target.sortingOrder = targetSort;
        }
    }
}
