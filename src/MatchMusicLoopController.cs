/*
 * Holds per-arena music loops and fanfares, indexed by arena level minus one.
 */
using UnityEngine;

public class MatchMusicLoopController : MonoBehaviour {
	public AudioClip[] ArenaMusic;
	public AudioClip[] ArenaFanfare;
}
