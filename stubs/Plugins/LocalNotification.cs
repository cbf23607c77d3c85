// Stand-in for the Android local-notification plugin: scheduled and cancelled notifications are kept in lists the host and tests read.
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    /// <summary>
    /// A button on a notification.
    /// </summary>
    public class Action
    {
        public string Identifier { get; private set; }
        public string Title { get; private set; }

        public Action(string identifier, string title)
        {
            Identifier = identifier;
            Title = title;
        }
    }

    public class Scheduled
    {
        public int id;
        public long delayMs;
        public string title;
        public string message;
    }

    public static List<Scheduled> scheduled = new List<Scheduled>();
    public static List<int> cancelled = new List<int>();

    public static event System.Action<string> Changed;

    /// <summary>
    /// Schedules a notification, replacing one with the same id, and returns the id.
    /// </summary>
    public static int SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null,
        string channel = "default", params Action[] actions)
    {
        scheduled.RemoveAll(n => n.id == id);
        scheduled.Add(new Scheduled { id = id, delayMs = delayMs, title = title, message = message });
        Changed?.Invoke("scheduled " + id + " in " + delayMs + " ms: " + title);
        return id;
    }

    public static void CancelNotification(int id)
    {
        scheduled.RemoveAll(n => n.id == id);
        cancelled.Add(id);
        Changed?.Invoke("cancelled " + id);
    }
}
