using System.Collections.Generic;

public static partial class StaticData
{
	/// <summary>
	/// Player ids 1 up to the player atlas size (104 x 104 cells in PlayerCardImageController).
	/// </summary>
	private const int MAX_PLAYER_IMAGE_ID = 104 * 104;

	/// <summary>
	/// The player art is missing: a blank 16 x 16 grey PNG, base64, stands in for every player.
	/// </summary>
	private const string BLANK_PLAYER_IMAGE = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAFElEQVR42mM4QyJgGNUwqmH4agAAWfdkH0+lDlAAAAAASUVORK5CYII=";

	private static void PopulateDictionary()
	{
		dict = new Dictionary<int, string>();
		for (int id = 1; id <= MAX_PLAYER_IMAGE_ID; id++)
		{
			dict[id] = BLANK_PLAYER_IMAGE;
		}
	}
}
