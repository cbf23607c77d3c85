using UnityEngine;
using LitJson;

/// <summary>
/// A game-server link (matching or battle) for the scripts. Lines read by the socket thread are
/// handed to the receive handler in Update, on the loop thread. After StartTimeOutCheck the link
/// is closed when the server stays silent for serverTimeOut seconds, so ConnectionCheck reports
/// DISCONNECTION and the game reacts. The battle instance (GameData.battleNetworkManager) is kept
/// across scene loads from its first connect, and released when the game disconnects it.
/// </summary>
public class NetworkManager : MonoBehaviour
{
    [SerializeField]
    float serverTimeOut = 10f;

    TcpClientManager tcpClientManager;
    On_receiveMesage on_receiveMesage;
    bool isTimeOutCheck;
    float silentTime;
    bool isKept;
    bool isCloseReported;

    void Update()
    {
        if (tcpClientManager == null)
        {
            return;
        }

        if (tcpClientManager.HasReceived)
        {
            silentTime = 0f;
        }
        else if (isTimeOutCheck && tcpClientManager.State == TcpClientManager.NetworkState.CONNECTION)
        {
            silentTime += Time.deltaTime;
            if (silentTime >= serverTimeOut)
            {
                tcpClientManager.Close("no message from the server for " + serverTimeOut + " s");
            }
        }

        // Lines wait in the queue until a handler is set. A handler may disconnect or reconnect,
        // so the link is looked up again for every line.
        string msg;
        while (on_receiveMesage != null && tcpClientManager != null && tcpClientManager.TryReceive(out msg))
        {
            on_receiveMesage(msg);
        }

        if (tcpClientManager != null && !isCloseReported
            && tcpClientManager.State == TcpClientManager.NetworkState.DISCONNECTION)
        {
            isCloseReported = true;
            Debug.LogWarning("NetworkManager " + name + ": link down (" + tcpClientManager.CloseReason + ")");
        }
    }

    void OnDestroy()
    {
        CloseLink("object destroyed");
    }

    void OnApplicationQuit()
    {
        CloseLink("application quit");
    }

    public void Connect(string ip, int port, On_receiveMesage _on_receiveMesage)
    {
        on_receiveMesage = _on_receiveMesage;
        Connect(ip, port);
    }

    public void Connect(string ip, int port)
    {
        CloseLink("reconnect");
        isTimeOutCheck = false;
        isCloseReported = false;
        tcpClientManager = new TcpClientManager();
        tcpClientManager.Connect(ip, port);

        // The battle link must stay open through the change to 02_Game. Only a root object can
        // be kept, and the lobby it sits in must not be, so it is taken out of its parent first.
        if (!isKept && GameData.battleNetworkManager == this)
        {
            if (transform.parent != null)
            {
                transform.SetParent(null);
            }
            DontDestroyOnLoad(gameObject);
            isKept = true;
        }
    }

    /// <summary>
    /// CONNECTING until the handshake is done. A link that went down still reports CONNECTION
    /// while lines it carried wait for the handler, so a last message is heard before the loss.
    /// </summary>
    public TcpClientManager.NetworkState ConnectionCheck()
    {
        if (tcpClientManager == null)
        {
            return TcpClientManager.NetworkState.DISCONNECTION;
        }
        if (tcpClientManager.State == TcpClientManager.NetworkState.DISCONNECTION && tcpClientManager.HasReceived)
        {
            return TcpClientManager.NetworkState.CONNECTION;
        }
        return tcpClientManager.State;
    }

    /// <summary>Matching link: the line is sent as given.</summary>
    public void Send(string json)
    {
        if (tcpClientManager == null || !tcpClientManager.Send(json))
        {
            Debug.LogWarning("NetworkManager " + name + ": not connected, dropped " + json);
        }
    }

    /// <summary>Battle link: the message goes out in the envelope of the battle server.</summary>
    public void Send(int protocolId, string message)
    {
        JsonData packet = new JsonData();
        packet["protocol_id"] = protocolId;
        packet["user_id"] = UserData.userInfo.UserID ?? string.Empty;
        packet["battle_id"] = GameData.matchData.battleID ?? string.Empty;
        packet["message"] = message ?? string.Empty;
        Send(packet.ToJson());
    }

    public void Set_On_receiveMesage(On_receiveMesage _on_receiveMesage)
    {
        on_receiveMesage = _on_receiveMesage;
    }

    public void Disconnect()
    {
        CloseLink("disconnected by the game");
        tcpClientManager = null;
        isTimeOutCheck = false;
        if (isKept)
        {
            isKept = false;
            Destroy(gameObject);
        }
    }

    public void StartTimeOutCheck()
    {
        silentTime = 0f;
        isTimeOutCheck = true;
    }

    public void StopTimeOut()
    {
        isTimeOutCheck = false;
    }

    /// <summary>
    /// Send writes each line straight to the socket, so what was sent is already out; only the
    /// watchdog is left to stop.
    /// </summary>
    public void SendAndStopTimeOut()
    {
        StopTimeOut();
    }

    void CloseLink(string reason)
    {
        if (tcpClientManager != null)
        {
            isCloseReported = true;
            tcpClientManager.Close(reason);
        }
    }
}
