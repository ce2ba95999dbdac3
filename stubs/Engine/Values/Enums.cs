// Stand-in for UnityEngine's enums used by the game.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only a few of Unity's members are declared in these enums.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }

    public enum KeyCode { Escape = 27, Home = 278 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public enum Space { Self = 1 }

    [Flags]
    public enum HideFlags { HideInHierarchy = 1, DontSave = 52 }

    public enum TextureWrapMode { Repeat, Clamp }
}
