using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Client of the game web server: POSTs a form (values already AES-encoded by the caller) to
/// webServerURL + path and hands the reply text to the caller's callback. One shared instance is
/// created on first use and kept alive between scenes.
/// </summary>
public class WebManager : MonoBehaviour
{
    static WebManager instance = null;

    public static WebManager Instance
    {
        get {
            if (instance == null)
            {
                GameObject webObject = new GameObject("WebManager");
                instance = webObject.AddComponent<WebManager>();
                DontDestroyOnLoad(webObject);
            }
            return instance;
        }
    }

    public int paymentTypeCode;
    // "A" Android, "I" iOS.
    public string OsType = "A";
    public string webIP = "127.0.0.1";
    public string webPort = "6092";
    public string webServerURL = "http://127.0.0.1:6092";

    /// <summary>
    /// Runs as the caller's coroutine. onResult gets the reply text; when the request fails
    /// (no connection, HTTP error) the error is logged and onResult gets null.
    /// </summary>
    public IEnumerator RequestWebServer(string path, WWWForm form, Action<string> onResult)
    {
        WWW www = new WWW(webServerURL + path, form);
        yield return www;

        string reply = www.text;
        if (www.error != null)
        {
            Debug.LogError("WebManager " + path + " failed: " + www.error);
            reply = null;
        }
        if (onResult != null)
        {
            onResult(reply);
        }
    }

    public IEnumerator RequestWebServer(string path, WWWForm form)
    {
        return RequestWebServer(path, form, null);
    }

    /// <summary>
    /// Asks the server whether the logged-in user's session is valid; onOk gets the reply only
    /// when it is (resultCode 1). Otherwise nothing is called and the refusal is logged.
    /// </summary>
    public void CheckSession(Action<string> onOk)
    {
        WWWForm form = new WWWForm();
        form.AddField("cmd", AES.AESEncrypt256("check_session"));
        form.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));

        StartCoroutine(RequestWebServer("/account/checkSession", form, (string reply) =>
        {
            if (reply != null && JsonUtility.FromJson<SerializeEventResult>(reply).resultCode == 1)
            {
                onOk(reply);
            }
            else
            {
                Debug.LogWarning("WebManager session check refused: " + reply);
            }
        }));
    }
}
