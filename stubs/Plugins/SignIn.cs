// Stand-ins for the Google Play / Ultimate Mobile sign-in (Stan's Assets) and the Facebook SDK sign-in: sign in with an account named by a setting.
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public class GooglePlayConnection
{
    public static string AccountSetting;   // GOOGLE_ACCOUNT: the account the sign-in uses (null/empty: sign-in fails)
    public static Action ActionPlayerConnected;
    public static Action ActionPlayerDisconnected;
    public static GPConnectionState State { get; internal set; } = GPConnectionState.STATE_DISCONNECTED;

    static GooglePlayConnection instance;
    public static GooglePlayConnection Instance => instance ?? (instance = new GooglePlayConnection());

    static GooglePlayConnection()
    {
        EngineHost.Resetting += () =>
        {
            State = GPConnectionState.STATE_DISCONNECTED;
            ActionPlayerConnected = null; ActionPlayerDisconnected = null;
            GooglePlayManager.Instance.currentAccount = null;
        };
    }

    internal IEnumerator<float> ConnectNextFrame()
    {
        yield return 0f;
        if (string.IsNullOrEmpty(AccountSetting))
        {
            Debug.Log("Google sign-in failed: no account");
            State = GPConnectionState.STATE_DISCONNECTED;
            yield break;
        }
        State = GPConnectionState.STATE_CONNECTED;
        GooglePlayManager.Instance.currentAccount = AccountSetting;
        Debug.Log("Google signed in: " + AccountSetting);
        ActionPlayerConnected?.Invoke();
    }

    public void Disconnect()
    {
        bool was = State == GPConnectionState.STATE_CONNECTED;
        State = GPConnectionState.STATE_DISCONNECTED;
        GooglePlayManager.Instance.currentAccount = null;
        if (was) ActionPlayerDisconnected?.Invoke();
    }
}

public class GooglePlayManager
{
    public static readonly GooglePlayManager Instance = new GooglePlayManager();
    public string currentAccount;
}

public class UM_GameServiceManager
{
    public static readonly UM_GameServiceManager Instance = new UM_GameServiceManager();

    public void Connect()
    {
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED || GooglePlayConnection.State == GPConnectionState.STATE_CONNECTING) return;
        GooglePlayConnection.State = GPConnectionState.STATE_CONNECTING;
        Timing.RunCoroutine(GooglePlayConnection.Instance.ConnectNextFrame());
    }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only Error is offered here, while the Facebook SDK's result also carries Cancelled, so a
    /// cancelled login in this stub shows only as a null Error with IsLoggedIn still false.
    /// </summary>
    public interface IResult { string Error { get; } }
    public interface ILoginResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
        internal AccessToken(string userId) { UserId = userId; }
    }

    class LoginResult : ILoginResult { public string Error { get; set; } }

    public static class FB
    {
        public static string AccountSetting;   // FACEBOOK_ACCOUNT: the account the login uses (null/empty: the login is cancelled)
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static FB() { EngineHost.Resetting += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        public static void Init(InitDelegate onInitComplete)
        {
            Timing.RunCoroutine(NextFrame(() => { IsInitialized = true; onInitComplete(); }));
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Timing.RunCoroutine(NextFrame(() =>
            {
                var r = new LoginResult();
                // Before Init has completed, the callback gets this Error string one frame later,
                // whereas the Facebook SDK throws at the call when FB.Init has not been called.
                if (!IsInitialized) r.Error = "FB is not initialized";
                else if (!string.IsNullOrEmpty(AccountSetting))   // none: the login is cancelled
                {
                    AccessToken.CurrentAccessToken = new AccessToken(AccountSetting);
                    Debug.Log("Facebook signed in: " + AccountSetting);
                }
                callback(r);
            }));
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        static IEnumerator<float> NextFrame(Action a) { yield return 0f; a(); }
    }
}
