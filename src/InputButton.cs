/*
 * A clickable arrow: a mouse press plays the arrow sound and hands this button to the input
 * manager, and CleanTween stops its stored tween.
 */
using UnityEngine;
using DG.Tweening;

public class InputButton : MonoBehaviour
{
    
    public int myIndex;
    public SpriteRenderer spriteRenderer;
    public Collider2D myCollider;
    public DG.Tweening.Tween currentTween;

    public void OnMouseDown()
    {
        AudioManager.Me.Play(AudioClipEnum.UI_ARROW);
        MechanicsScript.Inst._InputManager.SelectInputArrow(this);
    }

    public void CleanTween()
    {
        if (currentTween != null)
            currentTween.Kill();
    }
}
