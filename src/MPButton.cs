/*
 * On each click of the attached Button, starts a ladder game search, or a tutorial game while the
 * club's tutorial is not marked complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPButton : MonoBehaviour
{
	void Start()
	{
		this.GetComponent<Button>().onClick.AddListener(delegate
		{
            // Both objects are looked up by name on every click, so they must exist in the scene
            // by then.
            GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            PlayerIOMultiplayer multiplayer = GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>();

            // Only the value 1 counts as complete; any other value starts the tutorial.
            if (gameManager.gameData.clubData.tutorialComplete == 1)
            {
                multiplayer.FindLadderGame(-1);
            }
            else
            {
                multiplayer.StartTutorialGame(gameManager.gameData.clubData.tutorialWins, 0);
            }
        });
	}
}
