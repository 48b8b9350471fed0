// Stand-in for DOTween, which cannot be had here: its enums and delegates.
namespace DG.Tweening
{
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, OutBack, InOutBack, OutBounce }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}
