/// <summary>
/// Gives the top grade and the tile that holds it.
/// </summary>
public interface IBoard
{
    int GetTopGrade();
    Tile GetTopGradeTile();
}
