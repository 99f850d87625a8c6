/*
 * Message carrying a level and grade to share, plus the menu the share came from.
 */
using UnityEngine;

public class ShareResultsMessage : MessageBase
{
    public MenuType FromMenu { get; }
    public int Level { get; }
    public int Grade { get; }
    
    public ShareResultsMessage(MenuType fromMenu, int level, int grade)
    {
        Level = level;
        Grade = grade;
        FromMenu = fromMenu;
    }
}
