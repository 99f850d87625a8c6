/*
 * Each frame, sends the first arrow key pressed as a Game.Turn in that direction, at most one per
 * frame; Game ignores turns outside WaitForTurn.
 */
using UnityEngine;

public class KeyInputController : MonoBehaviour 
{
    void Update()
    {
        Game game = Game.Instance;

        if(Input.GetKeyDown(KeyCode.RightArrow)) {
            game.Turn(TurnType.Right);
            return;
        }

        if(Input.GetKeyDown(KeyCode.LeftArrow)) {
            game.Turn(TurnType.Left);
            return;
        }

        if(Input.GetKeyDown(KeyCode.UpArrow)) {
            game.Turn(TurnType.Up);
            return;
        }

        if(Input.GetKeyDown(KeyCode.DownArrow)) {
            game.Turn(TurnType.Down);
            return;
        }
    }
}
