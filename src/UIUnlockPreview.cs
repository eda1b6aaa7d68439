/*
 * Shows only the icon object whose name matches the unlock object's name, hides the rest, and
 * prints the unlock level in lb_level.
 */
using UnityEngine;

public class UIUnlockPreview : MonoBehaviour {

    public GameObject[] sp_icons;
    public UILabel lb_level;
	// Use this for initialization
	void Start () {
	
	}

    public void SetPreview(UnlockFunction uf)
    {
        for (int i = 0; i < sp_icons.Length; i++)
        {
            sp_icons[i].SetActive(string.Compare(sp_icons[i].name, uf.obj_unlock.name) == 0);
        }
        lb_level.formatText(uf.unlockLevel);
    }
}
