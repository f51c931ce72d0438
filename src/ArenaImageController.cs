/*
 * Swaps this object's Image sprite for the arenaImages entry at the given zero-based index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArenaImageController : MonoBehaviour
{
    public Sprite[] arenaImages;

    public void LoadArenaImage(int index)
    {
        GetComponent<Image>().sprite = arenaImages[index];
    }
}
