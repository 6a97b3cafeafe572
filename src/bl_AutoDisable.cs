/*
 * Hides its GameObject DisableIn seconds after every activation.
 */
using UnityEngine;

public class bl_AutoDisable : MonoBehaviour {

    public float DisableIn = 1;

    void OnEnable()
    {
        Invoke("AutoDisable" , DisableIn);
    }

    void AutoDisable()
    {
        gameObject.SetActive(false);
    }
}
