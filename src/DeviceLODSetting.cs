using UnityEngine;

/// <summary>
/// Detail level of known devices by machine name, and the level of every other device.
/// </summary>
public class DeviceLODSetting : ScriptableObject
{
	[System.Serializable]
	public class DeviceLevel
	{
		public string _machineName;
		public int _level;
	}

	public DeviceLevel[] _devices = new DeviceLevel[0];
	public int _defaultLevel = 0;
}
