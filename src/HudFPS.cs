/*
 * Shows a frames-per-second readout, averaged over each updateInterval of real frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudFPS : MonoBehaviour
{
    public float updateInterval = 0.5F;

    private float accum = 0;
    private int frames = 0;
    private float timeleft;
    public Text Text;

    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        // A paused frame (timeScale 0) passes no time and is left out of the count.
        if (Time.deltaTime == 0f)
            return;

        timeleft -= Time.deltaTime;
        // Each frame adds its instant rate, and the mean is shown; at timeScale 1, deltaTime 0.02
        // adds 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            string format = fps.ToString("0.00") + " FPS";
            Text.text = format;

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
