/*
 * Maps each BoardSize value to its grid size as columns and rows; any other value throws
 * ArgumentOutOfRangeException.
 */
using UnityEngine;

public static class BoardUtils
{
    public static Vector2Int GetVector2Int(this BoardSize size)
    {
        switch (size)
        {
            case BoardSize.Size4x4:
                return new Vector2Int(4, 4);
            case BoardSize.Size5x5:
                return new Vector2Int(5, 5);
            case BoardSize.Size6x6:
                return new Vector2Int(6, 6);
            default:
                throw new System.ArgumentOutOfRangeException(nameof(size), size, null);
        }
    }
}
