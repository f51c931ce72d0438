using System;

/// <summary>
/// Player speeds for the match (from cMatchSetup.movements) and the builders of player runs. A run
/// changes velocity at a constant acceleration, then holds the reached velocity to the end point.
/// </summary>
public class cMovement
{
	public cSoccerEngine soccerEngine;
	public float walkSpeed;
	public float jogSpeed;
	public float sprintSpeed;
	/// <summary>
	/// Lowest and highest sprint speed: 90% to 100% of sprintSpeed (a choice, no caller pins it).
	/// </summary>
	public float[] sprintRange;

	public cMovement(cSoccerEngine se) {
		soccerEngine = se;
		walkSpeed = cMatchSetup.movements["walk"];
		jogSpeed = cMatchSetup.movements["jog"];
		sprintSpeed = cMatchSetup.movements["sprint"];
		sprintRange = new float[] { sprintSpeed * 0.9f, sprintSpeed };
	}

	/// <summary>
	/// Random speed in a band, "walk", "jog" or "sprint": walk and jog vary by ±10% around their
	/// speed (a choice), sprint lies in sprintRange.
	/// </summary>
	public float randSpeed(string band) {
		if (band == "sprint") {
			return soccerEngine.rand.minMax(sprintRange[0], sprintRange[1]);
		}
		float speed = walkSpeed;
		if (band == "jog") { speed = jogSpeed; }
		return speed * soccerEngine.rand.minMax(0.9f, 1.1f);
	}

	/// <summary>
	/// Run from start to end that reaches speed as soon as accel allows and holds it. The arrival
	/// time is worked out along the straight line (exact when the start velocity points along it);
	/// the run itself comes from moveByTime, so it always ends exactly at end. stop is the arrival
	/// time.
	/// </summary>
	public static cRun moveBySpeed(v3d start, v3d end, float speed, v3d startVel, float accel) {
		v3d d = v3d.sub(end, start, true);
		float dist = v3d.length(d);
		float u = 0f;
		if (dist > 0f) { u = v3d.dot(startVel, d) / dist; }

		// Time to change from u to speed along the line, and the distance covered meanwhile.
		float t1 = MathF.Abs(speed - u) / accel;
		float s1 = (u + speed) * 0.5f * t1;
		float time;
		if (s1 <= dist) {
			time = t1 + (dist - s1) / speed;
		} else if (u <= speed) {
			// The end comes while still speeding up: dist = u·t + ½·accel·t².
			time = (-u + MathF.Sqrt(u * u + 2f * accel * dist)) / accel;
		} else {
			// The end comes while still slowing down: dist = u·t - ½·accel·t².
			time = (u - MathF.Sqrt(u * u - 2f * accel * dist)) / accel;
		}
		return moveByTime(start, end, time, startVel, accel);
	}

	/// <summary>
	/// Run from start to end arriving exactly at time. With w = (end - start) - startVel·time, the
	/// player accelerates at accel along w for t1 = time - √(time² - 2|w|/accel), then holds the
	/// reached velocity, which lands on end at time. When accel cannot do it, one section with the
	/// constant acceleration 2w/time² is used instead. A time of 0 or less puts the player on end
	/// at rest.
	/// </summary>
	public static cRun moveByTime(v3d start, v3d end, float time, v3d startVel, float accel) {
		if (time <= 0f) {
			return new cRun(end, new v3d(0f, 0f, 0f), 0f);
		}
		v3d w = v3d.sub(v3d.sub(end, start, true), v3d.scale(startVel, time, true), false);
		float k = v3d.length(w);
		float disc = time * time - 2f * k / accel;

		if (k == 0f) {
			return new cRun(start, startVel, time);
		}
		if (disc < 0f) {
			return new cRun(start, startVel, time, v3d.scale(w, 2f / (time * time), false));
		}

		float t1 = time - MathF.Sqrt(disc);
		v3d acc = v3d.scale(w, accel / k, false);
		cRun run = new cRun(start, startVel, time, acc);
		v3d pos1 = cRun.position(run, t1);
		v3d vel1 = cRun.vel(run, t1);
		cRun.addSection(run, t1, pos1, vel1);
		return run;
	}

	/// <summary>
	/// Standing at pos, at rest, for t seconds.
	/// </summary>
	public static cRun standStill(v3d pos, float t) {
		return new cRun(pos, new v3d(0f, 0f, 0f), t);
	}

	/// <summary>
	/// Straight run from start to end at a constant speed from the first moment.
	/// </summary>
	public static cRun createRunFromTo(v3d start, v3d end, float speed) {
		v3d d = v3d.sub(end, start, true);
		float dist = v3d.length(d);
		if (dist == 0f) {
			return standStill(start, 0f);
		}
		return new cRun(start, v3d.scale(d, speed / dist, false), dist / speed);
	}
}
