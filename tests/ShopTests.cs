/*
 * Drives the shop screen through the host's text commands and checks both the UI tree and the
 * signed-in account behind it. Each test signs in through OpenShop, optionally seeds coins with a
 * console command, then clicks item cells and dismisses the result box with Ok before the next
 * click. Item and Selected read the shop's item grid directly, so assertions can compare lock
 * state, expiry and the highlight tint with what the panel shows. Purchases, equipping, period
 * expiry, restoring state after signing in again, and cash-pack billing each get their own test.
 */
using System;
using TanksMP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : HostTest
{
    /// <summary>
    /// Tab0 is the path prefix of the first tab's item cells; Ok clicks the OK button under Box,
    /// the message box path from the base class, and is run to close the box a previous purchase
    /// left open.
    /// </summary>
    const string Tab0 = "Canvas/ShopPanel/Tabs/Tab0/Viewport/Content/", Ok = "click " + Box + "/OkButton";

    /// <summary>
    /// The items array is indexed by tab, then slot, so Item(0, 4) is the fifth cell of the first
    /// tab.
    /// </summary>
    static dmShopButtonScript Item(int tab, int item) => dmShopScript.instance.items[tab, item];
    static bool Selected(int tab, int item)
    {
        // An item counts as selected only when its Image color exactly equals this parsed tint;
        // any other color, even a near one, reads as unselected.
        ColorUtility.TryParseHtmlString("#E7E1CFFF", out Color c);
        return Item(tab, item).GetComponent<Image>().color == c;
    }

    /// <summary>
    /// SignIn comes before SetCoin so the coins land on the signed-in account; a coin value of 0 or
    /// less skips the command and keeps the starting balance, which the first test expects to show
    /// as 0.
    /// </summary>
    void OpenShop(int coin = 0)
    {
        SignIn();
        if (coin > 0) Run("console SetCoin " + coin);
        Run("click Canvas/MainPanel/ShopButton");
    }

    [Fact]
    public void OpeningTheShopDrawsItemsFromTheAccountAndLeavingRestoresTheChat()
    {
        OpenShop();
        var chat = Obj("Managers/ManagersCanvas/ChatPanel").GetComponent<CanvasGroup>();
        Assert.True(Active("Canvas/ShopPanel"));
        // While the shop is open the chat panel is dimmed to 0.3 alpha and its start button
        // hidden; leaving restores alpha 1 and the button, checked below through the same
        // CanvasGroup reference.
        Assert.Equal(0.3f, chat.alpha);
        Assert.False(Active("Managers/ManagersCanvas/ChatPanel/ChatStartButton"));
        Assert.Equal("Medic", TextOf(Tab0 + "Item1/itemNameText"));
        Assert.True(Active(Tab0 + "Item1/lockedPanel"));
        Assert.False(Active(Tab0 + "Item0/lockedPanel"));
        Assert.Equal("Lev.5", TextOf(Tab0 + "Item3/lockedPanel/unlockLevelText"));
        Assert.Equal("기간제: 7일", TextOf(Tab0 + "Item4/buyPeriodLengthText"));
        Assert.True(Selected(0, 0));
        Assert.False(Selected(0, 1));
        Assert.Equal("0", TextOf("Canvas/ShopPanel/CoinText"));

        Run("click Canvas/ShopPanel/ExitShopButton");
        Assert.True(Active("Canvas/MainPanel"));
        Assert.Equal(1f, chat.alpha);
        Assert.True(Active("Managers/ManagersCanvas/ChatPanel/ChatStartButton"));
    }

    [Fact]
    public void BuyingTakesThePriceOnlyWhenThereIsEnoughAndLevelUnlocks()
    {
        OpenShop(coin: 600);
        // Item2 is priced in cash and the account has none, so the purchase is refused and the
        // item stays locked even with 600 coin.
        Run("click " + Tab0 + "Item2", "wait 1");   // cash item, no cash
        Assert.Equal("캐시가 부족합니다.", BoxText);
        Assert.True(Item(0, 2).isLocked);
        // Item1 costs 500 coin: 600 − 500 leaves 100, which must appear both on the account and in
        // the panel's coin text.
        Run(Ok, "click " + Tab0 + "Item1", "wait 1");   // 500 coin
        Assert.False(Item(0, 1).isLocked);
        Assert.False(Active(Tab0 + "Item1/lockedPanel"));
        Assert.Equal(100, (int)Acc.coin);
        Assert.Equal("100", TextOf("Canvas/ShopPanel/CoinText"));
        // Item4 costs 300, more than the remaining 100, so the refusal leaves the balance at 100.
        Run(Ok, "click " + Tab0 + "Item4", "wait 1");   // 300 coin
        Assert.Equal("코인이 부족합니다.", BoxText);
        Assert.True(Item(0, 4).isLocked);
        Assert.Equal(100, (int)Acc.coin);

        // Item3 is unlocked by level rather than price; the shop is reopened after SetLevel 5 so
        // its cells are drawn again for the new level.
        Run(Ok, "click Canvas/ShopPanel/ExitShopButton", "console SetLevel 5", "click Canvas/MainPanel/ShopButton");
        Assert.False(Item(0, 3).isLocked);
        Assert.False(Active(Tab0 + "Item3/lockedPanel"));
    }

    [Fact]
    public void PressingAnUnlockedItemEquipsItAndTheLobbyShowsIt()
    {
        OpenShop(coin: 500);
        // The first click buys Item1 with exactly 500 coin, OK closes the result box, and the
        // second click on the now unlocked item equips it.
        Run("click " + Tab0 + "Item1", Ok, "click " + Tab0 + "Item1", "wait 1");
        // currentSelected is indexed by tab and holds the equipped slot; after leaving the shop
        // the lobby model follows it, so Character1 shows and Character0 hides.
        Assert.Equal(1, (int)Acc.currentSelected[0]);
        Assert.True(Selected(0, 1));
        Assert.False(Selected(0, 0));
        Run("click Canvas/ShopPanel/ExitShopButton");
        Assert.True(Active("Canvas/MainPanel/CharacterObject/Models/Character1"));
        Assert.False(Active("Canvas/MainPanel/CharacterObject/Models/Character0"));
    }

    [Fact]
    public void PeriodItemsCountDownAndExpireBackToTheFirstItem()
    {
        OpenShop(coin: 300);
        Run("click " + Tab0 + "Item4", Ok, "click " + Tab0 + "Item4", "wait 1.5");
        // A 7-day item bought just now must expire between one minute short of seven days and
        // seven days ahead; the label reads 06 because less than seven full days remain.
        Assert.InRange(Item(0, 4).expiredTime - DateTime.Now, TimeSpan.FromDays(7) - TimeSpan.FromMinutes(1), TimeSpan.FromDays(7));
        Assert.Equal("06일", TextOf(Tab0 + "Item4/periodPanel/periodText"));
        Assert.Equal(4, (int)Acc.currentSelected[0]);

        // Adding the same tab and slot again sets a new expiry; with two hours left the label
        // switches to an hours:minutes:seconds countdown, so it reads 01:59 and some seconds.
        dmPeriodItemManager.instance.AddItem(0, 4, DateTime.Now.AddHours(2));
        Run("wait 1.5");
        Assert.Matches(@"^01:59:\d\d$", TextOf(Tab0 + "Item4/periodPanel/periodText"));

        // An expiry one second in the past makes the next check lock the item, fall back to slot 0
        // as the equipped item and drop the entry from the period manager.
        dmPeriodItemManager.instance.AddItem(0, 4, DateTime.Now.AddSeconds(-1));
        Run("wait 1.5");
        Assert.True(Item(0, 4).isLocked);
        Assert.True(Active(Tab0 + "Item4/lockedPanel"));
        Assert.Equal(0, (int)Acc.currentSelected[0]);
        Assert.True(Selected(0, 0));
        Assert.False(dmPeriodItemManager.instance.IsExist(0, 4));
    }

    [Fact]
    public void ShopStateAndExpiriesComeBackAfterSigningInAgain()
    {
        OpenShop(coin: 1000);
        // 1000 coin covers Item1 at 500 and Item4 at 300, leaving 200, which the panel must show
        // again after signing back in.
        Run("click " + Tab0 + "Item1", Ok, "click " + Tab0 + "Item1", "click " + Tab0 + "Item4", Ok, "wait 1");
        // The expiry is kept before logout so the reloaded value can be compared exactly, not only
        // by its label.
        DateTime expiry = Item(0, 4).expiredTime;
        Run("click Canvas/ShopPanel/ExitShopButton", "click Canvas/MainPanel/LogoutButton", "wait 1");
        // Logout relocks owned items and clears the period manager, so the checks after SignIn
        // show the state was read back from the account rather than left in memory.
        Assert.True(Item(0, 1).isLocked);
        Assert.True(Item(0, 4).isLocked);
        Assert.False(dmPeriodItemManager.instance.IsExist(0, 4));

        SignIn();
        Run("click Canvas/MainPanel/ShopButton", "wait 1");
        Assert.False(Item(0, 1).isLocked);
        Assert.False(Item(0, 4).isLocked);
        // Item2 was never bought and stays locked, so the reload unlocks only owned items.
        Assert.True(Item(0, 2).isLocked);
        Assert.Equal(expiry, Item(0, 4).expiredTime);
        Assert.True(dmPeriodItemManager.instance.IsExist(0, 4));
        Assert.Equal("06일", TextOf(Tab0 + "Item4/periodPanel/periodText"));
        Assert.Equal("200", TextOf("Canvas/ShopPanel/CoinText"));
        Assert.True(Selected(0, 1));
    }

    [Fact]
    public void CashPacksAddCashOnlyForAPaidAndValidatedPurchase()
    {
        OpenShop();
        Assert.Equal("5,500 원", TextOf("Canvas/ShopPanel/CashUnits/CashUnit1/BuyButton/Text"));
        Assert.Equal("550(10%)", TextOf("Canvas/ShopPanel/CashUnits/CashUnit1/AmountText"));
        // With nothing paid in BillingStore, the buy opens the billing error window and adds no
        // cash.
        Run("click Canvas/ShopPanel/CashUnits/CashUnit1/BuyButton", "wait 1");
        Assert.True(Active("Canvas/BillingErrorWindow"));
        Assert.Equal(0, (int)Acc.cash);

        Run("click Canvas/BillingErrorWindow/CloseButton");
        // Pay marks the product as paid, so the next buy succeeds and credits its 550 cash to the
        // account and the cash text.
        BillingStore.Pay("cash_550");
        Run("click Canvas/ShopPanel/CashUnits/CashUnit1/BuyButton", "wait 1");
        Assert.Equal(550, (int)Acc.cash);
        Assert.Equal("550", TextOf("Canvas/ShopPanel/CashText"));
        Assert.False(Active("Canvas/BillingErrorWindow"));

        // With validation forced to fail, a paid purchase is not credited and cash stays at 550;
        // the static flag is cleared at the end because it would otherwise stay set for later
        // tests in the same process.
        Run("console MakeValidationFail true");
        BillingStore.Pay("cash_550");
        Run("click Canvas/ShopPanel/CashUnits/CashUnit1/BuyButton", "wait 1");
        Assert.Equal(550, (int)Acc.cash);
        dmBillingManager.makeFailed = false;
    }
}
