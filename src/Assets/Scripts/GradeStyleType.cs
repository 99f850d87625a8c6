/// <summary>
/// Members take the values 0 and 1 by position.
/// </summary>
public enum GradeStyleType
{
    Numbers,
    Power,
}
