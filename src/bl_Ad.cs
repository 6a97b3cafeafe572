using UnityEngine;
#if UNITY_ADS
using UnityEngine.Advertisements;
#endif
public class bl_Ad : MonoBehaviour
{
    int TrysCount = 0;
    [Range(1, 10)][SerializeField] int ShowEachTry = 5;

    public void SetTry()
    {
        TrysCount++;
        if (TrysCount >= ShowEachTry)
        {
#if UNITY_ADS
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
            TrysCount = 0;
#endif
        }
    }
}
