/// <summary>
/// Members take the values 0 to 2 by position.
/// </summary>
public enum VideoReasonType
{
    Bonus,
    HelpSpin,
    StartWithGrade,
}
