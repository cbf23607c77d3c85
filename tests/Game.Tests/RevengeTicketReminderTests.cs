using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RevengeTicketReminderTests
{
    // Two tickets left: the intro (no ticket counter) schedules nothing; the lobby's counter asks the server
    // how long until the reset and schedules reminder 2 that far ahead; when the count-down ends the server
    // refills the tickets to five, which cancels it.
    [Fact]
    public void ReminderFollowsTheServersResetTime()
    {
        using GameHost host = new GameHost();
        LocalNotification.scheduled.Clear();
        LocalNotification.cancelled.Clear();
        User user = host.Server.Store.GetUser("u-1001");
        user.RevengeTickets = 2;
        user.NextTicketReset = DateTime.UtcNow.AddSeconds(8);
        long MsLeft(DateTime t) => (long)Math.Ceiling((user.NextTicketReset - t).TotalSeconds) * 1000;

        AnimationExitTests.Login(host, () => SceneManager.ActiveSceneName == "01_Lobby");
        Assert.Equal(2, UserData.userInfo.RevengeTicket);
        Assert.DoesNotContain(LocalNotification.scheduled, n => n.id == 2);
        DateTime asked = DateTime.UtcNow;
        Assert.True(host.RunUntil(() => LocalNotification.scheduled.Any(n => n.id == 2), 3f), "no reminder");

        LocalNotification.Scheduled reminder = LocalNotification.scheduled.Single(n => n.id == 2);
        Assert.InRange(reminder.delayMs, MsLeft(DateTime.UtcNow), MsLeft(asked));
        Assert.Equal("Revenge tickets", reminder.title);
        Assert.Equal("Your revenge tickets have been refilled.", reminder.message);
        Assert.Empty(LocalNotification.cancelled);

        Assert.True(host.RunUntil(() => LocalNotification.cancelled.Contains(2), 8f), "not cancelled at the reset");
        Assert.DoesNotContain(LocalNotification.scheduled, n => n.id == 2);
        Assert.Equal(5, UserData.userInfo.RevengeTicket);
        Assert.Equal(2, host.Server.WebRequests.Count(r => r.Path == "/account/ticketReset"));
    }
}
