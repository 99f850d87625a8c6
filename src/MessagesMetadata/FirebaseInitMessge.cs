/*
 * Reports Firebase initialization: whether it succeeded, together with the FirebaseApp instance
 * passed in.
 */
using Firebase;
using UnityEngine;

public class FirebaseInitMessge : MessageBase
{
    #region  Properties
    public FirebaseApp App { get; }
    public bool Initialized { get; }
    #endregion
    
    public FirebaseInitMessge(bool initialized, FirebaseApp app)
    {
        Initialized = initialized;
        App = app;
    }
}
