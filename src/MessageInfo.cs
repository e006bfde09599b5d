using UnityEngine;
using System.Collections;

/// <summary>
/// One queued notice of the message bar: its text and how long it stays on screen.
/// </summary>
public class MessageInfo
{
    public string _message;
    public float _time;
}
