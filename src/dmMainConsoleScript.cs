/*
 * Registers this class's static command-handler methods with the in-game debug console on Start
 * and unregisters them on destroy. Each command forwards its argument to a singleton manager
 * (account data, shop, chat, network, HTTP or billing), logs a result, or overwrites a value. Some
 * commands push the change to the server after setting it; others only refresh the UI.
 */
using System;
using Crosstales.BWF;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using TanksMP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class dmMainConsoleScript : MonoBehaviour
{
	private void Start()
	{
		CommandHandlers.RegisterCommandHandlers(typeof(dmMainConsoleScript));
	}

	private void OnDestroy()
	{
		CommandHandlers.UnregisterCommandHandlers(typeof(dmMainConsoleScript));
	}

	public void DebugConsoleButtonPressed()
	{
		DebugConsole.Instance.ShowConsoleInstantly();
	}

	private static void delegatetest()
	{
		Debug.Log("test complete");
	}

	[CommandHandlerAttribute]
	private static void SetFPSCounterEnable(bool b)
	{
		NetworkManagerCustom.GetInstance().SetFpsCounterEnable(b);
	}

	[CommandHandlerAttribute]
	private static void SetFPSCounterMode(string boolStr)
	{
		NetworkManagerCustom.GetInstance().SetFpsCounterMode(boolStr);
	}

	[CommandHandlerAttribute]
	private static void bwftest(string str)
	{
		// Logs the boolean result of checking the string against every manager type in
		// ManagerMask.All, with an empty array as the last argument.
		Debug.Log(BWFManager.Contains(str, Crosstales.BWF.Model.ManagerMask.All, new string[0]));
	}

	[CommandHandlerAttribute]
	private static void TestSaveToJson()
	{
		Debug.Log(dmAccountDataManager.instance.SaveCurrSelectedToJson());
	}

	[CommandHandlerAttribute]
	private static void TestLoadFromJson(string str)
	{
		// Requires dmAccountDataManager.instance to exist; otherwise the call throws a
		// NullReferenceException.
		dmAccountDataManager.instance.LoadCurrSelectedFromJson(str);
	}

	[CommandHandlerAttribute]
	private static void ReplaceTest(string str)
	{
		Debug.Log(str.Replace("#", string.Empty));
	}

	[CommandHandlerAttribute]
	private static void SubscribeChatChannel(string str)
	{
		// Subscribes the chat client to exactly one channel, the given string.
		dmPhotonChat.instance.chatClient.Subscribe(new string[]
		{
			str
		});
	}

	[CommandHandlerAttribute]
	private static void disconnectPhoton()
	{
		NetworkManagerCustom._Disconnect();
	}

	[CommandHandlerAttribute]
	private static void makeChatInputFieldNear()
	{
		// GameObject.Find returns null for a missing or inactive object, and the chained calls
		// then throw.
		GameObject.Find("ChatInputField").gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -170f);
	}

	[CommandHandlerAttribute]
	private static void SendEmail()
	{
		dmLogManager.instance.SendDebugLogViaEmailIfThereIsError();
	}

	[CommandHandlerAttribute]
	private static void GetPlayerCountInLobby()
	{
		Debug.Log(PhotonNetwork.countOfPlayers);
	}

	[CommandHandlerAttribute]
	private static void GetRoomCount()
	{
		Debug.Log(PhotonNetwork.countOfRooms);
	}

	[CommandHandlerAttribute]
	private static void SetExp(int val)
	{
		// Level is derived from exp, so exp is set first, then the level is recomputed, and only
		// then is the game data saved.
		dmAccountDataManager.instance.SetExp(val);
		dmAccountDataManager.instance.SetLevelWithExp();
        HttpMgr.instance.saveGameData.Perform();
    }

    [CommandHandlerAttribute]
	private static void SetLevel(int val)
	{
		// Sets only the level. Unlike SetExp, it neither recomputes from exp nor saves.
		dmAccountDataManager.instance.SetLevel(val);
	}

	[CommandHandlerAttribute]
	private static void AddPhotonChatLine(string str)
	{
		dmPhotonChat.instance.AddLine(str);
	}

	[CommandHandlerAttribute]
	private static void SetNickname(string str)
	{
		// Changes the nickname only in memory; nothing here saves it.
		dmAccountDataManager.instance.nickname = str;
	}


	[CommandHandlerAttribute]
	private static void SetAllLock(bool b)
	{
		dmShopScript.instance.SetAllIslocked(b);
		// The buttons are refreshed after the flags change so they show the new lock state.
		dmShopScript.instance.UpdateAllItemButtonState();
	}

	[CommandHandlerAttribute]
	private static void SetCoin(int val)
	{
		// Only the UI is refreshed. SetCash also triggers a server save, but this command does
		// not.
		dmAccountDataManager.instance.coin = val;
		dmShopScript.instance.UpdateUI();
	}

	[CommandHandlerAttribute]
	private static void SetCash(int val)
	{
		dmAccountDataManager.instance.cash = val;
        dmShopScript.instance.UpdateUI();
		HttpMgr.instance.saveCoinCash.Perform();
	}

	[CommandHandlerAttribute]
	private static void MakeValidationFail(bool b)
	{
		// Sets a static flag on the billing manager that stays in effect until it is set again.
		dmBillingManager.makeFailed = b;
	}

	[CommandHandlerAttribute]
	private static void EncryptTest(string str)
	{
		// Round-trips the same input through two encryptors and logs each ciphertext beside its
		// decryption, so both can be compared with the input.
		string encrypted = Encryptor.Encrypt(str);
		Debug.Log("Encryptor: " + encrypted + " -> " + Encryptor.Decrypt(encrypted));
		encrypted = HttpWWW_form.Encrypt(str);
		Debug.Log("HttpWWW_form: " + encrypted + " -> " + HttpWWW_form.Decrypt(encrypted));
	}

	[CommandHandlerAttribute]
	private static void GiveMoney()
	{
		// Sets both currencies to 10,000,000 and refreshes the shop UI without saving.
		dmAccountDataManager.instance.cash = 10000000;
		dmAccountDataManager.instance.coin = 10000000;
		dmShopScript.instance.UpdateUI();
	}

	[CommandHandlerAttribute]
	private static void SaveShopStateToJson()
	{
		Debug.Log(dmShopScript.instance.SaveShopStateToJson());
	}

	[CommandHandlerAttribute]
	private static void PerformLogout()
	{
        HttpMgr.instance.logout.Perform();
    }
}
