using UnityEngine;
using UnityEngine.UI;

public class CountryFlagImageController : MonoBehaviour
{
	public Sprite[] flagImages;

	/// <summary>
	/// Picks the sprite whose asset name equals countryID exactly; with no match the target keeps
	/// its current sprite.
	/// </summary>
	public void LoadFlagImage(string countryID, Transform target)
	{
		for (int i = 0; i < flagImages.Length; i++)
		{
			if (flagImages[i].name == countryID)
			{
				target.GetComponent<Image>().sprite = flagImages[i];
				// Only the first sprite with a matching name is used.
				break;
			}
		}

	}
}
