/*
 * Describes store categories and looks up a category's name by its id. StoreCategoryData is one
 * serialized row with an id, a name and icon and tag prefabs; StoreCategoryDataList is the asset
 * holding those rows.
 */
using UnityEngine;

[System.Serializable]
public class StoreCategoryData
{
    public string _categoryId;
    public string _categoryName;
    public GameObject _iconPrefab;
    public GameObject _tagPrefab;

    public string CategoryId
    {
        get { return _categoryId; }
        set { _categoryId = value; }
    }

    public string CategoryName
    {
        get { return _categoryName; }
        set { _categoryName = value; }
    }

    public GameObject IconPrefab
    {
        get { return _iconPrefab; }
        set { _iconPrefab = value; }
    }
    public GameObject TagPrefab
    {
        get { return _tagPrefab; }
        set { _tagPrefab = value; }
    }
}

public class StoreCategoryDataList : ScriptableObject
{
    public StoreCategoryData[] _categories;

    public StoreCategoryData[] Categories
    {
        get { return _categories; }
    }

    /// <summary>
    /// Scans the rows in order and returns the first matching name, so with duplicate ids the
    /// earlier row wins; an unknown id gives an empty string.
    /// </summary>
    public string GetCategoryName(string categoryId) 
    {
        foreach (StoreCategoryData c in _categories) {
            if (c.CategoryId == categoryId) {
                return c.CategoryName;
            }
        }

        return string.Empty;
    }
}
