/*
 * Plays open and close sounds for one hint: it subscribes to hint appearance messages in Awake and
 * unsubscribes in OnDestroy.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(HintBaseUI))]
public class HintSounds : MonoBehaviour
{
    [SerializeField]
    private SoundId _openId = SoundId.Popup;
    [SerializeField]
    private SoundId _closeId;

    private HintBaseUI _hint;

    void Awake()
    {
        _hint = GetComponent<HintBaseUI>();
        MessagesSystem.AddListener<HintApperanceMessage>(OnHintApperance);
    }

    private void OnDestroy()
    {
        MessagesSystem.RemoveListener<HintApperanceMessage>(OnHintApperance);
    }

    private void OnHintApperance(object sender, HintApperanceMessage msg)
    {
        // Each message reaches every HintSounds, so this filter limits sounds to the hint of the
        // matching type; Show plays the open sound, Close the close sound, and any other event
        // value throws.
        if(msg.Type != _hint.Type)
            return;

        switch (msg.Event)
        {
            case HintApperanceMessage.EventType.Show:
                SoundController.Instance.Play(_openId);
                break;
            case HintApperanceMessage.EventType.Close:
                SoundController.Instance.Play(_closeId);
                break;
            default: 
                throw new ArgumentOutOfRangeException();
        }
    }
}
