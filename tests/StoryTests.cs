using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
    static GameManage Manage => Game.Get<GameManage>("GameController");
    static string Name => Game.Get<TextMeshProUGUI>("NameText").text;

    // Reads each line as it is written out and closes it, until `until` holds or no line comes;
    // `closed` sees each line just after it is closed.
    static List<string> Lines(Game game, System.Func<bool> until, System.Action<string> closed = null)
    {
        var lines = new List<string>();
        while (!until() && lines.Count < 60)
        {
            string text = game.Written();
            if (text == null) break;
            lines.Add(Name + ": " + text);
            Assert.Equal(Name == "" ? null : Name, Name == "" ? null : Game.Get<Image>("PortraitImage").sprite?.name);
            game.Do("press space");
            closed?.Invoke(text);
        }
        return lines;
    }

    [Fact]
    public void MatildaTellsOfHerBrotherWithChaseAndCourtneyAndThenPointsToTheTemple()
    {
        var game = new Game(2);
        AreaTests.JoinChaseAndCourtney(game);
        game.Do("enter Matilda", "press space");
        var anim = Game.Get<Animator>("Brendan");
        bool lookedAway = false, lookedBack = false;
        var lines = Lines(game, () => Manage.cutscene2, text =>
        {
            if (text.StartsWith("Your brother!?")) lookedBack = anim.GetInteger("dirX") == 1;
            if (!text.StartsWith("My brother.")) return;
            game.Frames(1);
            lookedAway = anim.GetInteger("dirX") == -1;
        });
        Assert.Equal(14, lines.Count);
        Assert.EndsWith("Damn it! Wait... who are you people?", lines[0]);
        Assert.Equal("Chase: We're here looking for a powerful mage.", lines[1]);
        Assert.Equal("Matilda: My brother. Terrian. He's probably the powerful mage you're looking for.", lines[5]);
        Assert.Equal("Matilda: Matilda. Thanks for asking. You all go on, I'll catch up with you.", lines[13]);
        Assert.True(lookedAway && lookedBack);
        Assert.Empty(Engine.errors);
        game.Do("wait 1");
        Assert.True(Manage.cutscene2);
        Assert.True(Game.Get<CircleCollider2D>("Matilda").enabled);
        game.Do("exit Matilda", "wait 1.1", "enter Matilda", "press space");
        Assert.EndsWith("The temple's just over there. He can't have gotten far...", game.Written());
    }
}
