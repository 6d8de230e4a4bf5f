/*
 * Plays the area map music if it is not already playing and shows the credits. It loads the Splash
 * scene when the credits end or on a click while the back button is visible. Leaving stops the
 * music if it is playing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CreditsControllerGUI : MonoBehaviour
{
    const string areaMapMusic = "music/area/map";
    [SerializeField]
    private Button backButton;

    private void Awake()
    {
        backButton.gameObject.SetActive(false);
    }
    void Start()
    {
        if (!AudioPlayer.IsPlaying("Audio_Music_music_area_map"))
        {
            AudioPlayer.PlaySound(areaMapMusic);
        }

        Credits.getInstance().endListeners += OnCreditsEnded;
    }

    private void Update()
    {
        // The first click only reveals the back button; a click while the button is visible leaves
        // as if the credits had ended.
        if (Input.GetMouseButtonDown(0))
        {
            if (backButton.gameObject.activeSelf)
                OnCreditsEnded(null);
            else
                backButton.gameObject.SetActive(true);
        }
    }

    void OnCreditsEnded(Credits c)
    {
        if (AudioPlayer.IsPlaying("Audio_Music_music_area_map"))
            AudioPlayer.StopSound(areaMapMusic);

        SceneManager.LoadScene("Splash");
    }
}
