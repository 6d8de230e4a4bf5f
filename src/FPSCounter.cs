/*
 * Measures the frame rate over fixed intervals in an endless coroutine and writes it into a UI
 * label as "N fps".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    public Text label;
    public float frequency = 0.5f;
    public int FramesPerSec { get; protected set; }

    void Start()
    {
        enabled = false;
        label.text = string.Empty;
    }

    private IEnumerator FPS()
    {
        for (;;)
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // WaitForSeconds waits in scaled time, but the span is measured in real time, so 30
            // frames over 0.5 real seconds gives 60.
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            label.text = FramesPerSec.ToString() + " fps";
        }
    }
}
