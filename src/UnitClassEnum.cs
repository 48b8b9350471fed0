/// <summary>
/// Three unit classes numbered 0 to 2; LIGHT is the default.
/// </summary>
public enum UnitClassEnum
{
    LIGHT,
    HEAVY,
    BERSERKER
}
