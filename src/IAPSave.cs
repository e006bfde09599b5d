/*
 * Holds one record (id, money type and amount, two currency counts, a level, a max-unlock string
 * and a year, month and day) and copies it to and from a SaveObject under fixed string keys.
 */
using UnityEngine;

public class IAPSave{
	
	public string _id;
	public string _moneyType;
	public float _moneyNumber;
	public int _hc;		//X Money
	public int _sc;		//Y Money
	public int _level;	//player level
	public string _maxUnlockLevel;
	public int _year;
	public int _month;
	public int _day;

	/// <summary>
	/// Writes the fields into saveObject; Load reads them back out of it.
	/// </summary>
	public void Save(SaveObject saveObject, SaveDocument document)
	{
		saveObject["ID"] 			= _id;
		saveObject["type"] 			= _moneyType;
		saveObject["number"] 		= _moneyNumber;
		saveObject["hc"]			= _hc;
		saveObject["sc"]			= _sc;
		saveObject["level"]			= _level;
		saveObject["maxUnlock"]		= _maxUnlockLevel;
		saveObject["year"]			= _year;
		saveObject["month"]			= _month;
		saveObject["day"]			= _day;

	}
	
	/// <summary>
	/// Each key and cast must match what Save wrote; _moneyNumber, for instance, must come back as
	/// a float, not an int or double.
	/// </summary>
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		
		_id 			= (string)saveObject["ID"];
		_moneyType 		= (string)saveObject["type"];
		_moneyNumber 	= (float)saveObject["number"];
		_hc				= (int)saveObject["hc"];
		_sc				= (int)saveObject["sc"];
		_level			= (int)saveObject["level"];
		_maxUnlockLevel	= (string)saveObject["maxUnlock"];
		_year			= (int)saveObject["year"];
		_month			= (int)saveObject["month"];
		_day			= (int)saveObject["day"];
	}
}
