/*
 * Drives the pause menu opened with escape: it stops time, halves the volume and lists each party
 * member's HP, MP and icon along with the gold. Escape is ignored during a dialog or a battle, and
 * closing the menu holds off battles for a few seconds. The Stats panel shows Brendan's totals,
 * while Settings stores the effects, shadow and colour choices in PlayerPrefs. Back returns the
 * live settings to the saved ones.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PauseMenuTests
{
    static GameManage Manage => Game.Get<GameManage>("GameController");
    static UIManager UI => Game.Get<UIManager>("UIManager");
    /// <summary>
    /// True when an object named Icon, active in the hierarchy, sits under the member's named
    /// object.
    /// </summary>
    static bool Icon(string member) => Engine.All.Any(g => g.name == "Icon" && g.activeInHierarchy && g.transform.parent.name == member);

    [Fact]
    public void EscapeOpensThePauseMenuWithThePartyStatusAndClosesItHoldingOffBattles()
    {
        var game = new Game(2);
        // Escape is ignored while the Innkeeper's dialog is open.
        game.Do("enter Innkeeper", "press space", "press escape");
        Assert.False(Manage.pause);
        game.Written();
        game.Do("press space", "wait 1");

        game.Do("press escape");
        // While open, pause is set, pauseScreen is 1, time is stopped and the volume is at half.
        Assert.Equal((true, 1, 0f, 0.5f), (Manage.pause, UI.pauseScreen, Time.timeScale, AudioListener.volume));
        string screen = game.Do("show");
        Assert.Contains("HP Text 1: HP: 65/65\nMP Text 1: MP: 20/20\n", screen);
        // With Brendan alone, no second row appears.
        Assert.DoesNotContain("HP Text 2", screen);
        Assert.Contains("Gold Text: <b>0</b>", screen);
        Assert.True(Icon("Brendan") && !Icon("Chase"));

        game.Do("enter Plains of Rhinoxis", "wait 3.5");
        Assert.False(Manage.preventBattle);
        game.Do("press escape");
        // Closing the menu restores time and volume and sets preventBattle, which clears about
        // five seconds later.
        Assert.Equal((false, 0, 1f, 1f, true), (Manage.pause, UI.pauseScreen, Time.timeScale, AudioListener.volume, Manage.preventBattle));
        game.Do("wait 5.1");
        Assert.False(Manage.preventBattle);

        // While battle is set, escape does not pause.
        Manage.battle = true;
        game.Do("press escape");
        Assert.False(Manage.pause);
        Manage.battle = false;

        AreaTests.JoinChaseAndCourtney(game);
        game.Do("press escape");
        // Each joined member gets a row and an icon, while Matilda's icon stays hidden.
        Assert.Contains("HP Text 2: HP: 45/45\nMP Text 2: MP: 25/25\nHP Text 3: HP: 40/40\nMP Text 3: MP: 40/40\n", game.Do("show"));
        Assert.True(Icon("Chase") && Icon("Courtney") && !Icon("Matilda"));
    }

    [Fact]
    public void TheStatsPanelShowsBrendansStatsWithWhatHisEquippedGearAdds()
    {
        var game = new Game(2);
        game.Do("press escape", "click Stats");
        string screen = game.Do("show");
        // Each figure is Brendan's base stat plus what his equipped gear adds, in the starting
        // state.
        Assert.Contains("Left Stats: Health: 65/65\nMana: 20/20\nAttack: 19\nDefense: 13\nSpeed: 12\n", screen);
        Assert.Contains("Right Stats: Avoid: 8\nAccuracy: 10\nDexterity: 6\nMagic: 4\nResistance: 6\n", screen);
    }

    [Fact]
    public void SavingTheEffectsAndShadowsSettingsStoresThemAndAppliesThemAndBackRestoresTheSavedOnes()
    {
        var game = new Game(2);
        game.Do("press escape", "click Settings", "toggle Effects", "toggle Shadows", "click Save");
        // GetInt defaults to 1 here, so reading 0 shows that both settings were written as off.
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("Effects", 1), PlayerPrefs.GetInt("Shadows", 1)));
        // With effects off, every listed post effect on the main camera is disabled.
        Assert.Contains("DepthOfField off; ChromaticAberration off intensity=0.125; Vignette off intensity=0; Bloom off", game.Do("look MainCamera"));
        Assert.All(Object.FindObjectsOfType(typeof(Shadows)), s => Assert.False(((Shadows)s).GetComponent<SpriteRenderer>().enabled));

        game.Do("toggle Effects", "toggle Shadows", "click Save");
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("Effects", 1), PlayerPrefs.GetInt("Shadows", 1)));
        Assert.Contains("DepthOfField on; ChromaticAberration on", game.Do("look MainCamera"));
        Assert.All(Object.FindObjectsOfType(typeof(Shadows)), s => Assert.True(((Shadows)s).GetComponent<SpriteRenderer>().enabled));

        game.Do("toggle Effects", "click Back");
        // Back drops the unsaved toggle, so both the toggle and effects return to the saved on.
        Assert.True(Game.Get<Toggle>("Effects").isOn);
        Assert.True(Manage.effects);
    }

    [Fact]
    public void ChoosingAColourTintsTheFramesAtOnceSaveStoresItAndBackReturnsToTheSavedOne()
    {
        var game = new Game(2);
        game.Do("press escape", "click Settings", "choose Colour 2");
        // Choosing a colour tints the frames at once, before it is saved.
        Assert.Equal(Color.blue, Game.Get<Image>("Border").color);
        Assert.Equal(Color.blue, Game.Get<Image>("MenuBorder").color);
        game.Do("click Save", "choose Colour 6");
        Assert.Equal(Color.cyan, Game.Get<Image>("Portrait").color);
        // Save stored colour 2 as a hex string and its ID; Colour 6 was chosen after saving and is
        // not stored.
        Assert.Equal(("0000FF", 2), (PlayerPrefs.GetString("Colour"), PlayerPrefs.GetInt("ColourID")));
        game.Do("click Back");
        Assert.Equal(Color.blue, Game.Get<Image>("Portrait").color);
    }
}
