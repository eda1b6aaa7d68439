/*
 * Holds one bag slot, an item id and a count, and applies the item to the current level. Use looks
 * up the item's template, reads its type field as a comma-separated id list, and runs each id as a
 * board action on LevelManager. The slot can also be written to a binary stream as id and then
 * count, and read back in that order.
 */
#define RELEASE
using System;
using UnityEngine;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public enum BagItemType
{
    None,
}

[Serializable]
public class BagItem
{
    public int itemId;
    public int count;
    /// <summary>
    /// Selection is view state. Serialization skips it, and ToDataSteamWriter does not write it.
    /// </summary>
    [NonSerialized]
    public bool bIsSelected;

    public BagItem()
    {
    }

    public virtual BagItemType mType
    {
        get
        {
            return BagItemType.None;
        }
    }

    /// <summary>
    /// One item can trigger several effects in the order they are listed. For example, a type of
    /// "3,5" runs ProcessItemUse(3) and then ProcessItemUse(5). A missing template would throw
    /// here.
    /// </summary>
    public virtual void Use()
    {
        UNetPkg.ItemTemplate template = ProxyManager.itemTemplateProxy.GetTemplateById(itemId);
        string itemTypes = template.type;
        List<int> restypes = new List<int>();
        Utility.ParseIntString(itemTypes, ref restypes, ',', true);
        for (int i = 0; i < restypes.Count; i++)
        {
            ProcessItemUse(restypes[i]);
        }
    }

    /// <summary>
    /// An id with no matching case does nothing. The row and column clears each start
    /// FindMatchDelay on LevelManager after changing the board.
    /// </summary>
    void ProcessItemUse(int itemid)
    {
        switch ((ItemsIndex)itemid)
        {
            case ItemsIndex.BOMB1:
                LevelManager.Instance.AddBomb(ItemsTypes.CROSS_STRIPPED);
                break;
            case ItemsIndex.BOMB2:
                LevelManager.Instance.AddBomb(ItemsTypes.PACKAGE);
                break;
            case ItemsIndex.BOMB3:
                LevelManager.Instance.AddBomb(ItemsTypes.PACKAGE2);
                break;
            case ItemsIndex.BOMB4:
                LevelManager.Instance.AddBomb(ItemsTypes.PACKAGE3);
                break;
            case ItemsIndex.BOMB5:
                LevelManager.Instance.AddBomb(ItemsTypes.RAINBOWBOMB);
                break;
            case ItemsIndex.REARRANGE:
                LevelManager.Instance.TreasureRearrange();
                break;
            // This only blocks the game and switches to the DestroyColor sub-state. It removes no
            // color itself.
            case ItemsIndex.SPECIFICCLOR:
                LevelManager.Instance.gameStatus = GameState.BlockedGame;
                LevelManager.Instance.subGameStatus = SubGameState.DestroyColor;
                break;
            case ItemsIndex.DOUBLECORSSCOLROW:
                LevelManager.Instance.DestroyRowAndCol();
                LevelManager.Instance.StartCoroutine(LevelManager.Instance.FindMatchDelay());
                break;
            case ItemsIndex.CROSSCOLROW:
                LevelManager.Instance.DestroyRowAndColSingle();
                LevelManager.Instance.StartCoroutine(LevelManager.Instance.FindMatchDelay());
                break;
            case ItemsIndex.WHOLECOL:
                LevelManager.Instance.DestroyCol();
                LevelManager.Instance.StartCoroutine(LevelManager.Instance.FindMatchDelay());
                break;
            case ItemsIndex.WHOLEROW:
                LevelManager.Instance.DestroyRow();
                LevelManager.Instance.StartCoroutine(LevelManager.Instance.FindMatchDelay());
                break;
        }
    }

    /// <summary>
    /// The return value is the byte count of the buffer handed back through result.
    /// </summary>
    public int ToDataSteam(out byte[] result)
    {
        LanraRel.ByteStreamWriter bs = new LanraRel.ByteStreamWriter();
        ToDataSteamWriter(ref bs);
        result = bs.GetBuffer();
        bs.Dispose();
        return result.Length;
    }

    public void ToStruct(byte[] data)
    {
        LanraRel.ByteStreamReader bs = new LanraRel.ByteStreamReader(data);
        ToStructReader(ref bs);
        bs.Dispose();
    }

    public void ToDataSteamWriter(ref LanraRel.ByteStreamWriter bsw)
    {
        bsw.WriteInt(itemId);
        bsw.WriteInt(count);
    }

    /// <summary>
    /// The read order must match ToDataSteamWriter: itemId first, then count.
    /// </summary>
    public void ToStructReader(ref LanraRel.ByteStreamReader bsr)
    {
        itemId = bsr.ReadInt();
        count = bsr.ReadInt();
    }
}
