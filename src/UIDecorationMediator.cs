/*
 * Runs a decoration picker: a horizontally scrolling grid with one 3D item entry per item
 * template, where the player selects an item, previews it on the map, unlocks it and buys it for
 * the current scene. Notifications lead into RefreshUI, RefreshItem and SelectItem; SelectItem
 * changes the highlighted entry and then calls RefreshItem, which works out the price and shows
 * the preview object. The fields itemSelect, item3d and price are shared between these handlers,
 * so OnBuy, OnUnlock and OnClose rely on an earlier selection. Scrolling tracks leftOffset, a cell
 * count measured from drag_orinX, which is recomputed after drags and spring moves and decides
 * which arrow buttons show.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using UnityEngine;

public class UIDecorationMediator : BaseCommMediator<UIDecoration>
{
    public class Notify
    {
        public const string Notify_RefreshUI = "UIDecoration_RefreshUI";
        public const string Notify_RefreshItem = "UIDecoration_RefreshItem";
        public const string Notify_SelectItem = "UIDecoration_SelectItem";
    }

    public const string NAME = "UIDecorationMediator";

    /// <summary>
    /// One entry per template, created on the first refresh and reused afterwards; each entry's
    /// mitemIndex equals its position in this list.
    /// </summary>
    List<UI3DItem> itemrewards;
    UI3DItem itemSelect;
    GameObject item3d;

    /// <summary>
    /// Scroll view x position recorded right after ResetPosition; every cell offset and spring
    /// target is measured from it.
    /// </summary>
    float drag_orinX;
    /// <summary>
    /// Gold cost computed by the last RefreshItem and charged by OnBuy.
    /// </summary>
    int price;
    /// <summary>
    /// Number of cells the view is scrolled left of drag_orinX; the arrow buttons keep it between 0
    /// and itemrewards.Count - 3.
    /// </summary>
    int leftOffset;

    public UIDecorationMediator(UIDecoration ui)
        : base(NAME, ui)
    {
        EventDelegate.Add(ui.btn_close.onClick, new EventDelegate.Callback(OnClose));
        EventDelegate.Add(ui.btn_buy.onClick, new EventDelegate.Callback(OnBuy));
        EventDelegate.Add(ui.btn_left.onClick, new EventDelegate.Callback(OnLeft));
        EventDelegate.Add(ui.btn_right.onClick, new EventDelegate.Callback(OnRight));
        EventDelegate.Add(ui.btn_unlock.onClick, new EventDelegate.Callback(OnUnlock));
        itemrewards = new List<UI3DItem>();
        // Drag and centering callbacks let leftOffset be recomputed whenever the view is moved
        // other than by the arrow buttons.
        ui.scrollview.onDragFinished = new UIScrollView.OnDragNotification(OnCheckFinish);
        ui.scrollview.onDragStarted = new UIScrollView.OnDragNotification(OnDragStart);
        ui.center.onFinished = new SpringPanel.OnFinished(OnCenterFinish);
    }

    protected override void AddNotifies()
    {
        AddNotifies<Notify>();
        // This notification refreshes like Notify_RefreshUI but passes false, so the view is not
        // scrolled back to the selection.
        AddNotify("Item3DUnlock");
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            case Notify.Notify_RefreshUI:
                RefreshUI(true);
                break;
            case Notify.Notify_RefreshItem:
                RefreshItem((int)notification.Body);
                break;
            case Notify.Notify_SelectItem:
                SelectItem((int)notification.Body);
                break;
            case "Item3DUnlock":
                RefreshUI(false);
                break;
        }
    }

    /// <summary>
    /// The first call creates the entries; later calls rebind existing entries by index, so the
    /// template count must not exceed the number of entries made on the first call.
    /// </summary>
    void RefreshUI(bool resetToSelect)
    {
        Item3DTemplateProxy proxy = ProxyManager.item3DTemplateProxy;
        if (itemrewards.Count <= 0)
        {
            GameObject newobj = null;
            for (int i = 0; i < proxy.GetDataCount(); i++)
            {
                newobj = UnityUtil.CreateObject(getUI.obj_item, getUI.grid.transform, true);
                newobj.SetActive(true);
                itemrewards.Add(newobj.GetComponent<UI3DItem>());
                itemrewards[itemrewards.Count - 1].Init3DItem(proxy.GetTemplateByIndex(i), null);
                itemrewards[itemrewards.Count - 1].mitemIndex = i;
            }
        }
        else
        {
            for (int i = 0; i < proxy.GetDataCount(); i++)
            {
                itemrewards[i].Init3DItem(proxy.GetTemplateByIndex(i), null);
                itemrewards[i].mitemIndex = i;
            }
        }
        // Item already placed in the current scene; a value of 0 or less means nothing is placed.
        int itemid = ProxyManager.cottageProxy.cottage.GetCountry(ProxyManager.cottageProxy.curScense).item3dId;
        
        // An existing selection is kept; otherwise the placed item is selected, or the first entry
        // when nothing is placed, which needs at least one template.
        if (itemid <= 0 && itemSelect == null)
            SelectItem(itemrewards[0].mitemid);
        else if (itemSelect == null)
            SelectItem(itemid);
        getUI.obj_select.SetActive(itemSelect != null);
        if (itemSelect == null)
        {
            getUI.obj_lock.SetActive(false);
            getUI.obj_unlock.SetActive(false);
            getUI.obj_empty.SetActive(true);
        }
        else
        {
            bool bUnlock = itemSelect.CheckUnlock(false);
            // For the placed item the buy button and cost are hidden and the selected marker is
            // shown; any other item shows the buy controls.
            if (itemid == itemSelect.mitemid)
            {
                getUI.btn_buy.gameObject.SetActive(false);
                getUI.cost.gameObject.SetActive(false);
                UNetPkg.Item3DTemplate itemtpl = ProxyManager.item3DTemplateProxy.GetTemplateById(itemid);
                getUI.lb_itemname.formatText(Utility.GetString(itemtpl.name));
                getUI.obj_namelock.SetActive(!bUnlock);
                getUI.table_name.repositionNow = true;
                getUI.obj_selected.SetActive(true);
            }
            else
            {
                getUI.btn_buy.gameObject.SetActive(true);
                getUI.cost.gameObject.SetActive(true);
                getUI.obj_selected.SetActive(false);
                UNetPkg.Item3DTemplate itemtpl = ProxyManager.item3DTemplateProxy.GetTemplateById(itemSelect.mitemid);
                getUI.lb_itemname.formatText(Utility.GetString(itemtpl.name));
                getUI.obj_namelock.SetActive(!bUnlock);
                getUI.table_name.repositionNow = true;
            }
            getUI.obj_lock.SetActive(!bUnlock);
            getUI.obj_unlock.SetActive(bUnlock);
            getUI.obj_empty.SetActive(false);
        }
        
        getUI.grid.repositionNow = true;
        // The reset is delayed one frame, after the grid reposition requested above.
        if(resetToSelect)
            UnityUtil.DelayFrameCall(1, getUI, ResetPostion);
        // leftOffset restarts at 0 whatever the view position; the scroll callbacks recompute it
        // when they next fire.
        leftOffset = 0;
    }

    /// <summary>
    /// Puts the scroll view back at its start, records that position as the origin, then jumps to
    /// the selected entry; itemSelect must not be null.
    /// </summary>
    private void ResetPostion()
    {
        getUI.scrollview.ResetPosition();
        drag_orinX = getUI.scrollview.transform.localPosition.x;
        MoveToItem(itemSelect.mitemIndex, true);
    }

    void RefreshItem(int itemid)
    {
        UNetPkg.Item3DTemplate itemtpl = ProxyManager.item3DTemplateProxy.GetTemplateById(itemid);
        getUI.lb_desc.text = Utility.GetString(itemtpl.des);
        Country c = ProxyManager.cottageProxy.cottage.GetCountry(ProxyManager.cottageProxy.curScense);
        if (c.item3dId > 0)
        {
            UNetPkg.Item3DTemplate curitem = ProxyManager.item3DTemplateProxy.GetTemplateById(c.item3dId);
            // The price is the difference from the placed item, floored at 0: a 500 item over a
            // placed 300 item costs 200, while a 200 item over a 300 item costs 0. With nothing
            // placed the full buy_price applies.
            price = itemtpl.buy_price - curitem.buy_price;
            if (price < 0)
                price = 0;
        }
        else
        {
            price = itemtpl.buy_price;
        }

        getUI.cost.SetCost(PriceType.Gold, price, true);
        
        int itemid2 = ProxyManager.cottageProxy.cottage.GetCountry(ProxyManager.cottageProxy.curScense).item3dId;
        bool bUnlock = itemSelect.CheckUnlock(false);
        getUI.lb_itemname.formatText(Utility.GetString(itemtpl.name));
        getUI.obj_namelock.SetActive(!bUnlock);
        getUI.table_name.repositionNow = true;
        getUI.obj_select.SetActive(true);
        if (itemid2 == itemSelect.mitemid)
        {
            getUI.btn_buy.gameObject.SetActive(false);
            getUI.cost.gameObject.SetActive(false);
            getUI.obj_selected.SetActive(true);
        }
        else
        {
            getUI.btn_buy.gameObject.SetActive(true);
            getUI.cost.gameObject.SetActive(true);
            getUI.obj_selected.SetActive(false);
        }
        getUI.obj_lock.SetActive(!bUnlock);
        getUI.obj_unlock.SetActive(bUnlock);
        getUI.obj_empty.SetActive(false);
        // The unlock cost is updated only for a locked item.
        if (!bUnlock)
            getUI.unlockcost.SetCost(PriceType.Gold, itemtpl.pre_unlock, false);

        // The preview object is kept so SelectItem and OnClose can destroy it before another one
        // is shown.
        GameObject obj = MapManager.Instance.ShowItem3D(ProxyManager.cottageProxy.curScense, itemid);
        item3d = obj;
    }

    private void SelectItem(int itemid)
    {
        UI3DItem iitem = itemrewards.Find(x => { return x.mitemid == itemid; });
        // Picking the entry that is already selected does nothing, so no preview is rebuilt.
        if (itemSelect == iitem)
            return;
        if (itemSelect != null)
            itemSelect.SetSelected(false);
        // The old preview is destroyed before RefreshItem creates the new one.
        if (item3d != null)
            GameObject.Destroy(item3d);
        iitem.SetSelected(true);
        itemSelect = iitem;
        RefreshItem(itemid);
        // Turns centering back on after OnDragStart turned it off.
        getUI.center.enabled = true;
    }

    private void OnClose()
    {
        getUI.center.enabled = false;
        // Clearing the selection means the next RefreshUI picks a default again instead of keeping
        // the old entry.
        itemSelect.SetSelected(false);
        itemSelect = null;
        if(item3d != null)
            GameObject.Destroy(item3d);
        MapManager.Instance.HideItem3D(ProxyManager.cottageProxy.curScense, false);
        UIPanelManager.Instance.CloseUI(getUI.GetUIName(), true);
        UIPanelManager.Instance.OpenUI("UICountry");
    }

    private void OnBuy()
    {
        AudioManager.Instance.PlayConfirm();
        // Charges the price left by the last RefreshItem; RefreshUI(false) then reads the newly
        // placed item so the buy controls are hidden for it.
        if (ProxyManager.playerProxy.HasEnoughGold(price, true))
        {
            ProxyManager.playerProxy.GoldChange(price, true, false);
            MapManager.Instance.ChangeCountryItem3d(ProxyManager.cottageProxy.curScense, itemSelect.mitemid);
            RefreshUI(false);
        }
    }

    void CheckArrow()
    {
        getUI.btn_left.gameObject.SetActive(leftOffset > 0);
        // With 5 entries the offset runs from 0 to 2: the left arrow hides at 0 and the right
        // arrow hides at 2.
        getUI.btn_right.gameObject.SetActive(leftOffset < itemrewards.Count - 3);
    }

    private void OnLeft()
    {
        AudioManager.Instance.PlayConfirm();
        if (leftOffset > 0)
            leftOffset--;
        CheckArrow();
        // Each offset step moves one cell width left: with cellWidth 200 and leftOffset 2 the
        // target is drag_orinX - 400.
        getUI.spring.target.x = drag_orinX - (getUI.grid.cellWidth * leftOffset);
        getUI.spring.enabled = true;
    }
    private void OnRight()
    {
        AudioManager.Instance.PlayConfirm();
        if (leftOffset < itemrewards.Count - 3)
            leftOffset++;
        CheckArrow();
        
        getUI.spring.target.x = drag_orinX - (getUI.grid.cellWidth*leftOffset);
        getUI.spring.enabled = true;
    }

    private void OnCheckFinish()
    {
        // bDirect is true when the drag moved left overall, toward higher offsets. Example: view
        // at origin - 450 with cellWidth 200 gives offset 450 % 200 = 50 and leftOffset (int)2.25
        // = 2.
        bool bDirect = UICamera.currentTouch.totalDelta.x < 0;
        float offset = -1 * (getUI.scrollview.transform.localPosition.x - drag_orinX) % getUI.grid.cellWidth;
        leftOffset = -1 * (int)((getUI.scrollview.transform.localPosition.x - drag_orinX) / getUI.grid.cellWidth);
        // Snaps only when there is room in the drag direction: left while leftOffset < Count - 3,
        // or right while leftOffset > 0; otherwise it just recomputes the arrows.
        if ((bDirect || leftOffset > 0) && (!bDirect || leftOffset < itemrewards.Count - 3))
        {
            if (bDirect)
            {
                // Moving left snaps to the next cell: with the example above -450 - (200 - 50) =
                // -600, which is offset 3.
                getUI.spring.target.x = getUI.scrollview.transform.localPosition.x - (getUI.grid.cellWidth - offset);
            }
            else
            {
                // Moving right snaps back to the current cell: -450 + 50 = -400, which is offset
                // 2.
                getUI.spring.target.x = getUI.scrollview.transform.localPosition.x + offset;
            }
            getUI.spring.enabled = true;
            getUI.spring.onFinished = new SpringPanel.OnFinished(OnSpringFinish);
        }
        else
        {
            OnSpringFinish();
        }
    }

    private void OnSpringFinish()
    {
        // The cast truncates toward zero, so a view part way into a cell counts as the lower
        // offset.
        leftOffset = -1 * (int)((getUI.scrollview.transform.localPosition.x - drag_orinX) / getUI.grid.cellWidth);
        CheckArrow();
    }

    private void OnCenterFinish()
    {
        leftOffset = -1 * (int)((getUI.scrollview.transform.localPosition.x - drag_orinX) / getUI.grid.cellWidth);
        CheckArrow();
    }

    private void OnUnlock()
    {
        AudioManager.Instance.PlayConfirm();

        // Charges pre_unlock gold, records the unlock in the bag, then refreshes without scrolling
        // so the lock markers update.
        UNetPkg.Item3DTemplate itemtpl = ProxyManager.item3DTemplateProxy.GetTemplateById(itemSelect.mitemid);
        if (ProxyManager.playerProxy.HasEnoughGold(itemtpl.pre_unlock, true))
        {
            ProxyManager.playerProxy.GoldChange(itemtpl.pre_unlock, true, false);
            ProxyManager.bagProxy.AddItem3dUnlock(itemSelect.mitemid);
            RefreshUI(false);
        }
    }

    /// <summary>
    /// The target is origin - index * cellWidth, so index 3 with cellWidth 200 gives drag_orinX -
    /// 600; with gotoNow the spring is ended one frame later so the view jumps there instead of
    /// animating.
    /// </summary>
    void MoveToItem(int index, bool gotoNow)
    {
        if (gotoNow)
        {
            getUI.spring.target.x = drag_orinX + getUI.grid.cellWidth * (-1f) * index;
            getUI.spring.enabled = true;
            UnityUtil.DelayFrameCall(1, getUI, getUI.spring.End);
        }
        else
        {
            getUI.spring.target.x = drag_orinX + getUI.grid.cellWidth * (-1f) * index;
            getUI.spring.enabled = true;
        }
    }

    private void OnDragStart()
    {
        // Centering stays off during a manual drag until SelectItem turns it on again.
        getUI.center.enabled = false;
    }
}
