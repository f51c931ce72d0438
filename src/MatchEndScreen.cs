/*
 * Reveals the final score on the match end screen as lit ball icons, one step per goal with a
 * sound at each step, then cheers if the home side won. Start collects the shared audio source,
 * the ball clip and both clubs' scores from the game data, and passes the scores to one coroutine.
 * PlayClip swaps the clip on that single source, so each new clip cuts off the one before it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchEndScreen : MonoBehaviour 
{
	private float animateTime = 0.5f;
	private float t;
	public float startX;
	private float endX;
	private Transform homePanel;

	private AudioSource asource;
	private MatchAudioController mac;

	private GameManager gameManager;
	private bool ballsAnimating = false;

	private GameObject homeBalls;
	private GameObject awayBalls;

	private AudioClip ballAudioClip;

	// Use this for initialization
	void Start () 
	{
		GameObject audioPlayer = GameObject.Find("AudioPlayer");
		asource = audioPlayer.GetComponent<AudioSource>();
		mac = audioPlayer.GetComponent<MatchAudioController>();
		ballAudioClip = mac.PlayerOn;

		gameManager = GameObject.Find ("GameManager").GetComponent<GameManager > ();
		homePanel = GameObject.Find ("HomePanel").transform;
		endX = GameObject.Find ("HomePanel").transform.localPosition.x;

		MPClubData homeClub = gameManager.gameData.mpData.GetHomeClubData();
		MPClubData awayClub = gameManager.gameData.mpData.GetAwayClubData();

		StartCoroutine(AnimateMatchEndBalls(homeClub.score, awayClub.score));
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	public IEnumerator AnimateMatchEndBalls(int homeScore, int awayScore)
	{
		GameObject homeBalls = GameObject.Find("HomeBalls").gameObject;
		GameObject awayBalls = GameObject.Find("AwayBalls").gameObject;

		Image homeBall1 = homeBalls.transform.Find("Ball1").GetComponent<Image>();
		// Keeps the first home ball's RGB and replaces only its alpha, so every lit ball shares
		// that tint.
		Color ballColor = new Color(homeBall1.color.r, homeBall1.color.g, homeBall1.color.b, 255f);

		// Only three ball slots per side exist, so goals above 3 light no further ball.
		Image[] homeBallImages = new Image[]  { homeBalls.transform.Find("Ball1").GetComponent<Image>(),
												homeBalls.transform.Find("Ball2").GetComponent<Image>(),
												homeBalls.transform.Find("Ball3").GetComponent<Image>()} ;

		Image[] awayBallImages = new Image[]  { awayBalls.transform.Find("Ball1").GetComponent<Image>(),
												awayBalls.transform.Find("Ball2").GetComponent<Image>(),
												awayBalls.transform.Find("Ball3").GetComponent<Image>()} ;
		
		yield return new WaitForSeconds(1.0f);

		// The loop runs once per goal of the higher score. For 2-1, step 0 lights both first
		// balls, step 1 lights only the second home ball, and each step plays the clip.
		int highestScore = homeScore > awayScore ? homeScore : awayScore;

		for(int i=0; i < highestScore; i++)
		{
			// display any home balls
			if(homeScore > i && i < homeBallImages.Length)
			{
				homeBallImages[i].color = ballColor;
			}

			// display any away balls
			if(awayScore > i && i < awayBallImages.Length)
			{
				awayBallImages[i].color = ballColor;
			}	

			// play a sound and animate
			if(homeScore > i || awayScore > i)
			{
				PlayClip(ballAudioClip);
				// Waiting the clip's full length stops the next step's PlayClip from cutting the
				// sound short.
				yield return new WaitForSeconds(ballAudioClip.length);
			}
			else
			{
				break;
			}
		}

		// has Home won?
		bool winner = homeScore > awayScore;
		// A draw or an away win ends without a cheer. At 0-0 the loop never runs, so nothing plays
		// at all.
		if (winner)
		{
			PlayClip(mac.Cheer_01);
		}
	}

	private void PlayClip(AudioClip clip)
	{
		asource.clip = clip;
		asource.Play ();
	}
}
