/*
 * Shows the screen-lock objects while any purchase or invite request is in flight, keyed by the
 * message sender. Senders are kept in a set, so the lock objects stay on until every sender that
 * locked has unlocked, and a sender that locks twice needs only one unlock.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class ScreenLockerController : MonoBehaviour
{
	[SerializeField] GameObject[] _lockerElements;

	HashSet<object> _lockers = new HashSet<object>();

	void Awake()
	{
		Active(null, false);
		MessagesSystem.AddListener<PurchasesEventMessage>(OnPurchasesEventMessage);
		MessagesSystem.AddListener<InviteProcessEventMessage>(OnInvitesEventMessage);
	}

	void OnDestroy()
	{
		MessagesSystem.RemoveListener<PurchasesEventMessage>(OnPurchasesEventMessage);
		MessagesSystem.RemoveListener<InviteProcessEventMessage>(OnInvitesEventMessage);
	}

	void OnInvitesEventMessage(object sender, InviteProcessEventMessage msg)
	{
		switch (msg.Event)
		{
		case InviteProcessEventMessage.EventType.SubmitInviteStart:
		case InviteProcessEventMessage.EventType.RequestCodeStart:
			Active(sender, true);
			break;
		case InviteProcessEventMessage.EventType.SubmitInviteEnd:
		case InviteProcessEventMessage.EventType.RequestCodeEnd:
			Active(sender, false);
			break;
		}
	}

	void OnPurchasesEventMessage(object sender, PurchasesEventMessage msg)
	{	 
		switch (msg.Event)
		{
		case PurchasesEventMessage.EventType.StartBuy:
			Active(sender, true);
			break;
		// Every purchase event other than StartBuy releases the sender's lock.
		default:
			Active(sender, false);
			break;
		}
	}

	void Active(object locker, bool active)
	{
		if (active)
		{
			Debug.LogFormat("Locked by: {0}, set: [{1}]", locker, string.Join(",",_lockers.Select(l => l?.ToString()).ToArray()));

			// A null locker leaves the set unchanged, so only the current count decides; Awake
			// uses this to hide all lock objects at start.
			if (locker != null)
				_lockers.Add(locker);

			if (_lockers.Count > 0)
			{
				foreach (var l in _lockerElements)
				{
					l.SetActive(true);
				}
			}
		}
		else
		{
			Debug.LogFormat("UnLocked by: {0}, set: [{1}]", locker, string.Join(",",_lockers.Select(l => l?.ToString()).ToArray()));

			if (locker != null)
				_lockers.Remove(locker);

			if (_lockers.Count == 0)
			{
				foreach (var l in _lockerElements)
				{
					l.SetActive(false);
				}
			}
		}
	}
}
