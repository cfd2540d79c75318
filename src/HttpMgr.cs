/*
 * Singleton that owns one request component per server call, all added to its own GameObject so
 * their coroutines run there, plus static helpers that read typed values out of a parsed JSON
 * dictionary. Each helper logs an error and returns a default (0, false or empty string) when the
 * key is missing or its value is null, and otherwise parses the value's ToString().
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TanksMP;

public class HttpMgr : MonoBehaviour 
{
	public string ip;

	public static HttpMgr instance;

	[HideInInspector] public Http_LoadVersion loadVersion;
	[HideInInspector] public Http_Login login;
	protected  Queue<HttpBase> m_HttpList = new Queue<HttpBase>();
	[HideInInspector] public Http_SignUp signUp;
	[HideInInspector] public Http_NicknameCheck nicknameCheck;
	[HideInInspector] public Http_LoadShopState loadShopState;
	[HideInInspector] public Http_SaveShopState saveShopState;

	[HideInInspector] public Http_LoadGameData loadGameData;
	[HideInInspector] public Http_SaveGameData saveGameData;

	[HideInInspector] public Http_LoadCurrSel loadCurrSel;
	[HideInInspector] public Http_SaveCurrSel saveCurrSel;

	[HideInInspector] public Http_LoadCoinCash loadCoinCash;
	[HideInInspector] public Http_SaveCoinCash saveCoinCash;

	[HideInInspector] public Http_InappValidate inappValidate;

	[HideInInspector] public Http_ConCheck conCheck;
	[HideInInspector] public Http_Logout logout;

	private void Awake()
	{
		// A later HttpMgr returns early: it neither replaces instance nor adds request components,
		// and stays on its GameObject.
		if (instance != null)
		{
			return;
		}

		instance = this;

		// Components are created here, so the request fields stay null until this Awake has run.
		loadVersion = gameObject.AddComponent<Http_LoadVersion>();
		login = gameObject.AddComponent<Http_Login>();
		signUp = gameObject.AddComponent<Http_SignUp>();
		nicknameCheck = gameObject.AddComponent<Http_NicknameCheck>();
		loadShopState = gameObject.AddComponent<Http_LoadShopState>();
		saveShopState = gameObject.AddComponent<Http_SaveShopState>();

		loadGameData = gameObject.AddComponent<Http_LoadGameData>();
		saveGameData = gameObject.AddComponent<Http_SaveGameData>();

		loadCurrSel = gameObject.AddComponent<Http_LoadCurrSel>();
		saveCurrSel = gameObject.AddComponent<Http_SaveCurrSel>();

		loadCoinCash = gameObject.AddComponent<Http_LoadCoinCash>();
		saveCoinCash = gameObject.AddComponent<Http_SaveCoinCash>();

		inappValidate = gameObject.AddComponent<Http_InappValidate>(); 

		conCheck = gameObject.AddComponent<Http_ConCheck> ();
		logout = gameObject.AddComponent<Http_Logout> ();
	}

	public static double GetConvertDouble(Dictionary< string, object > _data, string strKey)
	{
		if( !_data.ContainsKey( strKey ) )
		{
			Debug.LogError( "HttpMgr::GetConvertDouble()[no find key] : " + strKey );
			return 0f;
		}

		if( null == _data[strKey] )
		{
			Debug.LogError( "HttpMgr::GetConvertDouble()[null == _data[strKey]] : " + strKey );
			return 0f;
		}

		// Example: a value of 2 or 2.5 parses to 2.0 or 2.5; text that is not numeric throws
		// FormatException.
		return double.Parse( _data[strKey].ToString() );
	}

	public static int GetConvertInt(Dictionary< string, object > _data, string strKey)
	{
		if( !_data.ContainsKey( strKey ) )
		{
			Debug.LogError( "HttpMgr::GetConvertInt()[no find key] : " + strKey );
			return 0;
		}

		if( null == _data[strKey] )
		{
			Debug.LogError( "HttpMgr::GetConvertInt()[null == _data[strKey]] : " + strKey );
			return 0;
		}

		// int.Parse throws on non-integer text: a value of 3 gives 3, but 3.5 becomes "3.5" and
		// throws FormatException, and 3000000000 throws OverflowException.
		return int.Parse( _data[strKey].ToString() );
	}

	public static bool GetConvertBool(Dictionary< string, object > _data, string strKey)
	{
		if( !_data.ContainsKey( strKey ) )
		{
			Debug.LogError( "HttpMgr::GetConvertBool()[no find key] : " + strKey );
			return false;
		}

		if( null == _data[strKey] )
		{
			Debug.LogError( "HttpMgr::GetConvertBool()[null == _data[strKey]] : " + strKey );
			return false;
		}

		// bool.Parse accepts only true or false in any letter case, so a boolean true ("True")
		// parses, while a numeric 1 throws FormatException.
		return bool.Parse( _data[strKey].ToString() );
	}

	public static string GetConvertString(Dictionary< string, object > _data, string strKey)
	{
		if( !_data.ContainsKey( strKey ) )
		{
			Debug.LogError( "HttpMgr::GetConvertString()[no find key] : " + strKey );
			return string.Empty;
		}

		if( null == _data[strKey] )
		{
			Debug.LogError( "HttpMgr::GetConvertString()[null == _data[strKey]] : " + strKey );
			return string.Empty;
		}

		// Any non-null value is returned as its ToString(), so numbers come back as text.
		return _data[strKey].ToString();
	}
}
