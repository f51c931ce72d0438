/*
 * Builds a seven-a-side match view under this transform: two keepers, six outfield players per
 * team, a referee and a pitch quad. Both teams are then placed using the formation IDs in the
 * GameManager's fixture info. Each formation from formationdata.arenaFormations is seven grid
 * cells, with cell 0 for the keeper. updatePlayerPositions maps those cells into the pitch's local
 * space and mirrors the away side across the halfway line. movePlayer instead scales real-pitch
 * metre coordinates into that space.
 */
using UnityEngine;

public class CreatePlayers : MonoBehaviour
{
	/// <summary>
	/// Keeper plus outfield players; the player arrays hold NUM_PLAYERS - 1 entries because
	/// formation slot 0 is the keeper.
	/// </summary>
	private const int NUM_PLAYERS = 7;

	public GameObject playerPrefab1;
	public GameObject playerPrefab2;
	public GameObject keeperPrefab;
	public GameObject refereePrefab;
	public GameObject pitchPrefab;

	private GameObject[] team1Players = new GameObject[6];
	private GameObject[] team2Players = new GameObject[6];
	private GameObject team1Keeper;
	private GameObject team2Keeper;
	private GameObject referee;
	private GameObject pitch;
	
	private int homeFormationIndex;
	private int awayFormationIndex = 1;
	private int[][] homeFormation;
	private int[][] awayFormation;
	/// <summary>
	/// Local-space pitch size used by both placement methods; zPos 4.5 is the depth for every
	/// figure, against the pitch quad's 5.
	/// </summary>
	private float width = 5f;
	private float length = 6.6f;
	private float zPos = 4.5f;
	
	/// <summary>
	/// Metre dimensions that movePlayer divides by.
	/// </summary>
	private float realPitchWidth = 78f;
	private float realPitchLength = 104f;
	private float pitchWidth;
	private float pitchHeight;
	void Start()
	{
		GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>(); 
		SeFixtureInfo fixInfo = gameManager.g_fixInfo;	

		team1Keeper = Instantiate(keeperPrefab);
		team1Keeper.name = "KeeperSprite1";
        team1Keeper.transform.SetParent(transform, false);
		team1Keeper.transform.Translate(Vector2.left * 2);

		team2Keeper = Instantiate(keeperPrefab);
		team2Keeper.name = "KeeperSprite2";
        team2Keeper.transform.SetParent(transform, false);
        team2Keeper.transform.Translate(Vector2.left * 2);
		
		//Team1
		for (int i = 1; i < NUM_PLAYERS; i++) {
			team1Players[i - 1] = Instantiate(playerPrefab1);
			// Reads home players 1 to 6 by index, so the fixture's home list needs at least seven
			// entries.
			team1Players[i - 1].name = fixInfo.fixtureInfo.home.players[i].name;//Model Team player names
            team1Players[i - 1].transform.SetParent(transform, false);
			team1Players[i - 1].transform.Translate(Vector2.left * (i * 100.0f / 100.0f));
		}

		//Team2
		for (int i = 1; i < NUM_PLAYERS; i++) {
			team2Players[i - 1] = Instantiate(playerPrefab2);
			team2Players[i - 1].name = "PitchPlayer2Sprite" + i;
            team2Players[i - 1].transform.SetParent(transform, false);
			team2Players[i - 1].transform.Translate(Vector2.left * (i * 100.0f / 100.0f));	
		}

		referee = Instantiate(refereePrefab);
		referee.name = "RefereeSprite";
        referee.transform.SetParent(transform, false);
		referee.transform.Translate(Vector2.left);

		GameObject pitch = Instantiate(pitchPrefab);
		pitch.name = "PitchQuad";
		pitch.transform.SetParent(transform, false);
		pitch.transform.localPosition = new Vector3(pitch.transform.localPosition.x, pitch.transform.localPosition.y, 5f);

		pitchWidth = pitch.transform.localScale.x;
		pitchHeight = pitch.transform.localScale.y;		
		// Must run after all figures exist, since updatePlayerPositions writes their localPosition
		// directly.
		initMatch(fixInfo);
	}

	public void initMatch(SeFixtureInfo fixInfo) 
	{
		SeUtil util = new SeUtil();
		//1. Correct team formation
		changeHomeFormation(fixInfo.fixtureInfo.home.formationID);
		// The first updatePlayerPositions call, from the home change, skips the away block because
		// awayFormation is still null. The away team is placed only here.
		changeAwayFormation(fixInfo.fixtureInfo.away.formationID);
	}
	
	public void changeHomeFormation(int formationIndex) 
	{
		formationdata dataForms = new formationdata();
		homeFormationIndex = formationIndex;
		homeFormation = dataForms.arenaFormations[homeFormationIndex];
		updatePlayerPositions();
	}
	
	public void changeAwayFormation(int formationIndex) 
	{
		formationdata dataForms = new formationdata();
		awayFormationIndex = formationIndex;
		awayFormation = dataForms.arenaFormations[awayFormationIndex];		
		updatePlayerPositions();
	}
	
	public void updatePlayerPositions() 
	{
		float gridWidth = 6.0f;//Full width of pitch
		float gridHeight = 9.0f;//Full height of pitch

		//Set team1 positions
		if (homeFormation != null) {
			for (int i = 0; i < NUM_PLAYERS; i++) {
				int[] posXY = homeFormation[i];
				// Example: grid x 3 gives 3/6 * 5 - 2.5 = 0, the centre line; x 0 gives -2.5, the
				// left edge.
				float xPos = (posXY[0] / gridWidth) * width - (width / 2);
				// Only half the length is used: grid y 9 gives 0, the halfway line, and y 0 gives
				// -3.3. Home figures therefore stay in the negative half.
				float yPos = (posXY[1] / gridHeight) * (length / 2) - (length / 2);
				Debug.Log("H " + xPos + "," + yPos + "," + zPos);
				if (i == 0) {
					team1Keeper.transform.localPosition = new Vector3(xPos, yPos, zPos);
					continue;
				}
				team1Players[i - 1].transform.localPosition = new Vector3(xPos, yPos, zPos);
			}
		}
		if (awayFormation != null) {
			for (int i = 0; i < NUM_PLAYERS; i++) {
				int[] posXY = awayFormation[i];
				float xPos = (posXY[0] / gridWidth) * width - (width / 2);
				float yPos = (posXY[1] / gridHeight) * (length / 2) - (length / 2);
				// Negating moves the away team into the positive half, facing the home side.
				yPos = -yPos;
				if (i == 0) {
					team2Keeper.transform.localPosition = new Vector3(xPos, yPos, zPos);
					continue;
				}
				team2Players[i - 1].transform.localPosition = new Vector3(xPos, yPos, zPos);
			}
		}
	}

	void movePlayer(int team, int index, Vector3 newPos) 
	{
		// No centring offset here: x 78 maps to 5 and y 104 to 6.6, and (0,0) stays at the local
		// origin.
		float xPos = (newPos.x / realPitchWidth) * width;//5m pitch width
		float yPos = (newPos.y / realPitchLength) * length;
        Vector3 pos = new Vector3(xPos, yPos, zPos);
        
		// Team 0 is home; any other value moves an away figure. Index 0 is the keeper and 1 to 6
		// index the player arrays.
		if (team == 0) {//team1
			if (index == 0)//Keeper
				team1Keeper.transform.localPosition = pos;
			else
				team1Players[index - 1].transform.localPosition = pos;
		} else {
			if (index == 0)//Keeper
				team2Keeper.transform.localPosition = pos;
			else
				team2Players[index - 1].transform.localPosition = pos;
		}			
	}

	void Update()
	{
	}
}
