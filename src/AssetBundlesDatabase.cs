using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The list of asset bundles the game loads, as the bundle server publishes it: each bundle's
/// name, version and size in bytes. A bundle holds one asset, found by the asset's id, which is
/// the bundle's name.
/// </summary>
public class AssetBundlesDatabase
{
	[System.Serializable]
	public class BundleData
	{
		public string Name;
		public int Version;
		public int Size;
	}

	public List<BundleData> Bundles = new List<BundleData>();
}
