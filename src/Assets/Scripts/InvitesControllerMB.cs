/*
 * Client side of the invite feature. Each public call starts a coroutine that checks reachability,
 * gets a user id from SocialControllerMB and then calls InviteRequestsMB. It maps the outcome to
 * an InviteError: InternetConnectionError, AuthorizationError, RequestError or an invite-specific
 * result. GetInviteCode caches the code and answers from the cache afterwards. SubmitInvite hands
 * back a reward result on success. CheckInviteReward compares the stored inviter counter with the
 * server's count and passes each pending reward to a routine supplied by the caller.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

public class InvitesControllerMB : MonoSingleton<InvitesControllerMB> {
    private InviteRequestsMB _requests;

    private string _inviteCode;

    protected override void OnSingletonInit() {
        // Reuses a request component already on this GameObject, or adds one.
        _requests = GetComponent<InviteRequestsMB>();
        if (_requests == null)
            _requests = gameObject.AddComponent<InviteRequestsMB>();
        
    }

    public Coroutine GetInviteCode(Action<InviteError, string> callback) {
        // A cached code goes to the callback at once and the method returns null instead of a
        // coroutine; yielding on null in Unity waits one frame.
        if (!string.IsNullOrEmpty(_inviteCode)) {
            callback?.Invoke(InviteError.Ok, _inviteCode);
            return null;
        }
        return StartCoroutine(GetInviteCodeCoroutine(callback));
    }

    public Coroutine CheckInviteReward([CanBeNull]Func<RewardBase, IEnumerator> processReward, Action<InviteError> errorHandling = null) {
        return StartCoroutine(CheckInviteRewardCoroutine(processReward, errorHandling));
    }

    public Coroutine SubmitInvite(string code, Action<InviteError, RewardResult> callback) {
        return StartCoroutine(SubmitInviteCoroutine(code, callback));
    }

    private IEnumerator SubmitInviteCoroutine(string code, Action<InviteError, RewardResult> callback) {
        RewardResult reward = null;
        InviteError error = InviteError.Ok;
        MessagesSystem.Send(this, new InviteProcessEventMessage(InviteProcessEventMessage.EventType.SubmitInviteStart));
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            string userId = "";
            // GetUserId may answer at once and return null, in which case this yield only waits a
            // frame.
            yield return SocialControllerMB.Instance.GetUserId(id => userId = id);
            if (!string.IsNullOrEmpty(userId)) {
                yield return _requests.SubmitInvite(userId, code, (success, errorString) => {
                    // A non-empty error string decides the result first; only without one does
                    // success choose between a reward and InvalidCode.
                    if (!string.IsNullOrEmpty(errorString)) {
                        error = InviteError.RequestError;
                    } else {
                        if (success) {
                            // The reward result comes from the invited-reward settings and is what
                            // the callback receives.
                            reward = GameSettings.Instance.InvitedReward.Award();
                            MessagesSystem.Send(this, new InviteEventMessage(InviteEventMessage.EventType.Activated));
                        } else {
                            error = InviteError.InvalidCode;
                        }
                    }
                });
            } else {
                error = InviteError.AuthorizationError;
            }
        } else {
            error = InviteError.InternetConnectionError;
        }
        MessagesSystem.Send(this, new InviteProcessEventMessage(InviteProcessEventMessage.EventType.SubmitInviteEnd));
        // On success the callback gets Ok and the reward; otherwise it gets the error and null.
        callback?.Invoke(error, reward);
    }

    private IEnumerator GetInviteCodeCoroutine(Action<InviteError, string> callback) {
        InviteCodeData inviteCode = null;
        InviteError error = InviteError.Ok;
        MessagesSystem.Send(this, new InviteProcessEventMessage(InviteProcessEventMessage.EventType.RequestCodeStart));
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            string userId = null;
            yield return SocialControllerMB.Instance.GetUserId(id => userId = id);
            if (!string.IsNullOrEmpty(userId)) {
                yield return _requests.RequestInvite(userId, (data, errorString) => {
                    if (!string.IsNullOrEmpty(errorString)) {
                        error = InviteError.RequestError;
                    }

                    inviteCode = data;
                });
            } else {
                error = InviteError.AuthorizationError;
            }
        } else {
            error = InviteError.InternetConnectionError;
        }
        MessagesSystem.Send(this, new InviteProcessEventMessage(InviteProcessEventMessage.EventType.RequestCodeEnd));
        if (error == InviteError.Ok)
            MessagesSystem.Send(this, new InviteEventMessage(InviteEventMessage.EventType.Requested));
        // The cache is overwritten each time this completes, including with null after a failed
        // request.
        _inviteCode = inviteCode?.Code;
        callback?.Invoke(error, _inviteCode);
    }

    private IEnumerator CheckInviteRewardCoroutine(Func<RewardBase, IEnumerator> processReward, Action<InviteError> errorHandling) {
        UserData userData = GameApp.Instance.UserData;
        InviteCodeData inviteCode = null;
        InviteError error = InviteError.Ok;
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            string userId = "";
            yield return SocialControllerMB.Instance.GetUserId(id => userId = id);
            if (!string.IsNullOrEmpty(userId)) {
                yield return _requests.RequestInvite(userId, (data, stringError) => {
                    if (!string.IsNullOrEmpty(stringError)) {
                        error = InviteError.RequestError;
                    }

                    inviteCode = data;
                });
            } else {
                error = InviteError.AuthorizationError;
            }
        } else {
            error = InviteError.InternetConnectionError;
        }
        if (error != InviteError.Ok) {
            errorHandling?.Invoke(error);
            yield break;
        }

        // On the first check the counter is negative, so it takes the server count and grants
        // nothing; invites counted before that check bring no reward.
        if (userData.InviterCounter < 0) {
            userData.InviterCounter = inviteCode.Count;
            yield break;
        }
        // Without processReward nothing is granted. Each pass gives the inviter reward to
        // processReward and waits for its routine. For example, counter 2 and server count 4 run
        // until the routine has raised the counter to 4.
        if (processReward != null)
            while (userData.InviterCounter < inviteCode.Count) {
                int prevCounter = userData.InviterCounter;
                RewardBase reward = GameSettings.Instance.InviterReward;
                IEnumerator iterator = processReward(reward);
                // A null routine ends the check at once.
                if (iterator == null)
                    yield break;
                yield return iterator;
                // Rewarded is sent only when the routine actually changed InviterCounter.
                if(prevCounter != userData.InviterCounter)
                    MessagesSystem.Send(this, new InviteEventMessage(InviteEventMessage.EventType.Rewarded));
            }
    }
}
