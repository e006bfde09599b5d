/// <summary>
/// Groups a product ID string, a count and a type string.
/// </summary>
public struct GiftData
{
	public string _productID;
	public int _count;
	public string _type;
}
