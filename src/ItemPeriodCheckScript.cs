/*
 * Tracks time-limited shop items by tab and item index, each with an expiry time. Once a second it
 * refreshes each item's remaining-time label in dmShopScript.instance.items. When an item's time
 * has passed, it reports the item through ItemExpired and drops it. The check coroutine starts in
 * Start and first waits until dmShopScript.instance exists. AddItem replaces any entry with the
 * same index pair, so each pair is held at most once.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PeriodItem
{
    public int tabIndex;
    public int itemIndex;
    public DateTime expiredDate;
}

public class dmPeriodItemManager : MonoBehaviour
{
    public static dmPeriodItemManager instance;

    private List<PeriodItem> items;

    public int itemsCount;

    void Update()
    {
        itemsCount = items.Count;
    }

    void Start()
    {
        // The list is created here, so AddItem, IsExist and RemoveItemOfIndex rely on Start having
        // run first.
        items = new List<PeriodItem>();
        StartCoroutine(ItemPeriodCheckRoutine());

        instance = this;
    }

    IEnumerator ItemPeriodCheckRoutine()
    {
        while (true)
        {
            if (dmShopScript.instance != null) break;
            yield return new WaitForEndOfFrame();
        }

        while (true)
        {
            // Iterates over a copy because expired entries are removed from items inside the loop.
            foreach (var periodItem in items.ToArray())
            {
                if (DateTime.Compare(periodItem.expiredDate, DateTime.Now) < 0)
                {
                    dmShopScript.instance.ItemExpired(periodItem.tabIndex, periodItem.itemIndex);
                    items.Remove(periodItem);
                }
                else
                {
                    TimeSpan remaining = periodItem.expiredDate - DateTime.Now;

                    // More than a day left shows whole days: 3 days 5 hours gives "03일". Otherwise
                    // it shows hours, minutes and seconds: 5h 7m 9s gives "05:07:09".
                    if (DateTime.Compare(periodItem.expiredDate, DateTime.Now.AddDays(1)) > 0)
                    {
                        dmShopScript.instance.items[periodItem.tabIndex, periodItem.itemIndex].periodText.text = string.Format("{0:D2}일", remaining.Days);
                    }
                    else
                    {
                        dmShopScript.instance.items[periodItem.tabIndex, periodItem.itemIndex].periodText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remaining.Hours, remaining.Minutes, remaining.Seconds);
                    }
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    public bool IsExist(int _tabIndex, int _itemIndex)
    {
        foreach (var periodItem in items)
        {
            if (periodItem.tabIndex == _tabIndex && periodItem.itemIndex == _itemIndex)
            {
                return true;
            }
        }

        return false;
    }

    public void AddItem(int _tabIndex, int _itemIndex, DateTime _expiredDate)
    {
        if (IsExist(_tabIndex, _itemIndex))
        {
            Debug.Log("중복되어 기존거 제거후 갱신");

            RemoveItemOfIndex(_tabIndex, _itemIndex);
        }

        PeriodItem t = new PeriodItem();
        t.tabIndex = _tabIndex;
        t.itemIndex = _itemIndex;
        t.expiredDate = _expiredDate;

        items.Add(t);
    }

    public void RemoveItemOfIndex(int _tabIndex, int _itemIndex)
    {
        foreach (var periodItem in items)
        {
            if (periodItem.tabIndex == _tabIndex && periodItem.itemIndex == _itemIndex)
            {
                // Returns right after removing, so the foreach never advances over the changed
                // list.
                items.Remove(periodItem);
                return;
            }
        }
    }
}
