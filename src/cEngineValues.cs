using System.Collections.Generic;

/// <summary>
/// A scored option of an on-ball decision; options holds what the action needs.
/// </summary>
public class cDecisionScore
{
	public float score;
	public Dictionary<string, object> options;

	public cDecisionScore(float score, Dictionary<string, object> options)
	{
		this.score = score;
		this.options = options;
	}
}

/// <summary>
/// A player named by shirt number and side ("home" or "away").
/// </summary>
public class cPlayerID
{
	public int playerNum;
	public string team;

	public cPlayerID(int playerNum, string team)
	{
		this.playerNum = playerNum;
		this.team = team;
	}
}

/// <summary>
/// Result of an interception check: the earliest interceptor and the index of the ball point he
/// reaches. With no interceptor, player is null, index is -1 and space holds the (negative)
/// nearest miss.
/// </summary>
public class cInterception
{
	public cPlayer player;
	public int index;
	public float space;

	public cInterception(cPlayer player, int index, float space)
	{
		this.player = player;
		this.index = index;
		this.space = space;
	}
}

/// <summary>
/// Players able to cut a kick's line: their team positions, the best time ratio and the list
/// index of the player who has it.
/// </summary>
public class cInterceptors
{
	public float bestRatio;
	public int bestPlayer;
	public List<int> teamPosList;

	public cInterceptors(float bestRatio, int bestPlayer, List<int> teamPosList)
	{
		this.bestRatio = bestRatio;
		this.bestPlayer = bestPlayer;
		this.teamPosList = teamPosList;
	}
}

/// <summary>
/// The first player to reach a point and the time he needs; player may be null.
/// </summary>
public class cClosestPlayer
{
	public cPlayer player;
	public float time;

	public cClosestPlayer(cPlayer player, float time)
	{
		this.player = player;
		this.time = time;
	}
}

/// <summary>
/// A player with a distance (or time) to sort or pick by: the nearest player to a point, or a
/// marking candidate.
/// </summary>
public class cNearest
{
	public cPlayer player;
	public float dist;

	public cNearest(cPlayer player, float dist)
	{
		this.player = player;
		this.dist = dist;
	}
}

/// <summary>
/// A dead-ball taker or receiver: his shirt number, the time he needs and the outcome state
/// (0 when he is in place).
/// </summary>
public class cDeadballPlayerNum
{
	public int playerNum;
	public float time;
	public int state;

	public cDeadballPlayerNum(int playerNum, float time, int state)
	{
		this.playerNum = playerNum;
		this.time = time;
		this.state = state;
	}
}

/// <summary>
/// Options for moving a team into formation. speed 0 lets each player pick his own; maxTime 0
/// does not stretch the runs; jiggleDist 0 jiggles every position; playersToIgnore holds team
/// positions. pullScale (how strongly the formation is pulled toward the ball) is a chosen 0.5,
/// since the dead-ball callers set 1 explicitly where they want the full pull.
/// </summary>
public class cFormationOptions
{
	public float speed;
	public float maxTime;
	public float pullScale = 0.5f;
	public float biasMod;
	public float jiggleDist;
	public List<int> playersToIgnore;
	public bool destOffside;

	public cFormationOptions()
	{
	}
}

/// <summary>
/// A formation drawn on a grid of numcols by numrows cells.
/// </summary>
public class cFormationData
{
	public v2d[] positions;
	public int numcols;
	public int numrows;
}

/// <summary>
/// An ability card in play. data[2] holds the seconds it has left.
/// </summary>
public class cTeamCard
{
	public int ID;
	public float[] data;
	public Dictionary<string, object> info;

	public cTeamCard(int abilityID, float[] data, Dictionary<string, object> info)
	{
		this.ID = abilityID;
		this.data = data;
		this.info = info;
	}

	/// <summary>
	/// A copy with its own data, so each holder counts down separately.
	/// </summary>
	public cTeamCard clone()
	{
		return new cTeamCard(ID, (float[])data.Clone(), new Dictionary<string, object>(info));
	}
}

/// <summary>
/// The modifier one card slot puts on a player: scale multiplies, add names the ball effect to
/// show (effect id + 1, 0 for none).
/// </summary>
public class cCard
{
	public float scale = 1f;
	public int add;

	public void setScale(float scale)
	{
		this.scale = scale;
	}

	public void setAdd(int add)
	{
		this.add = add;
	}

	/// <summary>
	/// Ends the card's effect.
	/// </summary>
	public void remove()
	{
		reset();
	}

	public void reset()
	{
		scale = 1f;
		add = 0;
	}
}
