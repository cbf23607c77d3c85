using System.Collections;
using UnityEngine;

/// <summary>
/// Revenge ticket reset timer: asks the web server for the ticket count and the time left until
/// the tickets reset, counts that time down each second and asks again when it runs out.
/// </summary>
public class RevengeTicketCounter : MonoBehaviour
{
    public static RevengeTicketCounter Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(RevengeTicketCounter)) as RevengeTicketCounter;
            }

            return instance;
        }
    }
    static RevengeTicketCounter instance = null;

    /// <summary>
    /// Seconds left until the tickets reset.
    /// </summary>
    public long TotalWaitTime
    {
        get
        {
            return totalWaitTime;
        }
    }
    long totalWaitTime;

    IEnumerator countDown;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        RequestTicketReset();
    }

    void RequestTicketReset()
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("cmd", AES.AESEncrypt256("req_ticket_reset_time"));
        wwwForm.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));

        StartCoroutine(WebManager.Instance.RequestWebServer("/account/ticketReset", wwwForm, TicketResetResult));
    }

    void TicketResetResult(string wwwStr)
    {
        SerializeTicketResetResult result = JsonUtility.FromJson<SerializeTicketResetResult>(wwwStr);

        if (result == null || result.resultCode != 1)
        {
            Debug.Log("Ticket reset request failed : " + wwwStr);
            return;
        }

        // The wait time is stored first, because the RevengeTicket setter schedules the reset
        // reminder with it.
        totalWaitTime = result.remainingTime;
        UserData.userInfo.RevengeTicket = result.currentRevengeTicket;

        if (countDown != null)
        {
            StopCoroutine(countDown);
        }

        // With no time left there is nothing to count, so no new request is made.
        if (totalWaitTime > 0)
        {
            countDown = CountDown();
            StartCoroutine(countDown);
        }
    }

    IEnumerator CountDown()
    {
        WaitForSeconds oneSecond = new WaitForSeconds(1.0f);

        while (totalWaitTime > 0)
        {
            yield return oneSecond;
            totalWaitTime--;
        }

        countDown = null;
        RequestTicketReset();
    }
}
