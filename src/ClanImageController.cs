/*
 * Sets the target's Image sprite to the clanBadges entry at badgeId.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanImageController : MonoBehaviour
{

	public Sprite[] clanBadges;

	public void LoadClanBadge(int badgeId, Transform target)
	{
		target.GetComponent<Image>().sprite = clanBadges[badgeId];
	}
}
