using TanksMP;
using UnityEngine;

// 캐시 상품 결제. 결제된 영수증만 Http_InappValidate 로 게임 서버의 검증을 거쳐 캐시가 지급된다.
public class dmBillingManager : MonoBehaviour
{
    public static dmBillingManager instance;
    // 콘솔 MakeValidationFail: 영수증 검증을 실패시킨다
    public static bool makeFailed;

    void Awake()
    {
        instance = this;
    }

    // 캐시 상품 버튼 (UIMain.cashUnits 의 index)
    public void BuyCashUnit(int index)
    {
        CashUnit unit = UIMain.GetInstance().cashUnits[index];
        string productId = "cash_" + unit.amount;
        Debug.Log("결제 요청: " + productId + ", " + unit.price + " 원");
        string receipt = BillingStore.Purchase(productId);
        if (string.IsNullOrEmpty(receipt))
        {
            Debug.Log("결제 실패: 결제가 완료되지 않았습니다.");
            UIMain.GetInstance().billingErrorWindow.SetActive(true);
            return;
        }
        Http_InappValidate v = HttpMgr.instance.inappValidate;
        v.receipt = receipt;
        v.cashAmount = unit.amount;
        v.Perform();
    }
}
