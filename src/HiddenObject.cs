using System.Collections;
using UnityEngine;

// A statue hidden under blocks (target HIDDEN). Its type, counted from 1, gives its size:
// 1 is 1x2, 2 is 2x1, 3 is 2x4, 4 is 4x2, 5 is 3x6 and 6 is 6x3 squares (columns x rows).
// LevelManager.CheckHiddenObject calls FindObject once no block covers it any more.
public class HiddenObject : MonoBehaviour
{
    public Sprite icon;
    public int Row { get; private set; }
    public int Col { get; private set; }
    private int type;

    public void SetCurrentType(int _type, int _row, int _col)
    {
        type = _type;
        Row = _row;
        Col = _col;
    }

    public void ShowReminder()
    {
        string particle = ParticleDefine.HIDDEN_REMIDER_S;
        if (type == 3 || type == 4)
        {
            particle = ParticleDefine.HIDDEN_REMIDER_M;
        }
        else if (type >= 5)
        {
            particle = ParticleDefine.HIDDEN_REMIDER_L;
        }
        LevelManager.Instance.list_particleReminder.Add(Utility.CreateParticleEffect(particle, transform, false));
    }

    public void FindObject()
    {
        AudioManager.Instance.PlayWavByName(SoundDefine.FINDHIDDEN);
        StartCoroutine(FlyToTarget());
    }

    // The statue shows a moment, then flies to the target counter. The fly takes over the count
    // of flying targets that CheckHiddenObject raised for it.
    IEnumerator FlyToTarget()
    {
        yield return new WaitForSeconds(0.5f);
        int index = LevelManager.Instance.GetTargetIndex(Target.HIDDEN);
        LevelManager.Instance.ingredientFly--;
        LevelManager.Instance.StartItemFly(icon, index, transform, new TargetVO(Target.HIDDEN, index));
        gameObject.SetActive(false);
    }
}
