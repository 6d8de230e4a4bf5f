using UnityEngine;

public class TimeSlower : MonoBehaviour {

    void Start()
    {
        // Halves global game speed for every script as long as it stays set.
        Time.timeScale = 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
       
    }
}
