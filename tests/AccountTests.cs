/*
 * Drives the account flow through scripted UI commands and then checks the account object, stored
 * preferences, visible panels and direct server replies. Tests start either from the intro screen
 * or from the inherited sign-in helpers. Several tests carry state across steps, so their order of
 * calls matters. A value saved while signed in has to come back after a logout and a second
 * sign-in. A nickname reserved under one id is refused to another. A session or password replaced
 * on the server changes what the client does next.
 */
using Host;
using TanksMP;
using UnityEngine;
using Xunit;

public class AccountTests : HostTest
{
    /// <summary>
    /// Types the nickname and confirms it, then waits one second so the name check and the panel
    /// change finish before the caller asserts.
    /// </summary>
    void SignUp(string nick) => Run("type Canvas/NickNamePanel/NickNameInputField " + nick, "click Canvas/NickNamePanel/OkButton", "wait 1");

    [Fact]
    public void GoogleSignInStoresTheAccount()
    {
        Run("click Canvas/IntroPanel/StartButton", "wait 1", "click Canvas/LoginPanel/GoogleButton", "wait 1");
        Assert.Equal("google-user", (string)Acc.id);
        // The stored password is the id passed through dmEncrypt with the same second argument
        // that the login posts below use, which ties the client's credential to what the server
        // checks.
        Assert.Equal(dmEncrypt.Encrypt("google-user", 10), (string)Acc.pw);
        Assert.Equal(LoginState.LoginByGoogle, Acc.loginState);
        Assert.Equal("Google", PlayerPrefs.GetString("LastLoginMethod"));
        Assert.True(Active("Canvas/NickNamePanel"));
    }

    [Fact]
    public void FacebookSignInStoresTheAccount()
    {
        Run("click Canvas/IntroPanel/StartButton", "wait 1", "click Canvas/LoginPanel/FacebookButton", "wait 1");
        Assert.Equal("fb-user", (string)Acc.id);
        Assert.Equal(LoginState.LoginByFacebook, Acc.loginState);
        Assert.Equal("Facebook", PlayerPrefs.GetString("LastLoginMethod"));
        Assert.True(Active("Canvas/NickNamePanel"));
    }

    [Fact]
    public void TestIdGoesToTheMainWindowAndAsksANewUserForANickname()
    {
        SignIn("someone", null);
        Assert.Equal("someone", (string)Acc.id);
        Assert.True(Active("Canvas/MainPanel"));
        Assert.True(Active("Canvas/NickNamePanel"));
        SignUp("Someone");
        Assert.False(Active("Canvas/NickNamePanel"));
        Assert.Equal("Someone", TextOf("Canvas/MainPanel/NickNameText"));
    }

    [Fact]
    public void AKnownIdLoadsItsAccountData()
    {
        SignIn();
        // Exp is set to 300 while signed in, and logout must reset the local value to 0, so the
        // 300 read after the next sign-in can only come from the loaded account.
        Run("console SetExp 300", "click Canvas/MainPanel/LogoutButton", "wait 1");
        Assert.Equal(0, (int)Acc.exp);
        SignIn();
        Assert.False(Active("Canvas/NickNamePanel"));
        Assert.Equal("Tester", TextOf("Canvas/MainPanel/NickNameText"));
        Assert.Equal(300, (int)Acc.exp);
        // 300 exp shows as level 3, the same boundary LevelFollowsExp checks.
        Assert.Equal("Lv. 3", TextOf("Canvas/MainPanel/LevelText"));
    }

    [Fact]
    public void NicknameChecksRefuseBadNames()
    {
        // Reserves the nickname Taken under a first id so that the last case below meets an
        // existing name.
        SignIn("first", "Taken");
        Run("click Canvas/MainPanel/LogoutButton", "wait 1");
        SignIn("second", null);
        // The cases are an empty name, two letters, a name with a filtered word and the reserved
        // name; each must leave the nickname panel open once its message box is dismissed.
        var cases = new[] { ("", "닉네임을 입력하세요."), ("ab", "3글자 이상 입력하세요."), ("big shit", "닉네임이 비속어를 포함합니다."), ("Taken", "이미 사용중인 닉네임입니다.") };
        foreach (var (name, message) in cases)
        {
            SignUp(name);
            Assert.Equal(message, BoxText);
            Run("click " + Box + "/OkButton");
            Assert.True(Active("Canvas/NickNamePanel"));
        }
        // After every refusal the second id is still registered: its login post answers with
        // result 1.
        Assert.Contains("\"result\":1", Post("login", "{\"id\":\"second\",\"pw\":\"" + dmEncrypt.Encrypt("second", 10) + "\"}"));
    }

    [Fact]
    public void AStoredMethodSignsInByItself()
    {
        // The stored method alone makes the Start button sign in, and the login panel is skipped.
        PlayerPrefs.SetString("LastLoginMethod", "Google");
        Run("click Canvas/IntroPanel/StartButton", "wait 1");
        Assert.Equal(LoginState.LoginByGoogle, Acc.loginState);
        Assert.True(Active("Canvas/NickNamePanel"));
        Assert.False(Active("Canvas/LoginPanel"));
    }

    [Fact]
    public void LogoutEndsEverySessionAndShowsTheLoginPanel()
    {
        Run("click Canvas/IntroPanel/StartButton", "wait 1", "click Canvas/LoginPanel/GoogleButton", "wait 1");
        SignUp("GUser");
        string session = Acc.session;
        Run("wait 1", "click Canvas/MainPanel/LogoutButton", "wait 1");   // signed in everywhere, then out
        Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
        Assert.Equal("Logout", PlayerPrefs.GetString("LastLoginMethod"));
        Assert.Equal("", (string)Acc.id);
        Assert.True(Active("Canvas/LoginPanel"));
        // The session taken before logout is replayed against load_cursel, and result 5 shows the
        // server no longer honours it.
        Assert.Contains("\"result\":5", Post("load_cursel", "{\"id\":\"google-user\",\"session\":\"" + session + "\"}"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ASecondSessionEndsTheGame()
    {
        SignIn();
        Post("login", "{\"id\":\"tester\",\"pw\":\"" + dmEncrypt.Encrypt("tester", 10) + "\"}");   // the same id signs in on another device
        // The console command and the short wait make the client talk to the server again, where
        // it meets the replaced session; it must show the duplicate-login box, and OK quits.
        Run("console SetExp 100", "wait 0.1");
        Assert.Equal("중복 로그인되어 종료합니다.", BoxText);
        Run("click " + Box + "/OkButton", "wait 1");
        Assert.True(GameHost.Quit);
    }

    [Fact]
    public void HttpRepliesOtherThanSuccessAreHandledPerRequest()
    {
        HttpMgr.instance.loadGameData.Perform();   // no account: refused without a message
        Run("wait 0.1");
        Assert.Equal(HttpProgress.failed, HttpMgr.instance.loadGameData.GetProgress());
        Assert.False(Active(Box));
        // Registering tester with another password first makes the client's own login fail, so the
        // login request ends failed and the failure message shows instead of the nickname panel.
        Post("signup", "{\"id\":\"tester\",\"pw\":\"other\",\"nickname\":\"Other\"}");
        SignIn();
        Assert.Equal("로그인에 실패했습니다.", BoxText);
        Assert.Equal(HttpProgress.failed, HttpMgr.instance.login.GetProgress());
        Assert.False(Active("Canvas/NickNamePanel"));
    }

    [Fact]
    public void LevelFollowsExp()
    {
        // 299 exp gives level 2 from GetOnlyLevelWithExp while the stored level stays 1, so that
        // call only computes. GetLevelWithExp at 300 gives 3, and SetLevel(4) writes exp back as
        // 600.
        Acc.SetExp(299);
        Assert.Equal(2, Acc.GetOnlyLevelWithExp());
        Assert.Equal(1, (int)Acc.level);
        Acc.SetExp(300);
        Assert.Equal(3, Acc.GetLevelWithExp());
        Acc.SetLevel(4);
        Assert.Equal(600, (int)Acc.exp);
        // A huge exp clamps to MaxLevel.
        Acc.SetExp(10000000);
        Assert.Equal(dmAccountDataManager.MaxLevel, Acc.GetLevelWithExp());
    }

    [Fact]
    public void CurrentSelectionsRoundTripThroughJson()
    {
        // Every slot gets a distinct value, so a slot that failed to load would show.
        for (int i = 0; i < Acc.currentSelected.Length; i++) Acc.currentSelected[i] = i + 1;
        string json = Acc.SaveCurrSelectedToJson();
        Acc.ClearData();
        Acc.LoadCurrSelectedFromJson(json);
        for (int i = 0; i < Acc.currentSelected.Length; i++) Assert.Equal(i + 1, (int)Acc.currentSelected[i]);
        // A partial JSON naming only rifle changes slot 1 and leaves slot 2 at its earlier value
        // 3.
        Acc.LoadCurrSelectedFromJson("{\"rifle\":7}");
        Assert.Equal(7, (int)Acc.currentSelected[1]);
        Assert.Equal(3, (int)Acc.currentSelected[2]);
    }
}
