/*
 * Shows the challenge sprite for a one-based index, so index 1 picks challengeImages[0].
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChallengeImageController : MonoBehaviour
{
    public Sprite[] challengeImages;

    public void LoadChallengeImage(int index)
    {
        int imageIndex = index - 1;
        GetComponent<Image>().sprite = challengeImages[imageIndex];
    }
}
