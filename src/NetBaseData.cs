using System;

/// <summary>
/// Envelope of every server reply: code ("200" on success) and success ("true"/"false"), both strings.
/// </summary>
[Serializable]
public class NetBaseData
{
    public string code;
    public string success;
}
