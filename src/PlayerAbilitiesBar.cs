/*
 * Switches a player bar between an abilities panel and a substitutes bench. It does this by
 * setting alpha, blocksRaycasts and interactable together on CanvasGroups, so a hidden panel
 * neither draws nor catches input. Start caches both panels under the first child, shows
 * abilities, hides the bench, and wires the SubsButton and BackButton to SwapContentsMode.
 * ShowContents hides or shows the whole bar, and ToggleSubButtonVisibility does the same for the
 * SubsPanel inside the abilities panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerAbilitiesBar : MonoBehaviour
{
	private GameObject contents;
	private GameObject abilities;
	private GameObject subsBench;

	private CanvasGroup ablCnvGrp;
	private CanvasGroup subCnvGrp;

	private int currentlyShowing;

	/// <summary>
	/// Mode values accepted by SwapContentsMode; any other value leaves both panels as they are.
	/// </summary>
	private const int ABILITIES_SHOWN = 0;
	private const int SUBS_BENCH_SHOWN = 1;

	// Use this for initialization
	void Start ()
	{
		// The bar's contents must be its first child; FindChild then looks only at direct children
		// by name.
		contents = transform.GetChild(0).gameObject;
		abilities = contents.transform.FindChild("Abilities").gameObject;
		subsBench = contents.transform.FindChild("SubsBench").gameObject;

		ablCnvGrp = abilities.GetComponent<CanvasGroup> ();
		ablCnvGrp.alpha = 1f;
		ablCnvGrp.blocksRaycasts = true;
		ablCnvGrp.interactable = true;

		subCnvGrp = subsBench.GetComponent<CanvasGroup>();
		subCnvGrp.alpha = 0f;
		subCnvGrp.blocksRaycasts = false;
		subCnvGrp.interactable = false;

		// The listeners are added once in Start, so the mode swaps work only after Start has
		// cached both CanvasGroups.
		abilities.transform.FindChild("SubsPanel").FindChild("SubsButton").GetComponent<Button>().onClick.AddListener(() => 
		{
			SwapContentsMode(SUBS_BENCH_SHOWN);
		});

		subsBench.transform.FindChild("BackButton").GetComponent<Button>().onClick.AddListener(() => 
		{
			SwapContentsMode(ABILITIES_SHOWN);
		});
	}

	public void ShowContents(bool state, int playerPos)
	{
		// The CanvasGroup is fetched on every call, so the contents object must carry one.
		CanvasGroup cnvGrp = contents.GetComponent<CanvasGroup>();

		if(state)
		{
			cnvGrp.alpha = 1f;
			cnvGrp.blocksRaycasts = true;
			cnvGrp.interactable = true;
		}
		else
		{
			cnvGrp.alpha = 0f;
			cnvGrp.blocksRaycasts = false;
			cnvGrp.interactable = false;
		}
	}

	public void SwapContentsMode(int mode)
	{
		switch(mode)
		{
			case ABILITIES_SHOWN:
				//show
				ablCnvGrp.alpha = 1f;
				ablCnvGrp.blocksRaycasts = true;
				ablCnvGrp.interactable = true;

				//hide
				subCnvGrp.alpha = 0f;
				subCnvGrp.blocksRaycasts = false;
				subCnvGrp.interactable = false;
				break;

			case SUBS_BENCH_SHOWN:
				ablCnvGrp.alpha = 0f;
				ablCnvGrp.blocksRaycasts = false;
				ablCnvGrp.interactable = false;

				subCnvGrp.alpha = 1f;
				subCnvGrp.blocksRaycasts = true;
				subCnvGrp.interactable = true;
				break;
		}
	}

	public void ToggleSubButtonVisibility(bool state)
	{
		// This local shadows the bench field and targets the SubsPanel inside the abilities panel,
		// not the bench.
		CanvasGroup subCnvGrp = abilities.transform.FindChild("SubsPanel").GetComponent<CanvasGroup>();
		
		if(state)
		{
			subCnvGrp.alpha = 1f;
			subCnvGrp.blocksRaycasts = true;
			subCnvGrp.interactable = true;
		}
		else
		{
			subCnvGrp.alpha = 0f;
			subCnvGrp.blocksRaycasts = false;
			subCnvGrp.interactable = false;
		}
	}
}
