/*
 * Formats a price label. SetCost records the type, the value and the free flag. It then sends gold
 * and gem costs to a prefixed label and other types to a plain number. A zero cost shows the text
 * from Utility.GetString(164) only when showFree was passed.
 */
using UnityEngine;

public enum PriceType
{
    Gold = 1,
    Gem = 2,
    Currency = 3,
}

public class UICostItem : MonoBehaviour 
{
	public UILabel lb_cost;
	public bool showHas;
	public int customid;
	public int costVal;
	public PriceType costType;
	bool showFree;
	int freeTimeLeft;

	/// <summary>
	/// ignoreFree matters only on the int path that uses a prefix.
	/// </summary>
	public bool ignoreFree;

	public void SetCost(PriceType _costType, int _cost, bool _showFree = false)
	{
		costType = _costType;
		costVal = _cost;
		showFree = _showFree;
		switch (_costType) 
		{
		case PriceType.Gold: 
			UseLabel(ConstDefine.DYNAMIC_GOLD, _cost);
			break;
		case PriceType.Gem:
			UseLabel(ConstDefine.DYNAMIC_GEM, _cost);
			break;
		default: 
			UseLabel(_cost);
			break;
		}
	}

    /// <summary>
    /// This overload leaves costVal unchanged and has no Gem case. Non-gold types use dynamicStr as
    /// the prefix when it is given.
    /// </summary>
    public void SetCost(PriceType _costType, decimal _cost, bool _showFree = false,string dynamicStr = null)
    {
        costType = _costType;
        showFree = _showFree;
        switch (_costType)
        {
            case PriceType.Gold:
                UseLabel(ConstDefine.DYNAMIC_GOLD, _cost);
                break;
            default:
				if(dynamicStr == null)
					UseLabel(_cost);
				else
					UseLabel(dynamicStr,_cost);
                break;
        }
    }

	void OnEnable () 
	{
	}

	void OnDisable () 
	{
	}

	void OnDestroy () 
	{
	}

	void UseLabel(string dynamicPic,int cost)
	{
		// For a zero cost, showFree wins over ignoreFree, and ignoreFree blanks the label. With
		// neither set, the label shows the prefix and "0".
		if (cost == 0)
		{
			if (showFree)
			{
				lb_cost.text = Utility.GetString(164);
			}
			else if(ignoreFree)
			{
				lb_cost.formatText(string.Empty);
			}
			else
			{
				lb_cost.formatText(dynamicPic +" "+ cost);
			}
		}
		else
		{
			lb_cost.formatText(dynamicPic +" " + cost);
		}
	}

	void UseLabel(int cost)
	{
		if (cost == 0 && showFree)
		{
			lb_cost.text = Utility.GetString(164);
		}
		else
		{
			lb_cost.formatText(cost);
		}
	}
    void UseLabel(string dynamicPic,decimal cost)
    {
        if (cost==0 && showFree)
        {
            lb_cost.text = Utility.GetString(164);
        }
        else
        {
            lb_cost.formatText(dynamicPic, cost);
        }
    }

	void UseLabel(decimal cost)
	{
		if(cost ==new decimal(0) && showFree)
		{
			lb_cost.text = Utility.GetString(164);
		}
		else
		{
			lb_cost.formatText(cost);
		}
	}
}
