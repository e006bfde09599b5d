using System;

/// <summary>
/// Marks an asset field that is filled late: it is left empty when assets come from bundles and
/// resolved by its id field through AssetId.Resolve when first read.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LateAttribute : Attribute
{
}
