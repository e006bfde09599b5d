/*
 * Shows an averaged frame rate on a SpriteText, refreshed every updateInterval seconds after a
 * two-second start delay.
 */
using UnityEngine;
using System.Collections;

public class FPS : MonoBehaviour
{
    private float accum   = 0; // FPS accumulated over the interval
    private float frames  = 0; // Frames drawn over the interval

	// The update frequency of the FPS display
	public  float updateInterval = 0.5f;
    private float timeleft = 0;
	
	private float fps; 
	private float lastSample = 0;
	
	private string fpsText = string.Empty;
	
	bool enable = false;
	
	// Initialization
    IEnumerator Start()
    {
		text = GetComponent<SpriteText>(); 
		
        timeleft = updateInterval;
		
		enable = false;
		// Update does nothing until this wait ends.
		yield return new WaitForSeconds(2.0f);
		enable = true;
    }
	
	SpriteText text;

    void Update()
    {
         if(!enable) return;
         frames++;
         // Uses real time since startup, so Time.timeScale does not affect the reading.
         float newTime = Time.realtimeSinceStartup;
           float deltaTime = newTime - lastSample;
           lastSample = newTime;
          timeleft -= deltaTime;
         // Averages per-frame rates rather than dividing frames by time: over an interval of 30
         // frames each near 60 fps, fps comes out near 60.0.
         accum += 1.0f / deltaTime;

        // Update the GUI
        if (timeleft <= 0)
        {
            fps = accum / frames;
			timeleft = updateInterval;
			
			accum = 0;
			frames = 0;
			fpsText = fps.ToString("f1");	
			
			text.Text = fpsText;         
        }
    }
}
