/*
 * Record of one finished touch: its kind, how long it lasted and its start-to-end offset.
 */
using System;
using UnityEngine;

public class Gesture
{
    public GestureType Type { get; private set; }
    public TimeSpan InputTime { get; private set; }
    public Vector2 Delta { get; private set; }

    public Gesture(GestureType type, TimeSpan inputTime, Vector2 delta) {
        Type = type;
        InputTime = inputTime;
        Delta = delta;
    }
}
