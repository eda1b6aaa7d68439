/*
 * Marks one milestone on the collection bar. Pressing it sends itself in CollectShowPreview so a
 * listener can read its index, and releasing it sends CollectHidePreview. ChangeAppleToGift plays
 * the attached animation.
 */
using UnityEngine;

public class UICollectItem : MonoBehaviour
{

    public UISprite sp_icon;
    public UILabel lb_count;
    public int index;

    public Transform trans_pop;

    public Animation anim;
    public GameObject obj_gift;

    void OnPress(bool isHover)
    {
        if (isHover)
        {
            GameManager.GetSingleton().SendNotification("CollectShowPreview", this);
        }
        else
        {
            GameManager.GetSingleton().SendNotification("CollectHidePreview");
        }
    }

    public void ChangeAppleToGift()
    {
        anim.Play();
    }

    public void SendMessage(string msg)
    {
    }

}
