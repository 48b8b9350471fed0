/// <summary>
/// Possible outcomes of a combat: win, lose, draw or retreat.
/// </summary>
public enum CombatResultsEnum
{
    WIN,
    LOSE,
    DRAW,
    RETREAT
}
