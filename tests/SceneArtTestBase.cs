using UnityEngine;
using UnityEngine.UI;

/// <summary>A job's test whose code reaches for scene art: plain objects stand in for it, built from paths.</summary>
public abstract class SceneArtTestBase : JobTestBase
{
	/// <summary>Makes each path ("A/B/C") under the root of plain objects (an Image and a Text on each), reusing those there.</summary>
	protected static GameObject Art(GameObject root, params string[] paths)
	{
		foreach (string path in paths)
		{
			Transform t = root.transform;
			foreach (string name in path.Split('/'))
			{
				t = t.Find(name) ?? Ui(name, t.gameObject).transform;
			}
		}
		return root;
	}

	/// <summary>A template outside the scene (as a prefab), made of these paths.</summary>
	protected static GameObject Prefab(string name, params string[] paths)
	{
		return Art(PlayerLoop.CreatePrefab(name), paths);
	}

	protected static T Add<T>(GameObject root, string path) where T : Component
	{
		return Art(root, path).transform.Find(path).gameObject.AddComponent<T>();
	}

	protected static void Click(GameObject root, string path)
	{
		root.transform.Find(path).GetComponent<Button>().onClick.Invoke();
	}

	/// <summary>The modals' canvas; a modal's template has the top panel with its title and close button.</summary>
	protected static ModalController Modals()
	{
		return new GameObject("ModalCanvas").AddComponent<ModalController>();
	}

	protected static GameObject Modal(params string[] paths)
	{
		GameObject modal = Prefab("Modal", paths);
		Add<Button>(Art(modal, "TopPanel/ModalTopPanel/TitleText"), "TopPanel/ModalTopPanel/CloseButton");
		return modal;
	}

	/// <summary>The newest open modal.</summary>
	protected static GameObject Top(ModalController modals)
	{
		return modals.transform.GetChild(modals.transform.childCount - 1).gameObject;
	}

	/// <summary>The toast that GameManager.ShowToast clones.</summary>
	protected static void Toasts()
	{
		Add<Toast>(new GameObject("GeneralCanvas"), "ToastText");
	}
}
