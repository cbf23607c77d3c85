/// <summary>
/// Receive callback of a NetworkManager: one text line (a JSON object) from the server, called on
/// the loop thread.
/// </summary>
public delegate void On_receiveMesage(string msg);
