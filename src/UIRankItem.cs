/*
 * Shows a RankPlayer's name and score in two labels; the icon, reward and bar sprites are not set
 * here.
 */
using UnityEngine;

public class UIRankItem : MonoBehaviour {

    public UISprite sp_icon;
    public UILabel lb_name;
    public UILabel lb_score;
    public UISprite sp_reward;
    public UISprite sp_bar;

	void Start () {
	
	}

    public void InitPlayer(RankPlayer rp)
    {
        lb_name.formatText(rp.name);
        lb_score.formatText(rp.score);
    }
}
