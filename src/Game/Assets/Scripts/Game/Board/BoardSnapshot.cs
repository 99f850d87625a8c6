/*
 * Stores one integer grade per cell for a board of a given BoardSize, with 0 meaning an empty
 * cell. Newtonsoft.Json attributes on the private fields serialize the size and the grid.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject]
[System.Serializable]
public class BoardSnapshot {
    [JsonProperty("Size")] 
    private readonly BoardSize _boardSize;
    
    [JsonProperty("Grades")]
    private readonly int[,] _grades;

    [JsonIgnore]
    public BoardSize Size => _boardSize;

    [JsonIgnore]
    public bool IsEmpty {
        get {
            // A null grid, or one with no grade above 0, counts as empty.
            if (_grades == null) return true;
            
            foreach (int i in _grades) {
                if (i > 0) return false;
            }

            return true;
        }
    }

    public BoardSnapshot(BoardSnapshot snapshot) {
        _boardSize = snapshot.Size;
        // Clone copies the int grid, so the two snapshots can change independently.
        _grades = (snapshot._grades.Clone() as int[,])!;
    }
    
    public BoardSnapshot(BoardSize boardSize) {
        _boardSize = boardSize;

        var sizeV = BoardUtils.GetVector2Int(_boardSize);
        _grades = new int[sizeV.x, sizeV.y];
    }

    /// <summary>
    /// Defaults to a 4x4 grid when no size is given.
    /// </summary>
    public BoardSnapshot() : this(BoardSize.Size4x4) {
        
    }
    
    public void SetGrade(int x, int y, int grade) => _grades[x, y] = grade;
    public int GetGrade(int x, int y) => _grades[x, y];
}
