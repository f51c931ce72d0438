/*
 * Turns a player record into simulated attribute scores on a 1 to 20 scale, and can also fold them
 * into a few group scores out of 100. getPlayerAttributes merges a base record with an override
 * record and fills an AttrPlayerStruct. setAttributesForPlayer then ranks any attribute votes,
 * picks a position description (from the position bitmask if none is given) and hands off to
 * setAttributesByDescription. That method walks the keeper or outfield attribute list and calls
 * setAttribute for each one, using the weight row for the description. setAttribute scales each
 * weight by a rating-based cap and subtracts rating and age penalties. getGroupedPlayerAttributes
 * averages chosen indices per group and rescales the result with attributeOutOf100.
 */
using System;
using System.Collections.Generic;

public class PlayerAttributes
{
	/// <summary>
	/// Attribute IDs are slots in the 30-element double array that setAttributesForPlayer
	/// allocates, and setAttribute switches on them.
	/// </summary>
	public const int CONST_ATTRIBUTE_AGGRESSION = 0;

	public const int CONST_ATTRIBUTE_COMPOSURE = 1;

	public const int CONST_ATTRIBUTE_CONCENTRATION = 2;

	public const int CONST_ATTRIBUTE_DETERMINATION = 3;

	public const int CONST_ATTRIBUTE_PACE = 4;

	public const int CONST_ATTRIBUTE_STRENGTH = 5;

	public const int CONST_ATTRIBUTE_AERIALABILITY = 6;

	public const int CONST_ATTRIBUTE_FLAIR = 7;

	public const int CONST_ATTRIBUTE_LEADERSHIP = 8;

	public const int CONST_ATTRIBUTE_LONGTHROWS = 9;

	public const int CONST_ATTRIBUTE_FITNESS = 28;

	public const int CONST_ATTRIBUTE_MARKING = 10;

	public const int CONST_ATTRIBUTE_TACKLING = 11;

	public const int CONST_ATTRIBUTE_POSITIONING = 12;

	public const int CONST_ATTRIBUTE_CREATIVITY = 13;

	public const int CONST_ATTRIBUTE_MOVEMENT = 14;

	public const int CONST_ATTRIBUTE_FINISHING = 15;

	public const int CONST_ATTRIBUTE_DRIBBLING = 16;

	public const int CONST_ATTRIBUTE_LONGSHOTS = 17;

	public const int CONST_ATTRIBUTE_CROSSING = 18;

	public const int CONST_ATTRIBUTE_CONTROL = 19;

	public const int CONST_ATTRIBUTE_LONGPASSING = 20;

	public const int CONST_ATTRIBUTE_PASSING = 21;

	public const int CONST_ATTRIBUTE_CORNERS = 22;

	public const int CONST_ATTRIBUTE_FREEKICKS = 23;

	public const int CONST_ATTRIBUTE_PENALTIES = 24;

	public const int CONST_ATTRIBUTE_STAMINA = 25;

	public const int CONST_ATTRIBUTE_VOLLEYING = 26;

	public const int CONST_ATTRIBUTE_WORKRATE = 27;

	/// <summary>
	/// Keeper IDs reuse outfield slots 10 to 16, so which meaning a slot has depends only on
	/// whether the player is a goalkeeper.
	/// </summary>
	public const int CONST_ATTRIBUTE_KEEPER_COMMANDOFAREA = 10;

	public const int CONST_ATTRIBUTE_KEEPER_DISTRIBUTION = 11;

	public const int CONST_ATTRIBUTE_KEEPER_HANDLING = 12;

	public const int CONST_ATTRIBUTE_KEEPER_ONEONONES = 13;

	public const int CONST_ATTRIBUTE_KEEPER_SHOTSTOPPING = 14;

	public const int CONST_ATTRIBUTE_KEEPER_POSITIONING = 15;

	public const int CONST_ATTRIBUTE_KEEPER_SAVINGPENALTIES = 16;

	public const int CONST_ATTRIBUTE_MAX_VALUE = 29;

	public const int CONST_PLAYER_OUTFIELD_ATTRIBUTE = 0;

	public const int CONST_PLAYER_KEEPER_ATTRIBUTE = 1;

	public const int CONST_ATTRIBUTE_TYPE_TECHNICAL = 0;

	public const int CONST_ATTRIBUTE_TYPE_MENTAL = 1;

	public const int CONST_ATTRIBUTE_TYPE_PHYSICAL = 2;

	public const int CONST_ATTRIBUTE_TYPE_HIDDEN = 3;

	public const int ATTR_MAX_PLAYER_RATING = 40;

	/// <summary>
	/// Position values are single-bit flags; the group masks are ORs of their three bits, e.g. D =
	/// 14 = DL 2 | DC 4 | DR 8 and F = 57344 = 8192 | 16384 | 32768.
	/// </summary>
	public const int PLAYER_POS_GK = 1;

	public const int PLAYER_POS_D = 14;

	public const int PLAYER_POS_DM = 112;

	public const int PLAYER_POS_M = 896;

	public const int PLAYER_POS_AM = 7168;

	public const int PLAYER_POS_F = 57344;

	public const int PLAYER_POS_DL = 2;

	public const int PLAYER_POS_DC = 4;

	public const int PLAYER_POS_DR = 8;

	public const int PLAYER_POS_DML = 16;

	public const int PLAYER_POS_DMC = 32;

	public const int PLAYER_POS_DMR = 64;

	public const int PLAYER_POS_ML = 128;

	public const int PLAYER_POS_MC = 256;

	public const int PLAYER_POS_MR = 512;

	public const int PLAYER_POS_AML = 1024;

	public const int PLAYER_POS_AMC = 2048;

	public const int PLAYER_POS_AMR = 4096;

	public const int PLAYER_POS_FL = 8192;

	public const int PLAYER_POS_FC = 16384;

	public const int PLAYER_POS_FR = 32768;

	/// <summary>
	/// Description codes are the keys of attributesByDescription; getNumberOfVotedAttributesToUse
	/// treats 1 as keeper and anything below 20 as a defender.
	/// </summary>
	public const int CONST_POSITION_DESC_KEEPER = 1;

	public const int CONST_POSITION_DESC_STOPPER = 10;

	public const int CONST_POSITION_DESC_GENERAL_DEF = 11;

	public const int CONST_POSITION_DESC_BALL_PLAYING_DEF = 12;

	public const int CONST_POSITION_DESC_FULLBACK = 13;

	public const int CONST_POSITION_DESC_WINGBACK = 14;

	public const int CONST_POSITION_DESC_BALL_WINNING_MID = 20;

	public const int CONST_POSITION_DESC_DEEP_PLAYMAKER = 21;

	public const int CONST_POSITION_DESC_BOX_TO_BOX_MID = 22;

	public const int CONST_POSITION_DESC_GENERAL_MID = 23;

	public const int CONST_POSITION_DESC_PLAY_MAKER = 24;

	public const int CONST_POSITION_DESC_WIDE_MID = 25;

	public const int CONST_POSITION_DESC_WINGER = 27;

	public const int CONST_POSITION_DESC_ADV_PLAYMAKER = 28;

	public const int CONST_POSITION_DESC_TARGET_MAN = 40;

	public const int CONST_POSITION_DESC_FINISHER = 41;

	public const int CONST_POSITION_DESC_WIDE_FWD = 42;

	public const int CONST_POSITION_DESC_DEEP_FWD = 43;

	public const int CONST_POSITION_DESC_GENERAL_FWD = 44;

	/// <summary>
	/// Attribute IDs visited for goalkeepers, in the order that lines up with the weight rows in
	/// attributesByDescription.
	/// </summary>
	public int[] allAttributesKeeper;

	/// <summary>
	/// Attribute IDs visited for outfield players; position i here pairs with weight i of the
	/// chosen description row.
	/// </summary>
	public int[] allAttributesOutfield;

	/// <summary>
	/// Maps each goalkeeper group to the attribute IDs that are averaged into it.
	/// </summary>
	public Dictionary<GroupedGKAttributes, int[]> gkGroupAttributes;

	public Dictionary<GroupedOutfieldAttributes, int[]> outfieldGroupAttributes;

	/// <summary>
	/// Maps a description code to per-slot weights, read by position in allAttributesKeeper or
	/// allAttributesOutfield and not by attribute ID.
	/// </summary>
	private Dictionary<int, double[]> attributesByDescription;

	/// <summary>
	/// Shared instance handed out by Instance(), created on first request.
	/// </summary>
	private static PlayerAttributes instance;

	public PlayerAttributes()
	{
		// Keeper order: indices 10 to 16, then composure, pace, strength, aerial ability,
		// aggression, concentration, leadership, tackling slot 11.
		this.allAttributesKeeper = new int[]
		{
			10,
			12,
			13,
			14,
			15,
			16,
			1,
			4,
			5,
			6,
			0,
			2,
			8,
			11
		};
		// 25 outfield IDs; the description rows for outfield codes hold 26 weights, and only the
		// first 25 are read.
		this.allAttributesOutfield = new int[]
		{
			10,
			11,
			12,
			14,
			15,
			16,
			17,
			18,
			1,
			19,
			20,
			21,
			4,
			5,
			6,
			25,
			27,
			0,
			2,
			7,
			8,
			13,
			24,
			23,
			22
		};
		// Group arrays are indexed by (int)key in groupGKAttributes, so the enum values must run
		// from 0 to Count-1.
		this.gkGroupAttributes = new Dictionary<GroupedGKAttributes, int[]>();
		// The goalkeeping group mixes keeper slots with concentration (2).
		this.gkGroupAttributes.Add(GroupedGKAttributes.Goalkeeping, new int[]
		{
			10,
			12,
			13,
			14,
			15,
			2,
			16
		});
		this.gkGroupAttributes.Add(GroupedGKAttributes.Passing, new int[]
		{
			11
		});
		this.gkGroupAttributes.Add(GroupedGKAttributes.Strength, new int[]
		{
			0,
			6,
			5
		});
		this.gkGroupAttributes.Add(GroupedGKAttributes.Pace, new int[]
		{
			4
		});
		// Same rule as the keeper groups: the enum values of GroupedOutfieldAttributes must be 0
		// to Count-1, because they serve as array indices.
		this.outfieldGroupAttributes = new Dictionary<GroupedOutfieldAttributes, int[]>();
		this.outfieldGroupAttributes.Add(GroupedOutfieldAttributes.Tackling, new int[]
		{
			11,
			12,
			10
		});
		this.outfieldGroupAttributes.Add(GroupedOutfieldAttributes.Shooting, new int[]
		{
			15
		});
		this.outfieldGroupAttributes.Add(GroupedOutfieldAttributes.Passing, new int[]
		{
			21,
			1
		});
		this.outfieldGroupAttributes.Add(GroupedOutfieldAttributes.Pace, new int[]
		{
			4
		});
		this.outfieldGroupAttributes.Add(GroupedOutfieldAttributes.Strength, new int[]
		{
			6,
			5
		});
		this.outfieldGroupAttributes.Add(GroupedOutfieldAttributes.Dribbling, new int[]
		{
			16,
			7
		});
		// Each row must have at least as many weights as the list chosen from the player's
		// position, or the lookup in setAttributesByDescription runs past its end.
		this.attributesByDescription = new Dictionary<int, double[]>();
		// Keeper row: 14 weights matching allAttributesKeeper one to one.
		this.attributesByDescription.Add(1, new double[]
		{
			1.0,
			1.0,
			1.0,
			1.0,
			1.0,
			1.0,
			0.9,
			0.7,
			0.8,
			1.0,
			0.8,
			1.0,
			0.5,
			1.0
		});
		// Outfield rows follow; weight i applies to allAttributesOutfield[i], so the first three
		// weights here cover marking, tackling and positioning.
		this.attributesByDescription.Add(10, new double[]
		{
			1.0,
			1.0,
			1.0,
			0.5,
			0.5,
			0.5,
			0.6,
			0.6,
			0.95,
			0.95,
			0.8,
			0.8,
			0.7,
			0.9,
			1.0,
			0.8,
			0.8,
			1.0,
			1.0,
			0.5,
			0.5,
			0.5,
			0.6,
			0.6,
			0.5,
			0.6
		});
		this.attributesByDescription.Add(11, new double[]
		{
			1.0,
			1.0,
			1.0,
			0.6,
			0.5,
			0.5,
			0.6,
			0.6,
			0.95,
			0.95,
			0.8,
			0.9,
			0.7,
			0.8,
			1.0,
			0.8,
			0.8,
			0.9,
			1.0,
			0.5,
			0.5,
			0.6,
			0.6,
			0.6,
			0.5,
			0.6
		});
		this.attributesByDescription.Add(12, new double[]
		{
			1.0,
			1.0,
			1.0,
			0.8,
			0.6,
			0.8,
			0.8,
			0.7,
			1.0,
			1.0,
			0.9,
			1.0,
			0.7,
			0.8,
			0.9,
			0.8,
			0.8,
			0.9,
			1.0,
			0.6,
			0.5,
			0.8,
			0.7,
			0.7,
			0.6,
			0.7
		});
		this.attributesByDescription.Add(13, new double[]
		{
			1.0,
			1.0,
			1.0,
			0.8,
			0.6,
			0.7,
			0.7,
			0.9,
			0.95,
			0.95,
			0.8,
			0.9,
			0.8,
			0.7,
			0.6,
			0.9,
			1.0,
			0.8,
			1.0,
			0.5,
			0.5,
			0.6,
			0.7,
			0.7,
			0.6,
			0.8
		});
		this.attributesByDescription.Add(14, new double[]
		{
			0.9,
			0.9,
			0.9,
			0.9,
			0.7,
			0.9,
			0.8,
			1.0,
			0.95,
			0.95,
			0.9,
			0.9,
			0.9,
			0.7,
			0.6,
			1.0,
			1.0,
			0.8,
			0.9,
			0.6,
			0.6,
			0.8,
			0.8,
			0.8,
			0.6,
			0.9
		});
		this.attributesByDescription.Add(20, new double[]
		{
			1.0,
			1.0,
			1.0,
			0.8,
			0.7,
			0.7,
			0.7,
			0.7,
			0.95,
			0.95,
			0.8,
			0.9,
			0.8,
			0.8,
			0.6,
			1.0,
			1.0,
			1.0,
			1.0,
			0.5,
			0.5,
			0.7,
			0.7,
			0.8,
			0.6,
			0.8
		});
		this.attributesByDescription.Add(21, new double[]
		{
			0.7,
			0.9,
			0.9,
			0.9,
			0.8,
			0.8,
			0.9,
			0.9,
			1.0,
			1.0,
			1.0,
			1.0,
			0.7,
			0.7,
			0.7,
			0.8,
			0.8,
			0.8,
			0.9,
			0.8,
			0.5,
			1.0,
			0.8,
			0.9,
			0.7,
			0.9
		});
		this.attributesByDescription.Add(22, new double[]
		{
			0.8,
			0.9,
			0.9,
			1.0,
			0.9,
			0.9,
			1.0,
			0.9,
			0.95,
			0.95,
			0.9,
			1.0,
			0.8,
			0.8,
			0.8,
			1.0,
			1.0,
			0.9,
			0.8,
			0.8,
			0.5,
			0.9,
			0.8,
			0.9,
			0.8,
			0.8
		});
		this.attributesByDescription.Add(23, new double[]
		{
			0.8,
			0.9,
			0.9,
			0.9,
			0.9,
			0.8,
			0.9,
			0.8,
			0.95,
			0.95,
			0.9,
			1.0,
			0.8,
			0.7,
			0.8,
			1.0,
			1.0,
			0.8,
			0.8,
			0.8,
			0.5,
			0.8,
			0.8,
			0.9,
			0.8,
			0.8
		});
		this.attributesByDescription.Add(24, new double[]
		{
			0.8,
			0.8,
			1.0,
			1.0,
			0.9,
			0.9,
			1.0,
			0.9,
			1.0,
			1.0,
			1.0,
			1.0,
			0.7,
			0.7,
			0.7,
			0.9,
			0.9,
			0.7,
			0.8,
			0.8,
			0.5,
			1.0,
			0.8,
			0.9,
			0.8,
			0.9
		});
		this.attributesByDescription.Add(25, new double[]
		{
			0.8,
			0.9,
			0.8,
			0.9,
			0.8,
			0.9,
			0.9,
			1.0,
			0.95,
			0.95,
			0.9,
			0.9,
			0.8,
			0.7,
			0.6,
			1.0,
			1.0,
			0.8,
			0.7,
			0.8,
			0.5,
			0.9,
			0.8,
			0.9,
			0.8,
			0.9
		});
		this.attributesByDescription.Add(27, new double[]
		{
			0.6,
			0.6,
			0.6,
			1.0,
			0.9,
			1.0,
			0.9,
			1.0,
			0.95,
			0.95,
			0.9,
			0.9,
			0.9,
			0.7,
			0.6,
			0.9,
			0.9,
			0.6,
			0.6,
			1.0,
			0.5,
			1.0,
			0.8,
			0.9,
			0.8,
			1.0
		});
		this.attributesByDescription.Add(28, new double[]
		{
			0.6,
			0.6,
			0.9,
			1.0,
			0.9,
			1.0,
			1.0,
			0.9,
			1.0,
			1.0,
			1.0,
			1.0,
			0.7,
			0.7,
			0.7,
			0.8,
			0.8,
			0.6,
			0.7,
			1.0,
			0.5,
			1.0,
			0.8,
			1.0,
			0.8,
			0.9
		});
		this.attributesByDescription.Add(40, new double[]
		{
			0.4,
			0.4,
			0.4,
			0.9,
			1.0,
			0.8,
			0.9,
			0.7,
			0.95,
			0.95,
			0.6,
			0.8,
			0.7,
			0.9,
			1.0,
			0.9,
			1.0,
			0.9,
			0.8,
			0.8,
			0.5,
			0.7,
			0.9,
			0.8,
			0.8,
			0.6
		});
		this.attributesByDescription.Add(41, new double[]
		{
			0.3,
			0.3,
			0.3,
			1.0,
			1.0,
			0.8,
			0.9,
			0.7,
			1.0,
			1.0,
			0.6,
			0.8,
			0.8,
			0.7,
			0.9,
			0.8,
			0.8,
			0.8,
			0.8,
			0.8,
			0.5,
			0.7,
			1.0,
			0.8,
			0.9,
			0.6
		});
		this.attributesByDescription.Add(42, new double[]
		{
			0.3,
			0.3,
			0.3,
			1.0,
			1.0,
			1.0,
			0.9,
			0.9,
			0.95,
			0.95,
			0.7,
			0.9,
			0.9,
			0.7,
			0.7,
			0.9,
			0.9,
			0.6,
			0.6,
			1.0,
			0.5,
			0.9,
			1.0,
			1.0,
			0.8,
			0.9
		});
		this.attributesByDescription.Add(43, new double[]
		{
			0.3,
			0.3,
			0.3,
			1.0,
			1.0,
			1.0,
			1.0,
			0.9,
			0.95,
			0.95,
			0.8,
			1.0,
			0.7,
			0.8,
			0.8,
			0.8,
			0.9,
			0.8,
			0.8,
			1.0,
			0.5,
			1.0,
			0.9,
			0.9,
			0.9,
			0.8
		});
		this.attributesByDescription.Add(44, new double[]
		{
			0.3,
			0.3,
			0.3,
			1.0,
			1.0,
			0.9,
			0.9,
			0.9,
			0.95,
			0.95,
			0.8,
			0.9,
			0.8,
			0.8,
			0.9,
			0.8,
			1.0,
			0.8,
			0.7,
			0.8,
			0.5,
			0.8,
			0.9,
			0.9,
			0.8,
			0.8
		});
	}

	/// <summary>
	/// Creates the instance on the first call and returns the same object afterwards.
	/// </summary>
	public static PlayerAttributes Instance()
	{
		if (PlayerAttributes.instance == null)
		{
			PlayerAttributes.instance = new PlayerAttributes();
		}
		return PlayerAttributes.instance;
	}

	public int[] getGroupedPlayerAttributes(PlayerData playerData)
	{
		// The blank PlayerData acts as the override record, so every field falls back to
		// playerData wherever the blank one holds 0 or null.
		PlayerData newPlayerData = new PlayerData();
		return this.getGroupedPlayerAttributes(playerData, newPlayerData);
	}

	public int[] getGroupedPlayerAttributes(PlayerData playerData, PlayerData newPlayerData)
	{
		// Raw attributes are computed first; the keeper/outfield choice below uses the same
		// override-first position rule as getPlayerAttributes.
		double[] playerAttributes = this.getPlayerAttributes(playerData, newPlayerData);
		int[] result;
		// Only a position of exactly 1 (GK alone) counts as a keeper here; a combined bitmask such
		// as 1|4 goes to the outfield grouping.
		if (((newPlayerData.positionID != 0) ? newPlayerData.positionID : playerData.positionID) == 1)
		{
			result = this.groupGKAttributes(playerAttributes);
		}
		else
		{
			result = this.groupOutfieldAttributes(playerAttributes);
		}
		return result;
	}

	public double[] getPlayerAttributes(PlayerData playerData)
	{
		PlayerData newPlayerData = new PlayerData();
		return this.getPlayerAttributes(playerData, newPlayerData);
	}

	public double[] getPlayerAttributes(PlayerData playerData, PlayerData newPlayerData)
	{
		AttrPlayerStruct playerdata = new AttrPlayerStruct();
		AttrOpts opts = new AttrOpts();
		// Each field takes the override value when it is nonzero (or non-null for the string),
		// otherwise the base value; pos and prefpos get the same value.
		playerdata.pos = ((newPlayerData.positionID != 0) ? newPlayerData.positionID : playerData.positionID);
		playerdata.prefpos = ((newPlayerData.positionID != 0) ? newPlayerData.positionID : playerData.positionID);
		playerdata.desc = ((newPlayerData.positionDescription != 0) ? newPlayerData.positionDescription : playerData.positionDescription);
		// rating comes from levelRating and potential from rating; both are later shifted down by
		// 59 in setAttributesByDescription.
		playerdata.rating = ((newPlayerData.levelRating != 0) ? newPlayerData.levelRating : playerData.levelRating);
		playerdata.potential = ((newPlayerData.rating != 0) ? newPlayerData.rating : playerData.rating);
		playerdata.age = ((newPlayerData.age != 0) ? newPlayerData.age : playerData.age);
		playerdata.numvotes = ((newPlayerData.attrNumVotes != 0) ? newPlayerData.attrNumVotes : playerData.attrNumVotes);
		// Votes are used only when there is a nonzero vote count and, as checked next, a non-empty
		// vote string.
		playerdata.usevotes = (playerdata.numvotes != 0);
		playerdata.attrsstr = ((newPlayerData.attrStr != null) ? newPlayerData.attrStr : playerData.attrStr);
		if (playerdata.attrsstr == null || playerdata.attrsstr == string.Empty)
		{
			playerdata.numvotes = 0;
			playerdata.usevotes = false;
		}
		opts.date = 1;
		opts.randonage = false;
		opts.randphysical = false;
		opts.playertrainingon = false;
		// Of these options only donotround is read by the shown code; it makes setAttribute keep
		// fractional values.
		opts.matchdayrating = true;
		opts.donotround = true;
		return this.setAttributesForPlayer(playerdata, opts);
	}

	/// <summary>
	/// Rescales a 0 to 20 score to 0 to 100 with Math.Round's default to-even rounding, e.g. 14.2
	/// becomes 71 and 14.3 becomes 71.5, which rounds to 72.
	/// </summary>
	public int attributeOutOf100(double value)
	{
		return (int)Math.Round((value * 5.0));
	}

	/// <summary>
	/// Averages the members of each keeper group, e.g. strength group {0, 6, 5} with scores 12, 15,
	/// 15 gives 14, reported as 70.
	/// </summary>
	private int[] groupGKAttributes(double[] attributes)
	{
		double[] attributeArray = new double[this.gkGroupAttributes.Count];
		int[] integerAttributeArray = new int[attributeArray.Length];
		using (Dictionary<GroupedGKAttributes, int[]>.Enumerator enumerator = this.gkGroupAttributes.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<GroupedGKAttributes, int[]> item = enumerator.Current;
				GroupedGKAttributes index = item.Key;
				// The sum is reset per group and written to the slot given by the enum key, so
				// group order in the dictionary does not affect the output.
				attributeArray[(int)index] = 0.0;
				int[] value = item.Value;
				for (int i = 0; i < value.Length; i++)
				{
					int value2 = value[i];
					attributeArray[(int)index] += attributes[value2];
				}
				attributeArray[(int)index] /= (double)value.Length;
				integerAttributeArray[(int)index] = this.attributeOutOf100(attributeArray[(int)index]);
			}
		}
		return integerAttributeArray;
	}

	/// <summary>
	/// Same averaging as groupGKAttributes over the outfield groups, e.g. passing {21, 1} with 13
	/// and 15 gives 14, reported as 70.
	/// </summary>
	private int[] groupOutfieldAttributes(double[] attributes)
	{
		double[] attributeArray = new double[this.outfieldGroupAttributes.Count];
		int[] integerAttributeArray = new int[attributeArray.Length];
		using (Dictionary<GroupedOutfieldAttributes, int[]>.Enumerator enumerator = this.outfieldGroupAttributes.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<GroupedOutfieldAttributes, int[]> item = enumerator.Current;
				GroupedOutfieldAttributes index = item.Key;
				attributeArray[(int)index] = 0.0;
				int[] value = item.Value;
				for (int i = 0; i < value.Length; i++)
				{
					int value2 = value[i];
					attributeArray[(int)index] += attributes[value2];
				}
				attributeArray[(int)index] /= (double)value.Length;
				integerAttributeArray[(int)index] = this.attributeOutOf100(attributeArray[(int)index]);
			}
		}
		return integerAttributeArray;
	}

	/// <summary>
	/// Turns a comma-separated vote string into [attributeIndex, score] pairs sorted best first;
	/// the position in the string is the attribute index.
	/// </summary>
	private List<int[]> getAttributeVotesOrderArray(string attrsstr)
	{
		List<int[]> list = new List<int[]>();
		string[] array = attrsstr.Split(new char[]
		{
			','
		});
		// int.Parse throws on any non-numeric or empty entry, so the string must be plain integers
		// with no trailing comma.
		int[] array2 = Array.ConvertAll<string, int>(array, new Converter<string, int>(int.Parse));
		for (int i = 0; i < array2.Length; i++)
		{
			// A positive vote v scores 30 - v, so lower vote values rank higher; zero or negative
			// entries score 0 and sort to the end.
			if (array2[i] > 0)
			{
				list.Add(new int[]
				{
					i,
					30 - array2[i]
				});
			}
			else
			{
				list.Add(new int[]
				{
					i,
					0
				});
			}
		}
		// Descending sort by score, e.g. "3,0,1" gives [2,29], [0,27], [1,0]; List.Sort is
		// unstable, so equal scores may come out in any order.
		list.Sort((int[] a, int[] b) => b[1] - a[1]);
		return list;
	}

	private double[] setAttributesForPlayer(AttrPlayerStruct playerdata, AttrOpts opts)
	{
		// This is the same condition that set usevotes, so orderAttrVotes is non-null whenever
		// usevotes is true later on.
		if (playerdata.usevotes && playerdata.attrsstr != null && playerdata.numvotes != 0)
		{
			playerdata.orderAttrVotes = this.getAttributeVotesOrderArray(playerdata.attrsstr);
		}
		// With no description given, it is derived from the position bitmask; a result of 0 has no
		// row in attributesByDescription.
		if (playerdata.desc == 0)
		{
			if (playerdata.prefpos != 0)
			{
				playerdata.desc = this.getPlayerDescriptionFromPosition(playerdata.prefpos);
			}
			else
			{
				playerdata.desc = this.getPlayerDescriptionFromPosition(playerdata.pos);
			}
		}
		// Slots never visited by the chosen attribute list stay 0 in the returned array.
		playerdata.allattributes = new double[30];
		this.setAttributesByDescription(playerdata, opts);
		return playerdata.allattributes;
	}

	/// <summary>
	/// Maps a position bitmask to a description code, testing groups in the order GK, D, DM, AM, M,
	/// F, so the first matching group decides; it returns 0 if no known bit is set.
	/// </summary>
	public int getPlayerDescriptionFromPosition(int position)
	{
		int result = 0;
		if ((position & 1) > 0)
		{
			result = 1;
		}
		else if ((position & 14) > 0)
		{
			// A central defender who also plays a flank, e.g. 4|2 = 6, is general (11); DC alone
			// is a stopper (10).
			if ((position & 4) > 0 && ((position & 2) > 0 || (position & 8) > 0))
			{
				result = 11;
			}
			else if ((position & 4) > 0 && ((position & 16) > 0 || (position & 64) > 0))
			{
				result = 11;
			}
			else if ((position & 4) > 0)
			{
				result = 10;
			}
			else if ((position & 16) > 0 || (position & 64) > 0)
			{
				result = 14;
			}
			else if ((position & 2) > 0 || (position & 8) > 0)
			{
				result = 13;
			}
			else
			{
				result = 11;
			}
		}
		else if ((position & 112) > 0)
		{
			if ((position & 32) > 0)
			{
				result = 20;
			}
			else if ((position & 16) > 0 || (position & 64) > 0)
			{
				result = 14;
			}
			else
			{
				result = 20;
			}
		}
		else if ((position & 7168) > 0)
		{
			// AMC combined with any forward bit, e.g. 2048|16384, is a deep forward (43); AMC
			// alone is an advanced playmaker (28).
			if ((position & 2048) > 0 && (position & 57344) > 0)
			{
				result = 43;
			}
			else if ((position & 2048) > 0)
			{
				result = 28;
			}
			else if ((position & 1024) > 0 || (position & 4096) > 0)
			{
				result = 27;
			}
			else
			{
				result = 28;
			}
		}
		else if ((position & 896) > 0)
		{
			if ((position & 256) > 0)
			{
				result = 23;
			}
			else if ((position & 128) > 0 || (position & 512) > 0)
			{
				result = 25;
			}
			else
			{
				result = 23;
			}
		}
		else if ((position & 57344) > 0)
		{
			// All three forward bits give general forward (44); a wide bit without all three gives
			// wide forward (42); FC alone gives target man (40).
			if ((position & 8192) > 0 && (position & 16384) > 0 && (position & 32768) > 0)
			{
				result = 44;
			}
			else if ((position & 8192) > 0 || (position & 32768) > 0)
			{
				result = 42;
			}
			else if ((position & 16384) > 0)
			{
				result = 40;
			}
			else
			{
				result = 44;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds a scaled copy of the player and runs setAttribute for each ID in the keeper or
	/// outfield list, pairing it with the description's weight at the same list position.
	/// </summary>
	private void setAttributesByDescription(AttrPlayerStruct playerdata, AttrOpts opts)
	{
		bool isGoalkeeper = false;
		// Ratings are moved onto a 1-based scale by subtracting 59 and clamping to at least 1,
		// e.g. 85 becomes 26 and 50 becomes 1.
		int levelrating = playerdata.rating - 59;
		if (levelrating < 1)
		{
			levelrating = 1;
		}
		int attributepotential = playerdata.potential - 59;
		if (attributepotential < 1)
		{
			attributepotential = 1;
		}
		// Keeper handling requires pos to be exactly 1, the same test getGroupedPlayerAttributes
		// uses.
		if (playerdata.pos == 1)
		{
			isGoalkeeper = true;
		}
		else
		{
			isGoalkeeper = false;
		}
		AttrPlayerStruct playerstruct = new AttrPlayerStruct();
		playerstruct.rating = levelrating;
		playerstruct.potential = attributepotential;
		playerstruct.age = playerdata.age;
		playerstruct.pos = playerdata.pos;
		playerstruct.usevotes = playerdata.usevotes;
		playerstruct.orderAttrVotes = playerdata.orderAttrVotes;
		int[] allAttributesArray;
		if (isGoalkeeper)
		{
			allAttributesArray = this.allAttributesKeeper;
		}
		else
		{
			allAttributesArray = this.allAttributesOutfield;
		}
		// The vote budget depends on potential, and about a third of it counts as top votes, e.g.
		// potential 86 with description 23 gives 6 used and round(2.0) = 2 top.
		int numberOfUsedAttributes = this.getNumberOfVotedAttributesToUse(attributepotential, playerdata.desc);
		int numberOfTopAttributes = (int)Math.Round((double)numberOfUsedAttributes / 3.0);
		int[] partialOrderAttrVotes = new int[30];
		int attrIndex = 0;
		// Records the 1-based rank of each of the first numberOfUsedAttributes voted attributes;
		// the vote list must have at least that many entries (up to 14) or indexing fails.
		if (playerdata.usevotes && playerdata.orderAttrVotes.Count > 0)
		{
			for (int j = 0; j < numberOfUsedAttributes; j++)
			{
				// Entries with score 0 (unvoted) are skipped, so their attributes keep order 0 and
				// count as unvoted in setAttribute.
				if (playerdata.orderAttrVotes[j][1] > 0)
				{
					attrIndex = playerdata.orderAttrVotes[j][0];
					// The vote string's position is used as the attribute ID here, so it must stay
					// below 30.
					partialOrderAttrVotes[attrIndex] = j + 1;
				}
			}
		}
		for (int i = 0; i < allAttributesArray.Length; i++)
		{
			attrIndex = allAttributesArray[i];
			this.setAttribute(playerdata.allattributes, attrIndex, this.attributesByDescription[playerdata.desc][i], playerstruct, numberOfTopAttributes, partialOrderAttrVotes, opts.donotround);
		}
	}

	/// <summary>
	/// Maps potential (passed 59-shifted and shifted back here) to how many voted attributes to
	/// honour, from 1 below 70 up to 14 at 98 and above.
	/// </summary>
	private int getNumberOfVotedAttributesToUse(int playerrating, int desc)
	{
		int numberOfUsedAttributes = 0;
		playerrating += 59;
		if (playerrating < 70)
		{
			numberOfUsedAttributes = 1;
		}
		else if (playerrating < 75)
		{
			numberOfUsedAttributes = 2;
		}
		else if (playerrating < 77)
		{
			numberOfUsedAttributes = 3;
		}
		else if (playerrating < 79)
		{
			numberOfUsedAttributes = 4;
		}
		else if (playerrating < 85)
		{
			numberOfUsedAttributes = 5;
		}
		else if (playerrating < 88)
		{
			numberOfUsedAttributes = 6;
		}
		else if (playerrating < 90)
		{
			numberOfUsedAttributes = 7;
		}
		else if (playerrating == 90)
		{
			numberOfUsedAttributes = 8;
		}
		else if (playerrating == 91)
		{
			numberOfUsedAttributes = 8;
		}
		else if (playerrating == 92)
		{
			numberOfUsedAttributes = 9;
		}
		else if (playerrating == 93)
		{
			numberOfUsedAttributes = 9;
		}
		else if (playerrating == 94)
		{
			numberOfUsedAttributes = 10;
		}
		else if (playerrating == 95)
		{
			numberOfUsedAttributes = 11;
		}
		else if (playerrating == 96)
		{
			numberOfUsedAttributes = 12;
		}
		else if (playerrating == 97)
		{
			numberOfUsedAttributes = 13;
		}
		else
		{
			numberOfUsedAttributes = 14;
		}
		// Keepers halve rounding up (7 becomes 4); defender codes below 20 scale by 0.66 rounding
		// up (6 becomes ceil(3.96) = 4).
		if (desc == 1)
		{
			numberOfUsedAttributes = (int)Math.Ceiling((double)numberOfUsedAttributes / 2.0);
		}
		else if (desc < 20)
		{
			numberOfUsedAttributes = (int)Math.Ceiling((double)numberOfUsedAttributes * 0.66);
		}
		return numberOfUsedAttributes;
	}

	/// <summary>
	/// Writes one attribute: the weight, raised if the attribute was voted, times a rating-based
	/// cap, minus rating and age penalties, then clamped to 1 to 20.
	/// </summary>
	private void setAttribute(double[] attributes, int attrid, double attrrank, AttrPlayerStruct playerdata, int numberOfTopAttributes, int[] attrVoteOrder, bool doNotRound)
	{
		// The delegate ignores its bool argument and reads the captured doNotRound, so the
		// argument passed at each call has no effect.
		Func<double, bool, double> roundValue = delegate(double value, bool noNotRound)
		{
			if (doNotRound)
			{
				return value;
			}
			return Math.Round(value);
		};
		int levelrating = playerdata.rating;
		int attributeage = playerdata.age;
		bool isGoalkeeper = (playerdata.pos == 1) ? true : false;
		int attributepotential = playerdata.potential;
		int maxvalueoverall = 0;
		int maxvalueoverallkeeper = 0;
		double attrrankwhenvoted = attrrank;
		double attrrankwhennvoted = 0.0;
		// levelrating is already shifted by 59, so 39 means a rating of 98; the cap is 19 at that
		// level, 18 from 37 and 17 below, and both caps get the same value here.
		if (levelrating >= 39)
		{
			maxvalueoverall = 19;
			maxvalueoverallkeeper = 19;
		}
		else if (levelrating >= 37)
		{
			maxvalueoverall = 18;
			maxvalueoverallkeeper = 18;
		}
		else
		{
			maxvalueoverall = 17;
			maxvalueoverallkeeper = 17;
		}
		int attributevoteorder = 0;
		if (playerdata.usevotes)
		{
			attributevoteorder = attrVoteOrder[attrid];
		}
		// A voted attribute has its weight raised to at least 1.0 if it is within the top votes,
		// otherwise to at least 0.9, and both caps grow by 2.
		if (attributevoteorder != 0)
		{
			if (attributevoteorder <= numberOfTopAttributes)
			{
				attrrankwhenvoted = 1.0;
			}
			else
			{
				attrrankwhenvoted = 0.9;
			}
			// Voting never lowers a weight: a weight of 0.95 for a non-top vote stays 0.95 rather
			// than dropping to 0.9.
			if (attrrankwhenvoted < attrrank)
			{
				attrrankwhenvoted = attrrank;
			}
			maxvalueoverall += 2;
			maxvalueoverallkeeper += 2;
			if (attributevoteorder != 0 && attributevoteorder <= numberOfTopAttributes)
			{
				attrrankwhennvoted = 1.0;
			}
			else
			{
				attrrankwhennvoted = 0.9;
			}
			if (attrrankwhennvoted > attrrank)
			{
				attrrank = attrrankwhennvoted;
			}
		}
		// Keeper branch: IDs 10 to 16 have no own case and fall to the default rating formula.
		if (isGoalkeeper)
		{
			switch (attrid)
			{
			case 4:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverall, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				// The two age terms penalise ages below 18 and above 29 by 0.3 per year; at ages
				// in between both are 0.
				attributes[attrid] -= this.skewAttributeOnAge(attributeage, 18, 0.3);
				attributes[attrid] -= this.skewAttributeOnAge(29, attributeage, 0.3);
				break;
			case 5:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverall, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				attributes[attrid] -= this.skewAttributeOnAge(attributeage, 22, 0.3);
				attributes[attrid] -= this.skewAttributeOnAge(34, attributeage, 0.3);
				break;
			case 6:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverall, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 8);
				break;
			case 0:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 4);
				break;
			case 2:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 7);
				break;
			case 3:
				if (attributevoteorder != 0)
				{
					attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				}
				else
				{
					// Unvoted determination comes from potential instead of the weight, e.g.
					// potential 27 with cap 17 gives 27/40*17 = 11.475 before penalties.
					attributes[attrid] = roundValue((double)attributepotential / 40.0 * (double)maxvalueoverallkeeper, doNotRound);
				}
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 6);
				attributes[attrid] -= this.skewAttributeOnAge(29, attributeage, 0.5);
				break;
			case 7:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				break;
			case 8:
				if (attributevoteorder != 0)
				{
					attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				}
				else
				{
					int yearsOver = 0;
					if (attributeage > 29)
					{
						yearsOver = attributeage - 29;
					}
					// Unvoted leadership blends rating and potential and adds 0.75 per year over
					// 29, e.g. 26, 27 and age 31 give 7.15 + 4.725 + 1.5 = 13.375, with no rating
					// penalty.
					attributes[attrid] = roundValue((double)levelrating / 40.0 * 20.0 * 0.55 + (double)attributepotential / 40.0 * 20.0 * 0.35 + (double)yearsOver * 0.75, doNotRound);
				}
				break;
			case 9:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 6);
				break;
			case 11:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				break;
			case 28:
				attributes[attrid] = 10.0;
				break;
			default:
				// Default formula: weight times levelrating/40*20 plus a bonus of 3 for top votes,
				// 2 for other votes and 1 otherwise, e.g. weight 0.8 at levelrating 26, unvoted,
				// gives 10.4 + 1 = 11.4.
				if (attributevoteorder != 0)
				{
					if (attributevoteorder <= numberOfTopAttributes)
					{
						attributes[attrid] = roundValue(attrrank * ((double)levelrating / 40.0 * 20.0), doNotRound) + 3.0;
					}
					else
					{
						attributes[attrid] = roundValue(attrrank * ((double)levelrating / 40.0 * 20.0), doNotRound) + 2.0;
					}
				}
				else
				{
					attributes[attrid] = roundValue(attrrank * ((double)levelrating / 40.0 * 20.0), doNotRound) + 1.0;
				}
				break;
			}
		}
		else
		{
			// Outfield branch: marking, tackling and the other skill IDs without a case use the
			// default rating formula.
			switch (attrid)
			{
			case 5:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverall, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 12);
				attributes[attrid] -= this.skewAttributeOnAge(attributeage, 22, 0.3);
				attributes[attrid] -= this.skewAttributeOnAge(40, attributeage, 0.3);
				break;
			case 4:
				// Worked pace example: weight 1.0, cap 17, levelrating 26 gives 17 - 3.871 =
				// 13.129 at age 25; at 32 it loses 0.9 more for the three years over 29.
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverall, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 12);
				attributes[attrid] -= this.skewAttributeOnAge(attributeage, 18, 0.3);
				attributes[attrid] -= this.skewAttributeOnAge(29, attributeage, 0.3);
				break;
			case 6:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverall, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 8);
				break;
			case 25:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverall, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 4);
				attributes[attrid] -= this.skewAttributeOnAge(attributeage, 18, 0.3);
				attributes[attrid] -= this.skewAttributeOnAge(32, attributeage, 0.3);
				break;
			case 27:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverall, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 4);
				attributes[attrid] -= this.skewAttributeOnAge(30, attributeage, 0.3);
				break;
			// Outfield aggression has no rating penalty and loses 0.5 per year only after age 34.
			case 0:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnAge(34, attributeage, 0.5);
				break;
			case 2:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 4);
				break;
			case 3:
				if (attributevoteorder != 0)
				{
					attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				}
				else
				{
					attributes[attrid] = roundValue((double)attributepotential / 40.0 * (double)maxvalueoverallkeeper, doNotRound);
				}
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 6);
				attributes[attrid] -= this.skewAttributeOnAge(29, attributeage, 0.5);
				break;
			case 7:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				break;
			case 8:
				if (attributevoteorder != 0)
				{
					attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				}
				else
				{
					int yearsOver = 0;
					if (attributeage > 29)
					{
						yearsOver = attributeage - 29;
					}
					attributes[attrid] = roundValue((double)levelrating / 40.0 * 20.0 * 0.55 + (double)attributepotential / 40.0 * 20.0 * 0.35 + (double)yearsOver * 0.75, doNotRound);
				}
				break;
			case 9:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 6);
				break;
			case 13:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				break;
			case 24:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				break;
			case 23:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				break;
			case 26:
				attributes[attrid] = roundValue(attrrankwhenvoted * (double)maxvalueoverallkeeper, doNotRound);
				attributes[attrid] -= this.skewAttributeOnRating((double)levelrating, 10);
				break;
			case 28:
				attributes[attrid] = 10.0;
				break;
			default:
				if (attributevoteorder != 0)
				{
					if (attributevoteorder <= numberOfTopAttributes)
					{
						attributes[attrid] = roundValue(attrrank * ((double)levelrating / 40.0 * 20.0), doNotRound) + 3.0;
					}
					else
					{
						attributes[attrid] = roundValue(attrrank * ((double)levelrating / 40.0 * 20.0), doNotRound) + 2.0;
					}
				}
				else
				{
					attributes[attrid] = roundValue(attrrank * ((double)levelrating / 40.0 * 20.0), doNotRound) + 1.0;
				}
				break;
			}
		}
		// Every branch ends in this clamp, so even large penalties or bonuses leave the score
		// between 1 and 20.
		if (attributes[attrid] > 20.0)
		{
			attributes[attrid] = 20.0;
		}
		else if (attributes[attrid] < 1.0)
		{
			attributes[attrid] = 1.0;
		}
	}

	/// <summary>
	/// Default penalty curve: full deduction at levelrating 5 or below, falling linearly to 0 at
	/// 36.
	/// </summary>
	private double skewAttributeOnRating(double rating, int maxdeduction)
	{
		return this.skewAttributeOnRating(rating, maxdeduction, 5.0, 36.0);
	}

	private double skewAttributeOnRating(double rating, int maxdeduction, double start, double end)
	{
		double result = 0.0;
		if (rating > start)
		{
			if (rating > end)
			{
				result = 0.0;
			}
			else
			{
				// Linear interpolation, e.g. levelrating 26 and max 12 gives 12 - 21/31*12 =
				// 3.871; at exactly 36 it reaches 0.
				result = (double)maxdeduction - (rating - start) / (end - start) * (double)maxdeduction;
			}
		}
		else
		{
			result = (double)maxdeduction;
		}
		return result;
	}

	/// <summary>
	/// Returns detriment times (end - start) when positive and 0 otherwise, so
	/// skewAttributeOnAge(age, 18, d) penalises youth and skewAttributeOnAge(29, age, d) penalises
	/// age past 29.
	/// </summary>
	private double skewAttributeOnAge(int start, int end, double detriment)
	{
		int yearsDiff = end - start;
		double value = 0.0;
		if (yearsDiff > 0)
		{
			value = (double)yearsDiff * detriment;
		}
		return value;
	}
}
