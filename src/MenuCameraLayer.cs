/*
 * At Awake, sets the attached camera to render LOD_high and not LOD_low on device level 3 or
 * above, and the reverse below, leaving other layers alone.
 */
using UnityEngine;

public class MenuCameraLayer : MonoBehaviour
{
	void Awake()
	{
		Camera cam = GetComponent<Camera>();
		if(cam != null)
		{
			if(GameManager.Instance.GetDeviceLevel() > 2)//>=3
			{
				// The & 0x1f keeps the shift within 0 to 31; an unknown layer name, returned as
				// -1, becomes bit 31.
				cam.cullingMask &= ~(1 << (LayerMask.NameToLayer("LOD_low" ) & 0x1f));
				cam.cullingMask |= 1 << (LayerMask.NameToLayer("LOD_high") & 0x1f);		
			}
			else
			{
				cam.cullingMask &= ~(1 << (LayerMask.NameToLayer("LOD_high") & 0x1f));
				cam.cullingMask |= 1 << (LayerMask.NameToLayer("LOD_low") & 0x1f);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
