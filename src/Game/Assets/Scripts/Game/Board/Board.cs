/*
 * Holds the tile grid, indexed [x, y], and carries out slide-and-merge turns on it. Turn first
 * rearranges the _tiles array for the chosen direction: it compacts each line, merges equal
 * neighbours, then compacts again. It then walks the grid once more to start each displaced tile's
 * move and to record moves, merges and an undo snapshot in a TurnResult. The queries (snapshots,
 * empty cells, move availability, top grade) read the same array through ForEachCell or the
 * enumerator, which both visit cells row by row, with y outer and x inner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

public class Board : IBoard, IEnumerable<Tile> {
    private readonly Tile[,] _tiles;
    private readonly BoardSize _boardSize;
    /// <summary>
    /// Width in x and height in y, derived from _boardSize; every loop bound and both array
    /// dimensions come from it.
    /// </summary>
    private readonly Vector2Int _size;

    public BoardSize SizeType => _boardSize;
    public Vector2Int Size => _size;

    /// <summary>
    /// Counts occupied cells with LINQ over the enumerator, which skips nulls, so an empty board
    /// gives 0.
    /// </summary>
    public int TilesCount => this.Count();

    public Board(BoardSize boardSize) {
        _boardSize = boardSize;
        _size = BoardUtils.GetVector2Int(_boardSize);
        _tiles = new Tile[_size.x, _size.y];
    }


    public BoardSnapshot GetSnapshot() {
        var snapshot = new BoardSnapshot(_boardSize);

        ForEachCell((tile, x, y) => {
            // Tile's implicit bool conversion makes an absent tile store grade 0, the value
            // BoardSnapshot.IsEmpty treats as an empty cell.
            snapshot.SetGrade(x, y, tile? tile.Grade : 0);
            return true;
        });

        return snapshot;
    }

    /// <summary>
    /// Null means an empty cell; coordinates outside the grid throw from the array access.
    /// </summary>
    [CanBeNull]
    public Tile GetTileAt(int x, int y) => _tiles[x, y];

    public void SetTileAt(int x, int y, Tile tile) => _tiles[x, y] = tile;

    public Vector2Int? FindTileCoords(Tile tile) {
        Vector2Int? coordsResult = null;
  
        ForEachCell((t, x, y) => {
            if (t == tile) {
                coordsResult = new Vector2Int(x, y);
            }

            // Returning false once a match is found stops ForEachCell, so the first match in row
            // order is returned, or null if the tile is not on the board.
            return !coordsResult.HasValue;
        });

        return coordsResult;
    }

    public List<Vector2Int> GetEmptyCells() {
        var cells = new List<Vector2Int>();

        ForEachCell((tile, x, y) => {
            if (tile == null)
                cells.Add(new Vector2Int(x, y));
            return true;
        });
        
        return cells;
    }

    /// <summary>
    /// True as soon as any cell is empty or any tile has an orthogonal neighbour of the same grade;
    /// neighbours outside the grid count as null. For example, a full 2x2 board with rows 2,4 and
    /// 4,2 has no equal neighbours and gives false.
    /// </summary>
    public bool CanMakeTurn() {
        bool canMakeTurn = false;
        
        ForEachCell((tile, x, y) => {
            if (tile == null) {
                canMakeTurn = true;
                return false;
            }

            Tile left = x-1 >= 0 ? GetTileAt(x - 1, y) : null;
            Tile right = x+1 < _size.x ? GetTileAt(x + 1, y) : null;
            Tile top = y-1 >= 0 ? GetTileAt(x, y - 1) : null;
            Tile bottom = y+1 < _size.y ? GetTileAt(x, y + 1) : null;
            
            if ((top != null && top.Grade == tile.Grade) || (bottom != null && bottom.Grade == tile.Grade) ||
                (left != null && left.Grade == tile.Grade) || (right != null && right.Grade == tile.Grade)) {
                canMakeTurn = true;
                return false;
            }

            return true;
        });

        return canMakeTurn;
    }

    public int GetTopGrade() {
        Tile tile = GetTopGradeTile();
        if (tile == null) return 0;

        return tile.Grade;
    }

    [CanBeNull]
    public Tile GetTopGradeTile() {
        Tile topTile = null;
        foreach (Tile tile in this) {
            // Strict > keeps the first tile in row order on ties; an empty board leaves null,
            // which GetTopGrade turns into 0.
            if (topTile == null || tile.Grade > topTile.Grade)
                topTile = tile;
        }

        return topTile;
    }

    /// <summary>
    /// Moves references inside _tiles first and only afterwards tells tiles to move, so the merge
    /// bookkeeping in mergeWith must survive until the final pass.
    /// </summary>
    public TurnResult Turn(TurnType turnType) {
        var result = new TurnResult();
        
        Dictionary<Tile, Tile> mergeWith = new Dictionary<Tile, Tile>();
        
        // UNDO feature
        BoardSnapshot undoSnapshot = new BoardSnapshot(_boardSize);
        // Grades are captured before any tile moves, so the result can restore the pre-turn board.
        ForEachCell((tile, x, y) => {
            undoSnapshot.SetGrade(x, y, tile ? tile.Grade : 0);
            return true;
        });


        switch (turnType) {
            case TurnType.Up:
                for (int x = 0; x < _size.x; x++) {
                    for (int y = 0; y < _size.y; y++) {
                        // First pass compacts the column toward y = 0: each empty cell pulls in
                        // the nearest tile further along the column.
                        if (GetTileAt(x, y) == null) {
                            // find falling tile
                            for (int z = y; z < _size.y; z++) {
                                if (GetTileAt(x, z) != null) {
                                    FallTile(new Vector2Int(x, z), new Vector2Int(x, y));
                                    break;
                                }
                            }
                        }
                    }

                    // An equal pair moves the farther tile onto the nearer one's cell, which drops
                    // the nearer tile from the grid but keeps it in mergeWith, keyed by the tile
                    // left in the grid. The vacated cell breaks the next comparison, so each tile
                    // merges at most once: the column 2,2,2,2 merges at (0,1) and at (2,3), not in
                    // a chain.
                    for (int y = 0; y < _size.y - 1; y++) {
                        var current = GetTileAt(x, y);
                        var next = GetTileAt(x, y + 1);
                        if (current != null && next != null && current.Grade == next.Grade) {
                            FallTile(new Vector2Int(x, y+1), new Vector2Int(x,y));
                            mergeWith.Add(next, current);
                        }
                    }
                    
                    // Second compaction closes the gaps that merges left, so 2,2,2,2 ends as two
                    // tiles at y = 0 and y = 1.
                    for (int y = 0; y < _size.y; y++) {
                        if (GetTileAt(x, y) == null) {
                            // find falling tile
                            for (int z = y; z < _size.y; z++) {
                                if (GetTileAt(x, z) != null) {
                                    FallTile(new Vector2Int(x, z), new Vector2Int(x, y));
                                    break;
                                }
                            }
                        }
                    }
                }

                break;
            case TurnType.Down:
                // Mirrors Up toward the last row: the passes scan from y = _size.y - 1 downward,
                // so the pair nearest that edge merges first.
                for (int x = 0; x < _size.x; x++) {
                    // fall by gravity
                    for (int y = _size.y - 1; y >= 0; y--) {
                        if (GetTileAt(x, y) == null) {
                            // find falling tile
                            for (int z = y - 1; z >= 0; z--) {
                                if (GetTileAt(x, z) != null) {
                                    FallTile(new Vector2Int(x, z), new Vector2Int(x, y));
                                    break;
                                }
                            }
                        }
                    }

                    // merge equals tiles
                    for (int y = _size.y - 1; y > 0; y--) {
                        Tile current = GetTileAt(x, y);
                        Tile next = GetTileAt(x, y - 1);
                        if (current != null && next != null && current.Grade == next.Grade) {
                            FallTile(new Vector2Int(x, y - 1), new Vector2Int(x, y));
                            mergeWith.Add(next, current);
                        }
                    }
                    
                    for (int y = _size.y - 1; y >= 0; y--) {
                        if (GetTileAt(x, y) == null) {
                            // find falling tile
                            for (int z = y - 1; z >= 0; z--) {
                                if (GetTileAt(x, z) != null) {
                                    FallTile(new Vector2Int(x, z), new Vector2Int(x, y));
                                    break;
                                }
                            }
                        }
                    }
                }

                break;
            case TurnType.Left:
                // The same three passes run along each row toward x = 0.
                for (int y = 0; y < _size.y; y++) {
                    for (int x = 0; x < _size.x; x++) {
                        if (GetTileAt(x, y) == null) {
                            // find falling tile
                            for (int z = x; z < _size.x; z++) {
                                if (GetTileAt(z, y) != null) {
                                    FallTile(new Vector2Int(z, y), new Vector2Int(x, y));
                                    break;
                                }
                            }
                        }
                    }

                    for (int x = 0; x < _size.x - 1; x++) {
                        var current = GetTileAt(x, y);
                        var next = GetTileAt(x+1, y);
                        if (current != null && next != null && current.Grade == next.Grade) {
                            FallTile(new Vector2Int(x+1, y), new Vector2Int(x, y));
                            mergeWith.Add(next, current);
                        }
                    }
                    
                    for (int x = 0; x < _size.x; x++) {
                        if (GetTileAt(x, y) == null) {
                            // find falling tile
                            for (int z = x; z < _size.x; z++) {
                                if (GetTileAt(z, y) != null) {
                                    FallTile(new Vector2Int(z, y), new Vector2Int(x, y));
                                    break;
                                }
                            }
                        }   
                    }
                }

                break;
            case TurnType.Right:
                // The same three passes run toward x = _size.x - 1, scanning x downward.
                for (int y = 0; y < _size.y; y++) {
                    for (int x = _size.x - 1; x >= 0; x--) {
                        if (GetTileAt(x, y) == null) {
                            // find falling tile
                            for (int z = x-1; z >= 0; z--) {
                                if (GetTileAt(z, y) != null) {
                                    FallTile(new Vector2Int(z, y), new Vector2Int(x, y));
                                    break;
                                }
                            }
                        }
                    }

                    // merge equals tiles
                    for (int x = _size.x - 1; x >= 1; x--) {
                        var current = GetTileAt(x, y);
                        var next = GetTileAt(x-1, y);
                        if (current != null && next != null && current.Grade == next.Grade) {
                            FallTile(new Vector2Int(x-1, y), new Vector2Int(x, y));
                            mergeWith.Add(next, current);
                        }
                    }
                    
                    for (int x = _size.x - 1; x >= 0; x--) {
                        if (GetTileAt(x, y) == null) {
                            // find falling tile
                            for (int z = x-1; z >= 0; z--) {
                                if (GetTileAt(z, y) != null) {
                                    FallTile(new Vector2Int(z, y), new Vector2Int(x, y));
                                    break;
                                }
                            }
                        }
                    }
                }
                
                break;
            
            default:
                // An unknown direction throws before the grid changes; only the undo snapshot has
                // been built by then.
                throw new ArgumentOutOfRangeException(nameof(turnType), turnType, null);
        }
        
        
        // Reconciles the grid with each tile's stored Coords: any tile whose cell differs gets
        // MoveTile, flagged as merged when it is a key in mergeWith.
        ForEachCell((tile, x, y) => {
            if (tile) {
                if (tile.Coords.x != x || tile.Coords.y != y) {
                    var moveInfo = MoveTile(tile, new Vector2Int(x, y), mergeWith.ContainsKey(tile));
                    result.Moved.Add(tile, moveInfo);
                    
                    // On a merge, the tile that was dropped from the grid is also sent to this
                    // cell. It then replaces the moving tile in the grid and is listed as
                    // upgraded.
                    if (moveInfo.MergeAndDestroy) {
                        var mergeTo = mergeWith[tile];

                        var mergedMoveInfo = MoveTile(mergeTo, new Vector2Int(x,y), false);
                        
                        SetTileAt(x, y, mergeTo);
                        result.Moved.Add(mergeTo, mergedMoveInfo);
                        result.Upgraded.Add(mergeTo);
                    }
                }
            }
            return true;
        });

        result.UndoSnapshot = undoSnapshot;

        return result;
    }

    /// <summary>
    /// Overwrites whatever is at the destination, which the merge pass relies on to drop the nearer
    /// tile of a pair.
    /// </summary>
    private void FallTile(Vector2Int from, Vector2Int to) {
        _tiles[to.x, to.y] = _tiles[from.x, from.y];
        _tiles[from.x, from.y] = null;
    }

    private MoveInfo MoveTile(Tile tile, Vector2Int to, bool merged) {
        // Uses the move speed from GameSettings and wraps the direction that MoveTo returns into a
        // MoveInfo.
        var dir = tile.MoveTo(to.x, to.y, GameSettings.Instance.TilesMoveSpeed, merged);
        return MoveInfo.Move(tile, dir, to, merged);
    }

    /// <summary>
    /// Passes empty cells as null; the callback returns false to stop the walk early.
    /// </summary>
    public void ForEachCell(Func<Tile, int, int, bool> action) {
        for (int y = 0; y < _size.y; y++) {
            for (int x = 0; x < _size.x; x++) {
                if (!action(GetTileAt(x, y), x, y)) {
                    return;
                }
            }
        }
    }
    
    /// <summary>
    /// Yields only occupied cells, in the same order as ForEachCell.
    /// </summary>
    public IEnumerator<Tile> GetEnumerator() {
        for (int y = 0; y < _size.y; y++) {
            for (int x = 0; x < _size.x; x++) {
                Tile tile = _tiles[x, y];
                
                if (tile != null) {
                    yield return tile;
                }
            }
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
