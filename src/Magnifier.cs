/*
 * Pulses its sprite's alpha, and a click triggers the camera's magnifier adjustment.
 */
using UnityEngine;
using DG.Tweening;

public class Magnifier : MonoBehaviour
{
    void OnMouseDown()
    {
        MechanicsScript.Inst.myCamera.GetComponent<CamBehaviour>().DoTheMagnifierAdjustment();
    }

    void Start()
    {

        transform.GetComponent<SpriteRenderer>().DOFade(.4f, .5f).SetLoops(-1, LoopType.Yoyo);
    }
}
