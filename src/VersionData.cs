using System;

/// <summary>
/// The server's current client version, compared with ProjectConfig's the same way.
/// </summary>
[Serializable]
public class VersionData
{
    public int Major_Version_Number;
    public int Minor_Version_Number;
    public int Revision_Number;

    public string GetVersionCompareStr()
    {
        return Major_Version_Number + "." + Minor_Version_Number + "." + Revision_Number;
    }
}
