/*
 * Converts between 2D directions and Z rotation angles in degrees, measures angles between
 * directions, rotates vectors, and turns an angle or a transform toward a target. Angle 0 points
 * along +y and positive angles turn counterclockwise, which matches the Z rotation of an up-facing
 * sprite. DirToAngle returns values in (-180, 180]. The RotateToDir methods step by rotateSpeed
 * times Time.deltaTime degrees, so they are called once per frame until they return true.
 */
using UnityEngine;

public class AlralioDir2D
{
    /// <summary>
    /// Example: 90 gives (-1, 0), pointing left; the Vector3 built here is narrowed to Vector2 on
    /// return.
    /// </summary>
    public static Vector2 AngleToDir(float angle)
    {
        return new Vector3((-Mathf.Sin(angle * Mathf.Deg2Rad)), Mathf.Cos(angle * Mathf.Deg2Rad), 0);
    }

    public static float DirToAngle(Vector3 dir)
    {
        // Atan2(x, y) measures from +y rather than +x, and negating it makes counterclockwise
        // positive, so (1, 0) gives -90.
        return -Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;
    }

    public static bool IsSameDir(Vector3 dir1, Vector3 dir2)
    {
        // The vectors are copies, so zeroing z only drops depth from the comparison and leaves the
        // caller's values alone.
        dir1.z = dir2.z = 0;
        if (Vector3.Angle(dir1, dir2) < AlralioMath.angleDiffThresHold)
        {
            return true;
        }
        return false;
    }

    public static bool IsAlmostSameDir(Vector3 dir1, Vector3 dir2)
    {
        // 判断方向相同，但是精度降低
        dir1.z = dir2.z = 0;
        if (Mathf.Abs(Vector3.Angle(dir1, dir2)) < 5)
        {
            return true;
        }
        return false;
    }

    public static bool IsSameDir(Vector3 dir, float a)
    {
        float dirA = DirToAngle(dir);
        // The difference is not wrapped, so a must be in the same (-180, 180] range that
        // DirToAngle returns.
        if (Mathf.Abs(a - dirA) < AlralioMath.angleDiffThresHold)
        {
            return true;
        }
        return false;
    }

    // apply for dir,a which both are 360-range
    // if not, use angle()
    // this func only return unsigned angle
    [System.ObsoleteAttribute("Use Angle instead")]
    public static float CalAngle(Vector3 dir, float a)
    {
        float selfA = DirToAngle(dir);
        return Mathf.Abs(Mathf.DeltaAngle(selfA, a));
    }


	public static float Angle(Vector3 dir, float a)
	{
		float selfA = DirToAngle(dir);
		// DeltaAngle wraps the difference, so the result is the unsigned shortest turn in [0,
		// 180]. An up direction and a = 350 give 10.
		return Mathf.Abs(Mathf.DeltaAngle(selfA, a));
	}

    // this func only return unsigned angle
    [System.ObsoleteAttribute("Use Vecotr2/3.Angle instead")]
    public static float CalAngle(Vector3 dir1, Vector3 dir2)
    {
        dir1.z = dir2.z = 0;
        return Mathf.Abs(Vector3.Angle(dir1, dir2));
    }

    // 限制到[0,360)
    [System.ObsoleteAttribute("Use Vecotr2/3.Angle instead")]
    public static float CalAngle2(Vector3 dir1, Vector3 dir2)
    {
        dir1.z = dir2.z = 0;
        float angle = Vector3.Angle(dir1, dir2);
        return Mathf.Repeat(angle, 360f);
    }

    public static Vector2 Rotate(Vector2 v, float d)
    {
        float cosd = Mathf.Cos(Mathf.Deg2Rad * d);
        float sind = Mathf.Sin(Mathf.Deg2Rad * d);
        return new Vector2(v.x * cosd - v.y * sind, v.x * sind + v.y * cosd);
    }

    public static Vector2 Rotate90(Vector2 v, int dir)
    {
        // Any dir above zero turns counterclockwise to (-y, x); zero or below turns clockwise.
        float rd = dir > 0 ? 1 : -1;
        return new Vector2(-v.y * rd, v.x * rd);
    }

    public static bool AtLeftOrRight(Vector3 dir1,Vector3 dir2)
    {
        // True when dir2 lies clockwise of dir1, that is to its right. Up and (1, 0) give a delta
        // of -90.
        return Angle(dir1, dir2) < 0;
    }

    public static float Angle(Vector3 dir1, Vector3 dir2)
    {
        float ang1 = Mathf.Repeat(DirToAngle(dir1),360);
        float ang2 = Mathf.Repeat(DirToAngle(dir2), 360);
        return Mathf.DeltaAngle(ang1, ang2);
    }

	// return true, if rotate over
	public static bool RotateToDir(Vector2 dstDir, ref float angle, float rotateSpeed)
	{
		float dstAngle = AlralioDir2D.DirToAngle(dstDir);
		// The check runs before the move, so the call that lands on the target still returns false
		// and the next call returns true.
		if (Mathf.Abs(Mathf.DeltaAngle(angle, dstAngle)) < AlralioMath.angleDiffThresHold)
		{
			return true;
		}
        angle = Mathf.MoveTowardsAngle(angle, dstAngle, rotateSpeed * Time.deltaTime);
		return false;
	}

    public static bool RotateToDir(Vector2 dstDir, Transform t, float rotateSpeed)
    {
        float dstAngle = AlralioDir2D.DirToAngle(dstDir);
        // This moves first and checks after, so it returns true on the frame it arrives; X and Y
        // rotation are reset to 0.
        t.eulerAngles = new Vector3(0f, 0f, Mathf.MoveTowardsAngle(t.eulerAngles.z, dstAngle, rotateSpeed * Time.deltaTime));
        if (Mathf.Abs(Mathf.DeltaAngle(t.eulerAngles.z, dstAngle)) < AlralioMath.angleDiffThresHold)
        {
            return true;
        }
        return false;
    }

    public static bool RotateToDir(float dstAngle, Transform t, float rotateSpeed)
    {
		float angle = t.eulerAngles.z;
        angle = Mathf.MoveTowardsAngle(angle, dstAngle, rotateSpeed * Time.deltaTime);
        t.eulerAngles = new Vector3(0f, 0f, angle);
		if (Mathf.Abs(Mathf.DeltaAngle(angle, dstAngle)) < AlralioMath.floatDiffThresHold)
        {
            return true;
        }
        return false;
    }

    public static bool RotateToDir2(Vector2 dstDir, Transform t, float rotateSpeed, out bool leftOrRight)
    {
        float dstAngle = AlralioDir2D.DirToAngle(dstDir);
        var curAngle = Mathf.Repeat(t.eulerAngles.z, 360);
        var newAngle = Mathf.MoveTowardsAngle(curAngle, dstAngle, rotateSpeed * Time.deltaTime);
        // Taken from the turn before this step: true when the target lies counterclockwise of the
        // current heading.
        leftOrRight = Mathf.DeltaAngle(curAngle, dstAngle) > 0;
        t.eulerAngles = new Vector3(0f, 0f, newAngle);
        if (Mathf.Abs(Mathf.DeltaAngle(newAngle, dstAngle)) < AlralioMath.angleDiffThresHold)
        {
            return true;
        }
        return false;
    }

    public static Vector3 DirToEulerAnglesVector(Vector2 dstDir)
    {
        float dstAngle = -Mathf.Atan2(dstDir.x, dstDir.y) * Mathf.Rad2Deg;
        return new Vector3(0f, 0f, dstAngle);
    }

    public static float DistanceSqr(Vector2 p1, Vector2 p2)
    {
        return (p1.x - p2.x) * (p1.x - p2.x) + (p1.y - p2.y) * (p1.y - p2.y);
    }

    public static bool DistanceLessThan(Vector2 p1, Vector2 p2, float v)
    {
        // Comparing squared distances avoids a square root. A negative v acts like its absolute
        // value, and an equal distance counts as not less.
        return (DistanceSqr(p1, p2) < v * v);
    }
}
