/*
 * Drives the built game in scene 2 through text commands and checks how areas behave. The tests
 * cover each area's encounter chance, music fades, area-name banner, battle hold-off, blizzard and
 * camera effects, and wind volume. Each test starts its own Game, and the static helpers read
 * components by object name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class AreaTests
{
    static GameManage Manage => Game.Get<GameManage>("GameController");
    static AudioSource Music(string area) => Game.Get<AudioSource>(area);

    [Fact]
    public void EnteringAnAreaSetsItsChanceAndFadesItsMusicInAndLeavingFadesItOut()
    {
        var game = new Game(2);
        game.Do("enter Plains of Rhinoxis", "wait 0.5");
        Assert.Equal(("Plains of Rhinoxis", 1.5f), (Manage.area, Manage.chance));
        // After 0.5 s the volume is near 0.1, and by 3 s in total it has reached 0.5, so the music
        // fades in over about three seconds.
        Assert.InRange(Music("Plains of Rhinoxis").volume, 0.05f, 0.15f);
        game.Do("wait 2.5");
        Assert.True(Music("Plains of Rhinoxis").isPlaying && Music("Plains of Rhinoxis").volume == 0.5f);

        game.Do("enter Frostlass", "wait 3");
        Assert.False(Music("Plains of Rhinoxis").isPlaying);
        Assert.Equal(("Frostlass", 2f, 0.5f), (Manage.area, Manage.chance, Music("Frostlass").volume));
        // Entering an area whose music is already at full volume leaves that volume unchanged.
        game.Do("enter Frostlass");
        Assert.Equal(0.5f, Music("Frostlass").volume);
        game.Do("exit Frostlass", "wait 0.2");
        // After 0.2 s of the fade-out the volume has dropped but the music is still playing; by
        // 1.2 s it has stopped.
        Assert.InRange(Music("Frostlass").volume, 0.1f, 0.45f);
        game.Do("wait 1");
        Assert.False(Music("Frostlass").isPlaying);

        // Out of the Plains through Frostlass and back within the half second: the Plains' fade-out and stop are called off.
        game.Do("enter Plains of Rhinoxis", "exit Plains of Rhinoxis", "enter Frostlass", "exit Frostlass", "enter Plains of Rhinoxis", "wait 1");
        Assert.True(Music("Plains of Rhinoxis").isPlaying);
    }

    public static void JoinChaseAndCourtney(Game game)
    {
        game.Do("enter Statue");
        // Three rounds of waiting for the dialog text and then pressing space, followed by 6 s of
        // waiting, are needed before cutscene1 is set.
        for (int i = 0; i < 3; i++) { game.Written(); game.Do("press space"); }
        game.Do("wait 6");
        Assert.True(Manage.cutscene1);
    }

    [Fact]
    public void OnceChaseAndCourtneyHaveJoinedTheAreaNameShowsForThreeSecondsInItsColourAndHoldsOffBattles()
    {
        var game = new Game(2);
        game.Do("enter Frostlass");
        // Before cutscene1 is set, entering an area shows no name banner.
        Assert.DoesNotContain("AreaText", game.Do("show"));

        JoinChaseAndCourtney(game);
        foreach (string area in new[] { "Plains of Rhinoxis", "Frostlass", "Tundras", "Icemira", "Tundras Tower", "Kraxus Hollow" })
        {
            game.Do("enter " + area);
            Assert.Contains("AreaText: " + area, game.Do("show"));
            bool snowy = area != "Plains of Rhinoxis" && area != "Kraxus Hollow";
            // Plains of Rhinoxis and Kraxus Hollow use white text; every other area uses black.
            Assert.Equal(snowy ? Color.black : Color.white, Game.Get<Text>("AreaText").color);
            Assert.True(Manage.preventBattle);
            game.Do("wait 3.1");
            Assert.DoesNotContain("AreaText", game.Do("show"));
            // Once the banner is gone after 3.1 s, only Icemira and Tundras Tower keep battles
            // held off.
            Assert.Equal(area == "Icemira" || area == "Tundras Tower", Manage.preventBattle);
        }
    }

    /// <summary>
    /// This joins the indented continuation lines of look's output into one line, so a whole camera
    /// line can be matched with a single Contains.
    /// </summary>
    static string Screen(Game game) => game.Do("look MainCamera", "look Blizzard").Replace("\n  ", " ");

    [Fact]
    public void EachAreaSetsItsBlizzardAndScreenEffects()
    {
        var game = new Game(2);
        var expected = new (string area, string camera, string blizzard)[]
        {
            ("Kraxus Hollow", "DepthOfField on; ChromaticAberration on intensity=0.125; Vignette off intensity=0; Bloom on intensity=15 threshold=1.05", "stopped emission=False"),
            ("Plains of Rhinoxis", "DepthOfField off; ChromaticAberration off intensity=0.125; Vignette off intensity=0; Bloom on intensity=10 threshold=1.1", "stopped emission=False"),
            ("Frostlass", "DepthOfField on; ChromaticAberration off intensity=0.125; Vignette on intensity=0.3; Bloom on intensity=10 threshold=1.1", "playing emission=True startSize=50-80 startSpeed=50-80"),
            ("Tundras", "DepthOfField on; ChromaticAberration off intensity=0.125; Vignette on intensity=0.35; Bloom on intensity=10 threshold=1.1", "playing emission=True startSize=250-500 startSpeed=250-500"),
            ("Icemira", "DepthOfField on; ChromaticAberration on intensity=0.125; Vignette off intensity=0.35; Bloom on intensity=5 threshold=1.2", "playing emission=True startSize=50-80 startSpeed=50-80"),
            ("Tundras Tower", "DepthOfField on; ChromaticAberration on intensity=0.25; Vignette on intensity=0.3; Bloom on intensity=10 threshold=1.15", "playing emission=True startSize=500-800 startSpeed=500-800"),
        };
        foreach (var (area, camera, blizzard) in expected)
        {
            // Kraxus Hollow is checked without an enter command because the scene starts there.
            if (area != "Kraxus Hollow") game.Do("enter " + area);
            string screen = Screen(game);
            Assert.Contains(camera, screen);
            Assert.Contains(blizzard, screen);
        }
    }

    [Fact]
    public void WithEffectsOffAllFourScreenEffectsAreOff()
    {
        var game = new Game();
        // The preference is set before scene 2 loads so that the scene reads Effects 0 as it
        // loads.
        PlayerPrefs.SetInt("Effects", 0);
        Engine.LoadScene(2);
        game.Do("wait 0.1", "enter Tundras Tower", "wait 0.1");
        Assert.Contains("DepthOfField off; ChromaticAberration off intensity=0; Vignette off intensity=0; Bloom off", Screen(game));
    }

    [Fact]
    public void TheSnowFieldStartsTheBlizzardWithEffectsOnAndLeavingItStopsAndClearsIt()
    {
        var game = new Game(2);
        var blizzard = Game.Get<ParticleSystem>("Blizzard");
        // The trigger as the engine sends it: in Kraxus Hollow GameManage stops the blizzard again at its next Update.
        Engine.Send(GameObject.Find("SnowField"), "OnTriggerEnter2D", Game.Get<Collider2D>("Brendan"));
        Assert.True(blizzard.isPlaying && blizzard.emission.enabled);
        game.Do("exit SnowField");
        Assert.False(blizzard.isPlaying || blizzard.emission.enabled);

        game.Do("enter Tundras", "wait 1");
        Assert.True(blizzard.isPlaying);
        // Turning effects off directly makes a later SnowField entry leave the blizzard stopped
        // and its particle count at 0.
        Manage.effects = false;
        game.Do("enter SnowField");
        Assert.False(blizzard.isPlaying);
        Assert.Contains("particles=0", Screen(game));
    }

    [Fact]
    public void TheWindPlaysAtHalfVolumeWhileTheGameIsMuted()
    {
        var game = new Game(2);
        var wind = Game.Get<AudioSource>("Wind");
        Assert.Equal(0.8f, wind.volume);
        Manage.mute = true;
        game.Do("wait 0.1");
        // While muted, the wind drops from 0.8 to 0.4, and it returns to 0.8 within 0.1 s of
        // unmuting.
        Assert.Equal(0.4f, wind.volume);
        Manage.mute = false;
        game.Do("wait 0.1");
        Assert.Equal(0.8f, wind.volume);
    }
}
