/*
 * Defines one-bit flag constants, so several can be OR-ed into one int and tested separately.
 */
using UnityEngine;

public class squishBits
{
    public const int currentPeriod = 1;
    public const int teamInPlay = 2;
    public const int nextTeamInPlay = 4;
    public const int prevTeamInPlay = 8;
    public const int resetTimers = 16;
}
