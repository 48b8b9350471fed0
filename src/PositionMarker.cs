/*
 * Shows the nine move-option markers around a unit, a pulsing activity marker, and a magnifier
 * that stands in for the markers when the camera is zoomed out. CreateMarkers builds the marker
 * pool once; ShowMarkers(Unit) asks MechanicsScript for the available positions and runs a
 * two-pass coroutine that draws the markers, shows lines, waits, then draws them again with their
 * final colors and pulse tweens. HideMarkers bumps hideCount, which cancels a pending second pass,
 * and sets markersHidden, which ShowButtonsHideMagnifier honours. Update calls AdjustButtons
 * whenever the camera moves or zooms, switching between markers and magnifier at an orthographic
 * size of 6.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PositionMarker : MonoBehaviour
{
    public GameObject magnifier;
    /// <summary>
    /// Created by CreateActivityMarker; ShowActivityMarker and HideActivityMarker need it to exist
    /// first.
    /// </summary>
    private GameObject ActivityMarker;
    public GameObject LineOwner;
    /// <summary>
    /// Set in Start from LineOwner; ShowMarkers and HideMarkers use it, so they must not run before
    /// Start.
    /// </summary>
    private LineOwnerScript _LineOwnerscript;
    public InputButton markerTemplate;

    public Sprite normalSprite;
    public Sprite harmsWaySprite;
    public Sprite opportunitySprite;
    public Sprite angleSprite;
    public Sprite speedSprite;
    public Sprite collisionSprite;
    public Sprite conditionalColisionSprite;
    private SpriteRenderer AMRend = new SpriteRenderer();
    /// <summary>
    /// Filled with nine markers by CreateMarkers; ShowMarkers indexes it by position index, so
    /// _Positions may hold at most nine entries.
    /// </summary>
    public List<InputButton> positionMarkers = new List<InputButton>();
    /// <summary>
    /// Last camera state seen by Update, so AdjustButtons runs only when position or zoom changes.
    /// </summary>
    private Vector3 LastCamPos = new Vector3(0f, 0f, 0f);
    private float LastCamSize = 1f;
    /// <summary>Counts HideMarkers calls, so a ShowMarkers pass knows it was hidden or replaced meanwhile.</summary>
    private int hideCount;
    /// <summary>
    /// True after HideMarkers and false once a ShowMarkers pass draws; it starts true, so no
    /// markers reappear before the first draw.
    /// </summary>
    private bool markersHidden = true;



    public void CreateActivityMarker(int x, int y)
    {

        // Spawns the marker at (x, y, 0) and caches its SpriteRenderer for the pulse loop.
        ActivityMarker = (GameObject)(Instantiate(Resources.Load("Prefabs/Markers/ActivityMarker"), new Vector3(x, y), new Quaternion()));
        AMRend = ActivityMarker.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Runs until stopped: alpha follows cos(4t) clamped to [0.6, 1], so it pulses with a period of
    /// about 1.57 s and rests at 0.6 whenever the cosine is lower, e.g. a cosine of -0.5 gives 0.6.
    /// The RGB is read once at the start and kept.
    /// </summary>
    public IEnumerator ShowActivityMarker(int x, int y)
    {
        AMRend.enabled = true;
        ActivityMarker.transform.position = new Vector3(x, y);
        Color Col = new Color();
        Col = AMRend.color;
        while (true)
        {
            Col.a = Mathf.Clamp(Mathf.Cos(Time.timeSinceLevelLoad * 4f), 0.6f, 1f);
            if (AMRend != null)
            {
                AMRend.color = Col;
            }
            yield return null;
        }
    }

    public void HideActivityMarker()
    {
        StopCoroutine("ShowActivityMarker");
        AMRend.enabled = false;
    }

    /// <summary>
    /// Builds the pool of nine markers, each parked at local (-1000, -1000, -1000) under mainHolder
    /// until ShowMarkers moves it, with myIndex matching its list position. Calling it twice adds
    /// nine more, while HideMarkers and HideMarkersAnimated only touch the first nine.
    /// </summary>
    public void CreateMarkers()
    {

        for (int i = 0; i < 9; i++)
        {
            InputButton ib = Instantiate(markerTemplate);
            positionMarkers.Add(ib);
            ib.transform.parent = MechanicsScript.Inst.mainHolder.transform;
            ib.transform.localPosition = new Vector3(-1000f, -1000f, -1000f);
            ib.transform.localScale = new Vector3(3f, 3f, 3f);
            ib.spriteRenderer.transform.localScale = new Vector3(0.23f, 0.23f, 0.23f);
            ib.myIndex = i;
        }
    }

    /// <summary>
    /// The cast to object forces a reference comparison with currentUnit, bypassing any overloaded
    /// equality; when u is not the current unit its markers are drawn but their colliders stay off.
    /// </summary>
    public void ShowMarkers(Unit u)
    {
        StartCoroutine(ShowMarkers(MechanicsScript.Inst.ShowAvailablePositions(u, MechanicsScript.Inst.Participants0), u, (object)MechanicsScript.currentUnit == (object)u));
    }

    /// <summary>
    /// Hides everything, then for a human-owned unit draws the markers twice: once right away, then
    /// again after the lines finish and 0.4 s pass. Each marker's sprite and collider come from the
    /// tile's lock reason and its b flag; colliders are enabled only when forCurrentUnit is true.
    /// _Positions needs at least five entries, since entry 4 anchors the lines, and at most nine.
    /// </summary>
    public IEnumerator ShowMarkers(PosBool[] _Positions, Unit u, bool forCurrentUnit = true)
    {

        // Clears running tweens first so none keeps recoloring a marker that is about to be
        // reused.
        for (int i = 0; i < _Positions.Length; i++)
        {
            positionMarkers[i].CleanTween();
            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
        }
        // HideMarkers increments hideCount; the value saved right after is what the second pass
        // compares against.
        HideMarkers();
        int shownAfterHide = hideCount;
        // Units not owned by a human get no markers; they stay hidden after the HideMarkers call
        // above.
        if (!u.owner.IsHuman)
        {
            yield break;
        }
        Vector2 v = new Vector2(u.PosVect.Vx, u.PosVect.Vy);

        for (int i = 0; i < _Positions.Length; i++)
        {
            positionMarkers[i].CleanTween();
            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
        }

        for (int i = 0; i < _Positions.Length; i++)
        {
            positionMarkers[i].gameObject.SetActive(true);
            positionMarkers[i].transform.position = new Vector3(_Positions[i].x, _Positions[i].y, -10f);
            // The tile under the unit's own head gets no marker: it is deactivated and cannot be
            // clicked.
            if (_Positions[i].x == u.HeadInt().x && _Positions[i].y == u.HeadInt().y)
            {
                positionMarkers[i].gameObject.SetActive(false);
                positionMarkers[i].spriteRenderer.enabled = false;
                positionMarkers[i].myCollider.enabled = false;
            }
            else
            {
                positionMarkers[i].spriteRenderer.enabled = true;
                // v is the unit's velocity plus this index's offset, used only to turn the marker
                // sprite toward the move.
                v.x = u.PosVect.Vx + Halp.PositionIndexToDXDY(i).x;
                v.y = u.PosVect.Vy + Halp.PositionIndexToDXDY(i).y;
                // Keeps the direction from being the zero vector, e.g. a velocity of (1, 0) with
                // an offset of (-1, 0) gives (0, 0), replaced by (0.1, 0).
                if (v.magnitude == 0)
                {
                    v.x = 0.1f;
                }
                // In this first pass markers are drawn at alpha 0.2 unless a case below sets a
                // color, such as a blocked NONE tile at 0.4 and CONDITIONAL at 1.
                positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.2f);
                positionMarkers[i].spriteRenderer.transform.eulerAngles = new Vector3(0f, 0f, Halp.AngleForZRot(v) - 90f);

                switch (_Positions[i].reason)
                {
                    case TileLockEnum.NONE:
                        if (!_Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
                            positionMarkers[i].myCollider.enabled = false;
                        }
                        else
                        {
                            positionMarkers[i].spriteRenderer.sprite = normalSprite;
                            // The yoyo tween loops forever from the current color to white and
                            // back over 0.5 s, so in this pass alpha pulses between 0.2 and 1.
                            positionMarkers[i].currentTween = positionMarkers[i].spriteRenderer.DOColor(Color.white, 0.5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
                            positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        }
                        break;
                    case TileLockEnum.ENEMY_UNIT:
                        // For a berserker an allowed enemy-held tile shows the opportunity sprite;
                        // for other classes it shows the conditional-collision sprite.
                        if (u.unitClass == UnitClassEnum.BERSERKER && _Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = opportunitySprite;
                            positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        }
                        else if (_Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
                            positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        }
                        else
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].myCollider.enabled = false;
                        }
                        break;
                    case TileLockEnum.FRIENDLY_UNIT:

                        // Friendly-held tiles get the collision sprite and no collider whatever b
                        // is.
                        if (_Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].myCollider.enabled = false;
                        }
                        else
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].myCollider.enabled = false;
                        }
                        break;
                    // ANGLE and SPEED tiles are never clickable.
                    case TileLockEnum.ANGLE:
                        positionMarkers[i].spriteRenderer.sprite = angleSprite;
                        positionMarkers[i].myCollider.enabled = false;
                        break;
                    case TileLockEnum.SPEED:
                        positionMarkers[i].spriteRenderer.sprite = speedSprite;
                        positionMarkers[i].myCollider.enabled = false;
                        break;
                    case TileLockEnum.TERRAIN:
                        if (_Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
                            positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        }
                        else
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].myCollider.enabled = false;
                        }

                        break;
                    case TileLockEnum.CONDITIONAL:
                        positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
                        positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                        positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        break;

                }

                // Only free, allowed tiles get the combat checks: when
                // Targeting.EnemyInRangeOfFire is true for the move, the opportunity sprite wins
                // over the harm's-way check. Either way the collider stays enabled for the current
                // unit, and any pulse tween started above keeps running.
                if (_Positions[i].b && _Positions[i].reason == TileLockEnum.NONE)
                {
                    // The PosVect starts at the head with the delta to the tile as velocity, e.g.
                    // head (4, 5) and tile (5, 7) give (4, 5, 1, 2).
                    PosVect pv = new PosVect(u.HeadInt().x, u.HeadInt().y, _Positions[i].x - u.HeadInt().x, _Positions[i].y - u.HeadInt().y);
                    if (Targeting.EnemyInRangeOfFire(u, pv))
                    {
                        positionMarkers[i].spriteRenderer.sprite = opportunitySprite;
                        positionMarkers[i].myCollider.enabled = forCurrentUnit;

                    }

                    else if (Targeting.SomethingWillKillMe(u, pv))
                    {
                        positionMarkers[i].spriteRenderer.sprite = harmsWaySprite;
                        positionMarkers[i].myCollider.enabled = forCurrentUnit;

                    }
                }
            }
        }
        // Marked as shown before AdjustButtons, so a zoomed-in camera keeps the markers visible
        // and a zoomed-out one swaps them for the magnifier.
        markersHidden = false;
        AdjustButtons();
        // Waits for the line coroutine to finish; its points are the unit's PosVect position, its
        // head and position entry 4.
        yield return StartCoroutine(_LineOwnerscript.ShowLines(new Vector3(u.PosVect.x, u.PosVect.y, 0f), u.HeadV3, new Vector3(_Positions[4].x, _Positions[4].y, 0f)));
        yield return new WaitForSeconds(0.4f);
        // A later HideMarkers, from a move chosen or markers shown anew, makes this pass stale.
        if (hideCount != shownAfterHide)
        {
            yield break;
        }

        // Second pass: redraws from alpha 0.4 with each case setting its final color, so a pulsing
        // normal or berserker-opportunity marker now goes between 0.4 and 1.
        v = new Vector2(u.PosVect.Vx, u.PosVect.Vy);
        for (int i = 0; i < _Positions.Length; i++)
        {
            positionMarkers[i].CleanTween();
            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
        }
        for (int i = 0; i < _Positions.Length; i++)
        {
            positionMarkers[i].gameObject.SetActive(true);
            positionMarkers[i].transform.position = new Vector3(_Positions[i].x, _Positions[i].y, -10f);
            if (_Positions[i].x == u.HeadInt().x && _Positions[i].y == u.HeadInt().y)
            {
                positionMarkers[i].gameObject.SetActive(false);
                positionMarkers[i].spriteRenderer.enabled = false;
                positionMarkers[i].myCollider.enabled = false;
            }
            else
            {
                positionMarkers[i].spriteRenderer.enabled = true;
                v.x = u.PosVect.Vx + Halp.PositionIndexToDXDY(i).x;
                v.y = u.PosVect.Vy + Halp.PositionIndexToDXDY(i).y;
                if (v.magnitude == 0)
                {
                    v.x = 0.1f;
                }
                positionMarkers[i].spriteRenderer.transform.eulerAngles = new Vector3(0f, 0f, Halp.AngleForZRot(v) - 90f);


                switch (_Positions[i].reason)
                {
                    case TileLockEnum.NONE:
                        if (!_Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
                            positionMarkers[i].myCollider.enabled = false;
                        }
                        else
                        {
                            positionMarkers[i].spriteRenderer.sprite = normalSprite;
                            positionMarkers[i].currentTween = positionMarkers[i].spriteRenderer.DOColor(Color.white, 0.5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
                            positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        }
                        break;
                    case TileLockEnum.ENEMY_UNIT:
                        if (u.unitClass == UnitClassEnum.BERSERKER && _Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = opportunitySprite;
                            positionMarkers[i].currentTween = positionMarkers[i].spriteRenderer.DOColor(Color.white, 0.5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
                            positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        }
                        else if (_Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                            positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        }
                        else
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
                            positionMarkers[i].myCollider.enabled = false;
                        }
                        break;
                    case TileLockEnum.FRIENDLY_UNIT:

                        if (_Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
                            positionMarkers[i].myCollider.enabled = false;
                        }
                        else
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
                            positionMarkers[i].myCollider.enabled = false;
                        }
                        break;
                    case TileLockEnum.ANGLE:
                        positionMarkers[i].spriteRenderer.sprite = angleSprite;
                        positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
                        positionMarkers[i].myCollider.enabled = false;
                        break;
                    case TileLockEnum.SPEED:
                        positionMarkers[i].spriteRenderer.sprite = speedSprite;
                        positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
                        positionMarkers[i].myCollider.enabled = false;
                        break;
                    case TileLockEnum.TERRAIN:
                        if (_Positions[i].b)
                        {
                            positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                            positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        }
                        else
                        {
                            positionMarkers[i].spriteRenderer.sprite = collisionSprite;
                            positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 0.4f);
                            positionMarkers[i].myCollider.enabled = false;
                        }

                        break;
                    case TileLockEnum.CONDITIONAL:
                        positionMarkers[i].spriteRenderer.sprite = conditionalColisionSprite;
                        positionMarkers[i].spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
                        positionMarkers[i].myCollider.enabled = forCurrentUnit;
                        break;

                }

                // The combat checks run again here, so their result reflects the game state after
                // the wait.
                if (_Positions[i].b && _Positions[i].reason == TileLockEnum.NONE)
                {
                    PosVect pv = new PosVect(u.HeadInt().x, u.HeadInt().y, _Positions[i].x - u.HeadInt().x, _Positions[i].y - u.HeadInt().y);
                    if (Targeting.EnemyInRangeOfFire(u, pv))
                    {
                        positionMarkers[i].spriteRenderer.sprite = opportunitySprite;
                        positionMarkers[i].myCollider.enabled = forCurrentUnit;

                    }

                    else if (Targeting.SomethingWillKillMe(u, pv))
                    {
                        positionMarkers[i].spriteRenderer.sprite = harmsWaySprite;
                        positionMarkers[i].myCollider.enabled = forCurrentUnit;

                    }
                }
            }
        }

        markersHidden = false;
        AdjustButtons();
    }
    /// <summary>
    /// Fades all nine markers to transparent over 0.3 s and turns off their colliders, leaving them
    /// active, and deactivates every targeting cone. It changes neither hideCount nor
    /// markersHidden, so a pending second ShowMarkers pass still redraws the markers.
    /// </summary>
    public void HideMarkersAnimated()
    {
        for (int i = 0; i < 9; i++)
        {

            positionMarkers[i].CleanTween();
            positionMarkers[i].gameObject.SetActive(true);
            // SetAutoKill(true) lets DOTween discard the single fade once it completes.
            positionMarkers[i].currentTween = positionMarkers[i].spriteRenderer.DOFade(0f, 0.3f).SetLoops(1, LoopType.Restart).SetAutoKill(true);
            positionMarkers[i].myCollider.enabled = false;

        }
        for (int i = 0; i < MechanicsScript.Inst.targetingCones.Count; i++)
        {
            MechanicsScript.Inst.targetingCones[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Deactivates the first nine markers and the lines; the hideCount bump makes any ShowMarkers
    /// pass still waiting skip its second draw.
    /// </summary>
    public void HideMarkers()
    {

        for (int i = 0; i < 9; i++)
        {
            positionMarkers[i].gameObject.SetActive(false);
        }
        hideCount++;
        markersHidden = true;

        _LineOwnerscript.HideAllLines();
    }
    /// <summary>
    /// Deactivates every marker in the list without touching markersHidden, so
    /// ShowButtonsHideMagnifier can bring them back as they were.
    /// </summary>
    public void HideButtonsShowMagnifier()
    {
        for (int i = 0; i < positionMarkers.Count; i++)
        {
            positionMarkers[i].gameObject.SetActive(false);
        }
        magnifier.SetActive(true);
    }

    public void ShowButtonsHideMagnifier()
    {
        // Markers hidden by HideMarkers stay hidden until ShowMarkers draws them again.
        for (int i = 0; i < positionMarkers.Count; i++)
        {
            positionMarkers[i].gameObject.SetActive(!markersHidden);
        }
        magnifier.SetActive(false);
    }

    /// <summary>
    /// The threshold is an orthographic size of 6: above it the magnifier replaces the markers and
    /// sits on marker 4; at 6 or below the markers return and the magnifier is hidden.
    /// </summary>
    public void AdjustButtons()
    {
        if (Camera.main.orthographicSize > 6f)

        {
            HideButtonsShowMagnifier();
            CenterMagnifierButtonToMarkers();

        }
        else
        {
            ShowButtonsHideMagnifier();
        }

    }
    /// <summary>
    /// Needs at least five markers in the pool.
    /// </summary>
    public void CenterMagnifierButtonToMarkers()
    {
        magnifier.transform.position = positionMarkers[4].transform.position;
    }

    /// <summary>
    /// Caches the line script that ShowMarkers and HideMarkers depend on.
    /// </summary>
    void Start()
    {
        _LineOwnerscript = LineOwner.GetComponent<LineOwnerScript>();
    }

    /// <summary>
    /// AdjustButtons runs only on a camera move or zoom, while the magnifier is recentered every
    /// frame so it follows marker 4 as ShowMarkers repositions it. LastCamSize starts at 1 and
    /// LastCamPos at the origin, so the first frame adjusts unless the camera already matches both.
    /// </summary>
    void Update()
    {
        if (Camera.main.transform.position != LastCamPos || Camera.main.orthographicSize != LastCamSize)
        {
            LastCamPos = Camera.main.transform.position;
            LastCamSize = Camera.main.orthographicSize;
            AdjustButtons();
        }
        CenterMagnifierButtonToMarkers();

    }
}
