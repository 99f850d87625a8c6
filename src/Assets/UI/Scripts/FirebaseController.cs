/*
 * Checks Firebase dependencies when the singleton initializes, keeps the default FirebaseApp only
 * if they are available, then sends a FirebaseInitMessge with the success flag and the app, which
 * is null on failure.
 */
using Firebase;
using UnityEngine;
using DependencyStatus = Firebase.DependencyStatus;

public class FirebaseController : MonoSingleton<FirebaseController> {
    private FirebaseApp _app;

    public bool IsInitialized => _app != null;

    protected override async void OnSingletonInit()
    {
        base.OnSingletonInit();
        
        DependencyStatus dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus == DependencyStatus.Available) {
            Debug.Log($"-> FirebaseApp Available");
            _app = FirebaseApp.DefaultInstance;
        } else {
            Debug.LogError(string.Format(
            "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
        }
        MessagesSystem.Send(this, new FirebaseInitMessge(IsInitialized, _app));
    }
}
