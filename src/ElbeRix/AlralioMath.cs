/*
 * Static vector helpers: setting or clearing z, shared comparison thresholds, and angle–direction
 * conversion.
 */
using UnityEngine;

public class AlralioMath : MonoBehaviour
{
    public static Vector2 faraway2D = new Vector2(999999, 999999);

    public const float angleDiffThresHold = 0.001f;
    public const float floatDiffThresHold = 0.0001f;

    // set z of vector3
    public static Vector3 Z(Vector3 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    // set z of vector3
    public static Vector3 Z(Vector2 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    // set z to 0 of vector3
    public static Vector3 Z0(Vector3 v)
    {
        return new Vector3(v.x, v.y, 0);
    }

    /// <summary>
    /// Here angle 0 points along +x and counterclockwise is positive, so an angle here equals the
    /// AlralioDir2D angle plus 90.
    /// </summary>
    public static Vector3 AngleToDir(float angle)
    {
        return new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
    }

    public static float DirToAngle(Vector3 dir)
    {
        return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
    }
}
