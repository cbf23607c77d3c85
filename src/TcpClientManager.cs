using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

/// <summary>
/// One TCP link to a game server. A background thread connects and reads UTF-8 lines, one JSON
/// object per line. The server's first line is the handshake: it is consumed here (never queued),
/// then GameData.isSSL is set and the link counts as up. Every later line waits in a queue until
/// the loop thread takes it. A closed link stays closed; a new connection needs a new instance.
/// </summary>
public class TcpClientManager
{
    public enum NetworkState
    {
        CONNECTION,
        DISCONNECTION,
        CONNECTING,
    }

    static readonly UTF8Encoding utf8 = new UTF8Encoding(false);

    readonly TcpClient tcpClient = new TcpClient();
    readonly ConcurrentQueue<string> receiveQueue = new ConcurrentQueue<string>();
    // Guards every state change and every write, so a close from either thread is seen by both.
    readonly object linkLock = new object();
    NetworkStream stream;
    volatile NetworkState state = NetworkState.CONNECTING;
    volatile string closeReason = string.Empty;

    public NetworkState State { get { return state; } }

    /// <summary>Why the link went down (empty while it is up).</summary>
    public string CloseReason { get { return closeReason; } }

    /// <summary>True while received lines are waiting for the loop thread.</summary>
    public bool HasReceived { get { return !receiveQueue.IsEmpty; } }

    public void Connect(string ip, int port)
    {
        Thread readThread = new Thread(() => ReadLoop(ip, port));
        readThread.IsBackground = true;
        readThread.Name = "TcpClientManager " + ip + ":" + port;
        readThread.Start();
    }

    public bool TryReceive(out string line)
    {
        return receiveQueue.TryDequeue(out line);
    }

    /// <summary>Writes one line (a '\n' is added). False when the link is not up.</summary>
    public bool Send(string line)
    {
        lock (linkLock)
        {
            if (state != NetworkState.CONNECTION)
            {
                return false;
            }
            try
            {
                byte[] bytes = utf8.GetBytes(line + "\n");
                stream.Write(bytes, 0, bytes.Length);
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                closeReason = "send failed: " + e.Message;
                state = NetworkState.DISCONNECTION;
            }
        }
        tcpClient.Close();
        return false;
    }

    public void Close(string reason)
    {
        lock (linkLock)
        {
            if (state == NetworkState.DISCONNECTION)
            {
                return;
            }
            closeReason = reason;
            state = NetworkState.DISCONNECTION;
        }
        // Closing the socket also ends the blocked read of the background thread.
        tcpClient.Close();
    }

    void ReadLoop(string ip, int port)
    {
        string reason = "closed by the server";
        try
        {
            tcpClient.Connect(ip, port);
            NetworkStream networkStream = tcpClient.GetStream();
            StreamReader reader = new StreamReader(networkStream, utf8);

            if (!IsHandshake(reader.ReadLine()))
            {
                Close("no handshake from " + ip + ":" + port);
                return;
            }
            lock (linkLock)
            {
                if (state == NetworkState.DISCONNECTION)
                {
                    return;
                }
                stream = networkStream;
                GameData.isSSL = true;
                state = NetworkState.CONNECTION;
            }

            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length > 0)
                {
                    receiveQueue.Enqueue(line);
                }
            }
        }
        catch (Exception e)
        {
            // Nothing may escape this thread; the reason is kept for the loop thread to report.
            reason = e.Message;
        }
        Close(reason);
    }

    static bool IsHandshake(string line)
    {
        if (string.IsNullOrEmpty(line))
        {
            return false;
        }
        JsonData data = JsonMapper.ToObject(line);
        return data.IsObject && data.ContainsKey("handshake") && data["handshake"].ToString() == "ok";
    }
}
