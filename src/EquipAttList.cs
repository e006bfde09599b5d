/*
 * Keeps an equipment item's attribute entries as an array that grows by one on each AddParam call,
 * and writes it to or rebuilds it from a SaveObject. Entries are matched to EW_HIT_PARAMS by name,
 * both when added from text and when loaded.
 */
using UnityEngine;

[System.Serializable]
public class EquipAttList : ScriptableObject 
{
	public EquipAttributes[] _equipAttributes = new EquipAttributes[0];
	
	#region LEVEL UP
	
	public int GetAttCount()
	{
		int iCount = 0;
		foreach(EquipAttributes _value in _equipAttributes)
		{
			// The cast truncates, so a value such as 0.9 counts as zero and is not included.
			if((int)_value.HitValues > 0) iCount ++;
		}
		
		// Three counted entries return 2; one or none return 0.
		if(iCount > 1) return iCount - 1; //Trừ cái cuối cho là level
		else return 0;
	}
	
	public void AddParam(string type, float paramValue, bool isNature)
	{
		if(type == null || type.Equals(string.Empty))
        {
            return;
        }

		object param = null;
		try
		{
			// Enum.Parse is case-sensitive here and throws on an unknown name, which is logged and
			// ends the call without adding anything.
			param = System.Enum.Parse(typeof(EW_HIT_PARAMS), type);
		}
		catch
		{
			Debug.LogError("EquipAttList->AddParam: " + type + " " + paramValue);
			return;
		}
		
		if(param == null) return;
		else
		{
			EW_HIT_PARAMS _type = (EW_HIT_PARAMS)param;
			
			EquipAttributes newAttribute = new EquipAttributes();
			newAttribute.HitParames = _type;
			newAttribute.HitValues = paramValue;
			newAttribute.IsNature = isNature;
			
			int length = _equipAttributes.Length;
			// A new array one longer is built and each old entry is copied into a fresh
			// EquipAttributes, so an array handed out earlier is not changed.
			EquipAttributes[] _tempList = new EquipAttributes[length + 1];
			for(int i = 0; i < length; i ++)
			{
				_tempList[i] = new EquipAttributes();
				_tempList[i].HitParames = _equipAttributes[i].HitParames;
				_tempList[i].HitValues = _equipAttributes[i].HitValues;
				_tempList[i].IsNature = _equipAttributes[i].IsNature;
			}
			
			_tempList[length] = newAttribute;
			
			_equipAttributes = _tempList; 
		}
	}
	
	public void AddParam(EW_HIT_PARAMS type, float paramValue, bool isNature = true)
	{
		EW_HIT_PARAMS _type = type;
		
		EquipAttributes newAttribute = new EquipAttributes();
		newAttribute.HitParames = _type;
		newAttribute.HitValues = paramValue;
		newAttribute.IsNature = isNature;
		
		int length = _equipAttributes.Length;
		EquipAttributes[] _tempList = new EquipAttributes[length + 1];
		for(int i = 0; i < length; i ++)
		{
			_tempList[i] = new EquipAttributes();
			_tempList[i].HitParames = _equipAttributes[i].HitParames;
			_tempList[i].HitValues = _equipAttributes[i].HitValues;
			_tempList[i].IsNature = _equipAttributes[i].IsNature;
		}
		
		_tempList[length] = newAttribute;
		
		_equipAttributes = _tempList; 
	}
	
	#endregion
	
	#region ISAVE
	
	public void Save(SaveObject saveObject, SaveDocument document)
	{
		SaveArray _saveArray = new SaveArray();
		
		foreach(EquipAttributes _equipAttribute in _equipAttributes)
		{
			SaveObject objectAttribute = new SaveObject();
			
			objectAttribute["HitParam"] = _equipAttribute.HitParames.ToString();
			objectAttribute["HitValue"] = _equipAttribute.HitValues;
			objectAttribute["IsNature"] = _equipAttribute.IsNature;
			
			_saveArray.Add(objectAttribute);
		}
		
		// The length is stored beside the array because Load sizes the new array from it before
		// reading entries.
		saveObject["AttList_length"] = _equipAttributes.Length;
        saveObject["AttList"] = _saveArray;
	}
	
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		int _length = (int)saveObject["AttList_length"];
		
		SaveArray _saveArray = (SaveArray)saveObject["AttList"];
		
		_equipAttributes = new EquipAttributes[_length];
		
		int count = 0;
		foreach (SaveObject objectAttribute in _saveArray)
		{
			_equipAttributes[count] = new EquipAttributes();
			
			string _strParam = (string)objectAttribute["HitParam"];
			// Names saved with the POSION spelling are rewritten so they parse into the POISON
			// members.
			if (_strParam.Contains("POSION"))
				_strParam = _strParam.Replace("POSION", "POISON");
			
			// An unknown name throws here, and Load does not catch it.
			_equipAttributes[count].HitParames = (EW_HIT_PARAMS)System.Enum.Parse(typeof(EW_HIT_PARAMS), _strParam);
			_equipAttributes[count].HitValues = (float)objectAttribute["HitValue"];
			_equipAttributes[count].IsNature = (bool)objectAttribute["IsNature"];
			
			count++;
		}
	}
	
	#endregion
}
