 /*
  * Maps integer ids to base64 image strings, decoding them into textures and sprites; GetSprite
  * caches each texture in the atlas component found on the "MenuGlobals" object.
  */
 using UnityEngine;
using System;
using System.Collections.Generic;

public static partial class StaticData 
{

	private static Dictionary<int, string> dict;

	/// <summary>
	/// Get The Data for a given ID.
	/// The Data can be converted to a Texture
	/// </summary>
	public static string GetImageData(int id)
	{
		string toReturn = null;

		
		// The dictionary is filled lazily, on the first lookup only.
		if(dict == null)
		{
			PopulateDictionary();
		}
		
		if(dict.ContainsKey(id))
		{
			toReturn = dict[id];
		}
		// Unknown ids return null.
		return toReturn;
	}

	public static Sprite GetSprite(int id, int width, int height)
	{

		Texture2D imgTexture = GetTexture(id, width, height);


        PlayerCardImageController imgControl = GameObject.Find("MenuGlobals").GetComponent<PlayerCardImageController>();

		// The texture is decoded on every call, but only added to the atlas once per id.
		if(!imgControl.isPlayerCached(id)){
			imgControl.AddImageToPlayerAtlas(imgTexture, id);
		}

		Sprite image = imgControl.GetImageFromPlayerAtlas(id);


		return image;
	}

	public static Texture2D GetTexture(int id, int width, int height)
	{

		// An unknown id passes null here, which makes FromBase64String throw.
		byte[] tempData = Convert.FromBase64String(GetImageData(id));
		Texture2D toRtn = new Texture2D(width, height);
		toRtn.LoadImage(tempData);

		return toRtn;
	}
}
