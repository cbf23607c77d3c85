/*
 * Holds the player's profile and currency values behind properties. Most setters store the value
 * as given. MapCount is capped at 20, and RevengePoint is capped at 12 when read. Setting
 * RevengeTicket also cancels or schedules local notification 2, depending on whether the count is
 * below 5.
 */
using UnityEngine;

public class UserInfo
{
    /*---------------------------
    *  user 닉네임
    *  user 점수
    *  user 클랜
    *  
    *  user 이긴 점수(클래시)
    * ---------------------------*/

    string userId;
    string userName;
    string userClan;

    int magnetPoint;
    int mapCount;
    int gemCount;
    int coinCount;
    int userLevel;

    int revengePoint;
    int revengeTicket;

    string countryCode;
    string facebookId;

    /// <summary>
    /// Strings start empty and counters start at zero; revengePoint and revengeTicket keep the int
    /// default of zero.
    /// </summary>
    public UserInfo()
    {
        userId      = string.Empty;
        userName    = string.Empty;
        userClan    = string.Empty;

        magnetPoint = 0;
        mapCount    = 0;
        gemCount    = 0;
        coinCount   = 0;
        userLevel   = 0;

        countryCode = string.Empty;
        facebookId = string.Empty;
    }

    /// <summary>
    /// These constructors leave unassigned strings such as userId and countryCode null rather than
    /// empty, unlike the default constructor.
    /// </summary>
    public UserInfo(int _magnetPoint, string _userName)
    {
        magnetPoint = _magnetPoint;
        userName = _userName;
    }

    public UserInfo(int _magnetPoint, string _userName, string _userClan)
    {
        magnetPoint = _magnetPoint;
        userName = _userName;
        userClan = _userClan;
    }

    public int MagnetPoint
    {
        get
        {
            return magnetPoint;
        }
        set
        {

            magnetPoint = value;
        }
    }

    public string UserName
    {
        get
        {
            return userName;
        }
        set
        {
            userName = value;
        }
    }

    public string UserClan
    {
        get
        {
            return userClan;
        }
        set
        {
            userClan = value;
        }
    }

    public string UserID
    {
        get
        {
            return userId;
        }
        set
        {
            userId = value;
        }
    }

    public int MapCount
    {
        get
        {
            return mapCount;
        }
        set
        {
            mapCount = value;
            // Values of 20 or more are stored as 20, so 25 becomes 20; negative values are kept.
            if(mapCount >= 20)
            {
                mapCount = 20;
            }
        }
    }

    public int GemCount
    {
        get
        {
            return gemCount;
        }

        set
        {
            gemCount = value;
        }
    }

    public int CoinCount
    {
        get
        {
            return coinCount;
        }

        set
        {
            coinCount = value;
        }
    }

    public int UserLevel
    {
        get
        {
            return userLevel;
        }

        set
        {
            userLevel = value;
        }
    }

    public int RevengePoint
    {
        get
        {
            // The cap is applied on read and written back, so a set value of 15 is stored and then
            // becomes 12 on the first get.
            if(revengePoint >= 12)
            {
                revengePoint = 12;
            }
            return revengePoint;
        }

        set
        {            
            revengePoint = value;
        }
    }

    public int RevengeTicket
    {
        get
        {
            return revengeTicket;
        }
        set
        {
            revengeTicket = value;

            // At 5 tickets or more, the pending notification with id 2 is cancelled; below 5, a
            // notification with that same id is scheduled.
            if(revengeTicket >= 5)            
                LocalNotification.CancelNotification(2);            
            else if(revengeTicket < 5)
            {
                // Both texts are looked up by fixed keys before the instance check, so the lookups
                // run even when no notification is sent.
                string _title = Local_UGUI_Text.language_ui_text["Notice_Title_ResetRevenge"];
                string _msg = Local_UGUI_Text.language_ui_text["Notice_Msg_ResetRevenge"];

                // Scheduling is skipped when there is no counter instance; otherwise the delay is
                // TotalWaitTime times 1000L, so 300 gives 300000.
                if (RevengeTicketCounter.Instance != null)
                {
                    LocalNotification.SendNotification(
                    2,
                    RevengeTicketCounter.Instance.TotalWaitTime * 1000L,
                    _title,
                    _msg,
                    (Color32)Color.blue,
                    true,
                    true,
                    true,
                    string.Empty,
                    null,
                    "default",
                    new LocalNotification.Action[0]);
                }
            }
        }
    }

    public string CountryCode
    {
        get
        {
            return countryCode;
        }

        set
        {
            countryCode = value;
        }
    }

    public string FacebookId
    {
        get
        {
            return facebookId;
        }

        set
        {
            facebookId = value;
        }
    }
}
