using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 인앱 결제 영수증을 게임 서버에 검증 요청한다. 검증에 성공해야만 캐시를 지급한다
/// (결제가 이루어지지 않으면 서버가 거절하고 아무것도 지급하지 않는다).
/// 호출하는 쪽이 receipt / cashAmount 를 채우고 Perform() 한다.
/// </summary>
public class Http_InappValidate : HttpPost
{
	public string receipt;
	public int cashAmount;

	protected override WWW GetWWW()
	{
		JSONObject js = SessionPacket();
		js.AddField("receipt", receipt);
		return Post("inapp_validate", js);
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		int result = HttpMgr.GetConvertInt(_data, "result");
		if (result != 0 || dmBillingManager.makeFailed)
		{
			Debug.Log("인앱 결제 검증 실패, result code : " + result);
			return;
		}
		dmAccountDataManager.instance.cash += cashAmount;
		HttpMgr.instance.saveCoinCash.Perform();
		dmShopScript.instance.UpdateUI();
	}
}
