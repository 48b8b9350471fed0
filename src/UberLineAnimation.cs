/*
 * Draws a two-point line between start and end. CreateNew grows the line from start toward end
 * through the Updater coroutine and widens the texture tiling as the covered distance grows.
 * CreateOld shows the full line at once and fades its material in with DOTween. lRend is fetched
 * in Start, so a Create call made before Start uses whatever was assigned in the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UberLineAnimation: MonoBehaviour {

	public LineRenderer lRend;
	public float step;
	float journeyLength;
    float startTime;
	public Vector3 start, end;
	public float fracJourney, texTiling, texOffset;
	public bool   shouldAnimate, showing = true;

	void Start () {
		lRend = GetComponent<LineRenderer> ();
	}

	public void CreateNew(Vector3 _start, Vector3 _end) {
		lRend.enabled = true;
		start = _start;
		end   = _end;
		startTime = Time.time;
		journeyLength = Vector3.Distance(start, end);
		shouldAnimate = true;
		showing = true;
		StartCoroutine(Updater());
	}

	public void CreateOld(Vector3 _start, Vector3 _end) {
		lRend.enabled = true;
        lRend.material.color = new Color(1,1,1,0);
		start = _start;
		end   = _end;
		startTime = Time.time;
		journeyLength = Vector3.Distance(start, end);
		shouldAnimate = true;
		lRend.SetPosition(0, start);
		lRend.SetPosition(1, end);
		lRend.material.mainTextureScale = new Vector2(Vector3.Distance(start, end), 1);
        lRend.material.DOColor(new Color(1,1,1,1), 0.3f);
	}

	IEnumerator Updater() {
		
		while (shouldAnimate) {
            
			// step is the growth speed in units per second: with step 2 and journeyLength 4,
			// fracJourney reaches 1 after two seconds.
			float distCovered = (Time.time - startTime) * step;
			fracJourney = distCovered / journeyLength;

            if (showing)
            {
                texOffset = distCovered - texTiling;
                texTiling = distCovered ;
                lRend.SetPosition(0, start);
                lRend.SetPosition(1, Vector3.Lerp(start, end, fracJourney));
                lRend.material.mainTextureScale = new Vector2(texTiling * 2, 1);
            }
            

            // The loop ends at 99% rather than exactly 1; the line stays at its last drawn length,
            // which is at least 99% of the way, since Lerp clamps t to 1.
            if (fracJourney >= 0.99f && showing)
            {
                showing = false;
                startTime = Time.time;
                break;
            }

         
			// The line is updated about twenty times a second rather than every frame.
			yield return new WaitForSeconds(0.05f);
		}
	}

}
