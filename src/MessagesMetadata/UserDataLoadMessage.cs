/*
 * Reports loaded UserData and whether defaults were used; @default escapes the C# keyword.
 */
using UnityEngine;

public class UserDataLoadMessage : MessageBase
{
    #region  Properties
    public UserData Data { get; }
    public bool Default { get; }
    #endregion

    public UserDataLoadMessage(UserData data, bool @default)
    {
        Data = data;
        Default = @default;
    }
}
