using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SimplePositionMarker : MonoBehaviour {

	public InputButton markerTemplate;

	public Sprite normalSprite;
	public Sprite harmsWaySprite;
	public Sprite opportunitySprite;
	public Sprite angleSprite;
	public Sprite speedSprite;
	public Sprite collisionSprite;
	public Sprite conditionalColisionSprite;
	public bool showing;
	private Unit myUnit;
	public List<InputButton> positionMarkers = new List<InputButton>();

	public UberLineAnimation lineFromCarToCenter;
	public UberLineAnimation lineFromOldToCar;

	public void Start() {
		GameObject holder = new GameObject();
		holder.transform.parent = MechanicsScript.Inst.mainHolder.transform;
        // Nine markers are pooled once, one per square of the 3x3 grid around the unit;
        // ShowMarkers indexes them by position index, so the positions array must never hold more
        // than nine entries.
        for (int i = 0; i < 9; i++) {
			InputButton b = UnityEngine.Object.Instantiate<InputButton>(markerTemplate);
			positionMarkers.Add(b);
            b.transform.parent = holder.transform;
            // Parked far off-screen until ShowMarkers places them.
            b.transform.localPosition = new Vector3(-1000, -1000, -1000);
            b.transform.localScale = new Vector3(3, 3, 3);
            // The child sprite is scaled down to offset the 3x scale on the marker itself.
            b.spriteRenderer.transform.localScale = new Vector3(0.23f, 0.23f, 0.23f);
			b.myIndex = i;
		}
	}

	public void Hide() {
    }

	/// <summary>
	/// Waits until the mouse button and all touches are released, rechecking every 0.3 s, so that a
	/// held press does not cause the markers to be redrawn.
	/// </summary>
	IEnumerator OnHideComplete() {
		yield return new WaitForSeconds(0.3f);
		while (Input.GetMouseButton(0) || Input.touchCount > 0) {
			yield return new WaitForSeconds(0.3f);
		}
		for (int i = 0; i < myUnit.display.cones.Count; i++) {
			myUnit.display.cones[i].gameObject.SetActive(false);
			myUnit.display.cones[i].Deattach();
		}
		for (int i = 0; i < MechanicsScript.Inst.targetingCones.Count; i++) {
			MechanicsScript.Inst.targetingCones[i].gameObject.SetActive(true);
		}
		foreach (InputButton b in positionMarkers) {
			b.spriteRenderer.DOColor(new Color(1, 1, 1, 0), 0.3f);
		}
		lineFromCarToCenter.lRend.enabled = false;
		lineFromOldToCar.lRend.enabled = false;
		// Redraws for the current unit once the previous markers have faded, so myUnit must
		// already be set by an earlier ShowMarkers call.
		MechanicsScript.Inst._PositionMarker.ShowMarkers(MechanicsScript.currentUnit);
	}

	public void ShowMarkers(Unit u) {
		myUnit = u;
		showing = true;
		// Uses the positions worked out against Participants0, so the markers always reflect the
		// live game state.
		StartCoroutine(ShowMarkers(MechanicsScript.Inst.ShowAvailablePositions(u, MechanicsScript.Inst.Participants0), u));
	}

	public IEnumerator ShowLines(Vector3 first, Vector3 second, Vector3 third) {
		lineFromCarToCenter.lRend.enabled = false;
		lineFromOldToCar.lRend.enabled = false;
		// The old-to-car line is drawn first, and the car-to-center line follows 0.3 s later.
		lineFromOldToCar.CreateOld(first, second);
		yield return new WaitForSeconds(0.3f);
		lineFromCarToCenter.CreateNew(second, third);
	}
	
	public IEnumerator ShowMarkers(PosBool[] _Positions, Unit u, bool forCurrentUnit = false) {
		#region Setup
		// Index 4 is the middle of the 3x3 grid, so the guide line ends at the centre square.
		yield return StartCoroutine(ShowLines(new Vector3(u.PosVect.x, u.PosVect.y, 0), u.HeadV3, new Vector3(_Positions[4].x, _Positions[4].y, 0)));
		for (int i = 0; i < u.display.cones.Count; i++) {
			u.display.cones[i].AttachToUnit(u, i);
			u.display.cones[i].gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(0.4f);
		// Started without being awaited; it waits for the input to be released, then fades these
		// markers and shows the current unit's markers again.
		StartCoroutine(OnHideComplete());
		Vector2 v = new Vector2(u.PosVect.Vx, u.PosVect.Vy);
		#endregion
		for (int i = 0; i < _Positions.Length; i++) {
			positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 1);
            positionMarkers[i].gameObject.SetActive(true);
			positionMarkers[i].transform.position = new Vector3(_Positions[i].x, _Positions[i].y, 0);
			positionMarkers[i].myCollider.enabled = false;
			// The square under the unit's own head gets no visible marker.
			if (_Positions[i].x == u.HeadInt().x && _Positions[i].y == u.HeadInt().y) {
				positionMarkers[i].spriteRenderer.enabled = false;
			} else {
				positionMarkers[i].spriteRenderer.enabled = true;
				// The arrow points along the unit's current velocity plus this square's offset.
				// For example, a velocity of (2,0) with offset (0,1) gives (2,1).
				v.x = u.PosVect.Vx + Halp.PositionIndexToDXDY(i).x;
				v.y = u.PosVect.Vy + Halp.PositionIndexToDXDY(i).y;
				// A zero vector has no angle, so it gets a tiny x component to give a defined
				// rotation.
				if (v.magnitude == 0) {
					v.x = 0.1f;
				}
				positionMarkers[i].spriteRenderer.transform.eulerAngles = new Vector3(0, 0, Halp.AngleForZRot(v) - 90);
				switch (_Positions[i].reason) {
					case TileLockEnum.NONE:
						positionMarkers[i].spriteRenderer.sprite = normalSprite;
						break;
					case TileLockEnum.ENEMY_UNIT:
						// Berserkers treat an enemy-occupied square as an opportunity rather than
						// a collision.
						if (u.unitClass == UnitClassEnum.BERSERKER) {
							positionMarkers[i].spriteRenderer.sprite = opportunitySprite;
						} else {
							// The b flag marks a conditional collision and is drawn opaque; a hard
							// collision is drawn at 0.4 alpha.
							if (_Positions[i].b) {
								positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
							    positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 1);
							} else {
								positionMarkers[i].spriteRenderer.sprite = collisionSprite;
								positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 0.4f);
							}
						}
						break;
					case TileLockEnum.FRIENDLY_UNIT:
                        if (_Positions[i].b) {
                            positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 1);
                        }
                        else {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 0.4f);
                        }
                        break;
					case TileLockEnum.ANGLE:
						positionMarkers[i].spriteRenderer.sprite = angleSprite;
						positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 0.4f);
						break;
					case TileLockEnum.SPEED:
						positionMarkers[i].spriteRenderer.sprite = speedSprite;
						positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 0.4f);
						break;
					case TileLockEnum.TERRAIN:
						if (_Positions[i].b) {
							positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
							positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 1);
						} else {
							positionMarkers[i].spriteRenderer.sprite = collisionSprite;
							positionMarkers[i].spriteRenderer.color = new Color(1, 1, 1, 0.4f);
							positionMarkers[i].myCollider.enabled = false;
						}
						break;
				}
			}
		}
	}
}
