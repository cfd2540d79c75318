/*
 * Indexes every shop button in a [tab, item] grid built in Awake from each button's own indexes,
 * then drives buying, equipping and expiry through that grid. A purchase deducts coin or cash,
 * unlocks the button, registers period items with dmPeriodItemManager, and saves the shop state
 * JSON and the currencies through HttpMgr requests. Equipping writes currentSelected[tab], so the
 * tab index doubles as the selection slot. The JSON holds only unlocked items, and loading relocks
 * everything before reapplying it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ANMiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;
using TanksMP;
using UnityEngine;
using UnityEngine.UI;

// 상점: 탭(자식 순서) 별 아이템 버튼, 구매/장착/기간 만료, 상점 상태 JSON 저장/불러오기
public class dmShopScript : MonoBehaviour
{
    public static dmShopScript instance;

    public Text coinText;
    public Text cashText;

    // [탭의 sibling index, 버튼의 sibling index]
    public dmShopButtonScript[,] items;

    void Awake()
    {
        instance = this;
        // Includes inactive children so that buttons on hidden tabs are indexed too.
        dmShopButtonScript[] all = GetComponentsInChildren<dmShopButtonScript>(true);
        int tabs = 0, count = 0;
        foreach (dmShopButtonScript b in all)
        {
            // Each grid dimension is the largest index plus one. For example, buttons up to tab 3
            // and item 7 give a 4 x 8 grid, with null cells where a tab has fewer items.
            tabs = Math.Max(tabs, b.GetTabIndex() + 1);
            count = Math.Max(count, b.GetItemIndex() + 1);
        }
        items = new dmShopButtonScript[tabs, count];
        foreach (dmShopButtonScript b in all)
        {
            items[b.GetTabIndex(), b.GetItemIndex()] = b;
        }
    }

    // 게임 씬에서 로비로 돌아왔을 때: 계정에 남아 있는 상점 상태를 새 버튼들에 적용한다 (처음 시작할 때는 비어 있다)
    void Start()
    {
        string state = dmAccountDataManager.instance.shopState;
        if (state != string.Empty) LoadShopStateFromJson(state);
    }

    IEnumerable<dmShopButtonScript> AllItems()
    {
        foreach (dmShopButtonScript b in items)
        {
            // Skips the null cells left where a tab has fewer items than the widest tab.
            if (b != null) yield return b;
        }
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
        foreach (dmShopButtonScript b in AllItems())
        {
            b.UpdateButtonWithLockState();
            // The tab index is used directly as the currentSelected slot, so tab order must follow
            // character, rifle, pistol, sniper, SM, machine gun.
            b.SetButtonSelectedState(dmAccountDataManager.instance.currentSelected[b.GetTabIndex()] == b.GetItemIndex());
        }
    }

    public void UpdateUI()
    {
        dmAccountDataManager acc = dmAccountDataManager.instance;
        coinText.text = string.Format("{0:n0}", (int)acc.coin);
        cashText.text = string.Format("{0:n0}", (int)acc.cash);
    }

    public void SetAllIslocked(bool b)
    {
        foreach (dmShopButtonScript item in AllItems())
        {
            item.isLocked = b;
            if (b) dmPeriodItemManager.instance.RemoveItemOfIndex(item.GetTabIndex(), item.GetItemIndex());
        }
    }

    public void ItemButtonPressed(int tab, int item)
    {
        dmShopButtonScript b = items[tab, item];
        dmAccountDataManager acc = dmAccountDataManager.instance;

        // An unlocked button equips the item and charges nothing.
        if (!b.isLocked)
        {
            // 장착
            acc.currentSelected[tab] = item;
            HttpMgr.instance.saveCurrSel.Perform();
            UpdateAllItemButtonState();
            return;
        }

        // A buyType of none matches neither branch, so the item unlocks for free.
        if (b.buyType == BuyType.coin)
        {
            if (acc.coin < b.price) { dmMessageBoxManager.instance.AddMessage("코인이 부족합니다."); return; }
            // For example, 1200 coin and a price of 500 leave 700. When funds are short, the
            // method returns before anything is unlocked.
            acc.coin = acc.coin - b.price;
        }
        else if (b.buyType == BuyType.cash)
        {
            if (acc.cash < b.price) { dmMessageBoxManager.instance.AddMessage("캐시가 부족합니다."); return; }
            acc.cash = acc.cash - b.price;
        }

        b.isLocked = false;
        if (b.buyPeriod == BuyPeriod.period)
        {
            // Expiry counts from the device's local clock, so a 7-day item expires seven days
            // after purchase by that clock.
            b.expiredTime = DateTime.Now.AddDays(b.buyPeriodLength);
            dmPeriodItemManager.instance.AddItem(tab, item, b.expiredTime);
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
        ObscuredInt[] sel = dmAccountDataManager.instance.currentSelected;
        b.isLocked = true;
        // UpdateLockState may change isLocked again, which is why isLocked is rechecked before the
        // selection is reset.
        b.UpdateLockState();
        if (sel[tab] == item && b.isLocked)
        {
            // 장착 중이던 아이템이면 탭의 첫 아이템으로
            sel[tab] = 0;
            HttpMgr.instance.saveCurrSel.Perform();
        }
        SaveShopState();
        UpdateAllItemButtonState();
    }

    void SaveShopState()
    {
        dmAccountDataManager.instance.shopState = SaveShopStateToJson();
        HttpMgr.instance.saveShopState.Perform();
    }

    // {"items":[{"tab":0,"item":1,"expired":""}, ...]} : 잠금 해제된 아이템 (기간제는 만료 시각)
    public string SaveShopStateToJson()
    {
        List<object> list = new List<object>();
        foreach (dmShopButtonScript b in AllItems())
        {
            if (b.isLocked) continue;
            Dictionary<string, object> e = new Dictionary<string, object>();
            e["tab"] = b.GetTabIndex();
            e["item"] = b.GetItemIndex();
            // The round-trip "o" format with invariant culture lets LoadShopStateFromJson parse
            // the value back exactly. Permanent items store an empty string.
            e["expired"] = b.buyPeriod == BuyPeriod.period ? b.expiredTime.ToString("o", CultureInfo.InvariantCulture) : "";
            list.Add(e);
        }
        return Json.Serialize(new Dictionary<string, object> { { "items", list } });
    }

    public void LoadShopStateFromJson(string json)
    {
        // Everything is relocked first, so any item missing from the JSON stays locked.
        SetAllIslocked(true);
        // 빈 문자열(새 계정, 로그아웃 뒤)이면 모두 잠근 채로
        Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
        if (data != null)
        {
            // Expects an "items" list whenever the JSON parses to an object.
            foreach (object o in (List<object>)data["items"])
            {
                Dictionary<string, object> e = (Dictionary<string, object>)o;
                int t = Convert.ToInt32(e["tab"]), i = Convert.ToInt32(e["item"]);
                dmShopButtonScript b = items[t, i];
                b.isLocked = false;
                if (b.buyPeriod == BuyPeriod.period)
                {
                    // RoundtripKind keeps the DateTimeKind recorded by the "o" format, so the
                    // local time written at purchase reads back as local.
                    b.expiredTime = DateTime.Parse((string)e["expired"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    dmPeriodItemManager.instance.AddItem(t, i, b.expiredTime);
                }
            }
        }
        // Lock state is refreshed only after all unlocks, so each button sees its final isLocked
        // value.
        foreach (dmShopButtonScript b in AllItems()) b.UpdateLockState();
        UpdateAllItemButtonState();
        UpdateUI();
    }
}
