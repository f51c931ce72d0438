/*
 * Groups the clips used for crowd reactions, whistles, goals, power-ups, upgrades, purchases and
 * buttons on one component so that other code can reference them.
 */
using UnityEngine;

/// <summary>
/// Public AudioClip fields are serialized by Unity, so clips are assigned on the component in the
/// editor; any left unassigned stay null.
/// </summary>
public class MatchAudioController : MonoBehaviour
{
	public AudioClip Boo_01;

	public AudioClip Boo_02;

	public AudioClip Boo_03;

	public AudioClip Card_Ping;

	public AudioClip Cheer_01;

	public AudioClip Cheer_02;

	public AudioClip Cheer_03;

	public AudioClip Goal;

	public AudioClip PlayerOn;

	public AudioClip Powerup_01;

	public AudioClip Powerup_02;

	public AudioClip Powerup_03;

	public AudioClip Upgrade_01;

	public AudioClip Upgrade_02;

	public AudioClip Upgrade_03;

	public AudioClip Ref_Whistle_01;

	public AudioClip Ref_Whistle_02;

	public AudioClip Ref_Whistle_03;

	public AudioClip Pack_Open;

	public AudioClip Button1;

	public AudioClip Button2;

	public AudioClip CoinsBuy;

	public AudioClip CashBuy;

	public AudioClip PlayerBuy;

	public AudioClip FindGame;

	public AudioClip Crowd;

	public AudioClip Miss;
}
