using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ANMiniJSON;
using TanksMP;
using UnityEngine;
using UnityEngine.UI;

// 상점: 탭(자식 순서) 별 아이템 버튼, 구매/장착/기간 만료, 상점 상태 JSON 저장/불러오기
public class dmShopScript : MonoBehaviour
{
    public static dmShopScript instance;

    // 탭들의 부모 (각 탭의 sibling index = tab index, 버튼의 sibling index = item index)
    public Transform tabsRoot;
    public Text coinText;
    public Text cashText;

    public dmShopButtonScript[,] items;

    // 마지막으로 적용한 dmAccountDataManager.shopState
    private string appliedState = string.Empty;

    void Awake()
    {
        instance = this;
        CollectItems();
    }

    void Update()
    {
        // Http_LoadShopState 가 받아 온 상태를 적용한다.
        dmAccountDataManager acc = dmAccountDataManager.instance;
        if (acc != null && items != null && acc.shopState != appliedState)
        {
            LoadShopStateFromJson(acc.shopState);
        }
    }

    public void CollectItems()
    {
        Transform root = tabsRoot != null ? tabsRoot : transform;
        dmShopButtonScript[] all = root.GetComponentsInChildren<dmShopButtonScript>(true);
        int tabs = 0, count = 0;
        foreach (dmShopButtonScript b in all)
        {
            tabs = Math.Max(tabs, b.GetTabIndex() + 1);
            count = Math.Max(count, b.GetItemIndex() + 1);
        }
        items = new dmShopButtonScript[tabs, count];
        foreach (dmShopButtonScript b in all)
        {
            items[b.GetTabIndex(), b.GetItemIndex()] = b;
        }
    }

    IEnumerable<dmShopButtonScript> AllItems()
    {
        if (items == null) yield break;
        foreach (dmShopButtonScript b in items)
        {
            if (b != null) yield return b;
        }
    }

    int CurrentSelected(int tab)
    {
        var sel = dmAccountDataManager.instance.currentSelected;
        return tab < sel.Length ? (int)sel[tab] : -1;
    }

    // 상점을 열 때: 레벨 해제, 아이템 정보, 잠금 상태, 선택 상태, 코인/캐시
    public void RedrawShopWithAccountData()
    {
        foreach (dmShopButtonScript b in AllItems())
        {
            b.UpdateLockState();
            b.RedrawWithItemInfo();
        }
        UpdateAllItemButtonState();
        UpdateUI();
    }

    public void UpdateAllItemButtonState()
    {
        for (int t = 0; items != null && t < items.GetLength(0); t++)
        {
            for (int i = 0; i < items.GetLength(1); i++)
            {
                dmShopButtonScript b = items[t, i];
                if (b == null) continue;
                b.UpdateButtonWithLockState();
                b.SetButtonSelectedState(dmAccountDataManager.instance != null && CurrentSelected(t) == i);
            }
        }
    }

    public void UpdateUI()
    {
        dmAccountDataManager acc = dmAccountDataManager.instance;
        if (acc == null) return;
        int coin = acc.coin, cash = acc.cash;
        if (coinText != null) coinText.text = string.Format("{0:n0}", coin);
        if (cashText != null) cashText.text = string.Format("{0:n0}", cash);
    }

    public void SetAllIslocked(bool b)
    {
        foreach (dmShopButtonScript item in AllItems())
        {
            item.isLocked = b;
            if (b) RemovePeriod(item);
        }
    }

    public void ItemButtonPressed(int tab, int item)
    {
        dmShopButtonScript b = items[tab, item];
        dmAccountDataManager acc = dmAccountDataManager.instance;

        if (!b.isLocked)
        {
            // 장착
            acc.currentSelected[tab] = item;
            HttpMgr.instance.saveCurrSel.Perform();
            UpdateAllItemButtonState();
            return;
        }

        int price = b.price;
        if (b.buyType == BuyType.coin)
        {
            int coin = acc.coin;
            if (coin < price) { dmMessageBoxManager.instance.AddMessage("코인이 부족합니다."); return; }
            acc.coin = coin - price;
        }
        else if (b.buyType == BuyType.cash)
        {
            int cash = acc.cash;
            if (cash < price) { dmMessageBoxManager.instance.AddMessage("캐시가 부족합니다."); return; }
            acc.cash = cash - price;
        }

        b.isLocked = false;
        if (b.buyPeriod == BuyPeriod.period)
        {
            b.expiredTime = DateTime.Now.AddDays(b.buyPeriodLength);
            if (dmPeriodItemManager.instance != null) dmPeriodItemManager.instance.AddItem(tab, item, b.expiredTime);
        }
        dmMessageBoxManager.instance.AddMessage(b.itemName + " 구매 완료!");

        SaveShopState();
        HttpMgr.instance.saveCoinCash.Perform();
        UpdateAllItemButtonState();
        UpdateUI();
    }

    public void ItemExpired(int tab, int item)
    {
        dmShopButtonScript b = items[tab, item];
        b.isLocked = true;
        b.UpdateLockState();
        if (CurrentSelected(tab) == item && b.isLocked)
        {
            // 장착 중이던 아이템이면 탭의 첫 아이템으로
            dmAccountDataManager.instance.currentSelected[tab] = 0;
            HttpMgr.instance.saveCurrSel.Perform();
        }
        SaveShopState();
        UpdateAllItemButtonState();
    }

    void SaveShopState()
    {
        appliedState = SaveShopStateToJson();
        dmAccountDataManager.instance.shopState = appliedState;
        HttpMgr.instance.saveShopState.Perform();
    }

    void RemovePeriod(dmShopButtonScript b)
    {
        if (dmPeriodItemManager.instance != null && dmPeriodItemManager.instance.IsExist(b.GetTabIndex(), b.GetItemIndex()))
            dmPeriodItemManager.instance.RemoveItemOfIndex(b.GetTabIndex(), b.GetItemIndex());
    }

    // {"items":[{"tab":0,"item":1,"expired":""}, ...]} : 잠금 해제된 아이템 (기간제는 만료 시각)
    public string SaveShopStateToJson()
    {
        StringBuilder sb = new StringBuilder("{\"items\":[");
        bool first = true;
        foreach (dmShopButtonScript b in AllItems())
        {
            if (b.isLocked) continue;
            string exp = b.buyPeriod == BuyPeriod.period ? b.expiredTime.ToString("o", CultureInfo.InvariantCulture) : "";
            if (!first) sb.Append(',');
            first = false;
            sb.Append("{\"tab\":").Append(b.GetTabIndex()).Append(",\"item\":").Append(b.GetItemIndex())
              .Append(",\"expired\":\"").Append(exp).Append("\"}");
        }
        return sb.Append("]}").ToString();
    }

    public void LoadShopStateFromJson(string json)
    {
        appliedState = json;
        foreach (dmShopButtonScript b in AllItems())
        {
            b.isLocked = true;
            RemovePeriod(b);
        }
        Dictionary<string, object> data = string.IsNullOrEmpty(json) ? null : Json.Deserialize(json) as Dictionary<string, object>;
        List<object> list = data != null && data.ContainsKey("items") ? data["items"] as List<object> : null;
        if (list != null)
        {
            foreach (object o in list)
            {
                Dictionary<string, object> e = o as Dictionary<string, object>;
                if (e == null) continue;
                int t = Convert.ToInt32(e["tab"]), i = Convert.ToInt32(e["item"]);
                if (t >= items.GetLength(0) || i >= items.GetLength(1) || items[t, i] == null) continue;
                dmShopButtonScript b = items[t, i];
                b.isLocked = false;
                string exp = e.ContainsKey("expired") ? e["expired"] as string : null;
                if (b.buyPeriod == BuyPeriod.period && !string.IsNullOrEmpty(exp))
                {
                    b.expiredTime = DateTime.Parse(exp, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    if (dmPeriodItemManager.instance != null) dmPeriodItemManager.instance.AddItem(t, i, b.expiredTime);
                }
            }
        }
        foreach (dmShopButtonScript b in AllItems()) b.UpdateLockState();
        UpdateAllItemButtonState();
        UpdateUI();
    }
}
