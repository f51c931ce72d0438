/*
 * Models a ball's path as a chain of curve sections, each a start time plus the position, velocity
 * and force that position() and velocity() evaluate in closed form. preCalcSections builds the
 * chain by stepping a clone from landing to landing, reflecting off nets, the goal roof or pitch
 * edges and damping ground bounces. genPoints samples the chain into a ball's point list, which
 * prunePoints and collidePoints scan for low points and for hits. A static table overrides
 * defaults for instances built afterwards, and serialize/deserialize move state through p3dState.
 */
using System.Collections.Generic;
using UnityEngine;

public class p3d
{
    public v3d vInitPosition;
    public v3d vInitVelocity;
    /// <summary>
    /// Constant acceleration; preCalcSections produces bounces only when its vz is negative.
    /// </summary>
    public v3d vForce;
    public bool bounce;
    public int maxBounces;
    /// <summary>
    /// Index 0 scales the vertical rebound speed and index 1 the horizontal speed at each ground
    /// bounce; the default is {0.5, 0.9}.
    /// </summary>
    public float[] bounceRatios;
    public float friction;
    public float airFriction;
    /// <summary>
    /// Threshold applied both to rebound peak height and to current height; when both are below it,
    /// preCalcSections flattens the ball into a ground roll.
    /// </summary>
    public float frictionHeight;
    public float mass;
    /// <summary>
    /// Sections must be in ascending start time, and lookups scan only the first numSections
    /// entries.
    /// </summary>
    public List<cCurveSection> curveSections;
    public int numSections;
    /// <summary>
    /// Static and shared by all instances; createGlobals reads it in every constructor, so changes
    /// reach only p3d objects created afterwards, including clones and deserialized copies.
    /// </summary>
    public static Dictionary<string, object> globalProperties = new Dictionary<string, object>();
    /// <summary>
    /// Time at which preCalcSections forces the ball to rest; 0 means no stop.
    /// </summary>
    public float stop;

    // Constructor
    public p3d(v3d pos, v3d vel)
    {
        // Defaults are set first, then global properties override them. The start-bounce comes
        // last, so it uses any global bounceRatios.
        vInitPosition = v3d.clone(pos);
        vInitVelocity = v3d.clone(vel);
        vForce = new v3d(0f, 0f, 0f);
        bounce = true;
        maxBounces = 5;
        bounceRatios = new float[] { 0.5f, 0.9f };
        friction = 0.1f;
        airFriction = 0.1f;
        frictionHeight = 0.05f;
        mass = 1f;
        curveSections = new List<cCurveSection>();
        numSections = 0;
        stop = 0f;
        createGlobals();
        // A ball starting at or below ground while moving down is bounced at once. With the
        // default ratios, the vertical speed from v3d.bounceZ is halved and the horizontal speed
        // is scaled by 0.9.
        if (vInitPosition.vz <= 0f && vInitVelocity.vz < 0f)
        {
            vInitVelocity = v3d.bounceZ(vInitVelocity);
            float tmp = vInitVelocity.vz * bounceRatios[0];
            // vz is zeroed before scaling so the second ratio touches only x and y, and the
            // vertical value is restored afterwards.
            vInitVelocity.vz = 0f;
            v3d.scale(vInitVelocity, bounceRatios[1], false);
            vInitVelocity.vz = tmp;
        }
    }

    /// <summary>
    /// preCalcSections and deserialize build every stored section through this.
    /// </summary>
    public cCurveSection createCurveSection(float t, v3d pos, v3d vel, v3d force)
    {
        cCurveSection section = new cCurveSection(t, pos, vel, force);
        return section;
    }

    /// <summary>
    /// Each value is unboxed with an exact cast. configureGlobal must therefore receive a bool for
    /// bounce, an int for maxBounces, floats for mass and friction, a float[] for bounceRatios and
    /// a v3d for vForce; a double or other type throws InvalidCastException. The stored
    /// bounceRatios array itself is assigned, not copied element-wise.
    /// </summary>
    private void createGlobals()
    {
        if (globalProperties.ContainsKey("bounce"))
        {
            bounce = (bool)globalProperties["bounce"];
        }
        if (globalProperties.ContainsKey("maxBounces"))
        {
            maxBounces = (int)globalProperties["maxBounces"];
        }
        if (globalProperties.ContainsKey("mass"))
        {
            mass = (float)globalProperties["mass"];
        }
        if (globalProperties.ContainsKey("bounceRatios"))
        {
            bounceRatios = (float[])globalProperties["bounceRatios"];
        }
        if (globalProperties.ContainsKey("friction"))
        {
            friction = (float)globalProperties["friction"];
        }
        if (globalProperties.ContainsKey("vForce"))
        {
            vForce = v3d.clone((v3d)globalProperties["vForce"]);
        }
    }

    /// <summary>
    /// Rebuilds curveSections from the current initial state. Each pass finds the time to the next
    /// landing, or when rolling the time to near-rest, and clips it at any net, roof or edge hit.
    /// It then computes the outgoing velocity and appends the section starting there, with its
    /// absolute start time in timeLeft. At most maxBounces + 1 passes run, giving at most
    /// maxBounces + 2 sections.
    /// </summary>
    public void preCalcSections(cSoccerEngine soccerEngine, bool checkGoal = false, bool checkSides = false)
    {
        v3d intersectDir = new v3d(0f, 0f, 0f);
        float intersectRatio = 1f;
        float fallTime = 0f;
        curveSections = new List<cCurveSection>();
        curveSections.Add(createCurveSection(0f, vInitPosition, vInitVelocity, vForce));
        numSections = 1;
        // Without a downward vertical force the ball never lands, so the single initial section
        // describes the whole path.
        if (vForce.vz >= 0f) return;

        // The clone has no sections, so its position and velocity calls evaluate straight from its
        // vInit fields; advancing those fields steps it from bounce to bounce.
        p3d dataPlayer = clone();
        dataPlayer.setBounce(false);
        bool stopped = false;
        bool keeping = false;
        v3d prevSectionPos = null;
        v3d section = null;
        v3d newVel = null;
        v3d forces = null;
        float timeLeft = 0f;
        // Dividing by mass gives the decay rates k used in e^(-k·t). Airborne passes use the air
        // rate until the ball first rolls, after which usedFriction stays on the ground rate.
        float newFriction = friction / mass;
        float newAirFriction = airFriction / mass;
        float usedFriction = newAirFriction;
        v3d intersectPos = null;
        v3d intersection = null;
        // Horizontal speed below which a rolling ball counts as at rest.
        float cutoffZ = 0.01f;
        float postX = 52f;
        float sidelineY = 39f;
        float postY = 0f;
        float postZ = 0f;

        for (int i = 0; i < maxBounces + 1; i++)
        {
            // Damping for plane rebounds: 0.9 unless a goal-net plane is hit in this pass, which
            // lowers it to 0.1.
            float vr = 0.9f;
            bool done = false;
            float currentForceZ = dataPlayer.vForce.vz;
            float currentVelocityZ = dataPlayer.vInitVelocity.vz;
            float positionZ = dataPlayer.vInitPosition.vz;

            // When rolling, speed decays as v·e^(-k·t), so the time to reach cutoffZ is
            // ln(v/cutoffZ)/k. For example, v = 10 and k = 0.1 give ln(1000)/0.1 ≈ 69. A speed at
            // or below cutoffZ yields 0, which ends the loop.
            if (positionZ <= 0f && currentVelocityZ == 0f)
            {
                float t = cutoffZ / v3d.getLengthXY(dataPlayer.vInitVelocity);
                fallTime = UnityEngine.Mathf.Max(0f, -Mathf.Log(t) / newFriction);
            }
            else
            {
                // Solves z0 + vz·t + ½·g·t² = 0 for the later root, with g the negative vertical
                // force. For example, z0 = 0, vz = 10 and g = -10 give 1 + 1 = 2. A start below
                // ground is treated as z = 0.
                if (positionZ < 0f) positionZ = 0f;
                float discriminant = UnityEngine.Mathf.Sqrt(currentVelocityZ * currentVelocityZ - 2f * currentForceZ * positionZ) / currentForceZ;
                fallTime = (-currentVelocityZ / currentForceZ) - discriminant;
            }

            // When the stop time falls inside this pass, or nothing is left to move, the ball is
            // frozen where it is at the stop time. It gets zero velocity and forces, and no hit
            // tests are made.
            if (stop > 0f && timeLeft < stop)
            {
                if (fallTime <= 0f || (timeLeft + fallTime) > stop)
                {
                    prevSectionPos = dataPlayer.position(stop - timeLeft);
                    newVel = new v3d(0f, 0f, 0f);
                    timeLeft = stop;
                    forces = new v3d(0f, 0f, 0f);
                    dataPlayer.vInitPosition = prevSectionPos;
                    dataPlayer.vInitVelocity = newVel;
                    done = true;
                }
            }

            if (!done)
            {
                // Hit ratios are fractions of the straight chord from the current position to the
                // landing point; 1 means no hit.
                intersectRatio = 1f;
                if (checkGoal)
                {
                    if (fallTime > 0f)
                    {
                        v3d prevPos = dataPlayer.vInitPosition;
                        intersectPos = dataPlayer.position(fallTime);
                        // Picks the goal at the end the ball starts from; goalSize is indexed by
                        // that side sign.
                        int index = 1;
                        if (prevPos.vx < 0f) index = -1;

                        postY = soccerEngine.goalSize[index].vy;
                        postZ = soccerEngine.goalSize[index].vz;
                        // Row pairs give a point and a normal: the back net lies 2 beyond the goal
                        // line and the side nets at ±postY. The normals point back into the goal,
                        // so only outward crossings count.
                        float[,] planes = new float[,] {
                            { postX + 2f, 0f, 0f },
                            { -1f, 0f, 0f },
                            { postX, -postY, 0f },
                            { 0f, 1f, 0f },
                            { postX, postY, 0f },
                            { 0f, -1f, 0f }
                        };

                        // At the negative end the back plane is mirrored to x = -(postX + 2) with
                        // its normal flipped. The side planes need no change because their x never
                        // enters the dot product.
                        if (intersectPos.vx < 0f)
                        {
                            planes[0, 0] *= -1f;
                            planes[1, 0] = 1f;
                        }
                        // keeping marks a stopped ball whose pass found nothing to bounce off. Any
                        // hit below clears it, and the loop ends when a stopped ball is still
                        // keeping after its section is added.
                        if (stopped)
                        {
                            keeping = true;
                        }

                        // Keeps the earliest crossing among the three net planes.
                        for (int planeNum = 0; planeNum < 3; planeNum++)
                        {
                            int idx = planeNum * 2;
                            v3d planePos = new v3d(planes[idx, 0], planes[idx, 1], planes[idx, 2]);
                            idx += 1;
                            v3d planeNorm = new v3d(planes[idx, 0], planes[idx, 1], planes[idx, 2]);
                            intersectData intData = intersectGoalPlane(prevPos, intersectPos, planePos, planeNorm, postY);
                            if (intData != null && intData.t < intersectRatio)
                            {
                                intersectRatio = intData.t;
                                intersectDir = planeNorm;
                                intersection = intData.pos;
                                keeping = false;
                                vr = 0.1f;
                            }
                        }

                        // Goal-roof test for a rising ball: finds the first time it climbs to
                        // height postZ. If that point lies inside the goal mouth, it counts as a
                        // hit on the roof with a downward normal.
                        float currForceZ = dataPlayer.vForce.vz;
                        float currVelZ = dataPlayer.vInitVelocity.vz;
                        float goalZ = postZ - dataPlayer.vInitPosition.vz;
                        if (currVelZ > 0f)
                        {
                            if (goalZ < 0f) goalZ = 0f;
                            // For example, z0 = 0, vz = 10, g = -10 and postZ = 2.44 give 1 -
                            // 0.716 ≈ 0.284 of a 2-unit fall, a ratio of about 0.142. If postZ is
                            // never reached, the square root is NaN and the comparison below
                            // fails.
                            float discriminant2 = UnityEngine.Mathf.Sqrt(currVelZ * currVelZ + 2f * currForceZ * goalZ) / currForceZ;
                            float ratio = (-currVelZ / currForceZ + discriminant2) / fallTime;
                            if (ratio >= 0f && ratio < intersectRatio)
                            {
                                // The time fraction is applied along the straight chord to place
                                // the roof contact point.
                                v3d t2 = v3d.add(prevPos, v3d.scale(v3d.sub(intersectPos, prevPos, true), ratio, false), true);
                                if (Mathf.Abs(t2.vx) > postX && Mathf.Abs(t2.vy) <= postY)
                                {
                                    t2.vz = postZ;
                                    intersectRatio = ratio;
                                    intersectDir = new v3d(0f, 0f, -1f);
                                    intersection = t2;
                                    keeping = false;
                                }
                            }
                        }
                    }
                }
                else if (checkSides && fallTime > 0f && intersectRatio == 1f)
                {
                    // Edge checks run only when goal checks are off. They look for a chord ending
                    // outside ±postX by ±sidelineY.
                    intersectPos = dataPlayer.position(fallTime);
                    if (Mathf.Abs(intersectPos.vx) > postX || Mathf.Abs(intersectPos.vy) > sidelineY)
                    {
                        // Point and normal pairs for the four pitch edges; the normals point
                        // inward, so only crossings from inside to outside register.
                        float[,] arr = new float[,] {
                            { postX, 0f, 0f },
                            { -1f, 0f, 0f },
                            { -postX, 0f, 0f },
                            { 1f, 0f, 0f },
                            { 0f, -sidelineY, 0f },
                            { 0f, 1f, 0f },
                            { 0f, sidelineY, 0f },
                            { 0f, -1f, 0f }
                        };

                        if (stopped)
                        {
                            keeping = true;
                        }

                        // postY comes from the goal at the landing end.
                        int index2 = 1;
                        if (intersectPos.vx < 0f) index2 = -1;
                        postY = soccerEngine.goalSize[index2].vy;

                        for (int j = 0; j < 4; j++)
                        {
                            int idx2 = j * 2;
                            v3d planePos2 = new v3d(arr[idx2, 0], arr[idx2, 1], arr[idx2, 2]);
                            idx2 += 1;
                            v3d planeNorm2 = new v3d(arr[idx2, 0], arr[idx2, 1], arr[idx2, 2]);
                            intersectData sidePlane = intersectSidePlane(dataPlayer.vInitPosition, intersectPos, planePos2, planeNorm2);
                            // A crossing with |y| below postY is discarded, which lets the ball
                            // pass through the goal mouth on an end line.
                            if (sidePlane != null && Mathf.Abs(sidePlane.pos.vy) < postY)
                            {
                                sidePlane = null;
                            }
                            if (sidePlane != null && sidePlane.t < intersectRatio)
                            {
                                intersectRatio = sidePlane.t;
                                intersectDir = planeNorm2;
                                intersection = sidePlane.pos;
                                keeping = false;
                            }
                        }
                    }
                }

                // A zero or negative time ends the chain without adding another section.
                if (fallTime <= 0f) break;

                if (intersectRatio < 1f)
                {
                    // A hit while rolling must use the ground decay rate for the distance-to-time
                    // conversion.
                    if (dataPlayer.vInitVelocity.vz == 0f && dataPlayer.vInitPosition.vz == 0f)
                    {
                        usedFriction = newFriction;
                    }
                    float xyVel = v3d.getLengthXY(dataPlayer.vInitVelocity);
                    // The horizontal distance to the hit. It is turned into a time by inverting
                    // d = v(1 - e^(-k·t))/k.
                    float distToBounce = v3d.getLengthXY(v3d.sub(dataPlayer.vInitPosition, intersection, true));
                    // For example, v = 20, k = 0.1 and a distance of 10 give u = 0.95 and a time
                    // of -ln(0.95)/0.1 ≈ 0.51. When u is not positive the ball would stop before
                    // reaching the plane, so the hit is dropped.
                    float u = 1f - ((distToBounce * usedFriction) / xyVel);
                    if (u > 0.00001f)
                    {
                        fallTime = -Mathf.Log(u) / usedFriction;
                        section = dataPlayer.velocity(fallTime);
                        float dotVel = v3d.dot(intersectDir, section);
                        // Reflects the velocity at the hit about the plane as v - 2(v·n)n, then
                        // damps it by vr.
                        newVel = v3d.add(section, v3d.scale(intersectDir, -dotVel * 2f, false), true);
                        v3d.scale(newVel, vr, false);
                    }
                    else
                    {
                        intersectRatio = 1f;
                    }
                }

                // With no hit, a stopped ball just carries its decayed velocity into the next
                // section. Otherwise the landing velocity goes through v3d.bounceZ, with vertical
                // and horizontal parts scaled by bounceRatios[0] and [1] as in the constructor.
                if (intersectRatio >= 1f)
                {
                    if (stopped)
                    {
                        newVel = dataPlayer.velocity(fallTime);
                    }
                    else
                    {
                        section = dataPlayer.velocity(fallTime);
                        newVel = v3d.bounceZ(section);
                        float tempZ = newVel.vz * dataPlayer.bounceRatios[0];
                        newVel.vz = 0f;
                        v3d.scale(newVel, dataPlayer.bounceRatios[1], false);
                        newVel.vz = tempZ;
                    }
                }

                // prevSectionPos and newVel are the same objects as the clone's new vInit fields,
                // so the flattening below also changes the clone's state for the next pass.
                prevSectionPos = dataPlayer.position(fallTime);
                dataPlayer.vInitPosition = prevSectionPos;
                dataPlayer.vInitVelocity = newVel;
                // maxHeight is the rise above the new start, vz²/(2·-g). For example, vz = 0.9 and
                // g = -10 give 0.0405, below the default 0.05, so a bounce that low is turned into
                // a roll.
                float peak = dataPlayer.maxHeight();
                // On the last allowed pass, or once the bounce is too small, the ball is put on
                // the ground rolling. It is marked stopped unless a stop time still lies ahead.
                if (i == maxBounces || (peak < frictionHeight && prevSectionPos.vz < frictionHeight))
                {
                    newVel.vz = 0f;
                    prevSectionPos.vz = 0f;
                    usedFriction = newFriction;
                    if (stop == 0f || stop < timeLeft)
                    {
                        stopped = true;
                    }
                }
                // The stored force drops its vertical part for a section that starts on the ground
                // with no upward speed.
                forces = v3d.clone(dataPlayer.vForce);
                if (prevSectionPos.vz <= 0f && newVel.vz <= 0f)
                {
                    forces.vz = 0f;
                }
                // Advances the absolute clock to the end of this pass, which is the start time of
                // the section added next.
                timeLeft += fallTime;
            }

            // Sections are appended in increasing start time, which getSectionIndexAtTime relies
            // on.
            curveSections.Add(createCurveSection(timeLeft, prevSectionPos, newVel, forces));
            numSections++;

            if (stopped && keeping) break;
        }
    }

    /// <summary>
    /// Builds a new p3dState holding the scalar settings. Every vector, including those of the
    /// first numSections curve sections, passes through v3d.clone, and the two bounce ratios go
    /// into a new array.
    /// </summary>
    public static p3dState serialize(p3d projectile, p3dState oldData)
    {
        p3dState state = new p3dState();
        state.curveSections = new List<cCurveSection>();
        state.vInitPosition = v3d.clone(projectile.vInitPosition);
        state.vInitVelocity = v3d.clone(projectile.vInitVelocity);
        state.vForce = v3d.clone(projectile.vForce);
        state.bounce = projectile.bounce;
        state.maxBounces = projectile.maxBounces;
        state.bounceRatios = new float[] { projectile.bounceRatios[0], projectile.bounceRatios[1] };
        state.friction = projectile.friction;
        state.airFriction = projectile.airFriction;
        state.frictionHeight = projectile.frictionHeight;
        state.mass = projectile.mass;
        state.stop = projectile.stop;
        state.numSections = projectile.numSections;
        // curveSections must hold at least numSections entries, or the indexer throws.
        int n = projectile.numSections;
        int oldLen = 0;
        int i;
        for (i = 0; i < n; i++)
        {
            cCurveSection section = projectile.curveSections[i];
            if (i > oldLen - 1)
            {
                state.curveSections.Add(new cCurveSection(section.t, v3d.clone(section.pos), v3d.clone(section.vel), v3d.clone(section.force)));
            }
            else
            {
                state.curveSections[i].t = section.t;
                state.curveSections[i].pos = v3d.clone(section.pos);
                state.curveSections[i].vel = v3d.clone(section.vel);
                state.curveSections[i].force = v3d.clone(section.force);
            }
        }
        return state;
    }

    /// <summary>
    /// The constructor runs first, so global properties and the start-bounce adjustment apply to
    /// the stored initial state before the stored settings replace the scalar fields. Sections are
    /// re-added from the stored list without recomputation, and the stop time is set last.
    /// </summary>
    public static p3d deserialize(p3dState data)
    {
        p3d newP3d = new p3d(data.vInitPosition, data.vInitVelocity);
        // vForce is assigned as the stored object itself, not a clone.
        newP3d.vForce = data.vForce;
        newP3d.setBounce(data.bounce);
        newP3d.setMaxBounces(data.maxBounces);
        newP3d.setBounceRatios(new float[] { data.bounceRatios[0], data.bounceRatios[1] });
        // A stored frictionHeight of 0 leaves the default 0.05 in place, because setFriction
        // ignores a zero height.
        newP3d.setFriction(data.friction, data.frictionHeight);
        newP3d.setAirFriction(data.airFriction);
        newP3d.setMass(data.mass);
        newP3d.numSections = data.numSections;
        int n = data.numSections;
        for (int i = 0; i < n; i++)
        {
            cCurveSection section = data.curveSections[i];
            newP3d.curveSections.Add(newP3d.createCurveSection(section.t, section.pos, section.vel, section.force));
        }
        newP3d.addStop(data.stop);
        return newP3d;
    }

    /// <summary>
    /// Inserts or replaces a global override. It reaches only p3d objects constructed afterwards,
    /// and only keys that createGlobals reads have any effect.
    /// </summary>
    public static void configureGlobal(string property, object value)
    {
        if (!globalProperties.ContainsKey(property))
        {
            globalProperties.Add(property, value);
        }
        else
        {
            globalProperties[property] = value;
        }
    }

    /// <summary>
    /// The copy gets cloned position and velocity but shares the vForce object and the bounceRatios
    /// array with the source. The constructor's start-bounce runs again on the cloned values. Curve
    /// sections and the stop time are not carried over, so a clone evaluates from its initial state
    /// until preCalcSections runs on it.
    /// </summary>
    public p3d clone()
    {
        p3d newP3d = new p3d(v3d.clone(vInitPosition), v3d.clone(vInitVelocity));
        newP3d.vForce = vForce;
        newP3d.setBounce(bounce);
        newP3d.setMaxBounces(maxBounces);
        newP3d.setBounceRatios(bounceRatios);
        newP3d.setFriction(friction, frictionHeight);
        newP3d.setAirFriction(airFriction);
        newP3d.setMass(mass);
        return newP3d;
    }

    public void setBounceRatios(float[] ratios)
    {
        bounceRatios = ratios;
    }

    public void setInitPosition(v3d pos)
    {
        vInitPosition = pos;
    }

    public void setInitVelocity(v3d vel)
    {
        vInitVelocity = vel;
    }

    public void addForce(v3d force)
    {
        v3d.add(vForce, force, false);
    }

    /// <summary>
    /// Takes effect at the next preCalcSections call.
    /// </summary>
    public void addStop(float time)
    {
        stop = time;
    }

    /// <summary>
    /// A height of 0 keeps the current frictionHeight, so a threshold of exactly 0 cannot be set
    /// here.
    /// </summary>
    public void setFriction(float fric, float height = 0f)
    {
        friction = fric;
        if (height != 0f)
        {
            frictionHeight = height;
        }
    }

    public void setAirFriction(float friction)
    {
        airFriction = friction;
    }

    public void setMass(float m)
    {
        mass = m;
    }

    public void setVelocity(v3d vel)
    {
        vInitVelocity = vel;
    }

    public void setBounce(bool b)
    {
        bounce = b;
    }

    public void setMaxBounces(int max)
    {
        maxBounces = max;
    }

    /// <summary>
    /// Linear scan returning the last section whose start time is not after t. Times before the
    /// second section map to 0, and times past the last start map to the last section. It returns
    /// -1 only when numSections is 0. For example, starts 0, 2, 2.5 with t = 2.2 give 1.
    /// </summary>
    public int getSectionIndexAtTime(float t)
    {
        int index = -1;
        for (int i = 0; i < numSections; i++)
        {
            index = i;
            if (i == numSections - 1 || t < curveSections[i + 1].t)
            {
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Returns null when there are no sections, which position and velocity treat as evaluating
    /// from the initial state.
    /// </summary>
    public cCurveSection useSectionAtTime(float t)
    {
        cCurveSection curve = null;
        int index = getSectionIndexAtTime(t);
        if (index != -1)
        {
            curve = curveSections[index];
        }
        return curve;
    }

    /// <summary>
    /// Evaluates the path at absolute time t. It finds the active section and makes t relative to
    /// its start, then uses the roll formula if the section starts at rest on the ground and the
    /// flight formula otherwise.
    /// </summary>
    public v3d position(float t)
    {
        // At t = 0 the initial position is returned with z clamped to 0, without consulting
        // sections.
        if (t == 0f)
        {
            float zVal = vInitPosition.vz;
            if (zVal < 0f) zVal = 0f;
            return new v3d(vInitPosition.vx, vInitPosition.vy, zVal);
        }
        cCurveSection curve = useSectionAtTime(t);

        if (curve != null)
        {
            t -= curve.t;
        }
        else
        {
            curve = createCurveSection(0f, vInitPosition, vInitVelocity, vForce);
        }

        v3d cPos = curve.pos;
        v3d cVel = curve.vel;
        v3d cForce = curve.force;
        float outX, outY, outZ;

        // Simple friction or quadratic vertical
        if (Mathf.Abs(cPos.vz) < 1E-4f && Mathf.Abs(cVel.vz) < 1E-4f && cForce.vz <= 0f)
        {
            // Mathf.Pow(Mathf.Exp(1), x) is e^x, so the roll covers v·(m/f)(1 - e^(-f·t/m)). For
            // example, m = 1, f = 0.1 and t = 10 give 10·(1 - e^-1) ≈ 6.32, so a speed of 5 has
            // rolled about 31.6 and never exceeds 50.
            float displ = (mass / friction) * (1f - Mathf.Pow(Mathf.Exp(1f), -(friction / mass) * t));
            outX = cPos.vx + cVel.vx * displ;
            outY = cPos.vy + cVel.vy * displ;
            outZ = 0f;
        }
        else
        {
            // Horizontal motion uses air drag, with the force term scaled by the drag displacement
            // squared. Vertical motion is plain constant-force motion without drag, matching the
            // fall-time solve in preCalcSections.
            float timeSq = t * t;
            float displ = (mass / airFriction) * (1f - Mathf.Pow(Mathf.Exp(1f), -(airFriction / mass) * t));
            float displSq = displ * displ;
            outX = cPos.vx + cVel.vx * displ + 0.5f * cForce.vx * displSq;
            outY = cPos.vy + cVel.vy * displ + 0.5f * cForce.vy * displSq;
            outZ = cPos.vz + cVel.vz * t + 0.5f * cForce.vz * timeSq;
        }
        return new v3d(outX, outY, outZ);
    }

    /// <summary>
    /// Uses the same section lookup and the same rolling-or-flight split as position.
    /// </summary>
    public v3d velocity(float t)
    {
        cCurveSection cSection = useSectionAtTime(t);
        float vX, vY, vZ;
        if (cSection != null)
        {
            t -= cSection.t;
        }
        else
        {
            cSection = createCurveSection(0f, vInitPosition, vInitVelocity, vForce);
        }

        // The rolling case needs exact zeros, which preCalcSections produces by zeroing z and vz
        // when it flattens a bounce.
        if (cSection.pos.vz == 0f && cSection.vel.vz == 0f && cSection.force.vz <= 0f)
        {
            // With non-positive friction or mass, the rolling speed is held constant.
            if (friction > 0f && mass > 0f)
            {
                // For example, f/m = 0.1 after 10 time units leaves e^-1 ≈ 37% of the speed.
                float dec = Mathf.Pow(Mathf.Exp(1f), -(friction / mass) * t);
                vX = dec * cSection.vel.vx;
                vY = dec * cSection.vel.vy;
            }
            else
            {
                vX = cSection.vel.vx;
                vY = cSection.vel.vy;
            }
            vZ = 0f;
        }
        else
        {
            float dec = Mathf.Pow(Mathf.Exp(1f), -(airFriction / mass) * t);
            float displ = (mass / airFriction) * (1f - dec);
            // Horizontal force is added as the time derivative of its term in position().
            vX = cSection.vel.vx * dec + cSection.force.vx * displ * dec;
            vY = cSection.vel.vy * dec + cSection.force.vy * displ * dec;
            vZ = cSection.vel.vz + cSection.force.vz * t;
        }
        return new v3d(vX, vY, vZ);
    }

    /// <summary>
    /// Returns the rise above the current start height, vz²/(2·-g), for the initial state only, and
    /// 0 when the vertical force is not downward. Because vz is squared, its sign does not matter.
    /// </summary>
    public float maxHeight()
    {
        float sq = vInitVelocity.vz * vInitVelocity.vz;
        float deriv = 2f * -vForce.vz;
        float h = 0f;
        if (deriv > 0f)
        {
            h = sq / deriv;
        }
        return h;
    }

    /// <summary>
    /// Rescales the horizontal part of the initial velocity through v3d.setLengthXY.
    /// </summary>
    public void setVelocityXY(float speed)
    {
        v3d.setLengthXY(vInitVelocity, speed, false);
    }

    public float p3d_getVelocityXY()
    {
        return v3d.getLengthXY(vInitVelocity);
    }

    /// <summary>
    /// Samples position every timeStep into the ball's preallocated posList, with the initial
    /// position at index 0, and records the count in posListLength. For example, time = 1 and
    /// timeStep = 0.25 sample 0.25 to 1.25, six points in all. Unless ignoreSideline is set,
    /// sampling ends after the first point beyond ±52 by ±39, which is still stored. posList must
    /// be long enough for every sample.
    /// </summary>
    public v3d[] genPoints(cBall ball, float time, float timeStep, bool ignoreSideline = false)
    {
        // Extends the end by one step, so one sample past the requested time is included.
        time += timeStep;
        float sidelineX = 52f;
        float sidelineY = 39f;
        float currentTime = timeStep;
        v3d[] ballPoints = ball.posList;
        v3d point = new v3d(0f, 0f, 0f);
        v3d.copy(vInitPosition, ballPoints[0]);
        int i = 1;
        while (currentTime <= time)
        {
            point = position(currentTime);
            v3d.copy(point, ballPoints[i]);
            i++;
            currentTime += timeStep;
            if (!ignoreSideline && (Mathf.Abs(point.vx) > sidelineX || Mathf.Abs(point.vy) > sidelineY))
            {
                break;
            }
        }
        ball.posListLength = i;
        return ballPoints;
    }

    /// <summary>
    /// Returns the indices 1 to steps - 1 whose height is under 2.5, stopping at the first point
    /// beyond the pitch limits unless ignoreSideline is set. The list is never empty: with no match
    /// it holds just 0.
    /// </summary>
    public static List<int> prunePoints(v3d[] ballPoints, int steps, bool ignoreSideline = false)
    {
        float sidelineX = 52f;
        float sidelineY = 39f;
        List<int> toPrune = new List<int>();
        float limit = 2.5f;
        for (int i = 1; i < steps; i++)
        {
            v3d point = ballPoints[i];
            if (!ignoreSideline && (Mathf.Abs(point.vx) > sidelineX || Mathf.Abs(point.vy) > sidelineY)) break;
            if (point.vz < limit)
            {
                toPrune.Add(i);
            }
        }
        if (toPrune.Count == 0) toPrune.Add(0);
        return toPrune;
    }

    /// <summary>
    /// Walks each pair of consecutive samples and keeps the earliest hit on that segment in
    /// collide, checking forcefields, then posts and crossbar, then pitch edges. It returns at the
    /// first segment with a hit below ratio 1, and null if none is found within steps points. Post
    /// and forcefield hits report a contact point, a rebound velocity and postIndex. Edge hits
    /// report the interpolated exit point, both endpoints and boundaryInfo.
    /// </summary>
    public static cCollisionInfo collidePoints(v3d[] ballPoints, cBall ball, int steps, cSoccerEngine soccerEngine, bool checkPosts, float timeStep = 0.0333333f, float baseTime = 0f)
    {
        cMatch match = soccerEngine.match;
        float sidelineX = 52f;
        float sidelineY = 39f;
        float postY = 0f;
        float postZ = 0f;
        float postRadius = 0.15f;
        float postRadiusSq = postRadius * postRadius;
        v3d lastPoint = ballPoints[0];
        cCollisionInfo info = new cCollisionInfo();
        collideData collide = new collideData();
        // boundaryInfo codes are [axis, side]: [0, 1] for +x, [0, 0] for -x, [1, 1] for +y and [1,
        // 0] for -y. The first entry becomes 2 when the exit point lies within the goal width and
        // below postZ.
        int[] hitBoundary = new int[2];

        for (int i = 1; i < steps; i++)
        {
            v3d thisPoint = ballPoints[i];
            int forcesCount = match.forcefields.Count;

            // Forcefields are skipped while the previous engine state is 3 and no more than 0.1 of
            // match time has passed since prevStateTime.
            if (match.prevEngineState != 3 || match.time - match.prevStateTime > 0.1f)
            {
                // forcefields
                for (int j = 0; j < forcesCount; j++)
                {
                    cForcefield ff = match.forcefields[j];
                    // A forcefield counts only while the segment's start time, baseTime + (i -
                    // 1)·timeStep, is before its timer.
                    if (baseTime + (i - 1) * timeStep < ff.timer)
                    {
                        float ffRadius = ff.radius;
                        v3d lastDiff = v3d.sub(lastPoint, ff.pos, true);
                        // Only a segment that starts outside the sphere and moves toward its
                        // centre can enter it. It must then either pass the point of closest
                        // approach or end inside.
                        if (v3d.length(lastDiff) > ffRadius)
                        {
                            v3d dirVec = v3d.sub(thisPoint, lastPoint, true);
                            if (v3d.dot(lastDiff, dirVec) < 0f)
                            {
                                v3d diff2 = v3d.sub(thisPoint, ff.pos, true);
                                if (v3d.dot(diff2, dirVec) > 0f || v3d.dist(thisPoint, ff.pos) < ffRadius)
                                {
                                    v3d closestPoint = v3d.minPointToLine(lastPoint, thisPoint, ff.pos);
                                    float distSq = v3d.distSquared(closestPoint, ff.pos);
                                    if (distSq < ffRadius * ffRadius)
                                    {
                                        // Backs off from the closest point on the line by sqrt(r²
                                        // - d²) along the motion to reach the entry point. Its
                                        // distance from lastPoint over the segment length is the
                                        // hit ratio.
                                        float num = Mathf.Sqrt(ffRadius * ffRadius - distSq);
                                        float len = v3d.length(dirVec);
                                        v3d offsetVec = v3d.scale(dirVec, num / len, true);
                                        v3d intersection = v3d.sub(closestPoint, offsetVec, true);
                                        v3d normal = v3d.normalize(v3d.sub(intersection, ff.pos, true), false);
                                        float ratio = v3d.dist(lastPoint, intersection) / len;
                                        if (ratio < collide.ratio)
                                        {
                                            collide.ratio = ratio;
                                            collide.pos = intersection;
                                            collide.normal = normal;
                                            // Forcefield hits use postIndex 2, the same value as
                                            // crossbar and joint hits.
                                            collide.postIndex = 2;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (checkPosts)
            {
                // check goal posts (both sides)
                for (int sideDir = 1; sideDir > -2; sideDir -= 2)
                {
                    // For each end (sideDir 1, then -1), the segment is rejected when both
                    // endpoints lie on the same outside of the post's x band or of the y band
                    // ±(postY + radius). It is also rejected when it lies wholly above the
                    // crossbar top.
                    float minX = sidelineX * sideDir - postRadius;
                    float maxX = sidelineX * sideDir + postRadius;
                    if (!(lastPoint.vx < minX) || !(thisPoint.vx < minX))
                    {
                        if (!(lastPoint.vx > maxX) || !(thisPoint.vx > maxX))
                        {
                            postY = soccerEngine.goalSize[sideDir].vy;
                            postZ = soccerEngine.goalSize[sideDir].vz;
                            float y0 = -postY - postRadius;
                            float y1 = postY + postRadius;
                            if (!(lastPoint.vy < y0) || !(thisPoint.vy < y0))
                            {
                                if (!(lastPoint.vy > y1) || !(thisPoint.vy > y1))
                                {
                                    if (lastPoint.vz < (postZ + postRadius) || thisPoint.vz < (postZ + postRadius))
                                    {
                                        // posPost starts at the crossbar's +y end, (±52, postY,
                                        // postZ).
                                        v3d posPost = new v3d(sidelineX * sideDir, postY, postZ);
                                        // Crossbar test: a cylinder along axis 1 through posPost,
                                        // limited to ±postY, tried only when the segment reaches
                                        // down to the bar's lower edge.
                                        if (lastPoint.vz > (postZ - postRadius) || thisPoint.vz > (postZ - postRadius))
                                        {
                                            sweptSphereVAxis(lastPoint, thisPoint, posPost, 1, postRadiusSq, collide, 2);
                                        }
                                        // For each upright, the multiply keeps +postY on the first
                                        // pass and flips it on the second. Each upright gets a
                                        // vertical cylinder test along axis 2 up to postZ
                                        // (postIndex 1 for +y, 0 for -y) and a sphere test at the
                                        // bar joint (postIndex 2).
                                        for (int sideDir2 = 1; sideDir2 > -2; sideDir2 -= 2)
                                        {
                                            posPost.vy *= sideDir2;
                                            y0 = posPost.vy - postRadius * sideDir2;
                                            if (lastPoint.vy * sideDir2 > y0 || thisPoint.vy * sideDir2 > y0)
                                            {
                                                sweptSphereVAxis(lastPoint, thisPoint, posPost, 2,
                                                    postRadiusSq, collide, 0 + (sideDir2 + 1) / 2);
                                                sweptSphereVSphere(lastPoint, thisPoint, posPost,
                                                    postRadiusSq, collide, 2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Edge crossings use the fraction of the segment needed to reach the line. For
            // example, lastPoint.vx = 51 and thisPoint.vx = 53 give (52 - 51)/2 = 0.5. The x
            // ratios are clamped at 0 for a segment that starts already outside.
            if (thisPoint.vx > sidelineX)
            {
                float slope = thisPoint.vx - lastPoint.vx;
                if (slope > 0f)
                {
                    float ratio = (sidelineX - lastPoint.vx) / slope;
                    if (ratio < 0f) ratio = 0f;
                    if (ratio < collide.ratio)
                    {
                        collide.ratio = ratio;
                        hitBoundary = new int[] { 0, 1 };
                        info.hitBoundary = true;
                    }
                }
            }
            else if (thisPoint.vx < -sidelineX)
            {
                float slope = thisPoint.vx - lastPoint.vx;
                if (slope < 0f)
                {
                    float ratio = (-sidelineX - lastPoint.vx) / slope;
                    if (ratio < 0f) ratio = 0f;
                    if (ratio < collide.ratio)
                    {
                        collide.ratio = ratio;
                        hitBoundary = new int[2];
                        info.hitBoundary = true;
                    }
                }
            }

            // The y edges compete with the x result through collide.ratio, so a corner segment
            // keeps whichever crossing comes first.
            if (thisPoint.vy > sidelineY)
            {
                float slope = thisPoint.vy - lastPoint.vy;
                if (slope > 0f)
                {
                    float ratio = (sidelineY - lastPoint.vy) / slope;
                    if (ratio < collide.ratio)
                    {
                        collide.ratio = ratio;
                        hitBoundary = new int[] { 1, 1 };
                        info.hitBoundary = true;
                    }
                }
            }
            else if (thisPoint.vy < -sidelineY)
            {
                float slope = thisPoint.vy - lastPoint.vy;
                if (slope < 0f)
                {
                    float ratio = (-sidelineY - lastPoint.vy) / slope;
                    if (ratio < collide.ratio)
                    {
                        collide.ratio = ratio;
                        hitBoundary = new int[] { 1, 0 };
                        info.hitBoundary = true;
                    }
                }
            }

            if (collide.ratio < 1f)
            {
                // Converts the hit to time: i = 3, ratio 0.5 and timeStep 1/30 give 2.5/30 ≈ 0.083
                // after baseTime. A time of zero or less is raised to 0.01.
                float timeVal = (i - 1 + collide.ratio) * timeStep;
                if (timeVal <= 0f)
                {
                    timeVal = 0.01f;
                }
                timeVal += baseTime;
                v3d vel = ball.getVelocity(timeVal);
                // A set postIndex marks a post or forcefield contact. Its rebound is v3d.bounce of
                // the velocity with the contact normal, scaled by 0.5.
                if (collide.postIndex > -1)
                {
                    info.t = timeVal;
                    info.pos = collide.pos;
                    info.pPos = collide.pos;
                    info.vel = vel;
                    info.pVel = v3d.scale(v3d.bounce(vel, collide.normal), 0.5f, false);
                    info.postIndex = collide.postIndex;
                    info.hitBoundary = false;
                }
                else
                {
                    // The exit point is interpolated along the segment, and the goal size at that
                    // end decides whether the goal-mouth code applies.
                    v3d impactPos = v3d.add(lastPoint, v3d.scale(v3d.sub(thisPoint, lastPoint, true), collide.ratio, false), true);
                    int sgnVal = 1;
                    if (impactPos.vx < 0f) sgnVal = -1;
                    postY = soccerEngine.goalSize[sgnVal].vy;
                    postZ = soccerEngine.goalSize[sgnVal].vz;
                    if (Mathf.Abs(impactPos.vy) < postY && impactPos.vz < postZ)
                    {
                        hitBoundary[0] = 2;
                    }
                    info.t = timeVal;
                    info.pPos = impactPos;
                    info.pVel = vel;
                    info.boundaryInfo = hitBoundary;
                    info.p1 = lastPoint;
                    info.p2 = thisPoint;
                    info.hitBoundary = true;
                    info.postIndex = -1;
                }
                return info;
            }

            lastPoint = thisPoint;
        }
        return null;
    }

    // Swept sphere vs sphere
    public static void sweptSphereVSphere(v3d s0, v3d s1, v3d C, float rad2, collideData collide, int postIndex)
    {
        // Treats the target as a sphere of squared radius rad2 at C and finds where the segment
        // s0→s1 first enters it, by projecting C onto the motion line. For example, s0 = (0,0,0),
        // s1 = (1,0,0), C = (0.5, 0.1, 0) and rad2 = 0.0225 give dot 0.5, offset² 0.01 and t ≈
        // 0.388. The hit is recorded only if its ratio is below collide.ratio, with a normal
        // pointing from C to the contact.
        v3d d = v3d.sub(s1, s0, true);
        float lengthD = v3d.length(d);
        if (lengthD == 0f) return;
        v3d dNorm = v3d.scale(d, 1f / lengthD, true);
        v3d sphereRel = v3d.sub(C, s0, true);
        float dot = v3d.dot(dNorm, sphereRel);
        // A zero-length segment, or a centre at or behind the start, cannot be hit.
        if (dot <= 0f) return;
        v3d projected = v3d.sub(sphereRel, v3d.scale(dNorm, dot, true), true);
        float projLenSq = v3d.dot(projected, projected);
        if (projLenSq >= rad2) return;
        float t = dot - Mathf.Sqrt(rad2 - projLenSq);
        // A segment starting inside the sphere gets ratio 0.
        if (t < 0f) t = 0f;
        float ratio = t / lengthD;
        v3d intersection = v3d.sub(s1, s0, true);
        intersection = v3d.scale(intersection, ratio, false);
        intersection = v3d.add(intersection, s0, false);
        if (ratio < collide.ratio)
        {
            v3d normal = v3d.sub(intersection, C, true);
            v3d.normalize(normal, false);
            collide.ratio = ratio;
            collide.pos = intersection;
            collide.normal = normal;
            collide.postIndex = postIndex;
        }
    }

    // Swept sphere vs axis
    public static void sweptSphereVAxis(v3d s0, v3d s1, v3d C, int axisIdx, float rad2, collideData collide, int postIndex)
    {
        // Runs the same entry test against an infinite cylinder: zeroing axisIdx in both the
        // motion and the offset reduces it to a circle test in the other two coordinates. Hits
        // past the segment end (ratio > 1) or outside ±C[axisIdx] along the axis are rejected. The
        // stored normal has no axis component.
        v3d d = v3d.sub(s1, s0, true);
        d[axisIdx] = 0f;
        float lenD = v3d.length(d);
        if (lenD == 0f) return;
        v3d dNorm = v3d.scale(d, 1f / lenD, true);
        v3d sphereRel = v3d.sub(C, s0, true);
        sphereRel[axisIdx] = 0f;
        float dot = v3d.dot(dNorm, sphereRel);
        if (dot <= 0f) return;
        v3d projected = v3d.sub(sphereRel, v3d.scale(dNorm, dot, true), false);
        float projLenSq = v3d.dot(projected, projected);
        if (projLenSq >= rad2) return;
        float t = dot - Mathf.Sqrt(rad2 - projLenSq);
        if (t < 0f) t = 0f;
        float ratio = t / lenD;
        if (ratio > 1f) return;
        v3d intersection = v3d.sub(s1, s0, true);
        intersection = v3d.scale(intersection, ratio, false);
        intersection = v3d.add(intersection, s0, false);
        if (intersection[axisIdx] > C[axisIdx] || intersection[axisIdx] < -C[axisIdx])
            return;
        if (ratio < collide.ratio)
        {
            v3d normal = v3d.sub(intersection, C, true);
            normal[axisIdx] = 0f;
            v3d.normalize(normal, false);
            collide.ratio = ratio;
            collide.pos = intersection;
            collide.normal = normal;
            collide.postIndex = postIndex;
        }
    }

    /// <summary>
    /// Uses signed distances to the plane, and only a chord going from the normal side to the far
    /// side (dist0 &gt; 0, dist1 &lt; 0) counts. For example, dist0 = 0.6 and dist1 = -0.2 give
    /// ratio 0.75. The crossing point must lie beyond the goal line and within postY plus a 0.01
    /// margin.
    /// </summary>
    public intersectData intersectGoalPlane(v3d p0, v3d p1, v3d planePos, v3d planeNorm, float postY)
    {
        float pitchX = 52f;
        postY += 0.01f;
        float distToPlane = v3d.dot(planePos, planeNorm);
        float dist0 = v3d.dot(p0, planeNorm) - distToPlane;
        float dist1 = v3d.dot(p1, planeNorm) - distToPlane;
        if (dist0 > 0f && dist1 < 0f)
        {
            float ratio = dist0 / (dist0 - dist1);
            v3d iPoint = v3d.add(p0, v3d.scale(v3d.sub(p1, p0, true), ratio, false), true);
            if (Mathf.Abs(iPoint.vx) > pitchX && Mathf.Abs(iPoint.vy) <= postY)
            {
                return new intersectData(ratio, iPoint);
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same crossing test with no position filter; preCalcSections applies the goal-width
    /// filter itself.
    /// </summary>
    public intersectData intersectSidePlane(v3d p0, v3d p1, v3d planePos, v3d planeNorm)
    {
        float distToPlane = v3d.dot(planePos, planeNorm);
        float dist0 = v3d.dot(p0, planeNorm) - distToPlane;
        float dist1 = v3d.dot(p1, planeNorm) - distToPlane;
        if (dist0 > 0f && dist1 < 0f)
        {
            float ratio = dist0 / (dist0 - dist1);
            v3d iPoint = v3d.add(p0, v3d.scale(v3d.sub(p1, p0, true), ratio, false), true);
            return new intersectData(ratio, iPoint);
        }
        return null;
    }

    /// <summary>
    /// Holds a hit as a fraction t along the tested chord, plus the contact point.
    /// </summary>
    public class intersectData
    {
        public float t;
        public v3d pos;
        public intersectData(float t, v3d pos)
        {
            this.t = t;
            this.pos = pos;
        }
    }
}
