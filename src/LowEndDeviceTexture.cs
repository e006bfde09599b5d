/*
 * Picks one of two textures for a material by device level. Each property returns the cached
 * reference or else resolves it from its stored id. Start then drops both references so only the
 * material holds the chosen texture, and OnDestroy clears it and unloads unused assets.
 */
using UnityEngine;

public class LowEndDeviceTexture : MonoBehaviour {

	[Late]
	public Texture _lowEndTexture;
	[HideInInspector]
	public string _lowEndTextureId;
	
	[Late]
	public Texture _highEndTexture;
	[HideInInspector]
	public string _highEndTextureId;


	public Material _processMaterial;

    public Texture LowEndTexture
	{
		get
		{
			if(_lowEndTexture != null)
				return _lowEndTexture;
			
			_lowEndTexture = AssetId.Resolve<Texture>(_lowEndTexture, _lowEndTextureId);
			return _lowEndTexture;
		}
	}
	
	public Texture HighEndTexture
	{
		get
		{
			if(_highEndTexture != null)
				return _highEndTexture;
			
			_highEndTexture = AssetId.Resolve<Texture>(_highEndTexture, _highEndTextureId);
			return _highEndTexture;
		}
	}

	void Start () {
		// Device levels below 2 get the low-end texture; everything else gets the high-end one.
		if(GameManager.Instance.GetDeviceLevel() < 2){
			_processMaterial.mainTexture = LowEndTexture;
		}
		else{
			_processMaterial.mainTexture = HighEndTexture;
		}
        _lowEndTexture = null;
        _highEndTexture = null;
	}

    void OnDestroy()
    {
        _processMaterial.mainTexture = null;
        Resources.UnloadUnusedAssets();
    }
}
