// Stand-in for the iCloud file plugin's FileData (what a cloud file query answers).
public class FileData
{
    public bool Exists;
    public string Path;
    public byte[] Data;
}
