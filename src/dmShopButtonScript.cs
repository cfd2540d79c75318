/*
 * Drives one shop item button. It holds the item's data, works out whether the item is still
 * locked, and draws the name, image, price, period and lock panels from that data. A click plays a
 * sound, broadcasts a clickable toggle from the hierarchy root, and then reports the tab and item
 * positions to dmShopScript. ButtonPressed needs the root that Awake caches. UpdateLockState
 * should run before UpdateButtonWithLockState, because the latter only reads isLocked.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using TanksMP;
using UnityEngine;
using UnityEngine.UI;

public class dmShopButtonScript : MonoBehaviour
{
    //아이템 정보를 나타냄
    public string itemName;
    public Sprite image;
    public ObscuredInt price;
    public ObscuredInt unlockPrice;
    public BuyType buyType;
    public ObscuredInt unlockLevel;
    public string info;
    public bool isLocked;
    public BuyPeriod buyPeriod;
    public int buyPeriodLength; // Day unit
    public bool isUnlockByLevel;
    public DateTime expiredTime;

    //버튼이 나타낼 정보
    public Text itemNameText;
    public Image itemImage;
    public GameObject periodPanel;
    public Text periodText;
    public GameObject lockedPanel;
    public Text unlockLevelText;
    public GameObject pricePanel;
    public Image cashImage;
    public Image coinImage;
    public Text priceText;
    public Text buyPeriodLengthText;


    private bool isClickable = true;

    private Transform root;

    void Awake()
    {
        //버튼 클릭시 ButtonPressed() 호출하도록 리스너 연결
        GetComponent<Button>().onClick.AddListener(() => { ButtonPressed(); });

        //Button_Back message를 보내기 위해 캐싱해둠
        root = transform;
        while (root.parent != null)
            root = root.parent;
    }

    /// <summary>
    /// This method only ever clears isLocked and never sets it, so an item whose level is not yet
    /// reached keeps its previous value. For example, with isUnlockByLevel true, unlockLevel 5 and
    /// account level 7, the item unlocks.
    /// </summary>
    public void UpdateLockState()
    {
        if (buyType == BuyType.none)
        {
            //락상태가 none인 아이템은 그냥 전부 락 해제를 시킴
            isLocked = false;
            return;
        }

        //buyType이 none이 아니고 isUnlockByLevel이 true인 아이템
        if (isUnlockByLevel && dmAccountDataManager.instance.GetLevelWithExp() >= unlockLevel)
        {
            isLocked = false;
        }
    }

    public void RedrawWithItemInfo()
    {
        itemNameText.text = itemName;
        itemImage.sprite = image;
        unlockLevelText.text = unlockLevel.ToString();
        priceText.text = string.Format("{0:n0}", price);

        if (buyPeriod == BuyPeriod.period)
        {
            buyPeriodLengthText.text = "기간제: " + buyPeriodLength + "일";
        }
        else
        {
            buyPeriodLengthText.text = string.Empty;
        }
    }

    public void SetButtonSelectedState(bool b)
    {
        if(b)
        {
            Color c;
            ColorUtility.TryParseHtmlString("#E7E1CFFF", out c);
            GetComponent<Image>().color = c;
        }
        else
        {
            Color c;
            ColorUtility.TryParseHtmlString("#DCF0F4FF", out c);
            GetComponent<Image>().color = c;
        }
    }

    public void UpdateButtonWithLockState()
    {
        if (isLocked)
        {
            lockedPanel.SetActive(true);
            pricePanel.SetActive(true);
            periodPanel.SetActive(false);

            // If buyType is neither cash nor coin, both icons keep their previous enabled state.
            if (buyType == BuyType.cash)
            {
                cashImage.enabled = true;
                coinImage.enabled = false;
            }
            else if (buyType == BuyType.coin)
            {
                cashImage.enabled = false;
                coinImage.enabled = true;
            }

            if (isUnlockByLevel)
            {
                // This overwrites the plain level text written by RedrawWithItemInfo, so running
                // that method afterwards would drop the "Lev." prefix.
                unlockLevelText.text = "Lev." + unlockLevel;
            }
            else
            {
                unlockLevelText.text = string.Empty;
            }
        }
        else
        {
            lockedPanel.SetActive(false);
            pricePanel.SetActive(false);

            if (buyPeriod == BuyPeriod.period)
            {
                periodPanel.SetActive(true);
            }
            else
            {
                periodPanel.SetActive(false);
            }
        }
    }

    //아이템 버튼이 클릭되면 호출됨
    public void ButtonPressed()
    {
        if (!isClickable)
        {
            return;
        }

        AudioManager.Play2D(AudioManager.GetInstance().buttonSounds[0]);
        // The broadcast reaches every component under the root, this button included, so all
        // buttons stop taking clicks until OnCompleteEvent turns them back on.
        root.BroadcastMessage("SetIsClickable", false);
        OnCompleteEvent();
    }

    void OnCompleteEvent()
    {
        // Clicks are turned back on before the shop is notified, so the lock only lasts for the
        // span of this call.
        root.BroadcastMessage("SetIsClickable", true);
        dmShopScript.instance.ItemButtonPressed(GetTabIndex(), GetItemIndex());
    }

    public int GetTabIndex()
    {
        //tabScrollView 가 숨겨진 GameObject일때도 정확하게 구할 수 있게끔 GetChild() 대신 GetSiblingIndex() 사용
        return transform.parent.parent.parent.GetSiblingIndex();
    }

    public int GetItemIndex()
    {
        //tabScrollView 가 숨겨진 GameObject일때도 정확하게 구할 수 있게끔 GetChild() 대신 GetSiblingIndex() 사용
        return transform.GetSiblingIndex();
    }

    /// <summary>
    /// This method is reached only by name through BroadcastMessage, so renaming it breaks those
    /// calls without any compile error.
    /// </summary>
    void SetIsClickable(bool b)
    {
        isClickable = b;
    }
}
