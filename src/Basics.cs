using UnityEngine;
using DG.Tweening;

/*
 * This script shows how to create simple relative, looping tweens,
 * once with a shortcut method and once with the generic DOTween.To.
 */
public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    /// <summary>
    /// recycleAllByDefault false means a finished tween is not reused.
    /// </summary>
    void Start()
    {
                                      //Only errors in the Debug.logs
        DOTween.Init(recycleAllByDefault:false, useSafeMode: true, logBehaviour: LogBehaviour.ErrorsOnly);

        // Static methods to create tweens
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
        // SetRelative makes the end value an offset, so the cube moves to its start plus (-2, 2,
        // 0) and back. A loop count of -1 repeats forever.
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
