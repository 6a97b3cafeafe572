using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script is for ranking management
/// </summary>
public class bl_Ranking : MonoBehaviour {

    [SerializeField]
    private string url;              //url to the online php that get the ranking
    [SerializeField]
    private GameObject UIPrefab;     //reference to the rankingUI prefab
    [SerializeField]
    private Transform Panel;         //Panel reference
    [SerializeField]
    private RectTransform LoadingCircle;    //Reference to the loadingCircle UI
    private CanvasGroup CircleAlpha;
    [SerializeField]
    private int Top = 10;            //How many ranking show?
    private bool isLoading = true;   //Is Loading?
    List<GameObject> cache = new List<GameObject>(); //Cache for elements instantiated

    void OnEnable()
    {
        isLoading = true;
        // LoadingCircle needs a CanvasGroup, because Update uses CircleAlpha whenever
        // LoadingCircle is set.
        if (LoadingCircle != false) { CircleAlpha = LoadingCircle.GetComponent<CanvasGroup>();}
        // Runs on every enable, so each opening fetches the list again.
        StartCoroutine(GetRanking());
    }

    void Update()
    {
        if (LoadingCircle == false) return;
        //Circle loading animation
        if (isLoading)
        {
            LoadingCircle.Rotate(Vector3.forward * 200 * Time.deltaTime);
            CircleAlpha.alpha = Mathf.Lerp(CircleAlpha.alpha, 1, Time.deltaTime * 4);
        }
        else { CircleAlpha.alpha = Mathf.Lerp(CircleAlpha.alpha, 0, Time.deltaTime * 4); }
    }

    /// <summary>
    /// Get ranking order by socore.
    /// </summary>
    System.Collections.IEnumerator GetRanking()
    {
        WWWForm wf = new WWWForm();
        wf.AddField("Count", Top);
        WWW w = new WWW(url, wf);
        yield return w;
        if (w.error == null)
        {
            if (w.text != "none")
            {
                // Rows are split by '|' and fields by ','. Empty rows, such as after a trailing
                // '|', are skipped.
                string[] split = w.text.Split("|"[0]);
                // Old rows are removed only when new data arrives; on an error or "none" they
                // stay.
                Clean();
                foreach (string s in split)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        string[] info = s.Split(","[0]);
                        GameObject rui = Instantiate(UIPrefab);
                        rui.GetComponent<bl_RankingUI>().SetInfo(info);
                        rui.transform.SetParent(Panel, false);
                        cache.Add(rui);
                    }
                }
            }
            else
            {
                Debug.Log("There is no registered user yet!");
            }
        }
        else
        {
            Debug.LogError(w.error);
        }
        // Set on every path so that the circle fades out.
        isLoading = false;
    }
    void Clean()
    {
        foreach (GameObject o in cache)
        {
            Destroy(o);
        }
        cache.Clear();
    }
}
