/*
 * Shows one category's localized name on a filter button that the controller positions and wires.
 */
using UnityEngine;

public class StoreFilterHandler : MonoBehaviour
{
	public SpriteText _filterName;
	public UIButton _filterButton;
	public void SetInfo(StoreCategoryData data)
	{
		string filterName = LanguageTextManager.GetString(data.CategoryName);
		_filterName.Text = filterName;
	}
}
