/// <summary>
/// Three modes, Once is 0 and the default, PingPong is 2.
/// </summary>
public enum SplineWalkerMode
{
    Once,
    Loop,
    PingPong
}
