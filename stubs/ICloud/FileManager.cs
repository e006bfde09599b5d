// Stand-in for the iCloud file plugin's FileManager (no iCloud on this machine): nothing is in the cloud, a save
// is recorded and kept nowhere.
using System;
using System.IO;

public static class FileManager
{
    public static string ConvertLocalPathToCloudPath(string localFilePath)
    {
        return "icloud:/" + Path.GetFileName(localFilePath);
    }

    public static void FindFilePathInCloud(string localFileName, Action<FileData> callback)
    {
        callback(new FileData { Path = null, Exists = false });
    }

    public static void LoadFile(string filePathInCloud, Action<FileData> callback)
    {
        callback(new FileData { Path = filePathInCloud, Exists = false });
    }

    public static void SaveFile(string iCloudFilePath, byte[] data)
    {
        PluginCalls.Record("FileManager.SaveFile", iCloudFilePath, data.Length);
    }
}
