/*
 * Initialises the Facebook SDK if needed and logs in with public_profile. It then stores the
 * Facebook user id and a derived password on the account and hands off to UIMain's database login.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using TanksMP;

// 페이스북 로그인 (dmGoogleConnect 와 같은 모양)
public class dmFacebookConnect : MonoBehaviour {

    public void ConnectToFacebook() {
        if (FB.IsInitialized) {
            LogIn();
        } else {
            // FB.Init calls LogIn once initialisation completes.
            FB.Init(LogIn);
        }
    }

    void LogIn() {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, OnLoginResult);
    }

    void OnLoginResult(ILoginResult result) {
        if (!FB.IsLoggedIn) {
            Debug.Log("[DM]" + GetType() + "::Login 실패 " + result.Error);
            return;
        }

        Debug.Log("[DM]" + GetType() + "::Login 완료");
        string currId = AccessToken.CurrentAccessToken.UserId;
        dmAccountDataManager.instance.id = currId;
        // dmEncrypt.Encrypt is deterministic, so the same Facebook id always yields the same
        // password across logins.
        dmAccountDataManager.instance.pw = dmEncrypt.Encrypt(currId, 10);
        dmAccountDataManager.instance.loginState = LoginState.LoginByFacebook;

        PlayerPrefs.SetString("LastLoginMethod", "Facebook");
        PlayerPrefs.Save();

        UIMain.GetInstance().PerformDatabaseLogin();
    }

    public void Disconnect() {
        FB.LogOut();
        Debug.Log(GetType() + "::Logout 완료");
    }
}
