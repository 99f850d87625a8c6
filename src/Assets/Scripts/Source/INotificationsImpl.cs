using System;
using UnityEngine;

/// <summary>
/// SendNotification returns a string that Cancel takes.
/// </summary>
public interface INotificationsImpl
{
    bool IsGranted { get; }
    Coroutine RequestGrant();
    string SendNotification(string title, string text, DateTime fireTime);
    void Cancel(string id);
}
