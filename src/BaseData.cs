/*
 * Defines the window table read from JSON: a list of entries, each pairing a window name string
 * with a resource path. The string is turned into the window enum right after deserialization.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class UIWindowInfo : ISerializationCallbackReceiver
{
    [NonSerialized]
    public UIWindowName windowName;//保存时不序列化这个变量，仅反序列化时被赋值
    public string windowNameString;
    public string path;

    public void OnAfterDeserialize()//反序列化时，将string值转换为UIWindow的枚举类型
    {
        // Enum.Parse throws if the string matches no enum member, so an unknown window name in the
        // JSON makes deserialization fail.
        UIWindowName winName = (UIWindowName)Enum.Parse(typeof(UIWindowName), windowNameString);
        windowName = winName;
    }

    public void OnBeforeSerialize()
    {
        
    }
}


[Serializable]
public class UIWindowJson
{
    public List<UIWindowInfo> infoList = new List<UIWindowInfo>();
}
