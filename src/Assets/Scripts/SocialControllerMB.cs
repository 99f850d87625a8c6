/*
 * Sign-in through Google Play Games behind Unity's Social API. Init activates the Play Games
 * platform as Social's implementation. GetUserId answers with the local user's id at once when
 * already authenticated. Otherwise it authenticates in a coroutine and passes the id, or null on
 * failure. After one failed authentication, _authError stays set and later calls fail at once
 * without trying again.
 */
using System;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class SocialControllerMB : MonoSingleton<SocialControllerMB> {
    private bool _authError = false;
    protected override void OnSingletonInit() {
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
        PlayGamesPlatform.Activate();
    }

    public Coroutine GetUserId(Action<string> callback) {
        if (UnityEngine.Social.localUser.authenticated) {
            callback?.Invoke(UnityEngine.Social.localUser.id);
            return null;
        }

        return StartCoroutine(AuthenticateCoroutine((success) => {
            if (success) {
                Debug.Log("Authentication successful");
                Debug.LogFormat("User id: {0}", UnityEngine.Social.localUser.id);
                Debug.LogFormat("User authenticated: {0}", UnityEngine.Social.localUser.authenticated);
                Debug.LogFormat("User Name: {0}", UnityEngine.Social.localUser.userName);
                Debug.LogFormat("User state: {0}", UnityEngine.Social.localUser.state);
            } else {
                Debug.Log("Authentication failed");
            }
            callback?.Invoke(success ? UnityEngine.Social.localUser.id : null);
        }));
    }

    private IEnumerator AuthenticateCoroutine(Action<bool> callback = null) {
        bool? success = null;
        if (!_authError) {
            UnityEngine.Social.localUser.Authenticate((successAuth) => success = successAuth);
            // Waits frame by frame until the Authenticate callback sets the nullable flag.
            yield return new WaitWhile(() => success == null);
            _authError = !success.Value;
        } else {
            success = false;
        }
        callback?.Invoke(success != null && success.Value);
    }
}
