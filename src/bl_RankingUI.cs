/*
 * Fills one ranking row from a string array and highlights the row whose id matches the logged-in
 * id.
 */
using UnityEngine;
using UnityEngine.UI;

public class bl_RankingUI : MonoBehaviour {

    #region Private Variables
    [SerializeField]
    private Text NameText;
    [SerializeField]
    private Text ScoreText;
    [SerializeField]
    private Image Background;
    [SerializeField]
    private Color MineColor;

    private bl_Facebook Facebook;
    #endregion

    /// <summary>
    /// Needs info to hold at least three entries: name, score and id. Index 2 is compared with the
    /// id held by the bl_Facebook found in the scene.
    /// </summary>
    public void SetInfo(string[] info)
    {
        Facebook = FindObjectOfType<bl_Facebook>();
        NameText.text = info[0];
        ScoreText.text = info[1];

        if(info[2] == Facebook.ID)
        {
            Background.color = MineColor;
            NameText.text += " [YOU]";
        }
    }
}
