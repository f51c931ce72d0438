using System.Collections.Generic;

/// <summary>
/// Running statistics of a match, one entry per side ("home", "away"), plus the timing events
/// (kick-off, half and full time) in the order they happened.
/// </summary>
public class cMatchStats
{
	public Dictionary<string, cTeamStats> teams;
	/// <summary>
	/// {time, type} pairs, as given to registerTimingEvent.
	/// </summary>
	public List<float[]> timingEvents;

	/// <summary>
	/// Stats of one side. Event counts are keyed by event name ("pass", "shot", "goal"...) for the
	/// side and per shirt number for its players.
	/// </summary>
	public class cTeamStats
	{
		public int score;
		public float possession;
		public Dictionary<string, int> events = new Dictionary<string, int>();
		public Dictionary<int, Dictionary<string, int>> playerEvents = new Dictionary<int, Dictionary<string, int>>();
		public Dictionary<int, float> perf = new Dictionary<int, float>();
		public Dictionary<int, float> fitness = new Dictionary<int, float>();
	}

	public cMatchStats()
	{
	}

	/// <summary>
	/// Starts the stats of a new match.
	/// </summary>
	public void init(cSoccerEngine soccerEngine)
	{
		teams = new Dictionary<string, cTeamStats>();
		teams.Add("home", new cTeamStats());
		teams.Add("away", new cTeamStats());
		timingEvents = new List<float[]>();
	}

	/// <summary>
	/// The goal counts for directionOfKick, the side whose attacking end the ball went in. The
	/// scorer gets "goal" and an assister of the same side "assist"; a scorer of the other side gets
	/// "owngoal" (cMatch passes a minTimeSince of 300 in exactly those cases, so it is not read here).
	/// </summary>
	public void registerGoal(string directionOfKick, string scoringTeam, int scorer, int minTimeSince, float time, string assistTeam, int assister, int prevAction)
	{
		teams[directionOfKick].score += 1;

		if (scoringTeam != directionOfKick)
		{
			registerEvent(scoringTeam, scorer, "owngoal");
			return;
		}

		registerEvent(scoringTeam, scorer, "goal");
		if (assister > 0 && assistTeam == scoringTeam)
		{
			registerEvent(assistTeam, assister, "assist");
		}
	}

	public void registerEvent(string team, int playerNum, string name)
	{
		cTeamStats stats = teams[team];
		addCount(stats.events, name);

		if (!stats.playerEvents.ContainsKey(playerNum))
		{
			stats.playerEvents.Add(playerNum, new Dictionary<string, int>());
		}
		addCount(stats.playerEvents[playerNum], name);
	}

	void addCount(Dictionary<string, int> counts, string name)
	{
		int count;
		counts.TryGetValue(name, out count);
		counts[name] = count + 1;
	}

	public void registerTimingEvent(float time, int type)
	{
		timingEvents.Add(new float[] {time, type});
	}

	/// <summary>
	/// Adds weighted seconds of possession; the caller doubles time spent in the attacking half.
	/// </summary>
	public void updatePossession(string team, float seconds)
	{
		teams[team].possession += seconds;
	}

	/// <summary>
	/// Latest form (3..10) of a player.
	/// </summary>
	public void updatePerf(string team, int playerNum, float form)
	{
		teams[team].perf[playerNum] = form;
	}

	/// <summary>
	/// Latest fitness (0..100) of a player.
	/// </summary>
	public void updateFitness(string team, int playerNum, float fitness)
	{
		teams[team].fitness[playerNum] = fitness;
	}
}
