/// <summary>
/// Both take and return strings.
/// </summary>
public interface IDataProtector
{
    string Protect(string input);
    string Unprotect(string input);
}
