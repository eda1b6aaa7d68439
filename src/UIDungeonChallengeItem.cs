/*
 * Fills one numbered challenge row. The label shows index + 1, with ConstDefine.DYNAMIC_RIGHT
 * appended when the challenge is finished, and the description is looked up through
 * Utility.GetString.
 */
using UnityEngine;

public class UIDungeonChallengeItem : MonoBehaviour
{
    public UILabel lb_name;
    public UILabel lb_desc;
    public GameObject obj_get;

    private int index = 0;

    void Start()
    {

    }

    public void InitChallenge(int _index, string desc, bool isFinish)
    {
        index = _index;
        //挑战成功
        if (isFinish)
        {
            lb_name.formatText(new object[] { (index + 1).ToString() + ConstDefine.DYNAMIC_RIGHT });
        }
        else
        {
            lb_name.formatText(new object[] { index + 1 });
        }
        //文字
        lb_desc.text = Utility.GetString(desc);
    }
}
