/*
 * Skins a card pack model by its level, assigning one of seven inspector-set materials to both of
 * its card meshes.
 */
using UnityEngine;

public class PackAppearance : MonoBehaviour {

	public Material freePackMat;
	public Material goalPackMat;
	public Material bronzePackMat;
	public Material silverPackMat;
	public Material goldPackMat;
	public Material platinumPackMat;
     public Material diamondPackMat;

    // Use this for initialization
    void Start ()
    {
    
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnMouseUp()
	{
	}

    /// <summary>
    /// Levels 1 to 7 run from free to diamond; any other level falls back to the free material.
    /// </summary>
    public void LoadPackMaterial(int packLevel)
    {
        Material mat;
        switch (packLevel)
        {
            case 1:
                mat = freePackMat;
                break;
            case 2:
                mat = goalPackMat;
                break;
            case 3:
                mat = bronzePackMat;
                break;
            case 4:
                mat = silverPackMat;
                break;
            case 5:
                mat = goldPackMat;
                break;
            case 6:
                mat = platinumPackMat;
                break;

            case 7:
                mat = diamondPackMat;
                break;
            default:
                mat = freePackMat;
                break;
        }

        // Both halves live under the first child, so the model must keep CardLeft and CardRight
        // there.
        transform.GetChild(0).FindChild("CardLeft").GetComponent<SkinnedMeshRenderer>().material = mat;
        transform.GetChild(0).FindChild("CardRight").GetComponent<SkinnedMeshRenderer>().material = mat;

    }
        

}
