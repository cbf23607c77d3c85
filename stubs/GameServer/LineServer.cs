// Stand-in of the game's web/matching/battle servers: the TCP JSON-lines transport of matching and battle.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace StandInServer;

/// <summary>One accepted client: UTF-8 JSON lines both ways.</summary>
internal sealed class LineConnection
{
	private readonly TcpClient client;
	private readonly NetworkStream stream;
	private readonly object writeLock = new object();

	public LineConnection(TcpClient client)
	{
		this.client = client;
		stream = client.GetStream();
	}

	public bool Send(string line)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
		lock (writeLock)
		{
			try
			{
				stream.Write(bytes, 0, bytes.Length);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	public void Close()
	{
		client.Close();
	}

	public async Task ReadLines(Action<string> onLine)
	{
		using StreamReader reader = new StreamReader(stream, Encoding.UTF8);
		try
		{
			string line;
			while ((line = await reader.ReadLineAsync()) != null)
			{
				if (line.Trim().Length == 0) continue;
				try
				{
					onLine(line);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("stand-in server: bad line " + line + ": " + e.Message);
				}
			}
		}
		catch (IOException) { }
		catch (ObjectDisposedException) { }
	}
}

/// <summary>Accepts clients on 127.0.0.1, greets each with the handshake line and reads its lines.</summary>
internal sealed class LineServer
{
	private TcpListener listener;
	private readonly List<LineConnection> open = new List<LineConnection>();

	public int Port { get; private set; }

	public void Start(int port, Action<LineConnection> onOpen, Action<LineConnection, string> onLine, Action<LineConnection> onClose)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		_ = AcceptLoop(onOpen, onLine, onClose);
	}

	public void Stop()
	{
		listener?.Stop();
		lock (open)
		{
			foreach (LineConnection c in open) c.Close();
			open.Clear();
		}
	}

	private async Task AcceptLoop(Action<LineConnection> onOpen, Action<LineConnection, string> onLine, Action<LineConnection> onClose)
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = await listener.AcceptTcpClientAsync();
			}
			catch (Exception)
			{
				return;
			}
			client.NoDelay = true;
			LineConnection conn = new LineConnection(client);
			lock (open) open.Add(conn);
			conn.Send("{\"handshake\":\"ok\"}");
			onOpen(conn);
			_ = Task.Run(async () => {
				await conn.ReadLines(line => onLine(conn, line));
				lock (open) open.Remove(conn);
				conn.Close();
				onClose(conn);
			});
		}
	}
}
