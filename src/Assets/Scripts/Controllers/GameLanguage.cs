/// <summary>
/// The two game languages: English and Russian.
/// </summary>
public enum GameLanguage
{
    English,
    Russian,
}
