/*
 * Keeps a grid of tile renderers on a low material, except the cell under Target, which switches
 * to a high material lit by a light following Target. Start sizes the grid from AABB and sets
 * every tile low; LateUpdate moves the high material when Target changes cell and feeds it the
 * light position each frame. Both materials resolve lazily through AssetId while their fields are
 * empty.
 */
using UnityEngine;

[System.Serializable]
public class TileMesh  {
	public MeshRenderer[] meshes;
}
public class OctMap : MonoBehaviour {
	public TileMesh []			_tiles;
	public float				TileSize;
	public Bounds				AABB;
	protected Transform			_target;
	[Late]
	public Material 			_lowMaterial;
	[HideInInspector]
	public string				_lowMaterialId;
	[Late]
	public Material 			_highMaterial;
	[HideInInspector]
	public string				_highMaterialId;
	

	
	public Material LowMaterial
	{
		get
		{
			if(_lowMaterial != null)
			{
				return _lowMaterial;
			}
			// The result is cached in the field, so resolving repeats only while it stays null.
			_lowMaterial = AssetId.Resolve<Material>(_lowMaterial, _lowMaterialId);			
			return _lowMaterial;
		}
	}
	
	public Material HighMaterial
	{
		get
		{
			if(_highMaterial != null)
			{
				return _highMaterial;
			}
			_highMaterial = AssetId.Resolve<Material>(_highMaterial, _highMaterialId);			
			return _highMaterial;
		}
	}
	
	public Vector2 Offset;
	public float _lightBrightness;
	public Color _lightColor;
	public Camera _projectCamera;
	
	protected int 				_width;
	protected int 				_height;
	
	protected int				_lastx = 0;
	protected int				_lastz = 0;
	
	protected Vector4 			_projectOffset;
		
	public Transform Target {
		get 
		{
			return _target;
		}
		set
		{
			_target = value;
			if(_target != null)
			{
				float height = _target.localPosition.y;			
				
				// Range reaches one tile out at the target's height: TileSize 3 and local y 4 give
				// 5, so _InvLightRange is 0.2.
				float range = Mathf.Sqrt(TileSize * TileSize + height * height);
				
				HighMaterial.SetFloat("_InvLightRange", 1f / range);
				
				// Brightness scales rgb and stands alone in w: brightness 2 and colour (1, 0.5, 0)
				// give (2, 1, 0, 2).
				Vector4 c = Vector4.one * _lightBrightness;
				c.x *= _lightColor.r;
				c.y *= _lightColor.g;
				c.z *= _lightColor.b;
				HighMaterial.SetVector("_LightColor", c);
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// _tiles must hold _width * _height entries, row-major by z; AABB width 25 and TileSize 10
		// give 3 columns.
		_width = (int)(AABB.size.x / TileSize) + 1;
		_height = (int)(AABB.size.z / TileSize) + 1;
		
		for(int i=0;i<_tiles.Length;++i)
		{
			for(int j = 0;j < _tiles[i].meshes.Length;++j)
			{
				_tiles[i].meshes[j].material = LowMaterial;
			}
		}
		
		// No cell is seeded as the previous one, so the first cell the target is found in goes high.
		_lastx = -1;
		_lastz = -1;
	}

	void OnDestroy()
	{
		if(AppManager.Instance != null && AppManager.Instance.BundlesEnabled == true)
		{
			if(_lowMaterial != null)
			{
				_lowMaterial.mainTexture = null;
			}
			_lowMaterial = null;
			
			if(_highMaterial != null)
			{
				_highMaterial.mainTexture = null;
			}
			_highMaterial = null;
		}
		
		Resources.UnloadUnusedAssets();
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if(Target == null)
		{
			return;
		}		
		
		Vector3 pos = Target.position;		
		// Offset shifts in tile units before truncation: 12 past AABB.min, TileSize 10 and
		// Offset.x 0.5 give 1.7, column 1.
		int x = Mathf.Min(_width - 1, Mathf.Max(0, (int)((pos.x - AABB.min.x) / TileSize + Offset.x)));
		int z = Mathf.Min(_height - 1, Mathf.Max(0, (int)((pos.z - AABB.min.z) / TileSize + Offset.y)));
		
		if(x != _lastx || z != _lastz)
		{		
			int idx = _lastz * _width + _lastx;
			// Skips restoring on the first cell, where _lastx is -1 and idx would be out of range.
			if(_lastx >= 0)
			{
				UpdateTile(_tiles[idx], LowMaterial);
			}
			
			idx = z * _width + x;
			UpdateTile(_tiles[idx], HighMaterial);
			_lastx = x;
			_lastz = z;
		}
		HighMaterial.SetVector("_LightPos", Target.position);
	}
	
	private void UpdateTile(TileMesh tile, Material mat)
	{
		if(tile.meshes == null)
		{
			return;
		}
		
		for(int i = 0;i < tile.meshes.Length;++i)
		{
			tile.meshes[i].material = mat;
		}
	}
}
