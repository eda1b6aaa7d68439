using UnityEngine;

// The fly a battery item leaves when it is destroyed: it flies to the worm that still needs
// batteries and gives it one more move. FlyMgr counts it until it lands.
public class Battery : Fly
{
    private Worm worm;

    public override void FlyBorn()
    {
        state = 1;
        worm = LevelManager.Instance.CurrentWorm;
        if (worm == null)
        {
            LevelManager.Instance.flyMgr.ReduceLighting(this, false, true);
            return;
        }
        worm.moveCount++;
        SetTarget(worm.GetComponent<Item>());
    }

    public void OnTargetReach()
    {
        worm.BatteryGot();
        LevelManager.Instance.flyMgr.ReduceLighting(this, false, true);
        gameObject.SetActive(false);
    }
}
