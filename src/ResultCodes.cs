using UnityEngine;

// Result codes of the web server replies; every table numbers from 1 like the shop's
// (1 success, 2 server error, 3 request error, ...).

/// <summary>
/// Result of the app version check.
/// </summary>
public enum CheckLoginResult
{
    CheckLoginResult_Success = 1,
    CheckLoginResult_UpdateApp = 2,
    CheckLoginResult_AppCheck = 3,
    CheckLoginResult_ServerCheck = 4,
}

/// <summary>
/// Result of the account mapping and creation: FailureMappingId means the sign-in id has no
/// account yet; UnKnown on account creation means the name is taken.
/// </summary>
public enum MappingIdResult
{
    SuccessMappingId = 1,
    FailureMappingId = 2,
    UnKnown = 3,
}

/// <summary>
/// Result of loading the user data.
/// </summary>
public enum LoginGetUserData
{
    SuccessGetData = 1,
    FailureGetData = 2,
}

/// <summary>
/// Result of spending maps or gems on a story stage.
/// </summary>
public enum CostModifyCode
{
    Success = 1,
    ServerError = 2,
    RequestError = 3,
    NotEnoughCost = 4,
    MapNotEnough = 5,
}
