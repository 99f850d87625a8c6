/*
 * A custom yield instruction starts a store purchase when it is constructed. It keeps a coroutine
 * waiting until a PurchasesEventMessage passes the optional predicate, then unsubscribes.
 */
using System;
using UnityEngine;

public class BuyAndWait : CustomYieldInstruction
{
    public override bool keepWaiting => _keepWaiting;
    
    private readonly Func<PurchasesEventMessage, bool> _predicate;
    private bool _keepWaiting = true;

    public BuyAndWait(ShopItemId id, Func<PurchasesEventMessage, bool> predicate)
    {
        _predicate = predicate;
        // The listener is subscribed before BuyProduct, so any message sent during that call is
        // caught. With no predicate, the first message of any type ends the wait.
        MessagesSystem.AddListener<PurchasesEventMessage>(OnPurchasesEventMessage);
        GameApp.Instance.Purchases.BuyProduct(id);
    }

    private void OnPurchasesEventMessage(object sender, PurchasesEventMessage msg)
    {
        if (_predicate != null && !_predicate(msg)) return;
        MessagesSystem.RemoveListener<PurchasesEventMessage>(OnPurchasesEventMessage);
        _keepWaiting = false;
    }
}
