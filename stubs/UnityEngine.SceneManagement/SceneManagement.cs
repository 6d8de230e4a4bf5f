// Stand-in for UnityEngine.SceneManagement: LoadScene takes effect at the end of the frame (Engine: the old scene's
// objects are destroyed, except DontDestroyOnLoad ones, and Engine.SceneBuilder makes the new scene's objects).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string sceneName;

		internal Scene(string name)
		{
			sceneName = name;
		}

		public string name
		{
			get { return sceneName ?? ""; }
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene(Engine.activeScene);
		}

		public static void LoadScene(string sceneName)
		{
			Engine.pendingScene = sceneName;
		}
	}
}
