// Stand-in for UnityEngine's Application, Screen and SystemLanguage: plain values (the system language and screen
// size can be set by the host or tests); LoadLevel goes to SceneManager.LoadScene; Quit only logs.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese, Czech, Danish, English, Finnish, French, German, Hungarian, Italian, Japanese, Korean, Norwegian,
		Polish, Russian, Spanish, Swedish, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public static bool isPlaying
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static string loadedLevelName
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
