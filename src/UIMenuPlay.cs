/*
 * Play-menu view built on UnityEngine.UI components. Start attaches listeners to the pet and
 * lottery buttons. The lottery button opens UILotteryBox through UIPanelManager, and the pet
 * handler has an empty body.
 */
using SimpleJson;
using UnityEngine;
using Spine;

public class UIMenuPlay : MonoBehaviour {
    public UnityEngine.UI.GridLayoutGroup grid;
    public UnityEngine.UI.Text tx_level;
    public UnityEngine.UI.Text tx_round;
    public UnityEngine.UI.Text tx_levelCoin;
    public UnityEngine.UI.Button btn_pet;
    public UnityEngine.UI.Button btn_lottery;
    //1是圆的2是方的
    public GameObject[] TargetObj1;
    public GameObject[] TargetObj2;
    public UnityEngine.UI.Text TargetLabel1;
    public UnityEngine.UI.Text TargetLabel2;

    void Start()
    {
        btn_pet.onClick.AddListener(OnPet);
        btn_lottery.onClick.AddListener(OnLottery);
    }

    void OnPet()
    {
    }

    void OnLottery()
    {
        UIPanelManager.Instance.OpenUI(UILotteryBox.UIName);
    }
}
