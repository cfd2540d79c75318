using System;
using System.Collections.Generic;
using UnityEngine;
using ANMiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 로그인한 계정의 데이터 (게임 서버에서 받아오고 Http_Save* 로 저장한다).
/// </summary>
public class dmAccountDataManager : MonoBehaviour
{
	public static dmAccountDataManager instance;

	// 슬롯 순서: 캐릭터, 라이플, 권총, 저격총, SM, 기관총 (NetworkManagerCustom.SetPlayerPropsFromAccountData)
	static readonly string[] selectionKeys = { "character", "rifle", "pistol", "sniper", "sm", "machinegun" };
	public const int MaxLevel = 50;

	public ObscuredString id = string.Empty;
	public ObscuredString pw = string.Empty;
	public ObscuredString nickname = string.Empty;
	public string session = string.Empty;          // 게임 서버의 로그인 세션 키
	public LoginState loginState = LoginState.NotLoggedIn;

	public ObscuredInt coin = 0;
	public ObscuredInt cash = 0;
	public ObscuredInt exp = 0;
	public ObscuredInt level = 1;
	public ObscuredInt totalkill = 0;
	public ObscuredInt totaldeath = 0;
	public ObscuredInt totalassi = 0;
	public ObscuredInt totalrecord = 0;
	public ObscuredInt performanceScore = 0;       // 기기 성능 점수 (낮을수록 빠름, 마스터 선정용)
	public ObscuredInt[] currentSelected = new ObscuredInt[selectionKeys.Length];
	public string shopState = string.Empty;        // 상점 상태 JSON (dmShopScript 가 읽고 쓴다)

	void Awake()
	{
		instance = this;
	}

	// 레벨 n 에 필요한 누적 경험치: 50 * n * (n - 1)  (Lv.2 = 100, Lv.3 = 300, Lv.4 = 600 ...)
	static int ExpForLevel(int lv)
	{
		return 50 * lv * (lv - 1);
	}

	static int LevelFromExp(int e)
	{
		int lv = 1;
		while (lv < MaxLevel && e >= ExpForLevel(lv + 1)) lv++;
		return lv;
	}

	/// <summary> 경험치로 레벨을 갱신하고 돌려준다. </summary>
	public int GetLevelWithExp()
	{
		SetLevelWithExp();
		return level;
	}

	/// <summary> 경험치로 계산한 레벨만 돌려준다 (상태는 그대로). </summary>
	public int GetOnlyLevelWithExp()
	{
		return LevelFromExp(exp);
	}

	public void SetExp(int val)
	{
		exp = val;
	}

	/// <summary> 레벨을 정하고 경험치를 그 레벨의 시작값으로 맞춘다. </summary>
	public void SetLevel(int val)
	{
		level = val;
		exp = ExpForLevel(val);
	}

	public void SetLevelWithExp()
	{
		level = LevelFromExp(exp);
	}

	public string SaveCurrSelectedToJson()
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		for (int i = 0; i < selectionKeys.Length; i++) d[selectionKeys[i]] = (int)currentSelected[i];
		return Json.Serialize(d);
	}

	public void LoadCurrSelectedFromJson(string json)
	{
		// 새 계정은 빈 문자열: 그대로 둔다
		Dictionary<string, object> d = Json.Deserialize(json) as Dictionary<string, object>;
		if (d == null) return;
		for (int i = 0; i < selectionKeys.Length; i++)
		{
			if (d.ContainsKey(selectionKeys[i]))
				currentSelected[i] = Convert.ToInt32(d[selectionKeys[i]]);
		}
	}

	public void ClearData()
	{
		id = string.Empty;
		pw = string.Empty;
		nickname = string.Empty;
		session = string.Empty;
		coin = 0;
		cash = 0;
		exp = 0;
		level = 1;
		totalkill = 0;
		totaldeath = 0;
		totalassi = 0;
		totalrecord = 0;
		currentSelected = new ObscuredInt[selectionKeys.Length];
		shopState = string.Empty;
	}
}
