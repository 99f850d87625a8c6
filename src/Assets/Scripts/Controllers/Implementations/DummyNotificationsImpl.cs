/*
 * Notification backend that only logs: permission is always granted, requesting it just waits one
 * second, and ids from SendNotification are tracked in memory for IsScheduled, UpdateNotification
 * and Cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DummyNotificationsImpl : MonoBehaviour, INotificationsImpl
{
    private HashSet<string> _scheduled = new HashSet<string>();

    public bool IsGranted => true;

    public Coroutine RequestGrant()
    {
        return StartCoroutine(RequestGrantCoroutine());
    }

    private IEnumerator RequestGrantCoroutine()
    {
        yield return new WaitForSeconds(1);
    }

    public bool IsScheduled(string id)
    {
        return _scheduled.Contains(id);
    }

    public string SendNotification(string title, string text, DateTime fireTime)
    {
        // A fresh GUID per call, so scheduling the same text twice gives two ids.
        var id = Guid.NewGuid().ToString();
        _scheduled.Add(id);
        Debug.LogFormat("Push.Send {0}, {1}, {2} -> {3}", title, text, fireTime, id);
        return id;
    }

    public bool UpdateNotification(string id, string title, string text, DateTime fireTime)
    {
        // Unknown or already cancelled ids are refused with false.
        if (!_scheduled.Contains(id)) return false;
        Debug.LogFormat("Push.Update {0}, {1}, {2} -> {3}", title, text, fireTime, id);
        return true;
    }

    public void Cancel(string id)
    {
        // Logs whether the id was actually present and removed.
        Debug.LogFormat("Push.Cancel {0} -> {1}", id, _scheduled.Remove(id));
    }
    
}
