using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
    static GameManage Manage => Game.Get<GameManage>("GameController");
    // The speaker's name plate, blank while it is hidden.
    static string Name => Game.Get<Image>("Name").enabled ? Game.Get<TextMeshProUGUI>("NameText").text : "";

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
        // Lying turned about y as well, she gets up keeping that turn.
        Game.Get<Transform>("Matilda").rotation = Quaternion.Euler(0f, 180f, 90f);
        game.Do("enter Matilda", "press space");
        var anim = Game.Get<Animator>("Brendan");
        bool lookedAway = false, lookedBack = false;
        var lines = Lines(game, () => Manage.cutscene2, text =>
        {
            if (text.StartsWith("And how is he")) lookedBack = anim.GetInteger("dirX") == 1;
            if (!text.StartsWith("My brother.")) return;
            game.Frames(1);
            lookedAway = anim.GetInteger("dirX") == -1;
        });
        Assert.Equal(14, lines.Count);
        Assert.Equal(Quaternion.Euler(0f, 180f, 0f).ToString(), Game.Get<Transform>("Matilda").rotation.ToString());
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

    // A space as Chase and Courtney walk in (Matilda's trigger is off, Brendan still in it) and
    // one while the first box waits for its line neither opens Matilda's own talk nor closes that box.
    [Fact]
    public void SpacePressedEarlyInMatildasCutsceneSkipsNoLine()
    {
        var game = new Game(2);
        AreaTests.JoinChaseAndCourtney(game);
        game.Do("enter Matilda", "press space");
        game.Written();
        game.Do("press space", "wait 1", "press space", "wait 2.6", "press space");
        Assert.Equal("Chase", Game.Box.diagName);
        Assert.Equal(13, Lines(game, () => Manage.cutscene2).Count); // the rest of her 14 lines
        Assert.True(Manage.cutscene2);
        Assert.Empty(Engine.errors);
    }

    // Chase and Courtney join, and the party reaches the tower and its cutscene plays out into the boss battle.
    static List<string> Tower(Game game)
    {
        AreaTests.JoinChaseAndCourtney(game);
        // The cutscenes turned about y: their characters take that turn.
        GameObject.Find("Tower Door").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Engine.All.First(g => g.name == "Cutscene4").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        game.Do("enter Tundras Tower", "wait 3.2", "enter Tower Door");
        Assert.False(Game.Get<AudioSource>("Tundras Tower").isPlaying);
        Assert.True(Game.Get<AudioSource>("Tower Door").isPlaying);
        Assert.Equal(new Vector2(0f, -25f), Game.Get<Rigidbody2D>("Terrian").velocity);
        game.Do("wait 2", "enter Terrian");
        bool matildaWalked = false;
        var lines = Lines(game, () => Manage.battle, text =>
        {
            if (text.EndsWith("Brother! Stop!")) matildaWalked = game.Do("wait 1") == "" && Game.Get<Rigidbody2D>("Matilda").velocity == new Vector2(0f, 50f)
                && Game.Get<Transform>("Matilda").rotation.ToString() == Quaternion.Euler(0f, 180f, 0f).ToString();
        });
        Assert.True(matildaWalked);
        game.Do("wait 1");
        return lines;
    }

    [Fact]
    public void AtTheTowerTerrianComesDownMatildaJoinsAndTheBossBattleStarts()
    {
        var game = new Game(2);
        var lines = Tower(game);
        Assert.Equal(16, lines.Count);
        Assert.Equal("Terrian: <size=200%>Who the hell are you lot?<br><br>I don't have time for this...", lines[0]);
        Assert.Equal("Matilda: <size=200%>Brother! Stop!", lines[7]);
        Assert.Equal(": <color=#FFFFFF>Matilda joined your party!", lines[13]);
        Assert.Equal("Brendan: Let's do this...", lines[14]);
        Assert.EndsWith(": Terrian appeared!", lines[15]);
        Assert.Equal("Matilda", Game.Get<PartyManager>("GameController").party[3]);
        Assert.True(Manage.cutscene3);
        Assert.Equal("Terrian", Game.Get<BattleWindow>("BattleWindow(Clone)").enemy.name);
        Assert.Empty(Engine.errors);
    }

    // After the tower, the boss battle is won with one blow.
    static List<string> AfterTheBoss(Game game)
    {
        Tower(game);
        var boss = Game.Get<BattleWindow>("BattleWindow(Clone)").enemy.GetComponent<Battle>();
        (boss.health, boss.avoBase, boss.atkBase) = (1, -100, 0);
        Assert.Contains(BattleTests.Fight(game, 5), t => t.Contains("finishes Terrian off"));
        Assert.Equal(500, Manage.gold);
        game.Do("wait 0.1", "press space");
        return Lines(game, () => Manage.cutscene4);
    }

    [Fact]
    public void AfterTheBossTerrianRunsUpTheCliffAndTheHintPointsThere()
    {
        var game = new Game(2);
        game.Do("enter Bloody Leaves", "wait 2");
        Assert.Null(Game.Box);
        var lines = AfterTheBoss(game);
        Assert.Equal(new[] { "Terrian: <size=100%>Urgh...God damn it...", "Matilda: <size=100%>Brother, what has happened to you? You can't win against all of us. Come home so we can...",
            "Terrian: <size=200%>Silence!<br><br>I will not so easily be defeated!", "Matilda: <size=200%>Brother! Wait..." }, lines);
        game.Do("wait 1");
        Assert.True(Manage.cutscene4);
        // Down the tower's steps to Brendan (2 s at 25), off to the right (5 s at 50) and 200 back, 400 up the cliff.
        Assert.InRange(Game.Get<Transform>("Terrian").position.x, 5049f, 5051f);
        Assert.InRange(Game.Get<Transform>("Terrian").position.y, 748f, 751f);
        Assert.Equal(Quaternion.Euler(0f, 180f, 0f).ToString(), Game.Get<Transform>("Terrian").rotation.ToString());
        Assert.All(new[] { "Chase", "Courtney", "Matilda" }, m => Assert.False(Game.Get<SpriteRenderer>(m).enabled));

        game.Do("enter Bloody Leaves");
        Assert.Equal("<size=100%>Up there! By that rock, there's blood on those leaves!", game.Written());
        Assert.Equal("Matilda", Name);
        game.Do("press space", "wait 1", "exit Bloody Leaves", "wait 0.1");
        Assert.DoesNotContain(Engine.All, g => g.name == "Bloody Leaves");
    }

    [Fact]
    public void AtTheCliffTerrianFallsThePartyWakesInTheHouseAndTheGameEndsBackAtTheTitle()
    {
        var game = new Game(2);
        game.Do("enter Cliff", "wait 2");
        Assert.Null(Game.Box);
        GameObject.Find("Cliff").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        AfterTheBoss(game);
        game.Do("wait 1", "enter Cliff");
        bool fell = false, splashed = false;
        var lines = Lines(game, () => Manage.cutscene5, text =>
        {
            if (!text.Contains("Oh my god")) return;
            game.Do("wait 1.5");
            fell = Game.Get<Animator>("Terrian").GetBool("fall");
            game.Do("wait 0.7");
            splashed = Game.Get<AudioSource>("Terrian").isPlaying;
        });
        Assert.Equal(29, lines.Count);
        Assert.Equal("Matilda: <size=100%>Terrian, it's dangerous up there! Come down and talk to us, let us find a way to help you!", lines[0]);
        Assert.Equal("Matilda: <size=300%>No!!!", lines[7]);
        Assert.Equal("Matilda: <size=100%>Uhh...", lines[10]);
        Assert.Equal("Courtney: <size=100%>We'll leave you be Matilda. Rest up, we all have a big day tomorrow.", lines[28]);
        Assert.True(fell && splashed);
        Assert.Equal("House", Manage.area);
        Assert.Equal(new Vector3(7433.9f, 512.6f, 0f), Game.Get<Transform>("Brendan").position);
        Assert.Equal(Quaternion.Euler(0f, 180f, 90f).ToString(), Game.Get<Transform>("Matilda").rotation.ToString());
        game.Do("wait 3");
        Assert.True(Manage.cutscene5);
        Assert.Contains("Game Clear Text: <size=200%>Game Clear!", game.Do("show"));

        game.Do("press space");
        Assert.StartsWith("<size=200%>This is only the beginning...", game.Written());
        game.Do("press space", "wait 1");
        Assert.Equal(0, Engine.scene);
        Assert.Empty(Engine.errors);
    }
}
