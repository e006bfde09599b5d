/*
 * A first-in, first-out queue of timed messages shared through static state. createNotification
 * appends an entry, and next removes and returns the oldest entry, or null when the queue is
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationConfig
{
    public float _time;
    public string _message;

    public NotificationConfig(float time, string message)
    {
        _time = time;
        _message = message;
    }


    static List<NotificationConfig> _list = new List<NotificationConfig>();

    /// <summary>
    /// RemoveAt(0) shifts every remaining entry down by one, so the next call sees the following
    /// notification.
    /// </summary>
    public static NotificationConfig next()
    {
        if( _list.Count > 0)
        {
            NotificationConfig tempConfig = _list[0];
            _list.RemoveAt(0);
            return tempConfig;
        }

        return null;
    }

    public static void createNotification(string message, float time)
    {
        _list.Add(new NotificationConfig(time, message));
    }
}
