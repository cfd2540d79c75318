// Global enums (HTTP progress, login state, shop item purchase kinds) and the `dm` namespace.

// 한 요청의 진행 상태 (HttpBase)
public enum HttpProgress { idle, inProgress, Successed, failed }

// 로그인 상태: NotLoggedIn 은 로그인 안 됨 (기본값)
public enum LoginState
{
    NotLoggedIn = 0,
    LoginByGoogle,
    LoginByFacebook
}

// 상점 아이템 구매 화폐
public enum BuyType { none, coin, cash }

// 상점 아이템 기간 (영구 / 기간제)
public enum BuyPeriod { permanent, period }

namespace dm { }
