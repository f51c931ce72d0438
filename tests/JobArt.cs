using UnityEngine;
using UnityEngine.UI;

/// <summary>Stand-ins for the scene art and prefabs that the jobs' code finds by name: plain UI objects, no game logic.</summary>
static class JobArt
{
	/// <summary>A scene root holding the objects at the paths ("a/b/c") under it.</summary>
	public static GameObject Scene(string name, params string[] paths)
	{
		return Tree(Node(name, null), paths);
	}

	/// <summary>A prefab (outside the scene, as Instantiate's original) holding the objects at the paths under it.</summary>
	public static GameObject Prefab(string name, params string[] paths)
	{
		return Tree(PlayerLoop.CreatePrefab(name), paths);
	}

	/// <summary>Makes the objects at the paths under root where missing.</summary>
	public static GameObject Tree(GameObject root, params string[] paths)
	{
		foreach (string path in paths) {
			Transform parent = root.transform;
			foreach (string name in path.Split('/')) {
				parent = parent.Find(name) ?? Node(name, parent).transform;
			}
		}
		return root;
	}

	/// <summary>Adds a component to the object at the path under root.</summary>
	public static T Add<T>(GameObject root, string path) where T : Component
	{
		return root.transform.Find(path).gameObject.AddComponent<T>();
	}

	/// <summary>The child at the path under root.</summary>
	public static T Get<T>(GameObject root, string path)
	{
		return root.transform.Find(path).GetComponent<T>();
	}

	// A UI object with whichever widget the code looks up: an Image, a Text, a Button and an InputField.
	static GameObject Node(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		go.AddComponent<Image>();
		go.AddComponent<Text>();
		go.AddComponent<Button>();
		go.AddComponent<InputField>();
		return go;
	}
}
