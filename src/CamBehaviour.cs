/*
 * Keeps an orthographic camera framed on a turn-based battle. Some routines recentre or glide the
 * camera toward the active unit's marker point, and others size the view to fit every living unit.
 * All unit data is read through the MechanicsScript.Inst singleton, and a unit's marker point is
 * its head plus its PosVect vector. The gliding coroutines advance one frame per yield and may
 * raise GameState0 lock flags while running, then call UpdateMarkers when done. LateUpdate runs
 * after the frame's other updates, so any size or position set here is clamped to the zoom range
 * and map bounds before rendering.
 */
using UnityEngine;
using System.Collections;
public class CamBehaviour : MonoBehaviour {
    /// <summary>
    /// Start replaces whatever is assigned here with the Camera on this same GameObject, so the
    /// script must sit on the camera object.
    /// </summary>
    public Camera myCam;


    public GameObject Grid;

       

    /// <summary>
    /// Within this class it is only written: forced true in Start, cleared for the glide in
    /// AutoAdjustCameraToActive3 and set again afterwards.
    /// </summary>
    public bool allowPinch;

    /// <summary>
    /// Only the lower clamp bounds use these: minX = horzExtent - (mapX - offsetX) / 2, so raising
    /// offsetX by 2 raises minX by 1.
    /// </summary>
    public float offsetX, offsetY;
    /// <summary>
    /// Recomputed every LateUpdate from zoom, map size and offset, so values set in the Inspector
    /// are overwritten.
    /// </summary>
    public float minX, maxX;
    public float minY, maxY;

    /// <summary>
    /// Added to both axes of every unit distance in MaxDistanceFromUnitToCamera, so AdjustCamera
    /// keeps this much spare border around units.
    /// </summary>
    int ConstantMargin = 3;

    /// <summary>
    /// Map size in world units; LateUpdate's upper bounds assume the map reaches mapX / 2 and mapY
    /// / 2 from the origin.
    /// </summary>
    public  float   mapX = 100;
    public  float   mapY = 100;


    /// <summary>
    /// Start overwrites this with 7, so the effective zoom range is 3.7 to 7 unless changed at
    /// runtime.
    /// </summary>
    public float maxZoom = 5.2f;
    public float minZoom = 3.7f;

    void Start () {
        allowPinch = true;

        // Later moves copy the whole position before editing x and y, so this z survives every
        // move made by this class.
        transform.localPosition = new Vector3(transform.localPosition.x,  transform.localPosition.y, -15f);    //Assure proper last Z

        maxZoom = 7.0f;

        myCam = GetComponent<Camera>();
        
    }



    /// <summary>
    /// Active unit's marker point: integer head position plus PosVect's Vx and Vy; the (-1, -1)
    /// start is always overwritten, and the active player and unit indices must be valid.
    /// </summary>
    Int2 ActiveMidMarker()
    {   Int2 v = new Int2(-1, -1);
        PosVect pv = MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units[MechanicsScript.Inst.ActiveUnitNumber].PosVect;
        v.x = pv.HeadInt().x + pv.Vx;
        v.y = pv.HeadInt().y + pv.Vy;
        return v;
    }


    /// <summary>
    /// Chebyshev distance, the larger absolute axis difference; a difference of (3, -5) gives 5.
    /// </summary>
    float DistFromCamToMidMarker()
    {   Vector2 v = new Vector2(ActiveMidMarker().x - myCam.transform.position.x, ActiveMidMarker().y - myCam.transform.position.y);
        return Mathf.Max(Mathf.Abs(v.x), Mathf.Abs(v.y));
    }

    /// <summary>
    /// Per-axis absolute distances; the edge tests compare y with the half-height orthographicSize
    /// and x with the half-width orthographicSize times the pixel aspect ratio.
    /// </summary>
    Vector2 DistFromCamToMidMarkerV()
    {   Vector2 v = new Vector2(ActiveMidMarker().x - myCam.transform.position.x, ActiveMidMarker().y - myCam.transform.position.y);
        v.x = Mathf.Abs(v.x);
        v.y = Mathf.Abs(v.y);
        return v;
    }

	/// <summary>
	/// Snaps straight onto the marker when it is more than 3 units away on either axis; z is kept.
	/// </summary>
	public void AutoAdjustCameraToActive()
    {    int MinDistToEdge = 3;

        if (DistFromCamToMidMarker() > MinDistToEdge)
        {   Vector3 NewPos = new Vector3(0f, 0f, 0f);
            NewPos = myCam.transform.position;
           
            NewPos.x = ActiveMidMarker().x;
            NewPos.y = ActiveMidMarker().y;

            myCam.transform.position = NewPos;
        }
    }


    /// <summary>
    /// Forces size 7, then snaps to the marker if it lies within 4 units of the visible top,
    /// bottom, left or right edge.
    /// </summary>
    public void AutoAdjustCameraToActive1()
    {   int MinDistToEdge = 4;

        myCam.orthographicSize = 7; 

        if (myCam.orthographicSize - DistFromCamToMidMarkerV().y < MinDistToEdge || myCam.orthographicSize * ((float)myCam.pixelWidth / myCam.pixelHeight) - DistFromCamToMidMarkerV().x < MinDistToEdge)
        {   Vector3 NewPos = new Vector3(0f, 0f, 0f);
            NewPos = myCam.transform.position;
            NewPos.x = ActiveMidMarker().x;
            NewPos.y = ActiveMidMarker().y;
            myCam.transform.position = NewPos;
        }
    }

    /// <summary>
    /// Starting the coroutine here ties its lifetime to this component, so callers need not be
    /// MonoBehaviours.
    /// </summary>
    public void DoTheMagnifierAdjustment()
    {
        StartCoroutine(MagnifierAdjustment());
    }

    /// <summary>
    /// Saves the scene state, switches it to 13 through AdHocLockStarted so other GameState
    /// transitions are ignored, raises the camera lock flag, and restores both at the end.
    /// </summary>
    public IEnumerator  MagnifierAdjustment()
    {
        int StateBeforeLock = MechanicsScript.Inst.GameState0.ReadFIGHTSCENESTATE();                //If we change the state, we'll need to revert later

        MechanicsScript.Inst.GameState0.AdHocLockStarted();
        
        MechanicsScript.Inst.GameState0.GameLockedDueToCameraMovement = true;
        
        int MinDistToEdge = 4;

        // LateUpdate still clamps this size. Example: on a 16:9 view the half-width is 5 × 1.78 ≈
        // 8.9, so a marker 5.5 units right leaves 3.4 < 4 and the camera recentres.
        myCam.orthographicSize = 5f;

        if (myCam.orthographicSize - DistFromCamToMidMarkerV().y < MinDistToEdge || myCam.orthographicSize * ((float)myCam.pixelWidth / myCam.pixelHeight) - DistFromCamToMidMarkerV().x < MinDistToEdge)
        {

            Vector3 NewPos = new Vector3(0f, 0f, 0f);
            NewPos = myCam.transform.position;
            NewPos.x = ActiveMidMarker().x;
            NewPos.y = ActiveMidMarker().y;

                 MechanicsScript.Inst._PositionMarker.HideMarkers();
            
            float LerpT = 0f;
            // Glide time grows with distance at 0.05 s per unit, so a 10-unit move takes 0.5 s.
            float MaxT = 0.05f * Vector2.Distance(new Vector2(myCam.transform.position.x, myCam.transform.position.y), new Vector2(NewPos.x, NewPos.y));
            // Sampled once, so each step advances t by the first frame's delta and the glide lasts
            // about MaxT / DeltaT frames at any later frame rate.
            float DeltaT = Time.deltaTime;

            Vector3 StartPos = myCam.transform.position;
            Vector3 MidPos = myCam.transform.position;
           

            for (float t = 0f; t < MaxT; t += DeltaT)
            {
                LerpT = t / MaxT;
                MidPos = Vector3.Lerp(StartPos, NewPos, LerpT);
                myCam.transform.position = MidPos;
                yield return null;
            }

            // The loop stops before LerpT reaches 1, so this puts the camera exactly on the
            // target.
            myCam.transform.position = NewPos;
        }
        yield return null;
        
        MechanicsScript.Inst.UpdateMarkers();                        //              Update new position


        yield return null;

        // Flags are released only after UpdateMarkers and one more frame, so nothing waiting on
        // them runs before the markers are redrawn.
        MechanicsScript.Inst.GameState0.GameLockedDueToCameraMovement = false;

        // Restores the state read at the start, because AdHocLockStarted replaced it with 13.
        MechanicsScript.Inst.GameState0.AdHocLockFinished(StateBeforeLock);
    }



    /// <summary>
    /// Shifts the camera only far enough to restore a 3-unit margin, without centring on the
    /// marker, then tries to zoom in, redraws markers and reports AdjustingCameraDone.
    /// </summary>
    public IEnumerator AutoAdjustCameraToActive3()
    {
       
        MechanicsScript.Inst.GameState0.GameLockedDueToCameraMovement = true;
        
        int MinDistToEdge = 3;
        Vector3 NewPos = new Vector3(0f, 0f, 0f);

        float ScreenX = myCam.pixelWidth;
        float ScreenY = myCam.pixelHeight;
        float ScreenXToY = ScreenX / ScreenY;
        
        if (myCam.orthographicSize - DistFromCamToMidMarkerV().y < MinDistToEdge || myCam.orthographicSize * ScreenXToY - DistFromCamToMidMarkerV().x < MinDistToEdge)
        {
          
            NewPos = myCam.transform.position;
           
            NewPos.x = ActiveMidMarker().x;
            NewPos.y = ActiveMidMarker().y;
            Vector2 Correction = new Vector2(0f, 0f);
            if(myCam.orthographicSize - DistFromCamToMidMarkerV().y < MinDistToEdge)
            {
                // Shortfall, rounded up, plus 2. Example: size 5 with the marker 4 units above
                // leaves margin 1; shortfall 3 - 1 = 2, plus 2 gives a 4-unit shift.
                Correction.y = MinDistToEdge - (myCam.orthographicSize - DistFromCamToMidMarkerV().y);
                Correction.y = Mathf.CeilToInt(Correction.y) + 2;
            }
            if (myCam.orthographicSize * ScreenXToY - DistFromCamToMidMarkerV().x < MinDistToEdge)
            {
                Correction.x = MinDistToEdge - (myCam.orthographicSize * ScreenXToY - DistFromCamToMidMarkerV().x);
                Correction.x = Mathf.CeilToInt(Correction.x) + 2;
            };

            // Each axis shifts toward the marker; an axis without shortfall has Correction 0 and
            // stays put.
            Int2 Signum = new Int2(1, 1);

            if (ActiveMidMarker().x < myCam.transform.position.x)
            {
                Signum.x = -1;
            };
            if (ActiveMidMarker().y < myCam.transform.position.y)
            {
                Signum.y = -1;
            };

            NewPos.x = myCam.transform.position.x + Signum.x * Correction.x;
            NewPos.y = myCam.transform.position.y + Signum.y * Correction.y;

            Vector3 StartPos = myCam.transform.position;
            Vector3 MidPos = myCam.transform.position;

            MechanicsScript.Inst._PositionMarker.HideMarkers();
            float LerpT = 0f;
            // 0.1 s per unit of shift, so the 4-unit example glides for 0.4 s.
            float MaxT = 0.1f * Correction.magnitude;

            float DeltaT = Time.deltaTime;


            allowPinch = false;

            for (float t = 0f; t < MaxT; t += DeltaT)
            {
                LerpT = t / MaxT;
                MidPos = Vector3.Lerp(StartPos, NewPos, LerpT);
                myCam.transform.position = MidPos;

                yield return null;
            }

            allowPinch = true;
            // The loop stops short of LerpT 1, so the final position is set exactly here.
            myCam.transform.position = NewPos;
        }
       
        MechanicsScript.Inst.GameState0.GameLockedDueToCameraMovement = false;

        // AutoZoomIn measures from the camera's final, post-glide position.
        AutoZoomIn();

        MechanicsScript.Inst.UpdateMarkers();
        MechanicsScript.Inst.GameState0.AdjustingCameraDone();
        
    }






    /// <summary>
    /// Only shrinks, never enlarges, the view to the smallest whole size that keeps every existing,
    /// living unit's head at least 5 units inside the frame, then recentres.
    /// </summary>
    public void AutoZoomIn()
    {
        Vector2 ExtremeDist = new Vector2(0f, 0f);                   
        Int2    UnitPos = new Int2(-100, -100);               
        int MinDist = 5;            
        
        float ScreenX = myCam.pixelWidth;
        float ScreenY = myCam.pixelHeight;
        float ScreenXToY = ScreenX / ScreenY;

        float NewSize = 0f;


        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[i].Units.Length; j++)
            {
                if (MechanicsScript.Inst.Participants0.Players[i].Units[j].Exists && MechanicsScript.Inst.Participants0.Players[i].Units[j].IsAlive)
                {
                    UnitPos = MechanicsScript.Inst.Participants0.Players[i].Units[j].HeadInt();
                    if(Mathf.Abs( UnitPos.x - myCam.transform.position.x) > ExtremeDist.x)
                    {
                        ExtremeDist.x = Mathf.Abs(UnitPos.x - myCam.transform.position.x);
                    }
                    if (Mathf.Abs(UnitPos.y - myCam.transform.position.y) > ExtremeDist.y)
                    {
                        ExtremeDist.y = Mathf.Abs(UnitPos.y - myCam.transform.position.y);
                    }
                   
                }
            }
        }

        // Needed half-height is the larger of the vertical reach and the horizontal reach divided
        // by aspect. Example: aspect 1.5 and reach (6, 2) give max(7, 9) = 9, so a size of 10
        // becomes 9; with no living unit the result is 5.
        NewSize = Mathf.Max(ExtremeDist.y + MinDist, ExtremeDist.x / ScreenXToY + MinDist);

        if (NewSize < myCam.orthographicSize)
        {
            myCam.orthographicSize = Mathf.CeilToInt(NewSize);            //No decimals
            // CenterOfExtremes works on marker points, head plus vector, not on the heads measured
            // above.
            myCam.transform.position = new Vector3(CenterOfExtremes().x, CenterOfExtremes().y, myCam.transform.position.z);  
        }
    }





    /// <summary>
    /// Eases toward the marker for 0.7 s when it is within 4 units of an edge; each frame lerps
    /// from the current position by t, so every step takes a growing fraction of the remaining
    /// distance. No lock flags are set.
    /// </summary>
    public IEnumerator AutoAdjustCameraToActive2()
    {
        int MinDistToEdge = 4;
        Vector3 NewPos = new Vector3(0f, 0f, 0f);

        float ScreenX = myCam.pixelWidth;
        float ScreenY = myCam.pixelHeight;
        float ScreenXToY = ScreenX / ScreenY;

        if (myCam.orthographicSize - DistFromCamToMidMarkerV().y < MinDistToEdge || myCam.orthographicSize * ScreenXToY - DistFromCamToMidMarkerV().x < MinDistToEdge)
        {
            NewPos = myCam.transform.position;

            NewPos.x = ActiveMidMarker().x;
            NewPos.y = ActiveMidMarker().y;

            Vector3 MidPos = new Vector3(0f, 0f, 0f);
            MidPos = myCam.transform.position;

            MechanicsScript.Inst._PositionMarker.HideMarkers();

            for (float t = 0f; t < 0.7f; t += Time.deltaTime)
            {
                MidPos = Vector3.Lerp(myCam.transform.position, NewPos, t);
                myCam.transform.position = MidPos;
                yield return null;
            }
        }
        MechanicsScript.Inst.UpdateMarkers();
    }



    /// <summary>
    /// Treats the view width as 1.5 times its height. If any padded unit distance exceeds 0.9 of
    /// the half-extent, it recentres on the extremes and resizes to fit, clamped to 6..21; if all
    /// are within 0.81, it does the same to shrink.
    /// </summary>
    void AdjustCamera()
    {
        Vector3 NewPos = new Vector3(0f, 0f, 0f);

        NewPos = myCam.transform.position;

        float TargetRatio = 1.5f;
        float MinSizeLimit = 6f;
        float CoefForMinSizeLimit = 0.9f;     //Relates with DistanceFromUnitToCamera()
        float MaxSizeLimit = 21f;

        if (MaxDistanceFromUnitToCamera().x > myCam.orthographicSize * CoefForMinSizeLimit * TargetRatio || MaxDistanceFromUnitToCamera().y > myCam.orthographicSize * CoefForMinSizeLimit)
        {
              NewPos.x = CenterOfExtremes().x;
              NewPos.y = CenterOfExtremes().y;
              myCam.transform.position = NewPos;
            
            // Position is set first, so these distances are re-measured from the new centre.
            // Example with distances (12, 5): size = max(6, 5 / 0.9 ≈ 5.6, 12 / 1.35 ≈ 8.9) ≈ 8.9.
            myCam.orthographicSize = Mathf.Min(MaxSizeLimit, Mathf.Max( new float[] {MinSizeLimit, MaxDistanceFromUnitToCamera().y / CoefForMinSizeLimit, MaxDistanceFromUnitToCamera().x / (TargetRatio * CoefForMinSizeLimit) }));           
        }

        // The extra 0.9 leaves a band between 0.81 and 0.9 of the half-extent where neither branch
        // fires, so the size does not flip back and forth each call.
        if(MaxDistanceFromUnitToCamera().x < 0.9f * myCam.orthographicSize * CoefForMinSizeLimit * TargetRatio)
        {
            if (MaxDistanceFromUnitToCamera().y < 0.9f * myCam.orthographicSize * CoefForMinSizeLimit)
            {
                NewPos.x = CenterOfExtremes().x;
                NewPos.y = CenterOfExtremes().y;
                myCam.transform.position = NewPos;

                myCam.orthographicSize = Mathf.Min(MaxSizeLimit, Mathf.Max(new float[] { MinSizeLimit, MaxDistanceFromUnitToCamera().y / CoefForMinSizeLimit, MaxDistanceFromUnitToCamera().x / (TargetRatio * CoefForMinSizeLimit) }));
            }
        }
    }

    /// <summary>
    /// Absolute per-axis distance from the camera to one unit's marker point, each increased by
    /// ConstMargin; both indices must be valid.
    /// </summary>
    Vector2 DistanceFromUnitToCamera(int PlayerIndex, int UnitIndex, int ConstMargin)
    {
        Vector2 DistFromCam = new Vector2(-1f, -1f);
       
        DistFromCam.x = MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex].PosVect.x + MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex].PosVect.Vx - myCam.transform.position.x;       
        DistFromCam.y = MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex].PosVect.y + MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex].PosVect.Vy - myCam.transform.position.y;

        DistFromCam.x = Mathf.Abs(DistFromCam.x) + ConstMargin;
        DistFromCam.y = Mathf.Abs(DistFromCam.y) + ConstMargin;

        return DistFromCam;
    }

    /// <summary>
    /// Mean of the marker points of existing, living units; Counter is a float, so the division is
    /// floating point.
    /// </summary>
    Vector2 CenterOfGravity()
    {
        Vector2 RetVect = new Vector2(0f, 0f);

        float Counter = 0f;

        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[0].Units.Length; j++)
            {
                if (MechanicsScript.Inst.Participants0.Players[i].Units[j].Exists && MechanicsScript.Inst.Participants0.Players[i].Units[j].IsAlive)
                {
                    RetVect.x = RetVect.x + MechanicsScript.Inst.Participants0.Players[i].Units[j].PosVect.x + MechanicsScript.Inst.Participants0.Players[i].Units[j].PosVect.Vx;
                    RetVect.y = RetVect.y + MechanicsScript.Inst.Participants0.Players[i].Units[j].PosVect.y + MechanicsScript.Inst.Participants0.Players[i].Units[j].PosVect.Vy;

                    Counter = Counter + 1;
                }
            }
        }

        RetVect.x = RetVect.x / Counter;
        RetVect.y = RetVect.y / Counter;

        return RetVect;
    }

    /// <summary>
    /// Midpoint of the bounding box of living units' marker points; the ±1111 starts are replaced
    /// by the first unit, and with no living unit it returns (0, 0).
    /// </summary>
    Vector2 CenterOfExtremes()
    {                                                                                    
        Vector2 RetVect = new Vector2(0f, 0f);                   
        Vector2 Leftmost = new Vector2(1111f, 1111f);                   
        Vector2 Rightmost = new Vector2(-1111f, -1111f);               

        float PlaceHolderX = 0f;                               
        float PlaceHolderY = 0f;                            

        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[i].Units.Length; j++)
            {
                if (MechanicsScript.Inst.Participants0.Players[i].Units[j].Exists && MechanicsScript.Inst.Participants0.Players[i].Units[j].IsAlive)
                {
                    PlaceHolderX = MechanicsScript.Inst.Participants0.Players[i].Units[j].PosVect.x + MechanicsScript.Inst.Participants0.Players[i].Units[j].PosVect.Vx;          
                    PlaceHolderY = MechanicsScript.Inst.Participants0.Players[i].Units[j].PosVect.y + MechanicsScript.Inst.Participants0.Players[i].Units[j].PosVect.Vy;          
                    if (PlaceHolderX < Leftmost.x)
                    {
                        Leftmost.x = PlaceHolderX;
                    }
                    if (PlaceHolderY < Leftmost.y)
                    {
                        Leftmost.y = PlaceHolderY;
                    }
                    if (PlaceHolderX > Rightmost.x)
                    {
                        Rightmost.x = PlaceHolderX;
                    }
                    if (PlaceHolderY > Rightmost.y)
                    {
                        Rightmost.y = PlaceHolderY;
                    }

                    // Recomputed after each unit, so the last pass reflects the whole box.
                    RetVect.x = (Rightmost.x + Leftmost.x) / 2f;
                    RetVect.y = (Rightmost.y + Leftmost.y) / 2f;
                }
            }
        }

        return RetVect;
    }

    /// <summary>
    /// Largest padded distance on each axis, taken separately, so x and y may come from different
    /// units; with no living unit it returns (-1, -1).
    /// </summary>
    Vector2 MaxDistanceFromUnitToCamera()
    {
     
        Vector2 MaxDist = new Vector2(-1f, -1f);    

        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[0].Units.Length; j++)
            {  
                if(MechanicsScript.Inst.Participants0.Players[i].Units[j].Exists && MechanicsScript.Inst.Participants0.Players[i].Units[j].IsAlive)
                {
                    if (DistanceFromUnitToCamera(i, j, ConstantMargin).x > MaxDist.x)
                    {
                        MaxDist.x = DistanceFromUnitToCamera(i, j, ConstantMargin).x;
                    }
                    if (DistanceFromUnitToCamera(i, j, ConstantMargin).y > MaxDist.y)
                    {
                        MaxDist.y = DistanceFromUnitToCamera(i, j, ConstantMargin).y;
                    }
                }
                
            }
        }

        return MaxDist;
    }



    /// <summary>
    /// Runs after every Update, so sizes and positions set during the frame are clamped here before
    /// rendering.
    /// </summary>
    void LateUpdate()
    {
        myCam.orthographicSize = Mathf.Clamp(myCam.orthographicSize, minZoom, maxZoom);

        float vertExtent = myCam.orthographicSize;
        // Half-width in world units, from the screen's aspect ratio.
        float horzExtent = vertExtent * Screen.width / Screen.height;

        // floats to narrow our bounds
        minX = horzExtent - (mapX - offsetX) / 2.0f;
        // Example: mapX 100, size 5 on a 16:9 screen gives horzExtent ≈ 8.9, so with offsetX 0 x
        // stays within about -41.1..41.1 and the view never shows past ±50.
        maxX = mapX / 2.0f - horzExtent;
        minY = vertExtent - (mapY - offsetY) / 2.0f;
        maxY = mapY / 2.0f - vertExtent;

        Vector3 v3 = transform.position;

        //With the help of the Clamp function we create the map's barriers
        for (int i = 0; i <= 0; i++)
        {
            v3.x = Mathf.Clamp(v3.x, minX, maxX);
            v3.y = Mathf.Clamp(v3.y, minY, maxY);

            transform.position = v3;
        }

    }



    
    /// <summary>
    /// Eases toward the given unit's head for 0.7 s like AutoAdjustCameraToActive2, without an edge
    /// test or lock flags; target must not be null.
    /// </summary>
    public IEnumerator AdjustToTarget(Unit target)
    {
        int MinDistToEdge = 4;
        Vector3 NewPos = new Vector3(0f, 0f, 0f);
    
        float ScreenX = myCam.pixelWidth;
        float ScreenY = myCam.pixelHeight;
        float ScreenXToY = ScreenX / ScreenY;

        NewPos = myCam.transform.position;

        NewPos.x = target.HeadInt().x;
        NewPos.y = target.HeadInt().y;

        Vector3 MidPos = new Vector3(0f, 0f, 0f);
        MidPos = myCam.transform.position;

        
        for (float t = 0f; t < 0.7f; t += Time.deltaTime)
        {
            MidPos = Vector3.Lerp(myCam.transform.position, NewPos, t);
            myCam.transform.position = MidPos;

            yield return null;
        }
        
    }






}   //~CamBehaviour
