using UnityEngine;
#if UNITY_ADS
using UnityEngine.Advertisements;
#endif

public static class bl_AdmobUtils
{
    public static bool IsMobile
    {
        get
        {
            bool b = false;
#if UNITY_ANDROID || UNITY_IOS
        b = true;
#endif
            return b;
        }
    }

}
