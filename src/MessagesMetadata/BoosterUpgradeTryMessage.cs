/*
 * Reports an attempt to upgrade a tile with a booster, carrying the tile and whether it succeeded.
 */
using UnityEngine;

public class BoosterUpgradeTryMessage : GameMessage
{
    #region  Properties
    public Tile Tile { get; private set; }
    public bool Success { get; private set; }
    #endregion

    public BoosterUpgradeTryMessage(Game game, Tile tile, bool success) : base(game)
    {
        Tile = tile;
        Success = success;
    }
}
