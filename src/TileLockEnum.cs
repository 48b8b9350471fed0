/// <summary>
/// Nine tile lock kinds; NONE is 0 and default, CERTAIN_DEATH 8.
/// </summary>
public enum TileLockEnum
{
    NONE,
    TERRAIN,
    FRIENDLY_UNIT,
    ENEMY_UNIT,
    SPEED,
    ANGLE,
    ESCAPE,
    CONDITIONAL,
    CERTAIN_DEATH
}
