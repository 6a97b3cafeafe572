/*
 * Drives the game's session flow. It loads the saved best score, play count and audio setting,
 * tracks the score as the player taps, and switches between the main menu, help, shop, ranking and
 * game-over screens. Every ChangeColorBy points it fades the shared cube material to a random
 * palette color, and the gem material takes the inverted color. On game over it may post the best
 * score to a ranking server and count an ad try. Retry resets the score, the colors, the camera,
 * the start cube, the spawner and the player before reopening the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Control all game
/// </summary>
public class bl_GameManager : MonoBehaviour {

    [Header("Ranking")]
    [SerializeField] private string RankingUrl;
    [SerializeField] private string GetPlayerInfoUrl;
    [SerializeField] private GameObject RankingUI;

    [Header("Settings")]
    [Range(5,100)][SerializeField] int ChangeColorBy = 50;
    /// <summary>
    /// CheckRanking only submits when the round's score reaches this value, so with 1 a round
    /// ending at 0 points is never sent.
    /// </summary>
    [Range(1, 998)] [SerializeField] int MinScoreToRanking = 1;

    [Header("References")]
    [SerializeField] private AudioClip ChangeColorSound;
    [SerializeField] private AudioClip ChangeWindowSound;
    [SerializeField] private Text ScoreText;
    [SerializeField] private Text FinalScoreText;
    [SerializeField] private Text FinalBestScoreText;
    [SerializeField] private Text MenuBestScoreText;
    [SerializeField] private Text MenuPlayTimeText;
    [SerializeField] private Animator GameOverUI;
    [SerializeField] private Animator PumAnim;
    [SerializeField] private Animator MainMenuAnim;
    [SerializeField] private GameObject StartArea;
    [SerializeField] private Image AudioImage;
    [SerializeField] private Sprite AudioEnableSprite;
    [SerializeField] private Sprite AudioDisableSprite;
    [SerializeField] private Material CubeMat;
    [SerializeField] private Material GemMat;

    [Header("Palette")]
    [SerializeField] private Color FirstColor;
    [SerializeField] private Color[] ColorPalette;

    /// <summary>
    /// ColorPointCount counts points since the last color change and returns to zero on each change
    /// and in ResetGame.
    /// </summary>
    int CurrentScore, CurrentBestScore, ColorPointCount;
    /// <summary>
    /// -1 stands for no palette entry chosen yet, so GetDifferentColor may pick any index first.
    /// </summary>
    int CurrentColorID = -1;
    Color CurrentColor;
    bl_Player Player;
    bl_Spawner Spawner;
    bl_Camera GameCamera;
    bl_InitCube InitCube;
    /// <summary>
    /// Set after the first OnStartPlay so later starts skip SetPlayTime; Retry counts those later
    /// rounds itself.
    /// </summary>
    bool FirstTimePlay = false;
    int PlayTimes = 0;

    bl_Ad UnityAd;

    #region Consts Keys
    const string BestScoreKey = "nornerio.zigzag.bestscore";
    const string PlayTimesKey = "nornerio.zigzag.playtimes";
    const string AudioEnableKey = "nornerio.zigzag.audioenable";
    #endregion

    bl_Facebook m_Facebook;
    /// <summary>
    /// Highest score the server is known to hold, taken from GetPlayerInfoIE or from a successful
    /// SetRanking; CheckRanking only submits best scores above it.
    /// </summary>
    int BestRankingScore = 0;
    /// <summary>
    /// True while SetRanking waits on the server, so another game over cannot start a second
    /// submission.
    /// </summary>
    bool isSaving = false;

    bool AudioEnable = true;
    /// <summary>
    /// Static so bl_Player can read it without a reference; its input handler ignores taps while
    /// this is false.
    /// </summary>
    public static bool isPlaying = false;

    void Awake()
    {
        isPlaying = false;
        Player = FindObjectOfType<bl_Player>();
        Spawner = FindObjectOfType<bl_Spawner>();
        GameCamera = FindObjectOfType<bl_Camera>();
        InitCube = FindObjectOfType<bl_InitCube>();
        // Prefs are read in Awake so the best score and play count are ready before Start writes
        // the menu texts.
        GetPrefs();
        if (bl_AdmobUtils.IsMobile)
        {
            UnityAd = FindObjectOfType<bl_Ad>();
        }
    }

    void Start()
    {
        CurrentColor = FirstColor;
        CubeMat.SetColor("_Color", FirstColor);
        // The gem material always takes the inverse of the cube color, here, in ResetGame and on
        // every fade frame.
        GemMat.SetColor("_Color", InvertColor(FirstColor));
        MenuBestScoreText.text = string.Format("BEST SCORE: {0}", CurrentBestScore);
        MenuPlayTimeText.text = string.Format("GAME PLAYED: {0}", PlayTimes);

        MainMenuAnim.gameObject.SetActive(true);
        bl_SoundManager.Play(ChangeWindowSound, transform.position);
        StartArea.SetActive(true);
    }

    #region Interface Public methods
    /// <summary>
    /// Add 1 point at the total score
    /// </summary>
    public void SetPoint()
    {
        CurrentScore++;
        // The best score is saved the moment it is beaten, not at game over.
        if(CurrentScore > CurrentBestScore)
        {
            CurrentBestScore = CurrentScore;
            PlayerPrefs.SetInt(BestScoreKey, CurrentBestScore);
        }
        ScoreText.text = string.Format("{0}", CurrentScore);
        // Every point also advances the color-change counter.
        CheckColor();
    }

    /// <summary>
    /// Called when player lose.
    /// </summary>
    public void OnGameOver()
    {
        FinalScoreText.text = CurrentScore.ToString();
        FinalBestScoreText.text = CurrentBestScore.ToString();
        GameOverUI.gameObject.SetActive(true);
        bl_SoundManager.Play(ChangeWindowSound, transform.position);
        // CurrentScore still holds the round's value here; it is only cleared when Retry calls
        // ResetGame.
        CheckRanking();
        isPlaying = false;
        // Ad tries are only counted on mobile builds and when bl_IAP.useAds is true.
        if (bl_AdmobUtils.IsMobile && bl_IAP.useAds)
        {
            UnityAd.SetTry();
        }
    }

    /// <summary>
    /// Call when start is pressed
    /// </summary>
    public void OnStartPlay()
    {
        isPlaying = true;
        StartArea.SetActive(false);
        MainMenuAnim.SetBool("show", false);
        bl_SoundManager.Play(ChangeWindowSound, transform.position);
        // The menu object is turned off only after its current animator state has had time to
        // play.
        StartCoroutine(HideMainMenu());
        // Only the first start from the main menu counts as a play here.
        if (FirstTimePlay) return;
        SetPlayTime();
        FirstTimePlay = true;
    }

    bool showRanking = false;
    /// <summary>
    /// Call when show ranking is pressed
    /// </summary>
    public void ShowRanking()
    {
        // A toggle, so the same button both opens and closes the ranking; the start area and the
        // menu animation are set opposite to the ranking panel.
        showRanking = !showRanking;
        StartArea.SetActive(!showRanking);
        MainMenuAnim.SetBool("show", !showRanking);
        RankingUI.SetActive(showRanking);
        bl_SoundManager.Play(ChangeWindowSound, transform.position);
    }

    /// <summary>
    /// Show / Hide the help menu.
    /// Called by button.
    /// </summary>
    public void ShowHelp(bool show)
    {
        MainMenuAnim.SetBool("help", show);
        GameCamera.MoveToHelp(show);
        StartArea.SetActive(!show);
        bl_SoundManager.Play(ChangeWindowSound, transform.position);
    }

    /// <summary>
    /// Sho / Hdie the shop menu
    /// Called by button
    /// </summary>
    public void ShowShop(bool show)
    {
        MainMenuAnim.SetBool("shop", show);
        GameCamera.MoveToShop(show);
        StartArea.SetActive(!show);
        bl_SoundManager.Play(ChangeWindowSound, transform.position);
    }

    /// <summary>
    /// Called by button
    /// </summary>
    public void SetAudio()
    {
        AudioEnable = !AudioEnable;
        AudioListener.volume = AudioEnable ? 1 : 0;
        AudioImage.sprite = AudioEnable ? AudioEnableSprite : AudioDisableSprite;
        PlayerPrefs.SetInt(AudioEnableKey, AudioEnable ? 1 : 0);
    }
    #endregion

    IEnumerator HideMainMenu()
    {
        // Waits as long as the current state on animator layer 0 lasts before deactivating the
        // menu object.
        yield return new WaitForSeconds(MainMenuAnim.GetCurrentAnimatorStateInfo(0).length);
        MainMenuAnim.gameObject.SetActive(false);
    }

    void ShowMainMenu()
    {
        MainMenuAnim.gameObject.SetActive(true);
        StartArea.SetActive(true);
    }

    /// <summary>
    /// Reset All element to the initial way
    /// </summary>
    public void Retry()
    {
        // Restarts the Pum animation from its first frame.
        PumAnim.Play("Pum", 0, 0);
        MenuBestScoreText.text = string.Format("BEST SCORE: {0}", CurrentBestScore);
        MenuPlayTimeText.text = string.Format("GAME PLAYED: {0}", PlayTimes);
        GameOverUI.SetBool("show", false);
        bl_SoundManager.Play(ChangeWindowSound, transform.position);
        // Each retry counts as a game played; the menu texts above are written before this
        // increment, so they show the count before this round.
        SetPlayTime();
        StartCoroutine(DisableGameOverUI());
        // Score and colors reset here, so the first point of the next round starts from FirstColor
        // and a zero color count.
        ResetGame();
        //reset methods
        GameCamera.ResetCamera();
        InitCube.ResetCube();
        Spawner.ResetAll();
        Player.ResetPlayer();

        // The main menu reappears half a second later, after the reset calls above have run.
        Invoke("ShowMainMenu", 0.5f);
    }

    void ResetGame()
    {
        CurrentColor = FirstColor;
        // Stopping by name matches CheckColor, which starts the fade by the same string; a fade
        // left running would keep overwriting the reset colors.
        StopCoroutine("CrossFadeCubeColor");
        CubeMat.SetColor("_Color", FirstColor);
        GemMat.SetColor("_Color", InvertColor(FirstColor));
        ScoreText.text = "0";
        CurrentColorID = -1;
        CurrentScore = 0;
        ColorPointCount = 0;
    }

    void CheckColor()
    {
        ColorPointCount++;
        // With ChangeColorBy 50, the 50th, 100th and each later multiple of 50 points start one
        // fade.
        if(ColorPointCount >= ChangeColorBy)
        {
            bl_SoundManager.Play(ChangeColorSound, transform.position);
            StartCoroutine("CrossFadeCubeColor");
            ColorPointCount = 0;
        }
    }

    void CheckRanking()
    {
        if (isSaving) return;
        if (CurrentScore >= MinScoreToRanking)
        {
            // The bl_Facebook lookup is kept after the first find; if none is found, ranking is
            // skipped for this game over.
            if (m_Facebook == null)
            {
                m_Facebook = FindObjectOfType<bl_Facebook>();
            }
            if (m_Facebook == null) return;
            // Submits only when logged in and when the best score beats what the server is known
            // to hold.
            if (m_Facebook.isLogin && CurrentBestScore > BestRankingScore)
            {
                StartCoroutine(SetRanking(m_Facebook.UserName, m_Facebook.ID ));
            }
        }
    }

    IEnumerator SetRanking(string name,string id)
    {
        isSaving = true;
        WWWForm wf = new WWWForm();
        wf.AddField("name", name);
        wf.AddField("FacebookID", id);
        // The best score is sent, not the round's score.
        wf.AddField("score", CurrentBestScore);
        WWW w = new WWW(RankingUrl, wf);
        yield return w;
        // BestRankingScore only advances on success, so after a failed post the score can be
        // submitted again at the next game over.
        if(w.error == null)
        {
            BestRankingScore = CurrentBestScore;
            Debug.Log("Save Score");
        }
        else
        {
            Debug.LogError(w.error);
        }
        // Cleared on both paths so later game overs can submit again.
        isSaving = false;
    }


    /// <summary>
    /// Get player how exist the last best score to improve the other...
    /// </summary>
    public void GetPlayerInfo()
    {
        string id = FindObjectOfType<bl_Facebook>().ID;
        StartCoroutine(GetPlayerInfoIE(id));
    }

    /// <param name="id">Facebook User Id</param>
    IEnumerator GetPlayerInfoIE(string id)
    {
        WWWForm wf = new WWWForm();
        wf.AddField("FacebookID", id);
        WWW w = new WWW(GetPlayerInfoUrl, wf);
        yield return w;
        if (w.error == null)
        {
            // The server replies with the text none when it has no record; any other reply is
            // parsed as the stored score.
            if (w.text == "none")
            {
                Debug.Log("Not has data stored");
            }
            else
            {
                BestRankingScore = int.Parse(w.text);
            }
        }
        else
        {
            Debug.LogError(w.error);
        }
    }

    /// <summary>
    /// Open the page in PlayStore to Rate me.
    /// </summary>
    public void RateMe()
    {
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
    }

    /// <summary>
    /// Open my web page.
    /// </summary>
    public void MoreGames()
    {
        Application.ExternalCall("OpenInNewTab", "http://games.example/en/");
    }

    void GetPrefs()
    {
        CurrentBestScore = PlayerPrefs.GetInt(BestScoreKey, 0);
        PlayTimes = PlayerPrefs.GetInt(PlayTimesKey, 0);
        // Audio defaults to on when nothing is stored; any stored value other than 1 means muted.
        AudioEnable = PlayerPrefs.GetInt(AudioEnableKey, 1) == 1;
        AudioListener.volume = AudioEnable ? 1 : 0;
        AudioImage.sprite = AudioEnable ? AudioEnableSprite : AudioDisableSprite;
    }

    void SetPlayTime()
    {
        PlayTimes++;
        PlayerPrefs.SetInt(PlayTimesKey, PlayTimes);
    }

    /// <summary>
    /// Each frame, percent grows by 0.005 and the color moves that fraction of the remaining
    /// distance toward the target, so the loop runs about 200 frames.
    /// </summary>
    IEnumerator CrossFadeCubeColor()
    {
        float percent = 0;
        Color c = GetDifferentColor;
        while(percent < 1)
        {
            percent += 0.005f;
            CurrentColor = Color.Lerp(CurrentColor, c, percent);
            CubeMat.SetColor("_Color", CurrentColor);
            GemMat.SetColor("_Color", InvertColor(CurrentColor));
            yield return null;
        }
        // Snaps to the exact target after the loop ends.
        CurrentColor = c;
    }

    IEnumerator DisableGameOverUI()
    {
        // Waits as long as the game-over animator's current state lasts before hiding the panel.
        yield return new WaitForSeconds(GameOverUI.GetCurrentAnimatorStateInfo(0).length);
        GameOverUI.gameObject.SetActive(false);
    }

    Color InvertColor(Color color)
    {
        // The three-component Color constructor sets alpha to 1; for example (0.2, 0.6, 1) becomes
        // (0.8, 0.4, 0).
        return new Color(1f - color.r, 1f - color.g, 1f - color.b);
    }

    Color GetDifferentColor
    {
        get
        {
            // Draws a random index and redraws while it equals the previous one, at most 10 times,
            // so a one-entry palette still returns after the retries run out.
            int c = Random.Range(0, ColorPalette.Length);
            int cont = 10;
            while(c == CurrentColorID)
            {
                c = Random.Range(0, ColorPalette.Length);
                cont--;
                if (cont <= 0) break; 
            }
            CurrentColorID = c;
            return ColorPalette[c];
        }

    }
   
    //return the current invert color based in current game color
    public Color GetCurrentInvertColor
    {
        get
        {
            // Follows CurrentColor, which changes every frame while a fade runs.
            return InvertColor(CurrentColor);
        }
    }
}
