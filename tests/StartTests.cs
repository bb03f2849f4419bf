/*
 * Plays from the title through the intro into the world. A space press leaves the title for scene
 * 1, and each intro line is read and dismissed. After the last line the game moves to scene 2,
 * with Brendan leading the party in Kraxus Hollow and no errors logged.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheTitleLeadsThroughTheIntroIntoTheWorld()
    {
        var game = new Game();
        Assert.Contains("ElneDor", game.Written());
        game.Do("press space", "wait 0.1");
        Assert.Equal(1, Engine.scene);

        var lines = new List<string>();
        bool footstepsAfterLeaving = false, bgAfterGuards = false;
        // The loop is capped at 30 lines so a stuck intro cannot loop forever, and a null from
        // Written ends it.
        while (Engine.scene == 1 && lines.Count < 30)
        {
            string text = game.Written();
            if (text == null) break;
            lines.Add(Game.Get<TextMeshProUGUI>("NameText").text + ": " + text);
            // Each speaker's name matches the portrait sprite shown.
            Assert.Equal(Game.Get<TextMeshProUGUI>("NameText").text, Game.Get<Image>("PortraitImage").sprite.name);
            game.Do("press space", "wait 0.6");
            // After the eleventh line the GameController's audio is playing, and after the
            // thirteenth the background's bg value turns to 1 within 0.8 seconds.
            if (lines.Count == 11) footstepsAfterLeaving = Game.Get<AudioSource>("GameController").isPlaying;
            if (lines.Count == 13) { game.Do("wait 0.8"); bgAfterGuards = Game.Get<Animator>("BG").GetInteger("bg") == 1; }
        }
        Assert.Equal(18, lines.Count);
        Assert.Equal("Brendan: Father! It has been weeks now! We have to do something!", lines[0]);
        Assert.Equal("Chase: Yeah! My contact in Portsea told me something useful.", lines[14]);
        Assert.EndsWith("We’ll find Hannah, no matter what...", lines[17]);
        Assert.True(footstepsAfterLeaving);
        Assert.True(bgAfterGuards);

        game.Do("wait 3");
        Assert.Equal(2, Engine.scene);
        Assert.Equal("Brendan", Game.Get<PartyManager>("GameController").party[0]);
        Assert.Equal("Kraxus Hollow", Game.Get<GameManage>("GameController").area);
        Assert.Contains("Brendan [Player] active", game.Do("look Brendan"));
        Assert.Empty(Engine.errors);
    }
}
