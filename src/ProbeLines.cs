/*
 * Casts 2D rays along the segment between two integer points and classifies what they hit.
 * Blockers are recognised either by layer (8 for units, 9 for terrain) or by a collider name
 * starting with 'T'. The variants differ in what counts as blocking and what they return: a name,
 * a flag, a lock kind, the raw hits, or a hit point. Distances are always the segment length.
 * Example: from (0,0) to (3,4), the direction is (3,4) and the distance is 5, so colliders beyond
 * the end point are never reported.
 */
using UnityEngine;
using System.Linq;

//ProbeLines probes the map for collisions along lines.
public static class ProbeLines
{
    /// <summary>
    /// These are compared with the hit object's layer, so they must match the project's layer
    /// setup.
    /// </summary>
    const int UnitsLayer = 8;
    const int TerrainLayer = 9;

    //string version
    static string CheckLineCollision(Int2 _From, Int2 _To)
    {
        string output = "-1";

        RaycastHit2D hit = Physics2D.Raycast(new Vector2((float)_From.x, (float)_From.y), new Vector2((float)(_To.x - _From.x), (float)(_To.y - _From.y)), Vector2.Distance(new Vector2((float)_From.x, (float)_From.y), new Vector2((float)_To.x, (float)_To.y)));

        if (hit)
        {
           output = hit.collider.name;
        } 

        return output;
    }

    /// <summary>
    /// Returns true at the first terrain hit in array order. Unless ignoreUnits is set, it also
    /// returns true at the first unit whose UnitDisplay belongs to a unit other than u, and isUnit
    /// then reports which kind stopped it. Unit hits without a UnitDisplay are passed over.
    /// </summary>
    public static bool CheckTerrainCollisions(Int2 _From, Int2 _To, Unit u, bool ignoreUnits, out bool isUnit)
    {
        float dist = Vector2.Distance(new Vector2((float)_From.x, (float)_From.y), new Vector2((float)_To.x, (float)_To.y));
        Vector2 dir = new Vector2((float)(_To.x - _From.x), (float)(_To.y - _From.y));
        RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2((float)_From.x, (float)_From.y), dir, dist);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.layer == TerrainLayer)
            {
                isUnit = false;
                return true;
            }
            else if (!ignoreUnits && hits[i].collider.gameObject.layer == UnitsLayer)
            {
                UnitDisplay unit = hits[i].collider.gameObject.transform.GetComponent<UnitDisplay>();
                if (unit != null && unit.unitData != u)
                {
                    isUnit = true;
                    return true;
                }
            }

        }
        isUnit = false;
        return false;
    }

    /// <summary>
    /// Hits are sorted by distance so the nearest blocker decides. Terrain gives TERRAIN, a unit
    /// with a display gives FRIENDLY_UNIT when its owner equals u's and ENEMY_UNIT otherwise, and
    /// no such hit gives NONE.
    /// </summary>
    public static TileLockEnum CheckTerrainCollision(Int2 _From, Int2 _To, Unit u, bool firstColor = false)
    {
        float dist = Vector2.Distance(new Vector2((float)_From.x, (float)_From.y), new Vector2((float)_To.x, (float)_To.y));
        Vector2 dir = new Vector2((float)(_To.x - _From.x), (float)(_To.y - _From.y));
        // Drawn for 2 seconds, yellow when firstColor is set and cyan otherwise. It shows only in
        // the editor's scene view.
        Debug.DrawLine(new Vector3((float)_From.x, (float)_From.y), new Vector3((float)_To.x, (float)_To.y), firstColor ? Color.yellow : Color.cyan,2);
        RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2((float)_From.x, (float)_From.y), dir,dist).OrderBy(a => a.distance).ToArray();
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.layer == TerrainLayer)
            {
                return TileLockEnum.TERRAIN;
            }
            else if (hits[i].collider.gameObject.layer == UnitsLayer)
            {
                UnitDisplay display = hits[i].collider.gameObject.transform.GetComponent<UnitDisplay>();
                if (display != null)
                {
                    if (display.unitData.owner == u.owner)
                    {
                        return TileLockEnum.FRIENDLY_UNIT;
                    }
                    else
                    {
                        return TileLockEnum.ENEMY_UNIT;
                    }
                }
            }
        }

        return TileLockEnum.NONE;
    }

    public static RaycastHit2D[] ObjectsInRange(Int2 _From, Int2 _To, Unit u)
    {
        // u's own collider is turned off during the cast so it never appears in the results, then
        // turned back on. u.display and its collider must be set.
        u.display.myCollider.enabled = false;
        float dist = Vector2.Distance(new Vector2((float)_From.x, (float)_From.y), new Vector2((float)_To.x, (float)_To.y));
        Vector2 dir = new Vector2((float)(_To.x - _From.x), (float)(_To.y - _From.y));
        RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2((float)_From.x, (float)_From.y), dir,dist);
        u.display.myCollider.enabled = true;
        return hits;
    }

    /// <summary>
    /// Terrain is detected here by the first character of the collider name, not by layer. The loop
    /// keeps scanning, but any match makes the result true.
    /// </summary>
    public static bool CheckIfLineCollision(Int2 _From, Int2 _To)
    {
        bool output = false;
        RaycastHit2D[] allCollisions = CheckAllLineCollisions(_From, _To);

        string terrainChar = "T";
        
        for (int i = 0; i < allCollisions.Length; i++)
        {
            if (allCollisions[i].collider.name[0] == terrainChar[0])
            {
                output = true;
            }
        }
        return output;
    }

    /// <summary>
    /// Terrain always blocks. A unit blocks only when it is neither the shooter nor the target, so
    /// the two ends of a shot never count against it.
    /// </summary>
    public static bool CheckIfAnythingInLineOfFire(Int2 _From, Int2 _To, Unit shooter, Unit target)
    {
        bool output = false;
        RaycastHit2D[] allCollisions = CheckAllLineCollisions(_From, _To);

        for (int i = 0; i < allCollisions.Length; i++)
        {
            if (allCollisions[i].collider.gameObject.layer == TerrainLayer)
            {
                return true;
            }
            else if (allCollisions[i].collider.gameObject.layer == UnitsLayer)
            {
                UnitDisplay unit = allCollisions[i].collider.gameObject.GetComponent<UnitDisplay>();
                if (unit != null && unit.unitData != shooter && unit.unitData != target)
                {
                    return true;
                }
            }
        }
        return output;
    }

    /// <summary>
    /// The direction is left unnormalized, and the distance limits the cast to the segment itself.
    /// </summary>
    static RaycastHit2D[] CheckAllLineCollisions(Int2 _From, Int2 _To)
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2((float)_From.x, (float)_From.y), new Vector2((float)(_To.x - _From.x), (float)(_To.y - _From.y)), Vector2.Distance(new Vector2((float)_From.x, (float)_From.y), new Vector2((float)_To.x, (float)_To.y)));

        return hits;
    }

    /// <summary>
    /// Returns the contact point of the first hit in array order whose name starts with 'T'. When
    /// none is found it returns (-1000,-1000), which callers compare against.
    /// </summary>
    public static Vector2 CheckTerrainCollision(Int2 _From, Int2 _To)
    {
        Vector2 output = new Vector2(-1000f, -1000f);

        RaycastHit2D[] hits = CheckAllLineCollisions(_From, _To);


        string terrainChar = "T";


        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.name[0] == terrainChar[0])
            {
                output = hits[i].point;
                return output;
            }
        }


        return output;
    }


}
