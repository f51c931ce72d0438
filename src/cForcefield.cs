/*
 * Stores a spherical forcefield: a centre, a radius, and a time limit that p3d.collidePoints
 * compares against path time.
 */
using UnityEngine;

public class cForcefield
{
    public float timer;
    public v3d pos;
    public float radius;

    public cForcefield(float timer, v3d pos, float radius)
    {
        this.timer = timer;
        this.pos = pos;
        this.radius = radius;
    }
}
