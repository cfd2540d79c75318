using UnityEngine;
using UnityEngine.Networking;
using TanksMP;

public class dmGoogleConnect : MonoBehaviour {
    // Use this for initialization
    void Start() {
        // These are static events, so OnDestroy must remove the same handlers or a destroyed
        // component stays subscribed.
        GooglePlayConnection.ActionPlayerConnected += this.OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += this.OnPlayerDisconnected;
    }

    void OnDestroy() {
        GooglePlayConnection.ActionPlayerConnected -= this.OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected -= this.OnPlayerDisconnected;
    }

    public void TestConnect(string id) {
        Debug.Log("테스트 구글 접속");
        dmAccountDataManager.instance.id = id;
        // pw is derived from the id alone with the same argument 10 used in OnPlayerConnected, so
        // both login paths compute it identically.
        dmAccountDataManager.instance.pw = dmEncrypt.Encrypt(id, 10);

        Debug.Log((string)dmAccountDataManager.instance.id);
        dmAccountDataManager.instance.loginState = LoginState.LoginByGoogle;

        UIMain.GetInstance().ChangeWindow(Windows.Main);
        UIMain.GetInstance().PerformDatabaseLogin();
    }

    /**
    * google 접속 완료 callback.
    **/
    public void OnPlayerConnected() {
        if (dmAccountDataManager.instance.loginState == LoginState.LoginByGoogle) {
            // 이 조건문이 없이 계속 이 콜백 함수가 호출되는 문제가 있었다.
            // misc buttons-> gift button->OnGUI() -> googleConnect.ConnectButtonPressed ->
            // (이미 로그인 되있으므로 아래 코드 수행)
            // -> PerformDatabaseLogin -> (이때 start, awake함수 호출됨.)
            //이 때 다시 또 original awake, start함수가 다시 수행되어 계속 이 로직을 탔었다.
            Debug.Log("[DM]" + GetType() + "::OnPlayerConnected()::이미 접속 되있다.");
            return;
        }

        Debug.Log("[DM]" + GetType() + "::Login 완료");
        string currId = GooglePlayManager.Instance.currentAccount;
        dmAccountDataManager.instance.id = currId;
        dmAccountDataManager.instance.pw = dmEncrypt.Encrypt(currId, 10);
        // loginState is set before PerformDatabaseLogin so that a re-entrant call stops at the
        // guard above.
        dmAccountDataManager.instance.loginState = LoginState.LoginByGoogle;

        // Remembers Google as the last login method across launches. Save writes it to disk
        // immediately.
        PlayerPrefs.SetString("LastLoginMethod", "Google");
        PlayerPrefs.Save();

        UIMain.GetInstance().PerformDatabaseLogin();
    }

    public void OnPlayerDisconnected() {
        Debug.Log(GetType() + "::Logout 완료");
    }

    public void Disconnect() {
        GooglePlayConnection.Instance.Disconnect();
    }


    /**
    * 캐릭터 선택 중 premium 버튼 눌렀을때 실행되는 함수.
    */
    public void ConnectButtonPressed() {
        if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
            Debug.Log("[DM] 구글에 이미 연결됨. 로그인만 진행");
            // The handler is called directly because the connection already exists. If loginState
            // is already LoginByGoogle, it just returns.
            OnPlayerConnected();
        }else{
            Debug.Log("[DM] 구글에 아직 연결 안됨. 연결 후 로그인 합니다.");
            // OnPlayerConnected runs only once ActionPlayerConnected is raised after this connect.
            UM_GameServiceManager.Instance.Connect();
        }

    }


}
