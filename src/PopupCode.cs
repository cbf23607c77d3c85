using UnityEngine;

/// <summary>
/// Case numbers of the intro popup (IntroPopup_Manager.IntroPopupEnable).
/// </summary>
public static class PopupCode
{
    public const int CancelGoogleLogin = 0;
    public const int TryGoogleLogin = 1;
    public const int TryMappingIDPopup = 2;
    public const int CancelMappingPopup = 3;
    /// <summary>
    /// No account for this sign-in id: shows the name form.
    /// </summary>
    public const int BannedAccount = 4;
    public const int SameNamePopup = 6;
    public const int CancelGetData = 7;
    public const int GetDataTimeOut = 8;
    public const int TryCheckVersion = 9;
    public const int InternetTimeOut = 10;
    public const int CheckUpdateApp = 11;
    public const int AppCheck = 12;
    public const int ServerCheck = 12;
    /// <summary>
    /// Account created: offers the Facebook link; both answers go on to load the user data.
    /// </summary>
    public const int CreateMappingIDPopup = 13;
}
