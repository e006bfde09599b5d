/*
 * Defines the serialized records behind the store catalog: item bundles, in-app purchase prices,
 * purchase requirements, currency costs and the store entry that combines them. StoreData holds
 * one entry; copy duplicates an entry, and StoreIcon resolves its icon lazily from the stored
 * GUID, hiding the entry when no icon is found.
 */
using UnityEngine;

[System.Serializable]
public class ItemPack
{
	public string _itemID;
	public int _count;

	public string ItemID
	{
		get { return _itemID; }
	}

	public int Count
	{
		get { return _count; }
	}
}

[System.Serializable]
public class IAPCost
{
	public string _iapId;
	public string _iapIdAndroid;
	/// <summary>
	/// Private and without SerializeField, so Unity does not store it with the asset; it is only
	/// filled at runtime through Cost.
	/// </summary>
	private float _cost;
	public string _name;
	public string _description;
	public int _bonusAdd;
	public int _hcCount;
	public int _scCount;
    private string _symbol = "$";

	public string IapId
	{
		get { return _iapId; }
	}

	public string IapIdAndroid
	{
		get { return _iapIdAndroid; }
	}

	public float Cost
	{
		get { return _cost; }
		set { _cost = value; }
	}

	/// <summary>
	/// Valid when either platform's product id is set; both empty means no purchase can be made.
	/// </summary>
	public bool IsValid()
	{
		return !string.IsNullOrEmpty( _iapId ) || !string.IsNullOrEmpty( _iapIdAndroid );
	}
    public string Description
    {
        get { return _description; }
        set { _description = value; }
    }
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
    public string Symbol
    {
        get { return _symbol; }
        set { _symbol = value; }
    }
}

[System.Serializable]
public class Requirement
{
	/// <summary>
	/// Failure values are distinct powers of two, so several failures can be OR-ed into one value,
	/// e.g. 1 | 4 = 5 for low level plus an excluded tag.
	/// </summary>
	[System.Serializable]
    public enum CheckResult
    {
      Success = 0,
      FailedMinimumLevel = 1,
      FailedRequiredTags = 2,
      FailedExcludedTags = 4
    }
	
	public int _minimumLevel;
	public string _dragonUnlockBossId;
	public string[] _requiredTags;
	public string[] _excludedTags;

	public string[] ExcludedTags
    {
        get { return _excludedTags; }
    }

    public int MinimumLevel
    {
        get { return _minimumLevel; }
    }
	
	public string[] RequiredTags
    {
        get { return _requiredTags; }
    }
}

[System.Serializable]
public class Cost
{
    public enum CheckResult
    {
      Success = 0,
      FailedSoftCurrency = 1,
      FailedHardCurrency = 2,      
    }

	public int _softCurrency;
	public int _hardCurrency;
	
	public Cost()
	{	
	}

	/// <summary>
	/// Copies both currency amounts into a new object, so later changes to one do not affect the
	/// other.
	/// </summary>
	public Cost( Cost c )
	{
		_softCurrency = c._softCurrency;
		_hardCurrency = c._hardCurrency;
	}
	
	public void Add( Cost cost )
	{
		_softCurrency += cost.SoftCurrency;
		_hardCurrency += cost.HardCurrency;
	}
	
	public int HardCurrency
	{
		get { return _hardCurrency; }
		set { _hardCurrency = value; }
	}
	
	public int SoftCurrency
	{
		get { return _softCurrency; }
		set { _softCurrency = value; }
	}
	
	/// <summary>
	/// c1 is changed in place and returned, so a + b alters a rather than creating a new Cost.
	/// </summary>
	public static Cost operator +( Cost c1, Cost c2)
	{
		c1.Add( c2 );
		return c1;
	}
}

[System.Serializable]
public class StoreData
{
	public string _id;
	public string _displayName;
	public int _order;
	public bool _visibleOnStore = true;
    public bool _visibleOnMiniStore = true;
	public string _visibleStartTime;
	public string _visibleEndTime;
    public bool _notHidenByItemPower;
	public int _visibleLevel;
	public bool _sugestedItem;
	public bool _isNew;
	public float _saleOff;
	public string _saleStartTime;
	public string _saleEndTime;
	public string _category;
	public Requirement _requirement;
	public GameObject _promoBadge0;
	public GameObject _promoBadge1;
	public Cost _buyCost;
	public Cost _saleOffBuyCost;
	public Cost _sellCost;
	public bool _isIap;
	public bool _isJustOneTimeRecommendIap;
	public string _justOneTimeRecommendIapDuration;
	public IAPCost _iapCost;
	public IAPCost _saleOffIapCost;
	public ItemPack[] _items;
	
	
	public GameObject _storeIcon;
	public string _iconGUID;
	
	
	/// <summary>
	/// The three Cost fields get new objects, while the requirement, IAP costs and item array are
	/// shared with the source; the icon is cleared so StoreIcon resolves it again.
	/// </summary>
	public void copy(StoreData sd) {
		_id = sd._id;
		_displayName = sd._displayName;
		_order = sd._order;
		_visibleOnStore = sd._visibleOnStore;
		_visibleOnMiniStore = sd._visibleOnMiniStore;
		_visibleStartTime = sd._visibleStartTime;
		_visibleEndTime = sd._visibleEndTime;
        _notHidenByItemPower = sd._notHidenByItemPower;
		_visibleLevel = sd._visibleLevel;
		_sugestedItem = sd._sugestedItem;
		_isNew = sd._isNew;
		_saleOff = sd._saleOff;
		_saleStartTime = sd._saleStartTime;
		_saleEndTime = sd._saleEndTime;
		_category = sd._category;
		_requirement = sd._requirement;
		_promoBadge0 = sd._promoBadge0;
		_promoBadge1 = sd._promoBadge1;
		_buyCost = new Cost(sd._buyCost);
		_saleOffBuyCost = new Cost(sd._saleOffBuyCost);
		_sellCost = new Cost(sd._sellCost);
		_isIap = sd._isIap;
		_isJustOneTimeRecommendIap = sd._isJustOneTimeRecommendIap;
		_justOneTimeRecommendIapDuration = sd._justOneTimeRecommendIapDuration;
		_iapCost = sd._iapCost;
		_saleOffIapCost = sd._saleOffIapCost;
		_items = sd._items;
		_storeIcon = null;
		_iconGUID = sd._iconGUID;
	}
	
	public GameObject StoreIcon
	{
		get 
		{ 
			// Once resolved, the icon is cached and the lookup is skipped.
			if (_storeIcon != null) return _storeIcon;
			
			// The first eight characters of _iconGUID are the lookup key, so the GUID must have at
			// least eight characters or Substring throws.
			_storeIcon = AssetId.Resolve<GameObject>(_storeIcon, _iconGUID.Substring(0, 8));
			if (_storeIcon == null)
			{
				// A missing icon removes the entry from the store view; the cache stays null, so
				// the next access tries the lookup again.
				_visibleOnStore = false;
				Logger.log(LOG_TYPE.StoreData, "==== error: icon not found for Guid = " + _iconGUID + " Name = " + _displayName + ". Disabled in store.");
			}
			return _storeIcon; 
		}
	}
	
	public string Id
    {
        get { return _id; }
		set { _id = value; }
    }
	
	public ItemPack[] Items
    {
        get { return _items; }
    }

	public int Order
    {
        get { return _order; }
    }

	public bool VisibleOnStore
    {
        get { return _visibleOnStore; }
    }

	public bool VisibleOnMiniStore
    {
        get { return _visibleOnMiniStore; }
    }

	public bool SugestedItem
    {
        get { return _sugestedItem; }
    }

	public string Category
    {
        get { return _category; }
    }

    public GameObject PromoBadge0
    {
        get { return _promoBadge0; }
    }
	
	public GameObject PromoBadge1
    {
        get { return _promoBadge1; }
    }

	public Requirement Requirement
	{
		get { return _requirement; }
	}
	
	public Cost BuyCost
	{
		get { return _buyCost; }
	}
	
	public Cost SellCost
	{
		get { return _sellCost; }
	}
	
	 public IAPCost IapCost
    {
        get { return _iapCost; }
        set { _iapCost = value; }
    }
	
	public IAPCost SaleOffIapCost
    {
        get { return _saleOffIapCost; }
    }
	
	/// <summary>
	/// Rejects an empty id or one containing a space: "gold_pack" passes, "gold pack" fails.
	/// </summary>
	public bool Validate()
	{
		if ( string.IsNullOrEmpty(_id) )
		{
			return false;
		}
		if ( _id.Contains(" ") )
		{
			return false;
		}
		
		
		return true;
	}
}
