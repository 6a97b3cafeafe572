/*
 * Checks the online features against the local ranking server that SceneTest gives each test:
 * login through the hosting page's messages, posting a logged-in player's best at game over, the
 * ranking board, and going on when the server is gone. Post reads or adds rows as another client
 * would, and the board comes back as name,score,id rows ended by '|', or as none.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : SceneTest
{
    /// <summary>A form posted to the ranking server, as another player's game would.</summary>
    string Post(params string[] fields)
    {
        WWWForm form = new WWWForm();
        // Fields come as name and value pairs.
        for (int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i + 1]);
        return new WWW(Server.Url, form).text;
    }

    /// <summary>The hosting page's part of a login.</summary>
    void LogIn(string name, string id)
    {
        Send(Scene.Facebook, "Login", name);
        Send(Scene.Facebook, "SetID", id);
        // One frame lets the game act on the new id.
        Frames(1);
    }

    string Row(int index, int child) => Scene.RankingPanel.GetChild(index).GetChild(child).GetComponent<Text>().text;

    [Fact]
    public void LoginThroughTheHostingPageFiresOnLoginForAnIdOnly()
    {
        // Launch(0) runs no frame, so the first frame's call to the page can be caught.
        Launch(0);
        Assert.Contains("ExternalCall: LoginApp()", Printed(() => Frames(1)));
        Send(Scene.Facebook, "Login", "Ann");
        Assert.Equal("Ann", Scene.LoginText.text);
        Assert.True(Scene.Facebook.isLogin);
        // An empty id starts no stored-data lookup; id 7, absent from the server, prints the
        // no-data line.
        Assert.DoesNotContain("Not has data stored", Printed(() => { Send(Scene.Facebook, "SetID", ""); Frames(2); }));
        Assert.Contains("Not has data stored", Printed(() => { Send(Scene.Facebook, "SetID", "7"); Frames(2); }));
        // A second login object is destroyed at once, so it compares equal to null and the first
        // stays the one found.
        bl_Facebook second = new GameObject("Login2").AddComponent<bl_Facebook>();
        Assert.True(second == null);
        Assert.True(Scene.Facebook == Object.FindObjectOfType<bl_Facebook>());
    }

    [Fact]
    public void PlayerInfoTakesTheStoredBestAsTheRankingBest()
    {
        Post("name", "Ann", "FacebookID", "1", "score", "50");
        Launch();
        LogIn("Zed", "1");
        // The server holds 50 for id 1, so a 3-point game as Zed leaves the row as Ann with 50.
        Scene.PlayGame(3);
        Frames(1);
        Assert.Equal("Ann,50,1|", Post("Count", "10"));
    }

    [Fact]
    public void GameOverPostsTheBestScoreOfALoggedInPlayerWithEnoughPoints()
    {
        Launch();
        // Logged out, nothing is posted; logged in, a 0-point game posts nothing; a 1-point game
        // then posts Bea's best of 3 from the first game, not 1.
        Scene.PlayGame(3);
        Retry();
        Assert.Equal("none", Post("Count", "10"));
        LogIn("Bea", "9");
        Scene.PlayGame(0);
        Retry();
        Assert.Equal("none", Post("Count", "10"));
        Scene.PlayGame(1);
        Frames(1);
        Assert.Equal("Bea,3,9|", Post("Count", "10"));
    }

    [Fact]
    public void RankingBoardListsThePlayersBestFirstAndMarksMine()
    {
        Launch();
        Send(Scene.GameManager, "ShowRanking");
        Assert.Contains("There is no registered user yet!", Printed(() => Frames(1)));
        Assert.Equal(0, Scene.RankingPanel.childCount);
        // A second ShowRanking closes the board and brings the start area back.
        Send(Scene.GameManager, "ShowRanking");
        Assert.False(Scene.RankingScreen.activeSelf);
        Assert.True(Scene.StartArea.activeSelf);

        Post("name", "Ann", "FacebookID", "1", "score", "30");
        Post("name", "Bob", "FacebookID", "2", "score", "10");
        Post("name", "Me", "FacebookID", "3", "score", "20");
        LogIn("Me", "3");
        Send(Scene.GameManager, "ShowRanking");
        Assert.True(Scene.RankingScreen.activeSelf);
        Assert.False(Scene.StartArea.activeSelf);
        CanvasGroup circle = Scene.LoadingCircle.GetComponent<CanvasGroup>();
        float turned = Scene.LoadingCircle.rotation.eulerAngles.z, alpha = circle.alpha;
        Frames(1);
        Assert.True(Scene.LoadingCircle.rotation.eulerAngles.z > turned && circle.alpha > alpha);
        // Rows are ordered by score (30, 20, 10), and the row with the player's id 3 gets " [YOU]"
        // and the colour (1, 0.8, 0).
        Assert.Equal(new[] { "Ann", "Me [YOU]", "Bob" }, new[] { Row(0, 0), Row(1, 0), Row(2, 0) });
        Assert.Equal(new[] { "30", "20", "10" }, new[] { Row(0, 1), Row(1, 1), Row(2, 1) });
        Assert.Equal(new Color(1, 0.8f, 0), Scene.RankingPanel.GetChild(1).GetComponent<Image>().color);
        Assert.NotEqual(new Color(1, 0.8f, 0), Scene.RankingPanel.GetChild(0).GetComponent<Image>().color);
        // The loading circle turns and fades in while loading, then fades out within 60 frames.
        Frames(60);
        Assert.True(circle.alpha < 0.01f);
    }

    [Fact]
    public void AServerThatDoesNotAnswerIsLoggedAndTheGameGoesOn()
    {
        // With the server gone, login, the board and the game-over post each log an error, and the
        // final score still shows.
        Server.Dispose();
        Launch();
        Assert.Contains("Error: ", Printed(() => LogIn("Ann", "1")));
        Send(Scene.GameManager, "ShowRanking");
        Assert.Contains("Error: ", Printed(() => Frames(1)));
        Assert.Equal(0, Scene.RankingPanel.childCount);
        Send(Scene.GameManager, "ShowRanking");
        Assert.Contains("Error: ", Printed(() => { Scene.PlayGame(2); Frames(1); }));
        Assert.Equal("2", Scene.FinalScoreText.text);
    }
}
