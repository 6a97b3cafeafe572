/*
 * Plays the game through the launched scene and checks its rules: the sound pool, the launch state
 * read from the prefs, starting and tapping, colour fades, the camera and the fall at the path's
 * end, how the path is laid and recycled, gem pickups and the reset on retry. Pools that nothing
 * in the scene exposes are read through Private, and a tap is a frame run with a key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : SceneTest
{
    const string BestKey = "nornerio.zigzag.bestscore", PlayTimesKey = "nornerio.zigzag.playtimes";

    Vector3 Ball => Scene.Player.transform.position;

    /// <summary>
    /// The spawner's cube pool in path order; cube 0 sits at PathStart until it is recycled.
    /// </summary>
    List<GameObject> Cubes => Private<List<GameObject>>(Scene.Spawner, "PoolCubes");

    [Fact]
    public void SoundPoolGoesRoundItsSources()
    {
        Launch();
        List<AudioSource> sources = Private<List<AudioSource>>(Scene.SoundManager, "PoolAudio");
        // Five clips in a four-source pool wrap round from CurrentAudio, so clip 4 lands back on
        // that source at x 4 and clip 1 on the next one.
        int first = Scene.SoundManager.CurrentAudio;
        AudioClip[] clips = new AudioClip[5];
        for (int i = 0; i < clips.Length; i++)
        {
            clips[i] = new AudioClip { name = "Clip" + i };
            bl_SoundManager.Play(clips[i], new Vector3(i, 0, 0));
        }
        Assert.Equal(4, sources.Count);
        Assert.Same(clips[4], sources[first].clip);
        Assert.Equal(4, sources[first].transform.position.x);
        Assert.Same(clips[1], sources[(first + 1) % 4].clip);
    }

    [Fact]
    public void LaunchShowsTheSavedScoresAndTheFirstColours()
    {
        PlayerPrefs.SetInt(BestKey, 7);
        PlayerPrefs.SetInt(PlayTimesKey, 3);
        Launch();
        Assert.Equal("BEST SCORE: 7", Scene.MenuBestScoreText.text);
        Assert.Equal("GAME PLAYED: 3", Scene.MenuPlayTimeText.text);
        Assert.Equal(Scene.FirstColor, Scene.CubeMat.GetColor("_Color"));
        Assert.Equal(Invert(Scene.FirstColor), Scene.GemMat.GetColor("_Color"));
        Assert.True(Scene.MainMenu.gameObject.activeSelf && Scene.StartArea.activeSelf);
    }

    [Fact]
    public void StartRollsTheBallAndHidesTheMenuAfterItsAnimation()
    {
        Launch();
        Send(Scene.Player, "StartGame");
        Assert.False(Scene.StartArea.activeSelf);
        Assert.False(Scene.MainMenu.GetBool("show"));
        // The prefs start empty, so one start makes the play count 1.
        Assert.Equal(1, PlayerPrefs.GetInt(PlayTimesKey));
        // The menu is still active after 29 frames and is off by 32, once its hide animation has
        // run.
        Frames(29);
        Assert.True(Ball.x > Scene.BallStart.x);
        Assert.True(Scene.MainMenu.gameObject.activeSelf);
        Frames(3);
        Assert.False(Scene.MainMenu.gameObject.activeSelf);
    }

    [Fact]
    public void TapTurnsTheBallInTurnAndScores()
    {
        PlayerPrefs.SetInt(BestKey, 1);
        Launch();
        Engine.Frame(KeyCode.Space);
        Assert.Equal("0", Scene.ScoreText.text);
        Send(Scene.Player, "StartGame");
        Vector3 before = Ball;
        Frames(1);
        Assert.True(Ball.x > before.x && Ball.z == before.z);
        // Each tap scores a point and swaps the heading between +x and +z, so the ball moves along
        // one axis per frame.
        Engine.Frame(KeyCode.Mouse0);
        Assert.Equal("1", Scene.ScoreText.text);
        before = Ball;
        Frames(1);
        Assert.True(Ball.z > before.z && Ball.x == before.x);
        Engine.Frame(KeyCode.Space);
        Assert.Equal("2", Scene.ScoreText.text);
        // A score of 2 beats the saved best of 1, so the new best is stored at once.
        Assert.Equal(2, PlayerPrefs.GetInt(BestKey));
        before = Ball;
        Frames(1);
        Assert.True(Ball.x > before.x && Ball.z == before.z);
    }

    [Fact]
    public void EveryChangeColorByPointsTheCubesFadeToAnotherColourOfThePalette()
    {
        Launch();
        Send(Scene.Player, "StartGame");
        // Four points keep the first colour; the fifth starts a fade that ends within 250 frames
        // on a palette colour, with the gems in its inverse.
        for (int i = 0; i < 4; i++) Engine.Frame(KeyCode.Space);
        Frames(1);
        Assert.Equal(Scene.FirstColor, Scene.CubeMat.GetColor("_Color"));
        Engine.Frame(KeyCode.Space);
        Frames(250);
        Color cube = Scene.CubeMat.GetColor("_Color");
        Assert.Contains(cube, Scene.Palette);
        Assert.Equal(Invert(cube), Scene.GemMat.GetColor("_Color"));
    }

    [Fact]
    public void BallRollsWithTheCameraAndFallsWhereThePathEnds()
    {
        PlayerPrefs.SetInt(BestKey, 4);
        Launch();
        float lastCubeOfFirstRun = Scene.PathStart.x;
        // Walks the cubes that share PathStart's z, the first straight run along x, and keeps the
        // last one's x; with no tap the ball rolls off just past it.
        for (int i = 1; Math.Abs(Cubes[i].transform.position.z - Scene.PathStart.z) < 0.01f; i++) lastCubeOfFirstRun = Cubes[i].transform.position.x;
        Send(Scene.Player, "StartGame");
        Frames(30);
        Vector3 moved = Scene.Camera.transform.position - Scene.CameraStart;
        // After 30 frames the ball has gone 1 unit along x, while the camera has moved 0.5 on both
        // x and z.
        Assert.Equal(0.5f, moved.x, 3);
        Assert.Equal(moved.x, moved.z);
        Assert.Equal(Scene.BallStart.x + 1, Ball.x, 3);
        for (int i = 0; i < 1000 && !Scene.GameOverUI.gameObject.activeSelf; i++) Engine.Frame();
        // The game ends with the ball 0.5 to 0.65 beyond that last cube, with no score and the
        // prefs' best of 4.
        Assert.InRange(Ball.x, lastCubeOfFirstRun + 0.5f, lastCubeOfFirstRun + 0.65f);
        Assert.Equal("0", Scene.FinalScoreText.text);
        Assert.Equal("4", Scene.FinalBestScoreText.text);
        Vector3 ball = Ball, camera = Scene.Camera.transform.position;
        // After game over the ball keeps falling while the camera stays still.
        Frames(10);
        Assert.True(Ball.y < ball.y - 0.1f);
        Assert.Equal(camera, Scene.Camera.transform.position);
    }

    [Fact]
    public void PathStepsOneUnitWithCappedRunsGemGapsAndTurnsAwayFromALimit()
    {
        Launch(0);
        // A tiny box on the limit layer goes beside the start before the first frame, and the
        // path's first three steps must then go forward.
        GameObject wall = new GameObject("Wall") { layer = Scene.LimitLayer };
        wall.transform.position = Scene.PathStart + new Vector3(-0.9f, 0, -0.9f);
        wall.AddComponent<Collider>().size = Vector3.one * 0.01f;
        Frames(1);
        List<GameObject> cubes = Cubes;
        // The pool holds 100 cubes, each one unit right or forward of the one before.
        Assert.Equal(100, cubes.Count);
        Assert.Equal(Scene.PathStart, cubes[0].transform.position);
        int run = 0, lastGem = 0;
        bool wasRight = false;
        for (int i = 1; i < cubes.Count; i++)
        {
            Vector3 step = cubes[i].transform.position - cubes[i - 1].transform.position;
            bool right = Vector3.Distance(step, Vector3.right) < 1e-3f;
            Assert.True(right || Vector3.Distance(step, Vector3.forward) < 1e-3f);
            if (i <= 3) Assert.False(right);
            // The run counts equal steps in a row (forward, forward, right gives 1, 2, 1) and may
            // not exceed MaxCubesInLine.
            run = i > 1 && right == wasRight ? run + 1 : 1;
            Assert.InRange(run, 1, Scene.Spawner.MaxCubesInLine);
            wasRight = right;
            if (cubes[i].transform.GetChild(0).gameObject.activeSelf)
            {
                // The first gem may sit on any cube from 1 to 10; later gems are 2 to 10 cubes
                // apart, and cube 0 never has one.
                Assert.InRange(i - lastGem, lastGem == 0 ? 1 : 2, 10);
                lastGem = i;
            }
        }
        Assert.False(cubes[0].transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void CubesFallAtBackAndComeBackAtTheFarEndButTheStartPlatformDoesNot()
    {
        Launch();
        List<GameObject> cubes = Cubes;
        // Moving the camera 5 units ahead on x and z leaves the first cubes and the start platform
        // behind, and they begin to fall within 5 frames.
        Scene.Camera.transform.position += new Vector3(5, 0, 5);
        Frames(5);
        Assert.True(cubes[0].transform.position.y < Scene.PathStart.y);
        Assert.True(Scene.InitCube.transform.position.y < Scene.PlatformStart.y);
        Frames(120);
        // By 120 frames cube 0 is back at path height, one unit from cube 99, while the start
        // platform stays below the limit.
        Assert.Equal(Scene.PathStart.y, cubes[0].transform.position.y);
        Assert.Equal(1, Vector3.Distance(cubes[0].transform.position, cubes[99].transform.position), 3);
        Assert.True(Scene.InitCube.transform.position.y < Scene.Limit.transform.position.y);
    }

    [Fact]
    public void GemPickupCountsGemsAndShowsAFloatingTextAndAParticle()
    {
        Launch();
        GameObject gem = Cubes[0].transform.GetChild(0).gameObject;
        // Turns on cube 0's gem, which the rolling ball reaches within 120 frames.
        Cubes[0].GetComponent<bl_Cube>().ActiveGem();
        Send(Scene.Player, "StartGame");
        for (int i = 0; i < 120 && gem.activeSelf; i++) Engine.Frame();
        Assert.False(gem.activeSelf);
        Assert.Equal("x1", Scene.GemsText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("nornerio.zigzag.gems"));
        Transform text = Scene.FloatingTexts.GetChild(0);
        Assert.Equal("+1", text.GetComponent<Text>().text);
        GameObject particle = Private<List<GameObject>>(Scene.Spawner, "PoolParticles")[0];
        // The particle takes the gem colour, the inverse of the first colour.
        Assert.Equal(Invert(Scene.FirstColor), particle.GetComponent<ParticleSystem>().startColor);
        float z = text.position.z;
        // The text drifts toward -z; text and particle are still up at 30 frames and off by 65.
        Frames(30);
        Assert.True(text.position.z < z);
        Assert.True(text.gameObject.activeSelf && particle.activeSelf);
        Frames(35);
        Assert.False(text.gameObject.activeSelf || particle.activeSelf);
    }

    [Fact]
    public void RetryPutsEverythingBackAndTheMenuAfterHalfASecond()
    {
        Launch();
        Scene.PlayGame(5);
        Send(Scene.GameManager, "Retry");
        Assert.False(Scene.GameOverUI.GetBool("show"));
        Assert.Equal("Pum", Scene.PumAnim.state);
        Assert.Equal("0", Scene.ScoreText.text);
        Assert.Equal(2, PlayerPrefs.GetInt(PlayTimesKey));
        Assert.Equal(Scene.CameraStart, Scene.Camera.transform.position);
        Assert.Equal(Scene.PlatformStart, Scene.InitCube.transform.position);
        Assert.Equal(Scene.PathStart, Cubes[0].transform.position);
        Assert.Equal(Scene.BallStart, Ball);
        // The menu returns between 25 and 35 frames after Retry, as the game-over screen goes.
        Frames(25);
        Assert.False(Scene.MainMenu.gameObject.activeSelf);
        Assert.True(Scene.GameOverUI.gameObject.activeSelf);
        Frames(10);
        Assert.True(Scene.MainMenu.gameObject.activeSelf && Scene.StartArea.activeSelf);
        Assert.False(Scene.GameOverUI.gameObject.activeSelf);
        Assert.Equal(Scene.FirstColor, Scene.CubeMat.GetColor("_Color"));
        Assert.Equal(Invert(Scene.FirstColor), Scene.GemMat.GetColor("_Color"));
        // One more frame leaves the ball at its start, so it does not roll before a new StartGame.
        Frames(1);
        Assert.Equal(Scene.BallStart, Ball);
    }
}
