using System;

/// <summary>
/// Marks a Transform field as an anchor point of the object, optionally with the path of the
/// anchor prefab it belongs to.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AnchorAttribute : Attribute
{
	public readonly string _path;

	public AnchorAttribute()
	{
	}

	public AnchorAttribute(string path)
	{
		_path = path;
	}
}
