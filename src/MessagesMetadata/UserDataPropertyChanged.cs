/*
 * Reports which named property of a UserData instance changed, together with that instance.
 */
using UnityEngine;

public class UserDataPropertyChanged : MessageBase
{
    #region  Properties
    public UserData Data { get; }
    public string Name { get; }
    #endregion

    public UserDataPropertyChanged(UserData data, string name)
    {
        Data = data;
        Name = name;
    }
}
