using UnityEngine;
using DG.Tweening;

/*
 * This script demonstrates the use of Sequences.
 */
public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        // build sequence
        Sequence mySequence = DOTween.Sequence();
        // Move up and rotate run together over 0 to 1 s, then the Y scale runs over 1 to 2 s.
        mySequence.Append(target.DOMoveY(2, 1));
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        mySequence.Append(target.DOScaleY(0.2f, 1));
        // Duration is read here as 2 s, so the relative X move spans the whole sequence.
        mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());

        // set loops
        mySequence.SetLoops(4, LoopType.Yoyo);
    }
   
}
