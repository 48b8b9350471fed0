using UnityEngine;

public class GunParticleOwnerScript : MonoBehaviour
{

    public ParticleSystem PS;

    float Angle;

    public void Fire(Vector2 Target, float WeaponDir)
    {

        // Vector3.left is the up hint passed to LookAt; the aim depends on it.
        base.transform.LookAt(new Vector3(Target.x, Target.y, 0f), Vector3.left);                  //Strange, that "left" is sooo important.... But anyhow - IT WORKS


        Vector3 TrParent = base.transform.parent.transform.position;
        float TargDistance = Vector2.Distance((Vector2)TrParent, Target);                                // THIS IS FROM    https://answers.unity.com/questions/743415/how-i-can-get-distance-between-vector2-and-transfo.html
                                                                                                        // Do more than that - basically MAGNIFY difference between close and far targets
        PS.startLifetime = 0.127f * TargDistance - 0.05f;                                              //alternatively   startLifetime   is in MainModulewhich is struct with all the things that we see in Inspector, and can be changed during playback
        PS.Play();

        AudioManager.Me.Play(AudioClipEnum.SHOOT);

    }
}
