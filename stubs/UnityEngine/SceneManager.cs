// Stand-in for Unity's SceneManagement: the host engine is not on this machine; only what the game
// calls. Scene files are not here either: a load destroys the scene's roots (not those kept by
// DontDestroyOnLoad) at the end of the frame and calls PlayerLoop.SceneBuilder to build the new one.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_name;

		internal Scene(string name)
		{
			m_name = name;
		}

		public string name
		{
			get { return m_name; }
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene(PlayerLoop.s_sceneName);
		}

		/// <summary>Loads the scene at the end of the current frame, as Unity does.</summary>
		public static void LoadScene(string sceneName)
		{
			PlayerLoop.LoadScene(sceneName);
		}
	}
}
