/*
 * Answers terrain queries against per-tile lists of ground and wall quads, each an XZ rectangle
 * plus a plane given by normal and D. GetTileByPosition picks the tile for a position.
 * FallDownToGround drops a point onto ground it is above, and UpdateTransform undoes XZ moves into
 * walls and lifts a point onto ground it has sunk below. The last instance woken is exposed
 * statically as _currentTile.
 */
using UnityEngine;

public class CollisionTile : MonoBehaviour {
	[System.Serializable]
	public class QuadNode
	{
		public Rect rangeInXZ;
		public Vector3	normal;
		public float D;
	}	
	
	[System.Serializable]
	public class terrainInfo
	{
		public QuadNode[] grounds;
		public QuadNode[] walls;
	}
	public terrainInfo[] tiles;		
	public float tileSize;
	public Vector2 offset;
	public Vector2 tileCount;
	public static CollisionTile _currentTile;
		
	// Use this for initialization
	void Awake () {
		_currentTile = this;
	}
	
	/// <summary>
	/// This returns true if any ground quad covers pos in XZ. pos.y is lowered to the
	/// highest covering plane that pos lies above. It needs a nonzero normal.y.
	/// </summary>
	public bool FallDownToGround(ref Vector3 pos)
	{
		terrainInfo info = GetTileByPosition(ref pos);
		bool ret = false;
		
		float height = float.MinValue;
		
		Vector2 posXZ = Vector2.one;
		posXZ.x = pos.x;
		posXZ.y = pos.z;

		foreach(QuadNode node in info.grounds)
		{			
			if(node.rangeInXZ.Contains(posXZ))
			{
				ret = true;
				
				if(Vector3.Dot(pos, node.normal) + node.D > 0)
				{
					// Solves normal·p + D = 0 for y: normal (0,1,0), D -2 and pos.y 5 give 3 > 0,
					// so height becomes 2.
					height = Mathf.Max(height, (node.normal.x * pos.x + node.normal.z * pos.z + node.D) / -node.normal.y);
				}
			}
		}
		if(height > float.MinValue)
		{
			pos.y = height;
		}
		return ret;
	}
	
	// return true, find new y value
	public bool	UpdateTransform(ref Vector3 newPos,Vector3 lastPos)
	{
		Vector2 posXZ = Vector2.one;
		posXZ.x = newPos.x;
		posXZ.y = newPos.z;
		terrainInfo info = GetTileByPosition(ref newPos);
		// The ground test below still uses posXZ, the attempted XZ, while the height formula reads
		// the possibly reverted newPos.
		for(int i = 0; i < info.walls.Length; ++i)
		{
			if(info.walls[i].rangeInXZ.Contains(posXZ))
			{
				newPos.x = lastPos.x;
				newPos.z = lastPos.z;
			}
		}

		bool hasNewY = false;
		foreach(QuadNode node in info.grounds)
		{
			if(node.rangeInXZ.Contains(posXZ))
			{
				if(Vector3.Dot(newPos, node.normal) + node.D <= 0)
				{
					hasNewY = true;
					// The last matching ground in array order sets y, not the highest one.
					newPos.y = (node.normal.x * newPos.x + node.normal.z * newPos.z + node.D) / -node.normal.y;
				}
			}
		}
		return hasNewY;
	}
	
	terrainInfo 		GetTileByPosition( ref Vector3 pos)
	{
		// Clamps before the int cast, so positions off the grid take edge tiles, and tiles are
		// row-major by z: offset 0, tileSize 10, tileCount (4,3) and pos (25, y, 47) give x 2, y
		// 2, index 10.
		int x = (int)Mathf.Max(0, Mathf.Min((pos.x - offset.x) / tileSize, tileCount.x - 1));
		int y = (int)Mathf.Max(0, Mathf.Min((pos.z - offset.y) / tileSize, tileCount.y - 1));		
		return tiles[y * (int)tileCount.x + x];
	}
	
	void OnDestroy () {
		// Clears only while still registered, so destroying an older instance keeps a newer one.
		if(_currentTile == this)
		{
			_currentTile = null;
		}
	}
}
