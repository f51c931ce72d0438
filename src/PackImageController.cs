/*
 * Swaps this object's Image sprite for pack or cash art, or spawns a card-pack prefab as a child.
 * Levels are 1-based: level 1 uses element 0, and level 0 or a level above the array length
 * throws. endSlotPackAnimator removes the pack animation object and asks GameManager to redraw the
 * pack slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackImageController : MonoBehaviour {

    public Sprite[] packImages;
    public Sprite[] cashImages;

    public GameObject[] cardPacks;

    public void LoadPackImage(int packLevel)
    {
        int index = packLevel -1;
        this.GetComponent<Image>().sprite = packImages[index];
        // Resets the tint to opaque white so the new sprite shows at full colour.
        this.GetComponent<Image>().color = Util.HexToColour("FFFFFFFF");
    }

    public void LoadPackPrefab(int packLevel)
    {
        int index = packLevel -1;

        // Parented to this transform, so the prefab is laid out inside this object.
        Instantiate(cardPacks[index],this.transform);

    }
    
    public void LoadCashImage(int cashLevel)
    {
        int index = cashLevel -1;
        this.GetComponent<Image>().sprite = cashImages[index];
    }
	
	public void endSlotPackAnimator () {
		
		GameObject gameManager = GameObject.Find("GameManager");
		GameObject animObj = GameObject.Find("packAnimObj");
		// Looked up by name; if several objects share that name, only the one Find returns is
		// destroyed.
		Destroy(animObj);
		
		GameManager gameManagerScript = gameManager.GetComponent<GameManager>();
		
		gameManagerScript.drawPackSlots(0);
		
	}
	
}
