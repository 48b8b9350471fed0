using UnityEngine;

//a helper module that lets us look up difficult functions easily.
//It encodes codified knowledge in an indexed way that is hopefully going to be helpful and simple. 
public static class Halp
{
    // index: encode
    // 0: DX = -1 Dy = 1
    // 1:  DX=0  Dy=1, 
    // 2:  DX=1, Dy=1
    // 3:  DX = -1, Dy =0
    // 4: DX = 0, Dy = 0  useless
    // 5: DX = 1 Dy = 0
    // 6: DX = -1 DY = -1
    // 7: DX = 0 DY = -1
    // 8: DX = 1, DY = -1

    public static Int2 PositionIndexToDXDY(int PositionIndex)
    {
        Int2 deltaPosition = new Int2(0, 0);

        switch (PositionIndex)
        {
            case 0:
                deltaPosition.x = -1;
                deltaPosition.y = 1;
                break;
            case 1:
                deltaPosition.x = 0;
                deltaPosition.y = 1;
                break;
            case 2:
                deltaPosition.x = 1;
                deltaPosition.y = 1;
                break;
            case 3:
                deltaPosition.x = -1;
                deltaPosition.y = 0;
                break;
            case 4:
                deltaPosition.x = 0;
                deltaPosition.y = 0;
                break;
            case 5:
                deltaPosition.x = 1;
                deltaPosition.y = 0;
                break;
            case 6:
                deltaPosition.x = -1;
                deltaPosition.y = -1;
                break;
            case 7:
                deltaPosition.x = 0;
                deltaPosition.y = -1;
                break;
            case 8:
                deltaPosition.x = 1;
                deltaPosition.y = -1;
                break;
        }
        return deltaPosition;
    }

    /// <summary>
    /// Returns the angle of v1 from +x in degrees, 0..360, for a z rotation. A zero vector divides
    /// by zero and gives NaN.
    /// </summary>
    public static float AngleForZRot( Vector2 v1)
    {
        // angle from the dot product: v1 . v2 = abs(v1) * abs(v2) * cos(theta)

        float Theta = 0;
        float CosTheta = 0;
        float AcosThta = 0;
        float OutputAngle = 0;
        Vector2 v2 = new Vector2(1, 0);

        CosTheta = Vector2.Dot(v1, v2);
        // Divides by the magnitude of v1 since v2 is a unit vector. For example, (0,2) gives
        // acos(0) = 90 degrees.
        AcosThta = Mathf.Acos(CosTheta / (v1.magnitude * v2.magnitude));

        OutputAngle = AcosThta * 180f / Mathf.PI;

        // Acos only covers 0..180, so vectors pointing down are mirrored. For example, (0,-1)
        // gives 360-90 = 270.
        if (v1.y < 0)
        {
            OutputAngle = 360f - OutputAngle;
        }

        Theta = OutputAngle;


        return Theta;

    }
}
