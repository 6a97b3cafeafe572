using System;
using UnityEngine;

// The host: the ranking server's stand-in, the scene, the hosting page's login, one short game,
// the ranking after it and a retry, printing what a player would see.
using RankingServer server = new RankingServer(Scene.FreePort());
Scene scene = new Scene(server.Url);
Engine.Frame();
scene.Facebook.gameObject.SendMessage("Login", "Player One");
scene.Facebook.gameObject.SendMessage("SetID", "1001");
Engine.Frame();
Console.WriteLine($"Logged in: {scene.LoginText.text}");
Console.WriteLine($"Menu: {scene.MenuBestScoreText.text} | {scene.MenuPlayTimeText.text} | gems {scene.GemsText.text}");

scene.PlayGame(3, () => Console.WriteLine($"Tap: score {scene.ScoreText.text}"));
Console.WriteLine($"Game over: score {scene.FinalScoreText.text}, best {scene.FinalBestScoreText.text}");

scene.GameManager.gameObject.SendMessage("ShowRanking");
Engine.Frame();
Console.WriteLine("Ranking:");
for (int i = 0; i < scene.RankingPanel.childCount; i++)
{
    Transform row = scene.RankingPanel.GetChild(i);
    Console.WriteLine($"  {row.GetChild(0).GetComponent<UnityEngine.UI.Text>().text}: {row.GetChild(1).GetComponent<UnityEngine.UI.Text>().text}");
}
scene.GameManager.gameObject.SendMessage("ShowRanking");

scene.GameManager.gameObject.SendMessage("Retry");
for (int i = 0; i < 60; i++) Engine.Frame();
Console.WriteLine($"Retry: score {scene.ScoreText.text} | {scene.MenuBestScoreText.text} | {scene.MenuPlayTimeText.text}");
