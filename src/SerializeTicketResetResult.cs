/// <summary>
/// 티켓 소진 요청 결과
/// </summary>
[System.Serializable]
public class SerializeTicketResetResult
{
    public int resultCode;
    public int currentRevengeTicket;
    /// <summary>
    /// Sent by the server with the ticket count after a reset request.
    /// </summary>
    public long remainingTime;
}
