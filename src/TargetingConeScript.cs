/*
 * Places a cone sprite under a unit's display to show a weapon's firing arc: the arc width picks
 * the sprite and the weapon's direction angle turns it. UpdateCone reads the first weapon of the
 * unit MechanicsScript marks active. AttachToUnit takes a given unit and weapon index. Deattach
 * moves the cone back under the shared holder object.
 */
using UnityEngine;

public class TargetingConeScript : MonoBehaviour
{
    public Sprite[] ConeSprites = new Sprite[2];

    public SpriteRenderer Rend;

    private float GunArcAngle;

    private float GunDirectionAngle;

    private int ActivePlayer;

    private int ActiveUnit;

    private float ZPos;

    private UnitDisplay ActiveUnitObj;

    public void UpdateCone()
    {
        ActivePlayer = MechanicsScript.Inst.ActivePlayerNumber;
        ActiveUnit = MechanicsScript.Inst.ActiveUnitNumber;
        GunArcAngle = MechanicsScript.Inst.Participants0.Players[ActivePlayer].Units[ActiveUnit].Weapons[0].Angle;
        GunDirectionAngle = MechanicsScript.Inst.Participants0.Players[ActivePlayer].Units[ActiveUnit].Weapons[0].DirectionAngle;

        Debug.Log(GunDirectionAngle);


        // Only arcs inside these two narrow windows change the sprite; any other arc keeps
        // whatever sprite was set before.
        if (GunArcAngle > 18.4f && GunArcAngle < 18.6f)
            Rend.sprite = ConeSprites[0];
        if (GunArcAngle > 26.5f && GunArcAngle < 26.7f)
            Rend.sprite = ConeSprites[1];

        // The display comes from the sprite manager's grid, indexed by player and unit; with no
        // display the cone keeps its old parent and rotation.
        ActiveUnitObj = MechanicsScript.Inst._PlanesSpriteManager.UnitsToManage[ActivePlayer, ActiveUnit];

        if (ActiveUnitObj != null)
        {
            transform.parent = ActiveUnitObj.transform;
            transform.localPosition = Vector3.zero;

            transform.localRotation = Quaternion.Euler(90, -90, -90 - GunDirectionAngle);
        }
    }

    private void Start()
    {
        ZPos = transform.position.z;
    }

    public void AttachToUnit(Unit u, int weaponIndex)
    {
        // Berserker units and unavailable weapons get no cone; it is detached instead.
        if(u.unitClass == UnitClassEnum.BERSERKER)
        {
            Deattach();
            return;
        }
        if (!u.Weapons[weaponIndex].Available)
        {
            Deattach();
            return;
        }

        transform.parent = u.display.transform;
        transform.localPosition = Vector3.zero;
        
        GunArcAngle = u.Weapons[weaponIndex].Angle;
        GunDirectionAngle = u.Weapons[weaponIndex].DirectionAngle;


        if (GunArcAngle > 18.4f && GunArcAngle < 18.6f)
            Rend.sprite = ConeSprites[0];
        if (GunArcAngle > 26.5f && GunArcAngle < 26.7f)
            Rend.sprite = ConeSprites[1];

        transform.parent = u.display.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(90, -90, -90 - GunDirectionAngle);
    }

    public void Deattach()
    {
        // Only the parent and position are reset; the sprite and rotation stay as last set.
        transform.parent = MechanicsScript.Inst.stuffHolder.transform;
        transform.localPosition = Vector3.zero;
    }
}
