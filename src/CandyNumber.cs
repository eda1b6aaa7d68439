/*
 * Shows a digit by setting the sprite to sprlist[number], so number must be a valid index into
 * sprlist.
 */
using UnityEngine;

public class CandyNumber : MonoBehaviour
{
    public Sprite[] sprlist;
    public SpriteRenderer render;

    public void SetNumber(int number)
    {
        render.sprite = sprlist[number];
    }
}
