/*
 * Declares two plain data holders with no logic. AttrPlayerStruct holds a player's position,
 * rating, age, vote and attribute values. AttrOpts holds boolean option flags plus an integer
 * date.
 */
using System;
using UnityEngine;
using System.Collections.Generic;





public class AttrPlayerStruct
{
    public int pos;
    public int prefpos;
    public int desc;
    public int rating;
    public int potential;
    public int age;
    public bool usevotes;
    public String attrsstr;
    public int numvotes;
    public List<int[]> orderAttrVotes;
    public double[] allattributes;
}

public class AttrOpts
{
    public int date;
    public bool randonage;
    public bool randphysical;
    public bool playertrainingon;
    public bool matchdayrating;
    public bool donotround;
}
