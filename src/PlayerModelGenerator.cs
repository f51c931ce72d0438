/*
 * Builds a 3D player model from integer appearance codes. GeneratePlayer clones a prefab picked by
 * height, then replaces the meshes and materials of the Kit, Skin and Hair renderers on the
 * clone's first child. Each Setup method turns a code into an index with a switch and falls back
 * to a default slot for codes it does not list.
 */
using UnityEngine;

public class PlayerModelGenerator : MonoBehaviour {

	/// <summary>
	/// Prefabs chosen by height code: 1 picks short, 3 picks tall, and anything else picks medium.
	/// </summary>
	public GameObject tallPrefab;
	public GameObject mediumPrefab;
    public GameObject shortPrefab;

    /// <summary>
    /// Each hair-material array is indexed by a colour slot from 0 to 3, derived in SetupHairSkin.
    /// </summary>
    public Material[] afroHairMat;
    public Material[] longHairMat;
    public Material[] mohecanHairMat;
    public Material[] ponytailHairMat;
    public Material[] shortHairMat;
    public Material[] veryShortHairMat;
    public Material[] shortSidesHairMat;

    public Mesh afroHairMesh;
    public Mesh longHairMesh;
    public Mesh mohecanHairMesh;
    public Mesh ponytailHairMesh;
    public Mesh shortHairMesh;
    public Mesh veryShortHairMesh;
    public Mesh shortSidesHairMesh;

    public Material[] stubbleMat;
    public Material[] beardMat;
    public Material[] shavedMat;

    /// <summary>
    /// Body meshes, with one array per weight code, each indexed by a height slot from 0 to 2.
    /// </summary>
    public Mesh[] kitBig;
    public Mesh[] kitMedium;
    public Mesh[] kitSkinny;
    
    public Mesh[] skinBig;
    public Mesh[] skinMedium;
    public Mesh[] skinSkinny;

    /// <summary>
    /// Indexed directly by kitColour, with no range mapping.
    /// </summary>
    public Material[] kits;

    public GameObject GeneratePlayer(SeFixtureInfo.SePlayerInfo playerInfo, int kitColour)
    {
		GameObject player;

		float weight = playerInfo.weight;
		float height = playerInfo.height;

		int skinColour = playerInfo.skinColour;
		int facialHair = playerInfo.facialHair;
		int hairColour = playerInfo.hairColour;
		int hairstyle = playerInfo.hairstyle;

		player = SetupPrefab(height);
		// The Kit, Skin and Hair renderers are looked up under the clone's first child, so each
		// prefab must have that hierarchy.
		Transform character = player.transform.GetChild(0);

		Mesh[] build = SetupBuild(weight, height);

		character.FindChild("Kit").GetComponent<SkinnedMeshRenderer>().sharedMesh = build[0];
		character.FindChild("Kit").GetComponent<SkinnedMeshRenderer>().material = SetupKit(kitColour, height);

		character.FindChild("Skin").GetComponent<SkinnedMeshRenderer>().sharedMesh = build[1];
		character.FindChild("Skin").GetComponent<SkinnedMeshRenderer>().material = SetupSkin(skinColour, facialHair);

		character.FindChild("Hair").GetComponent<SkinnedMeshRenderer>().sharedMesh = SetupHairMesh(hairstyle);
		character.FindChild("Hair").GetComponent<SkinnedMeshRenderer>().material = SetupHairSkin(hairColour, hairstyle);

        return player;
    }

    private GameObject SetupPrefab(float height)
    {
		GameObject player;

		// Height is compared as a float, so only exact values of 1 and 3 pick the short or tall
		// prefab.
		if (height == 1)
		{
			player = Instantiate(shortPrefab) as GameObject;
		}
		else if (height == 3)
		{
			player = Instantiate(tallPrefab) as GameObject;
		}
		else
		{
			player = Instantiate(mediumPrefab) as GameObject;
		}

		return player;
    }

    private Material SetupKit(int kitColour, float height)
    {
        return kits[kitColour];
    }

	private Mesh[] SetupBuild(float weight, float height){

		Mesh[] build = new Mesh[2];
		int hSlot = 0;

		// The height is truncated to an int; codes 1, 2 and 3 give slots 0, 1 and 2, and any other
		// value leaves slot 0.
		switch ((int)height) {
		case 1:
			hSlot = 0;
			break;
		case 2:
			hSlot = 1;
			break;
		case 3:
			hSlot = 2;
			break;
		}

		// Weight 1 picks the skinny meshes and 3 picks the big ones; everything else uses medium.
		if (weight == 1)
		{
			build[0] = kitSkinny[hSlot];
			build[1] = skinSkinny[hSlot];
		}
		else if (weight == 3)
		{
			build[0] = kitBig[hSlot];
			build[1] = skinBig[hSlot];
		}
		else
		{
			build[0] = kitMedium[hSlot];
			build[1] = skinMedium[hSlot];
		}

		return build;
	}

	private Material SetupSkin(int colour, int facialHair){
		// The defaults decide unlisted codes: a skin colour outside 1–3 uses slot 2, and a
		// facialHair value outside 1–3 uses the beard materials.
		int mSlot = 2;
		int Fslot = 1;
		
		switch (colour) {
		case 1:
			mSlot = 3;
			break;
		case 2:
			mSlot = 1;
			break;
		case 3:
			mSlot = 0;
			break;
		}

		// For example, facialHair 1 with skin colour 2 gives Fslot 2 and mSlot 1, so the result is
		// shavedMat[1].
		switch (facialHair) {
		case 1:
			Fslot = 2;
			break;
		case 2:
			Fslot = 0;
			break;
		case 3:
			Fslot = 1;
			break;
		}

		switch (Fslot) {
		case 0:
			return stubbleMat [mSlot];
		case 1:
			return beardMat [mSlot];
		case 2:
			return shavedMat [mSlot];
		default:
			return stubbleMat [mSlot];
		}
	}

	private Material SetupHairSkin(int colour, int style){
		int mSlot = 0;
		int Fslot = 0;

		// Hair colours 1–4 map to slots 0, 2, 1 and 3; any other colour keeps slot 0.
		switch (colour) {
		case 1:
			mSlot = 0;
			break;
		case 2:
			mSlot = 2;
			break;
		case 3:
			mSlot = 1;
			break;
		case 4:
			mSlot = 3;
			break;
		}

		// Styles 4 and 7 both use the short-hair materials; a style outside 1–8 keeps slot 0 and
		// gets the afro materials.
		switch (style) {
		case 1:
			Fslot = 5;
			break;
		case 2:
			Fslot = 1;
			break;
		case 3:
			Fslot = 0;
			break;
		case 4:
			Fslot = 4;
			break;
		case 5:
			Fslot = 2;
			break;
		case 6:
			Fslot = 3;
			break;
		case 7:
			Fslot = 4;
			break;
		case 8:
			Fslot = 6;
			break;
		}

		switch (Fslot) {
		case 0:
			return afroHairMat [mSlot];
		case 1:
			return longHairMat [mSlot];
		case 2:
			return mohecanHairMat [mSlot];
		case 3:
			return ponytailHairMat [mSlot];
		case 4:
			return shortHairMat [mSlot];
		case 5:
			return veryShortHairMat [mSlot];
		case 6:
			return shortSidesHairMat [mSlot];
		default:
			return veryShortHairMat [mSlot];
		}
	}

	private Mesh SetupHairMesh(int style){
		int Fslot = 0;

		// The mapping matches SetupHairSkin except that style 4 gets -1, meaning no hair geometry,
		// even though it still receives short-hair materials; a style outside 1–8 gets the afro
		// mesh.
		switch (style) {
		case 1:
			Fslot = 5;
			break;
		case 2:
			Fslot = 1;
			break;
		case 3:
			Fslot = 0;
			break;
		case 4:
			Fslot = -1;
			break;
		case 5:
			Fslot = 2;
			break;
		case 6:
			Fslot = 3;
			break;
		case 7:
			Fslot = 4;
			break;
		case 8:
			Fslot = 6;
			break;
		}

		switch (Fslot) {
		case -1:
			// A fresh empty mesh is returned, so the Hair renderer draws nothing.
			return new Mesh();
		case 0:
			return afroHairMesh;
		case 1:
			return longHairMesh;
		case 2:
			return mohecanHairMesh;
		case 3:
			return ponytailHairMesh;
		case 4:
			return shortHairMesh;
		case 5:
			return veryShortHairMesh;
		case 6:
			return shortSidesHairMesh;
		default:
			return veryShortHairMesh;
		}
	}
}
