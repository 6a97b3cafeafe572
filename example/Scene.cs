using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The host's part: the game's scene, built in code with every script on its object and its
/// serialized fields set as a scene file would set them. Prefabs stand under an inactive root.
/// </summary>
public class Scene
{
    public static readonly Vector3 PathStart = new Vector3(6.233f, -2.532f, 5.271f);
    public static readonly Vector3 PlatformStart = PathStart - new Vector3(2, 0, 0);
    public static readonly Vector3 BallStart = PlatformStart + new Vector3(0, 0.75f, 0);
    public static readonly Vector3 CameraStart = new Vector3(-17, -7, -23);
    public const int LimitLayer = 8;

    public readonly bl_GameManager GameManager;
    public readonly bl_SoundManager SoundManager;
    public readonly bl_Player Player;
    public readonly bl_InitCube InitCube;
    public readonly bl_Spawner Spawner;
    public readonly bl_Camera Camera;
    public readonly bl_Shop Shop;
    public readonly bl_Facebook Facebook;
    public readonly bl_Ranking Ranking;
    public readonly Text ScoreText, FinalScoreText, FinalBestScoreText, MenuBestScoreText, MenuPlayTimeText, GemsText, LoginText, Title;
    public readonly Animator MainMenu, GameOverUI, PumAnim;
    public readonly GameObject StartArea, Content, CantPurchaseUI, RankingScreen, Back, Limit;
    public readonly Transform ItemList, FloatingTexts, RankingPanel;
    public readonly RectTransform LoadingCircle;
    public readonly Image AudioImage;
    public readonly Sprite AudioOn = new Sprite { name = "AudioOn" }, AudioOff = new Sprite { name = "AudioOff" };
    public readonly Material CubeMat = new Material { name = "Cube" }, GemMat = new Material { name = "Gem" };
    public readonly Color FirstColor = new Color(0.2f, 0.6f, 0.9f);
    public readonly Color[] Palette = { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.8f, 0.4f), new Color(0.8f, 0.5f, 0.9f) };
    public readonly List<bl_Shop.ShopItem> Items = new List<bl_Shop.ShopItem>();
    public readonly Renderer Skin;

    public Scene(string rankingUrl)
    {
        Transform prefabs = Make("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        GameObject source = Make("AudioSource", prefabs);
        source.AddComponent<AudioSource>();
        SoundManager = Add<bl_SoundManager>(Make("SoundManager"), "MaxAudios", 4, "SourcePrefab", source);

        // Menus and texts
        ScoreText = Label("Score", null, "0");
        MainMenu = Make("MainMenu").AddComponent<Animator>();
        MainMenu.stateLength = 0.5f;
        MenuBestScoreText = Label("BestScore", MainMenu.transform);
        MenuPlayTimeText = Label("GamePlayed", MainMenu.transform);
        StartArea = Make("StartArea");
        Content = Make("Content");
        GameOverUI = Make("GameOver").AddComponent<Animator>();
        GameOverUI.stateLength = 0.5f;
        FinalScoreText = Label("FinalScore", GameOverUI.transform);
        FinalBestScoreText = Label("FinalBestScore", GameOverUI.transform);
        GameOverUI.gameObject.SetActive(false);
        PumAnim = Make("Pum").AddComponent<Animator>();
        AudioImage = Make("AudioButton").AddComponent<Image>();
        Title = Label("Title", null, "ZIG\nZAG");
        Title.fontSize = 30;
        Title.alignment = TextAnchor.MiddleCenter;
        Add<bl_TextSpace>(Title.gameObject, "m_spacing", 10f);

        // Player, a rotating child with the skin and a light child, on the start platform
        GameObject player = Make("Player", null, BallStart);
        player.tag = "Player";
        player.transform.localScale = Vector3.one * 0.5f;
        player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>();
        Skin = Make("Skin", player.transform).AddComponent<Renderer>();
        Player = Add<bl_Player>(player, "RotateObject", Skin.transform, "PlayerLight", Make("Light", player.transform, new Vector3(0, 2, 0)).transform,
            "TouchSound", Clip("Touch"), "GameOverSound", Clip("GameOver"), "PickGemSound", Clip("PickGem"));

        GameObject platform = Make("StartPlatform", null, PlatformStart);
        platform.transform.localScale = new Vector3(3, 1, 3);
        platform.AddComponent<Rigidbody>();
        platform.AddComponent<Collider>();
        InitCube = platform.AddComponent<bl_InitCube>();

        // The path: a cube with a gem trigger on top, and the gem's particle
        GameObject cube = Make("Cube", prefabs);
        cube.AddComponent<Rigidbody>();
        cube.AddComponent<Collider>();
        GameObject gem = Trigger(Make("Gem", cube.transform, new Vector3(0, 0.75f, 0)), "Gem", Vector3.one * 0.3f);
        Add<bl_Cube>(cube, "Gem", gem);
        GameObject particle = Make("GemParticle", prefabs);
        particle.AddComponent<ParticleSystem>();
        particle.AddComponent<bl_AutoDisable>();
        particle.SetActive(false);
        Spawner = Add<bl_Spawner>(Make("Spawner"), "LimitMask", new LayerMask { value = 1 << LimitLayer },
            "CubePrefab", cube, "ParticleGemPrefab", particle);

        // The camera, with a trigger behind the player and one below the path
        GameObject camera = Make("Camera", null, CameraStart);
        Back = Trigger(Make("Back", camera.transform, PlatformStart - new Vector3(23, 0, 23) - CameraStart), "Back", new Vector3(40, 2, 40));
        Limit = Trigger(Make("Limit", camera.transform, PlatformStart - new Vector3(0, 10, 0) - CameraStart), "Limit", new Vector3(400, 1, 400));
        Back.AddComponent<bl_ColliderGizmos>();
        Limit.AddComponent<bl_ColliderGizmos>();
        Camera = Add<bl_Camera>(camera, "Speed", 1f, "Target", Player, "ContentRoot", Content);

        // The shop
        int[] prices = { 0, 5, 20 };
        for (int i = 0; i < prices.Length; i++)
        {
            Items.Add(new bl_Shop.ShopItem { GemPrice = prices[i], Icon = new Sprite { name = "Icon" + i }, Material = new Material { name = "Skin" + i }, isPurchase = i == 0 });
        }
        GameObject itemUI = Make("ItemUI", prefabs);
        Add<bl_ShopItemUI>(itemUI, "IconImage", Make("Icon", itemUI.transform).AddComponent<Image>(), "PriceText", Label("Price", itemUI.transform),
            "SelectButton", Make("Button", itemUI.transform).AddComponent<Button>(), "LockUI", Make("Lock", itemUI.transform));
        GameObject floatingText = Make("FloatingText", prefabs);
        floatingText.AddComponent<Text>();
        floatingText.AddComponent<bl_FloatingText>();
        CantPurchaseUI = Make("NotEnoughGems");
        Add<bl_AutoDisable>(CantPurchaseUI, "DisableIn", 2f);
        CantPurchaseUI.SetActive(false);
        GemsText = Label("Gems");
        ItemList = Make("ItemList").transform;
        FloatingTexts = Make("FloatingTexts").transform;
        Shop = Add<bl_Shop>(Make("Shop"), "m_ShopItems", Items, "PurchaseSound", Clip("Purchase"), "SelectSound", Clip("Select"),
            "GemsCountText", GemsText, "ItemUIPrefab", itemUI, "ListPanel", ItemList, "FloatingTextPrefab", floatingText,
            "FloatingTextPanel", FloatingTexts, "PlayerRender", Skin, "CantPurchaseUI", CantPurchaseUI);

        // The ranking screen, with a row prefab and a loading circle
        GameObject row = Make("RankingRow", prefabs);
        Add<bl_RankingUI>(row, "NameText", Label("Name", row.transform), "ScoreText", Label("Score", row.transform),
            "Background", row.AddComponent<Image>(), "MineColor", new Color(1, 0.8f, 0));
        RankingScreen = Make("Ranking");
        RankingPanel = Make("Panel", RankingScreen.transform).transform;
        LoadingCircle = (RectTransform)new GameObject("LoadingCircle", typeof(RectTransform)).transform;
        LoadingCircle.SetParent(RankingScreen.transform, false);
        LoadingCircle.gameObject.AddComponent<CanvasGroup>().alpha = 0;
        Ranking = Add<bl_Ranking>(RankingScreen, "url", rankingUrl, "UIPrefab", row, "Panel", RankingPanel, "LoadingCircle", LoadingCircle);
        RankingScreen.SetActive(false);

        Add<bl_Ad>(Make("Ad"), "ShowEachTry", 2);

        GameManager = Add<bl_GameManager>(Make("GameManager"), "RankingUrl", rankingUrl, "GetPlayerInfoUrl", rankingUrl, "RankingUI", RankingScreen,
            "ChangeColorBy", 5, "ChangeColorSound", Clip("ChangeColor"), "ChangeWindowSound", Clip("ChangeWindow"),
            "ScoreText", ScoreText, "FinalScoreText", FinalScoreText, "FinalBestScoreText", FinalBestScoreText,
            "MenuBestScoreText", MenuBestScoreText, "MenuPlayTimeText", MenuPlayTimeText, "GameOverUI", GameOverUI, "PumAnim", PumAnim,
            "MainMenuAnim", MainMenu, "StartArea", StartArea, "AudioImage", AudioImage, "AudioEnableSprite", AudioOn,
            "AudioDisableSprite", AudioOff, "CubeMat", CubeMat, "GemMat", GemMat, "FirstColor", FirstColor, "ColorPalette", Palette);

        // The login through the hosting page; a login asks for the player's ranking info
        LoginText = Label("LoginName");
        Facebook = Add<bl_Facebook>(Make("Login"), "m_Text", LoginText);
        ((UnityEvent)typeof(bl_Facebook).GetField("m_OnLogin", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Facebook)).AddListener(GameManager.GetPlayerInfo);
    }

    /// <summary>
    /// The start button, a tap a frame, then frames until the game-over screen shows.
    /// </summary>
    public void PlayGame(int taps, Action afterTap = null)
    {
        Player.gameObject.SendMessage("StartGame");
        for (int i = 0; i < taps; i++)
        {
            Engine.Frame(KeyCode.Space);
            afterTap?.Invoke();
        }
        for (int i = 0; i < 2000 && !GameOverUI.gameObject.activeSelf; i++) Engine.Frame();
    }

    /// <summary>
    /// The engine UI's part for a Text: six vertices a character ('\n' too), each character one
    /// fontSize wide on its line, then the mesh effects on the Text's object.
    /// </summary>
    public static List<UIVertex> DrawText(Text text)
    {
        List<UIVertex> verts = new List<UIVertex>();
        int column = 0, line = 0;
        foreach (char c in text.text)
        {
            for (int v = 0; v < 6; v++) verts.Add(new UIVertex { position = new Vector3(column * text.fontSize, -line * text.fontSize, 0) });
            column++;
            if (c == '\n') { line++; column = 0; }
        }
        VertexHelper vh = new VertexHelper();
        vh.AddUIVertexTriangleStream(verts);
        text.GetComponent<BaseMeshEffect>().ModifyMesh(vh);
        verts.Clear();
        vh.GetUIVertexStream(verts);
        return verts;
    }

    /// <summary>
    /// A free port on this machine, for the ranking server's stand-in.
    /// </summary>
    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static GameObject Make(string name, Transform parent = null, Vector3 localPosition = default)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static Text Label(string name, Transform parent = null, string text = "") => Set(Make(name, parent).AddComponent<Text>(), "text", text);

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static GameObject Trigger(GameObject go, string tag, Vector3 size)
    {
        go.tag = tag;
        Set(go.AddComponent<Collider>(), "isTrigger", true, "size", size);
        return go;
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component => Set(go.AddComponent<T>(), fields);

    // Sets serialized fields by name, public or private, as a scene file would.
    static T Set<T>(T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
        return target;
    }
}
