/*
 * Represents a unit on the board. It builds the cubic spline that the unit's SplineWalker follows
 * when moving, handles clicks that show the unit's markers, and runs short ricochet particle
 * bursts. Each AddPointBezier call adds a new BezierSpline component to a shared holder object,
 * shapes its middle control points to curve the move, destroys the previous spline and restarts
 * the walker at progress 0. Awake wires the walker before any path is added, and Start caches the
 * emission module and the rigidbody.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitDisplay : MonoBehaviour {

	/// <summary>
	/// This half-tile offset places the second handle near the destination, and its signs are set
	/// per axis from the direction of the move.
	/// </summary>
	Vector3 baseOffsetVector = new Vector3 (-0.5f, -0.5f, 0);

	public Unit unitData;
	public Collider2D myCollider;
	public SpriteRenderer spriteRenderer;
	public BezierSpline myPath;
	public SplineWalker walker;
	public Vector3 lastKnownBezierModifier;
	public TrailRenderer trail;
	public SimplePositionMarker simpleMarker;
	public ParticleSystem ricochetParticles;
	public Rigidbody2D myRigidbody;

	public ParticleSystem.EmissionModule ricochetEmitter;

	public List <GunParticleOwnerScript> weaponObjects = new List<GunParticleOwnerScript>();
    public List <TargetingConeScript> cones = new List<TargetingConeScript>();

	//Beziers

	public void AddPointBezier(Vector3 destination) { // append to path
		walker.finished 		  = false;
		AudioManager.Me.Play (AudioClipEnum.MOVEMENT);
		walker.enabled = true;

		Int2 oldpos = new Int2 (unitData.PosVect.x, unitData.PosVect.y);

		var newPath = MechanicsScript.Inst.splineHolder.gameObject.AddComponent<BezierSpline> ();
		newPath.Reset ();

		Vector3 finalPoint;

		float dampenerX = 1;
		float dampenerY = 1;
		float offsetX = 0;
		float offsetY = 0;

        // Moving left or down gives +0.5 on that axis and any other move gives -0.5, so control
        // point 2 sits back toward the start side of the destination.
        if (destination.x < oldpos.x) {
			offsetX = -baseOffsetVector.x;
            } else {
			offsetX = baseOffsetVector.x;
        }

        if (destination.y < oldpos.y) {
			offsetY = -baseOffsetVector.y;
            } else {
			offsetY = baseOffsetVector.y;
                }

		var distanceX = Mathf.Abs(destination.x - oldpos.x);
		var distanceY = Mathf.Abs(destination.y - oldpos.y);

		// The distance is taken without its sign, so left and down match right and up. For example,
		// a 3-tile move gives an offset of 1.0, a 1-tile move gives 0.25, and 1.5 tiles gives 0.5.
		if (distanceX > 2) {
			dampenerX = 2.0f;
			} else if (distanceX < 1.3f) {
			dampenerX = 0.5f;
				}
		if (distanceY > 2) {
			dampenerY = 2.0f;
			} else if (distanceY < 1.3f) {
			dampenerY = 0.5f;
				}

		// A purely horizontal or vertical move gets no offset, so control point 2 equals the
		// destination and the curve runs straight unless the undo branch moves control point 1.
		if (destination.x == oldpos.x || destination.y == oldpos.y) {
			offsetX = 0;
			offsetY = 0;
			}
			
		finalPoint = new Vector3 (offsetX*dampenerX, offsetY*dampenerY, 0);

		// With no earlier path, the curve starts at the unit's stored position; when control point
		// 1 equals that start, the derivative 3(p1 - p0) is zero at t = 0, so the unit eases out.
		if (myPath == null)
		{
			newPath.SetControlPoint (0, new Vector3 (unitData.PosVect.x, unitData.PosVect.y, 0));
			if (unitData.undoThisTurn) {
					newPath.SetControlPoint (1, lastKnownBezierModifier);
				} else {
				newPath.SetControlPoint (1, new Vector3 (unitData.PosVect.x, unitData.PosVect.y, 0));// mod first modifier as temp
				}
			
			newPath.SetControlPoint (2, new Vector3 (destination.x+finalPoint.x, destination.y+finalPoint.y));
			newPath.SetControlPoint (3, new Vector3 (destination.x, destination.y));
		}
		else {
			// When a path already exists, the new curve begins at the old end point, and its first
			// handle is 2·p1 - p0, the old last handle reflected through that end. For example, an
			// old handle at (3,1) and an end at (4,1) give (5,1), so the direction carries on
			// smoothly.
			newPath.SetControlPoint(0, myPath.GetControlPoint(3));
			Vector3 p0 = myPath.GetControlPoint(2);
			Vector3 p1 = myPath.GetControlPoint(3);

			float deltaX = p0.x - p1.x;
			float deltaY = p0.y - p1.y;

			var c = new Vector3(p0.x - 2*deltaX, p0.y - 2*deltaY, 0);

			newPath.SetControlPoint(1, c);
			// The second handle lies a quarter of the way back from the destination toward the
			// start: a start at (4,1) and a destination at (8,1) give (7,1).
			newPath.SetControlPoint(2, destination - (destination - myPath.GetControlPoint(3)) / 4 );
			newPath.SetControlPoint(3, new Vector3 (destination.x, destination.y));
		}

		// The replaced path is no longer walked, so its component goes.
		if (myPath != null) {
			Destroy (myPath);
		}
		myPath = newPath;
		walker.spline = myPath;
		// Resetting progress and direction makes the walker run the new curve from its beginning,
		// over the duration of 0.5 set in Awake.
		walker.progress = 0;
		walker.goingForward = true;
		unitData.undoThisTurn = false;

	}

	public void AddPointBezier(Int2 destination) { // Overload
		AddPointBezier (destination.V3);
	}

	void Awake() {
		walker = GetComponent<SplineWalker> ();
		walker.unitDisplay = this;
		walker.duration = 0.5f;
	}


	void Start() {
        if (ricochetParticles != null) {
			ricochetEmitter = ricochetParticles.emission;
        }

		foreach (TargetingConeScript cone in cones) {
			cone.Deattach();
		}

		myRigidbody = GetComponent<Rigidbody2D>();

	}

	void OnMouseDown () {

		if (unitData == MechanicsScript.currentUnit) {
			return;
		}

		MechanicsScript.Inst._PositionMarker.HideMarkersAnimated ();
		simpleMarker.ShowMarkers (unitData);
		simpleMarker.Hide ();
	}

	public void PlayRicochet () {

		// Emission runs at a rate of 10, and RicochetDampener sets it back to 0 two seconds after
		// each call; every call starts its own timer.
		ricochetEmitter.rate = 10;
		StartCoroutine (RicochetDampener ());
	}

	IEnumerator RicochetDampener () {
		yield return new WaitForSeconds(2);
		ricochetEmitter.rate = 0;
	}

}
