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
            FB.Init(LogIn);
        }
    }

    void LogIn() {
        if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null) {
            Debug.Log("[DM] 페이스북에 이미 연결됨. 로그인만 진행");
            OnLoggedIn(AccessToken.CurrentAccessToken.UserId);
            return;
        }
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, OnLoginResult);
    }

    void OnLoginResult(ILoginResult result) {
        if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || !FB.IsLoggedIn) {
            Debug.Log("[DM]" + GetType() + "::Login 실패 " + (result != null ? result.Error : ""));
            return;
        }
        OnLoggedIn(AccessToken.CurrentAccessToken.UserId);
    }

    void OnLoggedIn(string currId) {
        Debug.Log("[DM]" + GetType() + "::Login 완료");
        dmAccountDataManager.instance.id = currId;
        dmAccountDataManager.instance.pw = dmEncrypt.Encrypt(currId, 10);
        dmAccountDataManager.instance.loginState = LoginState.LoginByFacebook;

        PlayerPrefs.SetString("LastLoginMethod", "Facebook");
        PlayerPrefs.Save();

        UIMain.GetInstance().PerformDatabaseLogin();
    }

    public void Disconnect() {
        if (FB.IsLoggedIn) FB.LogOut();
        Debug.Log(GetType() + "::Logout 완료");
    }
}
