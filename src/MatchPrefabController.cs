/*
 * Exposes one prefab reference, cashFlying, assignable in the Unity inspector.
 */
using UnityEngine;

public class MatchPrefabController : MonoBehaviour {

	public GameObject cashFlying;

}
