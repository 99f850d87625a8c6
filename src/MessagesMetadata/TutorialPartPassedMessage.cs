/*
 * Reports that a tutorial part was passed, naming which part and whether the tutorial was started
 * from the intro or from settings.
 */
using UnityEngine;

public class TutorialPartPassedMessage : MessageBase
{
    public enum PartType
    {
        GamePlay,
        Undo,
        Upgrade,
        Clear,
        Hammer,
    }
    
    public enum StartMode
    {
        Intro,
        Settings
    }

    public PartType Type { get; private set; }
    public StartMode Mode { get; private set; }
    
    public TutorialPartPassedMessage (PartType type, StartMode mode)
    {
        Type = type;
        Mode = mode;
    }
}
