/// <summary>
/// One side's squad for the match: who is listed, the line-up (shirt number to team position) and
/// the tactical instructions, plus a tactics change waiting to take effect.
/// </summary>
public class cSquad
{
	/// <summary>
	/// Team instructions. formationid indexes formationdata.arenaFormations (0..3). The other
	/// values have no source in the fixture, so each starts at its neutral choice: attackingstyle
	/// 1 (no flank preference; 2 both flanks, 3 left, 4 right, 5 middle), mentality 3 (of 1..5),
	/// passingstyleid 2 mixed (1 short, 3 direct), tempoid 2 (1 slow, 3 fast), pressingid 0
	/// (press everywhere; 1 only near goal, 2 only in the own half), tacklingstyle 0 (0..5, 0 and 3
	/// add nothing), no target man or playmaker.
	/// </summary>
	public class cInstructions
	{
		public int formationid;
		public int attackingstyle = 1;
		public int mentality = 3;
		public int passingstyleid = 2;
		public int tempoid = 2;
		public int pressingid;
		public int tacklingstyle;
		public int targetman;
		public int playmaker;
	}

	/// <summary>
	/// A tactics change; a null part leaves that part as it is.
	/// </summary>
	public class cTactics
	{
		public int[] lineUp;
		public cInstructions inst;
	}

	public string homeAway;
	public SeFixtureInfo.SeFixtureInfoTeamData teamInfo;
	cSoccerEngine soccerEngine;

	/// <summary>
	/// Players that start on the pitch.
	/// </summary>
	public int numStart = 5;
	/// <summary>
	/// Highest shirt number the team sheet has room for.
	/// </summary>
	public int totalPlayers;
	/// <summary>
	/// Team position of each shirt number; index 0 unused.
	/// </summary>
	public int[] currentLineUp;
	public cInstructions currentInst;
	/// <summary>
	/// The change waiting for pendingTime, or null.
	/// </summary>
	public cTactics pendingChanges;
	public float pendingTime;

	public cSquad(string homeAway, SeFixtureInfo.SeFixtureInfoTeamData teamInfo, cSoccerEngine soccerEngine)
	{
		this.homeAway = homeAway;
		this.teamInfo = teamInfo;
		this.soccerEngine = soccerEngine;
		totalPlayers = teamInfo.players.Length - 1;
	}

	/// <summary>
	/// Sets the starting instructions and line-up: every shirt at the team position of the same
	/// number, as cTeam.initState places the starters.
	/// </summary>
	public void init(cMatchSetup setup)
	{
		currentInst = new cInstructions();
		currentInst.formationid = teamInfo.formationID;

		// getTeamTactics reads positions 1 to 11 even for smaller sheets.
		int slots = totalPlayers > 11 ? totalPlayers + 1 : 12;
		currentLineUp = new int[slots];
		for (int i = 0; i < slots; i++)
		{
			currentLineUp[i] = i;
		}
		pendingChanges = null;
	}

	/// <summary>
	/// Applies the pending change once its time has come. A new formation is flagged on the team
	/// so the match re-forms it.
	/// </summary>
	public void update(float time)
	{
		if (pendingChanges == null || time < pendingTime)
		{
			return;
		}
		if (pendingChanges.lineUp != null)
		{
			currentLineUp = pendingChanges.lineUp;
		}
		if (pendingChanges.inst != null)
		{
			if (pendingChanges.inst.formationid != currentInst.formationid)
			{
				soccerEngine.match.teams[homeAway].formationChanged = true;
			}
			currentInst = pendingChanges.inst;
		}
		pendingChanges = null;
	}

	public cInstructions getCurrentInst()
	{
		return currentInst;
	}

	public cInstructions getCurrentInstStringKeys()
	{
		return currentInst;
	}

	public cTactics getPendingChangesStringKeys()
	{
		return pendingChanges;
	}

	public void clearPendingChanges()
	{
		pendingChanges = null;
	}

	/// <summary>
	/// A shirt is available when the team sheet lists a player for it.
	/// </summary>
	public bool isAvailable(int shirt)
	{
		return teamInfo.players[shirt] != null;
	}
}
