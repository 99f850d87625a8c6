/// <summary>
/// Outcome of an invite request; Ok is success, the rest name failures.
/// </summary>
public enum InviteError
{
    Ok,
    AuthorizationError,
    InternetConnectionError,
    RequestError,
    InvalidCode,
}
