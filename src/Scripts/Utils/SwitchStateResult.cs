public enum SwitchStateResult
{
    Success,
    AlreadyInTransition,
    TransitionNotExist,
    TransitionIsLocked,
}
