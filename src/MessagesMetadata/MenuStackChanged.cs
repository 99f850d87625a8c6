/*
 * Message reporting a change to the menu stack: the operation applied and the BaseMenuUI instances
 * before and after it.
 */
using UnityEngine;

public class MenuStackChanged : MessageBase
{
    #region  Properties
    public StackOperation Operation { get; private set; }
    public BaseMenuUI FromMenu { get; private set; }
    public BaseMenuUI ToMenu { get; private set; }
    #endregion
    
    public MenuStackChanged(StackOperation operation, BaseMenuUI fromMenu, BaseMenuUI toMenu)
    {
        Operation = operation;
        FromMenu = fromMenu;
        ToMenu = toMenu;
    }    
}
