using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Small helpers shared by the scripts: node lookup in a model, layer changes of a whole tree,
/// bit flags and Base64 text.
/// </summary>
public class Utils
{
	/// <summary>
	/// Depth-first search of the tree under thisObject for the first object called name; the root
	/// itself counts too. Null when no object has that name.
	/// </summary>
	public static GameObject GetNode(string name, GameObject thisObject)
	{
		Transform node = FindNode(name, thisObject.transform);
		return node != null ? node.gameObject : null;
	}

	private static Transform FindNode(string name, Transform root)
	{
		if (root.name == name)
		{
			return root;
		}
		for (int i = 0; i < root.childCount; i++)
		{
			Transform found = FindNode(name, root.GetChild(i));
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts go and every object under it on layer.
	/// </summary>
	public static void ChangeLayerAll(GameObject go, int layer)
	{
		ChangeLayer(go.transform, layer);
	}

	private static void ChangeLayer(Transform node, int layer)
	{
		node.gameObject.layer = layer;
		for (int i = 0; i < node.childCount; i++)
		{
			ChangeLayer(node.GetChild(i), layer);
		}
	}

	/// <summary>
	/// ChangeLayerAll with the layer given by its name, e.g. "UI2".
	/// </summary>
	public static void ChangeLayerAllByName(GameObject go, string layerName)
	{
		ChangeLayerAll(go, LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// True when bit index of flags is set: HasFlag(2, 4) is true, HasFlag(1, 4) is false.
	/// </summary>
	public static bool HasFlag(int index, int flags)
	{
		return (flags & (1 << index)) != 0;
	}

	/// <summary>
	/// Sets bit index of flags: SetFlag(3, ref f) on 0 gives 8.
	/// </summary>
	public static void SetFlag(int index, ref int flags)
	{
		flags |= 1 << index;
	}

	/// <summary>
	/// The text's bytes in the named encoding (e.g. "utf-8"), as Base64.
	/// </summary>
	public static string EncodeBase64(string codeName, string text)
	{
		byte[] bytes = Encoding.GetEncoding(codeName).GetBytes(text);
		return Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// Undoes EncodeBase64: the Base64 text decoded and read in the named encoding.
	/// </summary>
	public static string DecodeBase64(string codeName, string base64)
	{
		byte[] bytes = Convert.FromBase64String(base64);
		return Encoding.GetEncoding(codeName).GetString(bytes);
	}
}
