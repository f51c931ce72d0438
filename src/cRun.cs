using System.Collections.Generic;

/// <summary>
/// One piece of a player's run: from time t the player is at pos + vel·dt + ½·acc·dt².
/// </summary>
public class cRunSection
{
	public float t;
	public v3d pos;
	public v3d vel;
	public v3d acc;

	public cRunSection(float t, v3d pos, v3d vel, v3d acc) {
		this.t = t; this.pos = pos; this.vel = vel; this.acc = acc;
	}
}

/// <summary>
/// One piece of a ball flight (p3d): from time t it starts at pos with vel under force.
/// </summary>
public class cCurveSection
{
	public float t;
	public v3d pos;
	public v3d vel;
	public v3d force;

	public cCurveSection(float t, v3d pos, v3d vel, v3d force) {
		this.t = t; this.pos = pos; this.vel = vel; this.force = force;
	}
}

/// <summary>
/// A player's movement in the current state as sections in time order. Only the first numSections
/// entries are in use (a replayed state can leave spare ones behind). Times past stop are read as
/// stop, so the player holds where the run ends.
/// </summary>
public class cRun
{
	public List<cRunSection> sections = new List<cRunSection>();
	public int numSections;
	public float stop;

	cRun() {}

	/// <summary>
	/// One section from time 0 at a copy of pos and vel (acc zero when null); stop is t.
	/// </summary>
	public cRun(v3d pos, v3d vel, float t, v3d acc = null) {
		if (acc == null) { acc = new v3d(0f, 0f, 0f); }
		sections.Add(new cRunSection(0f, v3d.clone(pos), v3d.clone(vel), v3d.clone(acc)));
		numSections = 1;
		stop = t;
	}

	/// <summary>
	/// The last section in use that starts at or before t, or the first one for earlier t.
	/// </summary>
	static cRunSection sectionAt(cRun run, float t) {
		int index = 0;
		while (index + 1 < run.numSections && run.sections[index + 1].t <= t) {
			index++;
		}
		return run.sections[index];
	}

	/// <summary>
	/// New position at t, with t no later than stop.
	/// </summary>
	public static v3d position(cRun run, float t) {
		if (t > run.stop) { t = run.stop; }
		cRunSection s = sectionAt(run, t);
		float dt = t - s.t;
		float h = 0.5f * dt * dt;
		return new v3d(s.pos.vx + s.vel.vx * dt + s.acc.vx * h,
			s.pos.vy + s.vel.vy * dt + s.acc.vy * h,
			s.pos.vz + s.vel.vz * dt + s.acc.vz * h);
	}

	/// <summary>
	/// New velocity at t, with t no later than stop (the velocity the run ends with is kept).
	/// </summary>
	public static v3d vel(cRun run, float t) {
		if (t > run.stop) { t = run.stop; }
		cRunSection s = sectionAt(run, t);
		float dt = t - s.t;
		return new v3d(s.vel.vx + s.acc.vx * dt, s.vel.vy + s.acc.vy * dt, s.vel.vz + s.acc.vz * dt);
	}

	public v3d vel(float t) {
		return vel(this, t);
	}

	/// <summary>
	/// Same as vel; the result is always a new vector, whatever copy says.
	/// </summary>
	public static v3d velocity(cRun run, float t, bool copy) {
		return vel(run, t);
	}

	/// <summary>
	/// Deep copy of the sections in use into to (a new run when null); returns to.
	/// </summary>
	public static cRun copy(cRun from, cRun to) {
		if (to == null) { to = new cRun(); }
		to.sections.Clear();
		for (int i = 0; i < from.numSections; i++) {
			cRunSection s = from.sections[i];
			to.sections.Add(new cRunSection(s.t, v3d.clone(s.pos), v3d.clone(s.vel), v3d.clone(s.acc)));
		}
		to.numSections = from.numSections;
		to.stop = from.stop;
		return to;
	}

	/// <summary>
	/// Drops the part before t and shifts the rest so that t becomes time 0. A t at or past stop
	/// leaves the player held at the end with stop 0 and returns false (nothing left).
	/// </summary>
	public static bool chop(cRun run, float t) {
		bool left = t < run.stop;
		if (!left) { t = run.stop; }

		int index = 0;
		while (index + 1 < run.numSections && run.sections[index + 1].t <= t) {
			index++;
		}
		cRunSection s = run.sections[index];
		v3d pos = position(run, t);
		v3d v = vel(run, t);

		run.sections.RemoveRange(run.numSections, run.sections.Count - run.numSections);
		run.sections.RemoveRange(0, index);
		run.numSections -= index;
		run.sections[0] = new cRunSection(0f, pos, v, v3d.clone(s.acc));
		for (int i = 1; i < run.numSections; i++) {
			run.sections[i].t -= t;
		}
		run.stop -= t;
		return left;
	}

	/// <summary>
	/// Stretches the run in time by f over the same path: times times f, velocities over f,
	/// accelerations over f².
	/// </summary>
	public static void scale(cRun run, float f) {
		for (int i = 0; i < run.numSections; i++) {
			cRunSection s = run.sections[i];
			s.t *= f;
			v3d.scale(s.vel, 1f / f, false);
			v3d.scale(s.acc, 1f / (f * f), false);
		}
		run.stop *= f;
	}

	/// <summary>
	/// Makes the run come to rest at its end point: braking starts where stopping from the end
	/// speed at decel would take, and the run then slows evenly to zero at the same end point
	/// (exactly there when the last stretch is straight). stop moves to the moment of rest.
	/// </summary>
	public static void stopAtEnd(cRun run, float decel) {
		v3d end = position(run, run.stop);
		float speed = v3d.length(vel(run, run.stop));
		if (speed == 0f) { return; }

		// Braking evenly from speed to rest takes speed/decel, over which a constant speed run
		// would have covered half as much again; so braking starts half that time before stop.
		float t = run.stop - speed / decel * 0.5f;
		if (t < 0f) { t = 0f; }
		v3d pos = position(run, t);
		v3d v = vel(run, t);
		float dist = v3d.dist(pos, end);
		float s = v3d.length(v);

		int n = 0;
		while (n < run.numSections && run.sections[n].t <= t) {
			n++;
		}
		run.sections.RemoveRange(n, run.sections.Count - n);
		run.numSections = n;

		if (dist == 0f || s == 0f) {
			addSection(run, t, pos, new v3d(0f, 0f, 0f));
			run.stop = t;
			return;
		}
		float time = 2f * dist / s;
		addSection(run, t, pos, v, v3d.scale(v, -1f / time, true));
		run.stop = t + time;
	}

	/// <summary>
	/// Adds braking at decel after the end of the run, so the player runs on past the end point
	/// and comes to rest; stop moves to the moment of rest.
	/// </summary>
	public static void AddStop(cRun run, float decel) {
		v3d v = vel(run, run.stop);
		float speed = v3d.length(v);
		if (speed == 0f) { return; }
		addSection(run, run.stop, position(run, run.stop), v, v3d.scale(v, -decel / speed, true));
		run.stop += speed / decel;
	}

	/// <summary>
	/// Appends a section after the ones in use (reusing a spare slot if there is one). The vectors
	/// are kept, not copied; acc is zero when not given.
	/// </summary>
	public static void addSection(cRun run, float t, v3d pos, v3d vel, v3d acc = null) {
		if (acc == null) { acc = new v3d(0f, 0f, 0f); }
		cRunSection s = new cRunSection(t, pos, vel, acc);
		if (run.sections.Count > run.numSections) {
			run.sections[run.numSections] = s;
		} else {
			run.sections.Add(s);
		}
		run.numSections++;
	}
}
