/*
 * Drives the main menu's side features on a launched scene: the help and shop screens, buying and
 * equipping items, the sound toggle, how often ads appear, the outside links, the title's spacing
 * and the triggers' gizmos. Each test sends messages and steps frames, then reads scene objects,
 * the saved prefs or the console output caught by Printed. Relaunching within a test keeps the
 * prefs, which is how remembered state is checked.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    /// <summary>
    /// Prefs key holding the gem count; seeding it before Launch gives the shop 10 gems.
    /// </summary>
    const string GemKey = "nornerio.zigzag.gems";

    [Fact]
    public void HelpAndShopEaseTheCameraWithTheContentHiddenOnTheWay()
    {
        Launch();
        Send(Scene.GameManager, "ShowHelp", true);
        Assert.True(Scene.MainMenu.GetBool("help"));
        Assert.False(Scene.StartArea.activeSelf);
        // Five frames in, the camera is still moving and the content is hidden; a hundred frames
        // later the camera is at the help position and the content is back.
        Frames(5);
        Assert.False(Scene.Content.activeSelf);
        Frames(100);
        Assert.Equal(new Vector3(7, -7, -23), Scene.Camera.transform.position);
        Assert.True(Scene.Content.activeSelf);
        Send(Scene.GameManager, "ShowHelp", false);
        Frames(100);
        Assert.Equal(Scene.CameraStart, Scene.Camera.transform.position);
        Assert.True(Scene.StartArea.activeSelf);
        Send(Scene.GameManager, "ShowShop", true);
        Assert.True(Scene.MainMenu.GetBool("shop"));
        Frames(100);
        Assert.Equal(new Vector3(-40, -7, -23), Scene.Camera.transform.position);
        Send(Scene.GameManager, "ShowShop", false);
        Frames(100);
        Assert.Equal(Scene.CameraStart, Scene.Camera.transform.position);
        Assert.True(Scene.Content.activeSelf);
    }

    Transform Item(int index) => Scene.ItemList.GetChild(index);

    /// <summary>
    /// Child 3 of an item shows while the item is locked, as the checks around buying item 1 bear
    /// out.
    /// </summary>
    GameObject Lock(int index) => Item(index).GetChild(3).gameObject;

    [Fact]
    public void ShopBuysEquipsAndRemembersAcrossLaunches()
    {
        PlayerPrefs.SetInt(GemKey, 10);
        Launch();
        Assert.Equal(3, Scene.ItemList.childCount);
        Assert.Equal("x10", Scene.GemsText.text);
        Assert.Equal("5", Item(1).GetChild(1).GetComponent<Text>().text);
        Assert.Same(Scene.Items[1].Icon, Item(1).GetChild(0).GetComponent<Image>().sprite);
        Assert.False(Lock(0).activeSelf);
        Assert.True(Lock(1).activeSelf);
        Assert.Same(Scene.Items[0].Material, Scene.Skin.material);

        // A first Select on a locked item buys it: 10 gems less its price of 5 leaves x5, saved to
        // the prefs at once.
        Send(Item(1), "Select");
        Assert.Equal("x5", Scene.GemsText.text);
        Assert.Equal(5, PlayerPrefs.GetInt(GemKey));
        Assert.False(Lock(1).activeSelf);
        // Selecting an owned item equips it, and then only that item's button (child 2) is not
        // interactable.
        Send(Item(1), "Select");
        Assert.Same(Scene.Items[1].Material, Scene.Skin.material);
        Assert.Equal(new[] { true, false, true }, Enumerable.Range(0, 3).Select(i => Item(i).GetChild(2).GetComponent<Button>().interactable));
        // With 5 gems left, item 2 is refused: the notice shows and the lock stays.
        Send(Item(2), "Select");
        Assert.True(Scene.CantPurchaseUI.activeSelf);
        Assert.True(Lock(2).activeSelf);
        // The notice is still up after 110 frames and gone by 125.
        Frames(110);
        Assert.True(Scene.CantPurchaseUI.activeSelf);
        Frames(15);
        Assert.False(Scene.CantPurchaseUI.activeSelf);

        // A relaunch rebuilds the shop from the prefs, keeping the gems, the unlocked item and the
        // equipped skin.
        Launch();
        Assert.Equal("x5", Scene.GemsText.text);
        Assert.False(Lock(1).activeSelf);
        Assert.Same(Scene.Items[1].Material, Scene.Skin.material);
        // ResetPurchases shows only after the next launch, when item 1 is locked again.
        Send(Scene.Shop, "ResetPurchases");
        Launch();
        Assert.True(Lock(1).activeSelf);
    }

    [Fact]
    public void SoundToggleMutesSwapsTheIconAndIsRemembered()
    {
        Launch();
        Send(Scene.GameManager, "SetAudio");
        Assert.Equal(0, AudioListener.volume);
        Assert.Same(Scene.AudioOff, Scene.AudioImage.sprite);
        // The muted state is restored from the prefs on relaunch.
        Launch();
        Assert.Equal(0, AudioListener.volume);
        Assert.Same(Scene.AudioOff, Scene.AudioImage.sprite);
        Send(Scene.GameManager, "SetAudio");
        Assert.Equal(1, AudioListener.volume);
        Assert.Same(Scene.AudioOn, Scene.AudioImage.sprite);
        Assert.Equal(1, PlayerPrefs.GetInt("nornerio.zigzag.audioenable"));
    }

    [Fact]
    public void EveryShowEachTryGameOverShowsAnAdWhileAdsAreOn()
    {
        Launch();
        int Ads(int games) => Regex.Matches(Printed(() =>
        {
            for (int i = 0; i < games; i++) { Scene.PlayGame(1); Retry(); }
        }), "an ad was shown").Count;
        // Calls add up: game 1 shows no ad, game 2 shows one, and games 3 and 4 together show one,
        // so one ad per two game overs.
        Assert.Equal(0, Ads(1));
        Assert.Equal(1, Ads(1));
        Assert.Equal(1, Ads(2));
        bl_IAP.useAds = false;
        // The flag is static, so finally turns it back on even when the assertion fails.
        try { Assert.Equal(0, Ads(2)); }
        finally { bl_IAP.useAds = true; }
    }

    [Fact]
    public void RateMeAndMoreGamesOpenTheirPages()
    {
        Launch();
        // The identifier is set after launch yet appears in the link, so the link is built when
        // RateMe runs.
        Application.bundleIdentifier = "com.example.zigzag";
        Assert.Contains("OpenURL: market://details?id=com.example.zigzag", Printed(() => Send(Scene.GameManager, "RateMe")));
        Assert.Contains("ExternalCall: OpenInNewTab(http://games.example/en/)", Printed(() => Send(Scene.GameManager, "MoreGames")));
    }

    [Fact]
    public void LetterSpacingWidensEachLineHeldByTheAlignment()
    {
        Launch();
        // "ZIG\nZAG" at font size 30 with spacing 10: 3 units a letter; the '\n' quad stays.
        float[] Lefts(TextAnchor alignment)
        {
            Scene.Title.alignment = alignment;
            // Each character is a quad of six vertices, so every sixth vertex gives one x per
            // character, the newline's included.
            return Scene.DrawText(Scene.Title).Where((v, i) => i % 6 == 0).Select(v => v.position.x).ToArray();
        }
        // Left aligned, letter i shifts by 3 × i, giving 0, 33, 66; the line gains 6 units, which
        // right alignment takes back in full (-6, 27, 60) and centring by half (-3, 30, 63).
        Assert.Equal(new float[] { 0, 33, 66, 90, 0, 33, 66 }, Lefts(TextAnchor.UpperLeft));
        Assert.Equal(new float[] { -3, 30, 63, 90, -3, 30, 63 }, Lefts(TextAnchor.MiddleCenter));
        Assert.Equal(new float[] { -6, 27, 60, 90, -6, 27, 60 }, Lefts(TextAnchor.LowerRight));
    }

    [Fact]
    public void ColliderGizmoDrawsTheUnitCubeInItsTriggersSpace()
    {
        Launch();
        // The gizmo draws a green unit cube at the origin under the object's localToWorldMatrix,
        // so the cube takes the trigger's position and scale.
        Scene.Back.SendMessage("OnDrawGizmos");
        Assert.Equal(Scene.Back.transform.localToWorldMatrix, Gizmos.matrix);
        Assert.Equal(Color.green, Gizmos.color);
        Assert.Equal((Vector3.zero, Vector3.one), (Gizmos.cubeCenter, Gizmos.cubeSize));
        Scene.Limit.SendMessage("OnDrawGizmos");
        Assert.Equal(Scene.Limit.transform.localToWorldMatrix, Gizmos.matrix);
    }
}
