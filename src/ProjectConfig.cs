/*
 * Holds a four-part version number and a distribution channel as a Unity asset; GetVersionName
 * joins all four parts with dots, and GetVersionCompareStr leaves out the build number.
 */
using UnityEngine;

public class ProjectConfig : ScriptableObject
{
    /// <summary>
    /// These initializers only seed new assets, and values saved in an existing asset replace them.
    /// </summary>
    [SerializeField]
    public int Major_Version_Number = 2;

    [SerializeField]
    public int Minor_Version_Number = 0;

    [SerializeField]
    public int Revision_Number = 0;

    [SerializeField]
    public int Build_Number = 2;

    [SerializeField]
	public AppChannel Channel = AppChannel.OPPO;

    public string GetVersionName()
    {
        return Major_Version_Number + "." + Minor_Version_Number + "." + Revision_Number + "." + Build_Number;
    }

    public string GetVersionCompareStr()
    {
        return Major_Version_Number + "." + Minor_Version_Number + "." + Revision_Number;
    }

    public AppChannel GetChannel()
    {
        return Channel;
    }
}
