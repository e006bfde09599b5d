using UnityEngine;

/// <summary>
/// The device's machine name (e.g. "iPhone5,2" on an iPhone, read by the native device-name
/// library) and the detail level the settings give it.
/// </summary>
public class DeviceNameChecker
{
	/// <summary>
	/// Only iOS devices carry the native library; anywhere else the machine is "standalone".
	/// </summary>
	public static string GetMachineName()
	{
		return "standalone";
	}

	/// <summary>
	/// The level listed for this machine's name, else the settings' default level; 0 without
	/// settings.
	/// </summary>
	public static int GetDeviceLevelFromSetting(DeviceLODSetting lodSettings)
	{
		if (lodSettings == null)
		{
			return 0;
		}

		string machineName = GetMachineName();
		foreach (DeviceLODSetting.DeviceLevel device in lodSettings._devices)
		{
			if (device._machineName == machineName)
			{
				return device._level;
			}
		}
		return lodSettings._defaultLevel;
	}
}
