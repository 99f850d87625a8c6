/*
 * Collects what one turn changed: moved tiles with their move info, upgraded tiles and an undo
 * snapshot. IsChanged is true once any tile moved.
 */
using System.Collections.Generic;
using System.Linq;

public class TurnResult
{
    public Dictionary<Tile, MoveInfo> Moved = new Dictionary<Tile, MoveInfo>();
    public HashSet<Tile> Upgraded = new HashSet<Tile>();

    public bool IsChanged { get { return Moved.Any(); } }
    public IEnumerable<MoveInfo> Merged { get { return Moved.Values.Where(i => i.MergeAndDestroy); } }

    public BoardSnapshot UndoSnapshot { get; set; }
}
