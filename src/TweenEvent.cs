using UnityEngine;

// Sits on the objects that fly with ITweenPosition and takes the completeEvent each fly sends
// when it lands: the coin, power, rainbow, leftover move and target flies of a level, and the
// gem and gold flies of the town and the level finish panel.
public class TweenEvent : MonoBehaviour
{
    public GameObject effect;
    public Item objParam { get; set; }
    public int param;
    public TargetVO vo;

    // LevelManager.CoinFly: the coins join the level's coins.
    void OnCoinMoveEnd()
    {
        GameManager.GetSingleton().SendNotification("LevelCoinChange", param);
        EndFly();
    }

    // LevelManager.StartPowerFly: the power fills the rainbow bar.
    void OnPowerMoveEnd()
    {
        LevelManager.Instance.RainbowEnergy += param;
        LevelManager.Instance.RainbowReach();
        EndFly();
    }

    // LevelManager.StartRaibowFly: the item it reaches becomes a rainbow bomb.
    void OnRainbowMoveEnd()
    {
        objParam.NextType = ItemsTypes.RAINBOWBOMB;
        objParam.ChangeType();
        LevelManager.Instance.RainbowGenerate();
        DestroyEffect();
        Destroy(gameObject);
    }

    // LevelManager.StartLeftLimitFly: a leftover move turns the item into its bomb.
    void OnLeftTransfer()
    {
        objParam.ChangeType();
        LevelManager.Instance.leftEffectCount--;
        Destroy(gameObject);
    }

    // LevelManager.StartItemFly: a collected target reaches its counter.
    void OnItemMoveEnd()
    {
        if (vo != null)
        {
            GameManager.GetSingleton().SendNotification("UIGameBar_SetTarget", vo);
        }
        LevelManager.Instance.ingredientFly--;
        if (LevelManager.Instance.ingredientFly <= 0 && LevelManager.Instance.HasFlag(ItemMask.INGREDIENT_FLY))
        {
            LevelManager.Instance.RemoveFlag(ItemMask.INGREDIENT_FLY);
            LevelManager.Instance.CheckWinLose();
        }
        EndFly();
    }

    // MapManager.StartGemFly
    void OnGemMoveEnd()
    {
        EndFly();
    }

    // UILevelFinishMediator.StartGoldFly
    void OnLevelFinishGold()
    {
        GameManager.GetSingleton().SendNotification("UILevelFinish_GoldGet");
        EndFly();
    }

    void OnLevelFinishGem()
    {
        GameManager.GetSingleton().SendNotification("UILevelFinish_GemGet");
        EndFly();
    }

    void EndFly()
    {
        DestroyEffect();
        vo = null;
        objParam = null;
        gameObject.SetActive(false);
    }

    void DestroyEffect()
    {
        if (effect != null)
        {
            Destroy(effect);
            effect = null;
        }
    }
}
