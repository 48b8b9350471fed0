/// <summary>
/// Four player colors, numbered 0 to 3 in order, GREEN first.
/// </summary>
public enum PlayerColorEnum
{
    GREEN,
    RED,
    BLUE,
    PURPLE
}
