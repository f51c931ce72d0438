/*
 * Defines integer attribute IDs and, per instance, builds a lookup from a group name ("base",
 * "outfield" or "keeper") and an ID to a camel-case field name. The outfield IDs 10 to 27 and the
 * keeper IDs 10 to 16 reuse the same numbers. An ID therefore has meaning only together with its
 * group, and the group key selects which inner dictionary is read.
 */
using System;
using System.Collections.Generic;

public class SeAttributes
{
	/// <summary>
	/// IDs 0 to 9 are shared by every player, whatever position set applies.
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
	/// <summary>
	/// 28 lies above the outfield range of 10 to 27, so it cannot clash with any outfield or keeper
	/// ID; no converter group contains it.
	/// </summary>
	public const int CONST_ATTRIBUTE_HIDDEN_FITNESS = 28;
	//outfield starts here
	public const int CONST_ATTRIBUTE_MARKING = 10;
	/// <summary>
	/// Outfield IDs run from 10 to 27 without gaps.
	/// </summary>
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
	//keeper starts here
	public const int CONST_ATTRIBUTE_KEEPER_COMMANDOFAREA = 10;
	/// <summary>
	/// Keeper IDs start again at 10, so 12 means handling for a keeper but positioning for an
	/// outfield player.
	/// </summary>
	public const int CONST_ATTRIBUTE_KEEPER_DISTRIBUTION = 11;
	public const int CONST_ATTRIBUTE_KEEPER_HANDLING = 12;
	public const int CONST_ATTRIBUTE_KEEPER_ONEONONES = 13;
	public const int CONST_ATTRIBUTE_KEEPER_SHOTSTOPPING = 14;
	public const int CONST_ATTRIBUTE_KEEPER_POSITIONING = 15;
	public const int CONST_ATTRIBUTE_KEEPER_SAVINGPENALTIES = 16;
	//Attributes
    public const int CONST_PLAYER_OUTFIELD_ATTRIBUTE = 0;
    /// <summary>
    /// These two values tell the overlapping ID sets apart, but the converter keys its groups by
    /// string, not by these numbers.
    /// </summary>
    public const int CONST_PLAYER_KEEPER_ATTRIBUTE = 1;
    //Attribute types
    public const int CONST_ATTRIBUTE_TYPE_TECHNICAL = 0;
    /// <summary>
    /// Type categories 0 to 3; no attribute in this class is assigned to a type.
    /// </summary>
    public const int CONST_ATTRIBUTE_TYPE_MENTAL = 1;
    public const int CONST_ATTRIBUTE_TYPE_PHYSICAL = 2;
    public const int CONST_ATTRIBUTE_TYPE_HIDDEN = 3;

    /// <summary>
    /// The outer key is the group name, and the inner dictionary maps an attribute ID to its
    /// field-name string.
    /// </summary>
    private Dictionary<string, Dictionary<int, string>> attrConverter;

    public SeAttributes()
	{
        // Group membership does not follow the numeric ranges: flair (7) sits in "outfield" rather
        // than "base", and "positioning" appears both as outfield 12 and as keeper 15. Each inner
        // dictionary must keep its IDs unique, because the collection initializer calls Add and a
        // repeated key throws ArgumentException when the object is built. A lookup such as
        // attrConverter["keeper"][12] yields "handling", while an ID absent from the chosen group,
        // such as 28 in any group, throws KeyNotFoundException.
        attrConverter = new Dictionary<string, Dictionary<int, string>> {
            {"base", new Dictionary<int, string> {
                { CONST_ATTRIBUTE_AGGRESSION, "aggression" }
                    ,{ CONST_ATTRIBUTE_COMPOSURE, "composure" }
                    ,{ CONST_ATTRIBUTE_CONCENTRATION, "concentration" }
                    ,{ CONST_ATTRIBUTE_DETERMINATION, "determination" }
                    ,{ CONST_ATTRIBUTE_PACE, "pace" }
                    ,{ CONST_ATTRIBUTE_STRENGTH, "strength" }
                    ,{ CONST_ATTRIBUTE_AERIALABILITY, "aerialAbility" }
                    ,{ CONST_ATTRIBUTE_LEADERSHIP, "leadership" }
                    ,{ CONST_ATTRIBUTE_LONGTHROWS, "longThrows" }
            } },
            { "outfield", new Dictionary<int, string> { 
                { CONST_ATTRIBUTE_FLAIR, "flair" }
                    ,{ CONST_ATTRIBUTE_MARKING, "marking" }
                    ,{ CONST_ATTRIBUTE_TACKLING, "tackling" }
                    ,{ CONST_ATTRIBUTE_POSITIONING, "positioning" }
                    ,{ CONST_ATTRIBUTE_CREATIVITY, "creativity" }
                    ,{ CONST_ATTRIBUTE_MOVEMENT, "movement" }
                    ,{ CONST_ATTRIBUTE_FINISHING, "finishing" }
                    ,{ CONST_ATTRIBUTE_DRIBBLING, "dribbling" }
                    ,{ CONST_ATTRIBUTE_LONGSHOTS, "longshots" }
                    ,{ CONST_ATTRIBUTE_CROSSING, "crossing" }
                    ,{ CONST_ATTRIBUTE_CONTROL, "control" }
                    ,{ CONST_ATTRIBUTE_LONGPASSING, "longPassing" }
                    ,{ CONST_ATTRIBUTE_PASSING, "passing" }
                    ,{ CONST_ATTRIBUTE_CORNERS, "corners" }
                    ,{ CONST_ATTRIBUTE_FREEKICKS, "freekicks" }
                    ,{ CONST_ATTRIBUTE_PENALTIES, "penalties" }
                    ,{ CONST_ATTRIBUTE_STAMINA, "stamina" }
                    ,{ CONST_ATTRIBUTE_VOLLEYING, "volleying" }
                    ,{ CONST_ATTRIBUTE_WORKRATE, "workrate" }
            } },
            { "keeper", new Dictionary<int, string> {
                { CONST_ATTRIBUTE_KEEPER_COMMANDOFAREA, "commandOfArea" }
                    ,{ CONST_ATTRIBUTE_KEEPER_DISTRIBUTION, "distribution" }
                    ,{ CONST_ATTRIBUTE_KEEPER_HANDLING, "handling" }
                    ,{ CONST_ATTRIBUTE_KEEPER_ONEONONES, "oneOnOnes" }
                    ,{ CONST_ATTRIBUTE_KEEPER_SHOTSTOPPING, "shotStopping" }
                    ,{ CONST_ATTRIBUTE_KEEPER_POSITIONING, "positioning" }
                    ,{ CONST_ATTRIBUTE_KEEPER_SAVINGPENALTIES, "savingPenalties" }
            } }
        };
    }

    /// <summary>
    /// Has an empty body, so calling it changes nothing.
    /// </summary>
    public void attrsObjToObj()
    {
    }

}
