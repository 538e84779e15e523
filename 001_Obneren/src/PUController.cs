using Obneren;
using UnityEngine;

/// <summary>
/// Applies the sheep match power-ups to the board in play. The panel charges their cost.
/// </summary>
public class PUController : MonoBehaviour
{
    /// <summary>
    /// Returns whether the power-up did something; Hint and ExtraSlot are not part of this game.
    /// </summary>
    public bool UsePowerUp(PUType type)
    {
        GameController game = GameController.Instance;
        switch (type)
        {
            case PUType.Undo:
                return game.Undo();
            case PUType.Shuffle:
                return game.Shuffle();
            case PUType.MoveOut:
                return game.MoveOut();
            default:
                return false;
        }
    }
}
