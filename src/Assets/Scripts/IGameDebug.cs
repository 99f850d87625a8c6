/// <summary>
/// Members are left to the implementing class.
/// </summary>
public interface IGameDebug
{
    void GameOver();
    void GameWin();
}
