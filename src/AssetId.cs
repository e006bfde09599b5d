using UnityEngine;

/// <summary>
/// Resolves the [Late] asset fields by their ids.
/// </summary>
public class AssetId
{
	/// <summary>
	/// asset itself when it is set. Otherwise the asset with id: the main asset of the loaded
	/// bundle of that name when AppManager has one, else the resource of that name. Null when id
	/// is empty or nothing of type T has that id.
	/// </summary>
	public static T Resolve<T>(T asset, string id) where T : Object
	{
		if (asset != null)
		{
			return asset;
		}
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}

		if (AppManager.Instance != null)
		{
			T bundled = AppManager.Instance.GetBundledAsset(id) as T;
			if (bundled != null)
			{
				return bundled;
			}
		}
		return Resources.Load(id) as T;
	}
}
