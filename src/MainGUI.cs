/*
 * Singleton fuel display built from a row of segment images. LoadFuelMarkers hides the segments
 * above the current fuel. UpdateFuelGUI animates a change from one fuel count to another with a
 * bar glow, a floating delta label, and per-segment clones. ShowFuelGUI shows the free-fuel popup
 * once and the no-fuel popup after that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Analytics;

public class MainGUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is usable only once this object has awoken.
    /// </summary>
    public static MainGUI Me;
    private Vector3 labelStartPosition;

    public LevelSelectionGUI levelPopup;
    public NoFuelGUI fuelPopup;
    public Text fuelLabel;
    public List<Image> fuelSegments = new List<Image>();
    public Sprite redFuelSegment, greenFuelSegment;
    
    public Text fuelFloatingLabel;
    Sequence textTween;
    Sequence glowTween;
    List<int> toEnable = new List<int>();

    public Image barGlow;
    public GameObject freeFuelPopup;

    public string feedbackURL;

    void Awake()
    {
        Me = this;
    }


    void Start()
    {

        // Saved so each UpdateFuelGUI call can put the floating label back here before it drifts
        // again.
        labelStartPosition = fuelFloatingLabel.rectTransform.localPosition;

    }

    public void ShowFuelGUI()
    {
        // The first call stores the FreeFuel key and shows the free popup. Because the key
        // persists, every later call opens fuelPopup instead.
        if (!PlayerPrefs.HasKey("FreeFuel"))
        {
            PlayerPrefs.SetInt("FreeFuel", 1);
            freeFuelPopup.SetActive(true);
        }
        else
        {
            fuelPopup.Show();
        }
    }    

    public void LoadFuelMarkers()
    {
        // Hides the segment indexes from currentFuel up to maxFuel-1. Example: current 3 and max 5
        // hide 3 and 4. fuelSegments needs at least maxFuel entries.
        for (int i = WorldMap.Me.fuelManager.currentFuel; i < WorldMap.Me.fuelManager.maxFuel; i++)
        {
            fuelSegments[i].enabled = false;
        }
    }


    public void UpdateFuelGUI(int from, int to)
    {
        int delta = to - from;
        if (delta == 0)
            return;
        
        // Killing the previous sequence lets rapid calls restart the glow instead of stacking.
        // Duration() is read after the first Append, so the scale to 1.5 spans the 0.4s fade-in,
        // followed by a 0.1s fade-out.
        if (glowTween != null)
            glowTween.Kill();
        barGlow.color = new Color(1, 1, 1, 0);
        barGlow.rectTransform.localScale = Vector3.one;
        glowTween = DOTween.Sequence();
        glowTween.Append(barGlow.DOFade(1f, 0.4f));
        glowTween.Insert(0, barGlow.rectTransform.DOScale(1.5f, glowTween.Duration()));
        glowTween.Append(barGlow.DOFade(0f, 0.1f));


        if (textTween != null)
            textTween.Kill();
        // Blue marks a gain and red a loss. The label moves by (2,15) over 2s while fading to zero
        // over the same time.
        fuelFloatingLabel.color = delta > 0 ? Color.blue : Color.red;
        fuelFloatingLabel.rectTransform.localPosition = labelStartPosition;
        textTween = DOTween.Sequence();
        textTween.Append(fuelFloatingLabel.rectTransform.DOBlendableMoveBy(new Vector3(2, 15, 0), 2f));
        textTween.Insert(0f, fuelFloatingLabel.DOFade(0f, textTween.Duration()));
        
        int enableCounter = 0;
        
        if (delta <= 0)
        {
            fuelFloatingLabel.text = delta.ToString();
            // Because zero returned early, this branch is a real loss. It walks from from-1 down
            // to to. Example: from 5 to 3 visits indexes 4 and 3. Each visited segment is hidden
            // and replaced by a red clone at its spot.
            for (int index = (from-1); index >= to; index--)
            {
                enableCounter++;

                Image newFuel = Instantiate(fuelSegments[index]);
                fuelSegments[index].enabled = false;
                newFuel.sprite = redFuelSegment;
                newFuel.enabled = true;
                newFuel.rectTransform.parent = fuelSegments[0].rectTransform.parent;
                newFuel.rectTransform.localPosition = fuelSegments[index].rectTransform.localPosition;
                newFuel.rectTransform.localScale = fuelSegments[0].rectTransform.localScale;
                Sequence tween = DOTween.Sequence();
                // The delay grows by 0.1s per segment, so the clones drop one after another. The
                // fade is inserted after the interval and the move, so it spans both.
                tween.AppendInterval(0.1f*enableCounter);
                tween.Append(newFuel.rectTransform.DOBlendableLocalMoveBy(new Vector3(0,-20,0), 1f));
                tween.Insert(0, newFuel.DOFade(0f, tween.Duration()));
                // The faded copy is gone once it has fallen away.
                tween.OnComplete(() => Destroy(newFuel.gameObject));
            }
        }
        else
        {
            // For a gain, indexes from to to-1 each get a green, transparent clone placed 20 units
            // lower. The clone rises 20 while fading in, with the same staggered delay.
            for (int index = from; index < to; index++)
            {
                enableCounter++;

                Image newFuel = Instantiate(fuelSegments[index]);
                newFuel.sprite = greenFuelSegment;
                newFuel.enabled = true;
                newFuel.rectTransform.parent = fuelSegments[0].rectTransform.parent;
                newFuel.rectTransform.localPosition = new Vector3(fuelSegments[index].rectTransform.localPosition.x, fuelSegments[index].rectTransform.localPosition.y-20, fuelSegments[index].rectTransform.localPosition.z);
                newFuel.rectTransform.localScale = fuelSegments[0].rectTransform.localScale;
                newFuel.color = new Color(1, 1, 1, 0);
                Sequence tween = DOTween.Sequence();
                tween.AppendInterval(0.1f*enableCounter);
                tween.Append(newFuel.rectTransform.DOBlendableLocalMoveBy(new Vector3(0,20,0), 1f));
                tween.Insert(0, newFuel.DOFade(1f, tween.Duration()));
                // The clone takes the slot, so later losses hide and clone the new image; the old
                // segment object is destroyed.
                Destroy(fuelSegments[index].gameObject);
                fuelSegments[index] = newFuel;

            }
            fuelFloatingLabel.text = delta.ToString();
        }
    }
    
    
    public void FeedbackButton()
    {
        Application.OpenURL(feedbackURL);
    }
}
