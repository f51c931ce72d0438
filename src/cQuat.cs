/*
 * Normalizes quaternions, and resets to the identity rotation when the length is unusable.
 */
using UnityEngine;

public class cQuat
{
    public cQuat()
    {
    }

    public static Quaternion Normalize(Quaternion q)
    {
        float num = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        // Lengths near zero and lengths of 10 or more both fall back to identity instead of being
        // scaled, so a length of 12 yields (0,0,0,1).
        if (num > Mathf.Epsilon && num < 10f)
        {
            q.x /= num;
            q.y /= num;
            q.z /= num;
            q.w /= num;
        }
        else
        {
            q.Set(0f, 0f, 0f, 1f);
        }
        return q;
    }
}
