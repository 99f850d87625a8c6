/*
 * Describes a menu entering or leaving, along with the stack operation and the other menu
 * involved.
 */
using UnityEngine;

public class MenuApperanceMessage : MessageBase
{
    public enum EventType
    {
        Enter,
        EnterComplete,
        Exit,
        ExitComplete,
    }

    #region Properties
    public EventType Event { get; private set; }
    public StackOperation Operation { get; private set; }
    
    public MenuType Menu { get; private set; }
    
    public MenuType? ToMenu { get; private set; }
    public MenuType? FromMenu { get; private set; }
    #endregion

    public MenuApperanceMessage(MenuType menuType, MenuType? otherMenu, EventType eventType, StackOperation operation)
    {
        Menu = menuType;
        Event = eventType;
        Operation = operation;
        // The other menu goes into FromMenu for Enter and EnterComplete, or into ToMenu for Exit
        // and ExitComplete. The unused one stays null, so an Enter event records only where the
        // menu came from.
        switch (eventType)
        {
            case EventType.EnterComplete:
            case EventType.Enter:
                FromMenu = otherMenu;
                break;
            case EventType.Exit:
            case EventType.ExitComplete:
                ToMenu = otherMenu;
                break;
        }
    }
}
