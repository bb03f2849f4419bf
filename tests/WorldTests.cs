/*
 * Checks movement and talk in the world scene. It covers Brendan's walk and run speeds and what
 * stops him (two arrows held at once, or an open dialog) and the villagers' patrol rounds. It also
 * covers dialog boxes that type out, stop time and step through lines, and the statue cutscene
 * where Chase and Courtney join. Positions are read from each object's Transform and velocities
 * from its Rigidbody2D.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    static Vector3 Position(string name) => Game.Get<Transform>(name).position;

    [Fact]
    public void BrendanWalksRunsStopsOnTwoArrowsAndStandsStillWhileADialogIsOpen()
    {
        var game = new Game(2);
        var body = Game.Get<Rigidbody2D>("Brendan");
        var anim = Game.Get<Animator>("Brendan");
        game.Do("hold right", "wait 1");
        // Walking is 100 units a second, so a one-second hold ends between 95 and 100 along x.
        Assert.Equal(new Vector2(100f, 0f), body.velocity);
        Assert.InRange(Position("Brendan").x, 95f, 100f);
        Assert.True(anim.GetInteger("dirX") == 1 && anim.GetBool("isMoving"));
        game.Do("hold shift", "wait 0.1");
        // Holding shift runs at 150.
        Assert.Equal(150f, body.velocity.x);
        game.Do("hold up", "wait 0.1");
        float x = Position("Brendan").x;
        game.Do("wait 0.5");
        // With up and right held together, Brendan stays put: his velocity is zero and x is
        // unchanged over half a second.
        Assert.Equal((Vector2.zero, x), (body.velocity, Position("Brendan").x));
        game.Do("release up", "release right", "release shift", "wait 0.1");
        Assert.False(anim.GetBool("isMoving"));

        game.Do("enter Innkeeper", "press space", "hold left", "wait 1");
        // While the Innkeeper's box is open, holding left does not move him.
        Assert.Equal((Vector2.zero, x), (body.velocity, Position("Brendan").x));
    }

    [Fact]
    public void VillagersWalkTheirRoundsAndKarinaRunsOnTheSpot()
    {
        var game = new Game(2);
        Vector3 start = Position("Villager");
        game.Do("wait 1");
        // The villager walks right at 25 units a second.
        Assert.Equal(new Vector2(25f, 0f), Game.Get<Rigidbody2D>("Villager").velocity);
        game.Do("wait 1.5");
        // After 2.5 seconds it has covered about 50 units and stopped.
        Assert.InRange(Position("Villager").x - start.x, 49f, 51f);
        Assert.Equal(Vector2.zero, Game.Get<Rigidbody2D>("Villager").velocity);
        game.Do("wait 1");
        // It then heads down at the same speed.
        Assert.Equal(new Vector2(0f, -25f), Game.Get<Rigidbody2D>("Villager").velocity);
        game.Do("wait 6");
        // Its round closes: six seconds later it is back within one unit of where it started.
        Assert.InRange((Position("Villager") - start).x, -1f, 1f);
        Assert.InRange((Position("Villager") - start).y, -1f, 1f);
        var karina = Game.Get<Animator>("Karina");
        // Karina's animator shows her moving, facing down.
        Assert.True(karina.GetBool("isMoving") && karina.GetInteger("dirY") == -1);
    }

    [Fact]
    public void AVillagerSaysItsLinesOneAfterTheOtherWithTimeStoppedWhileTheBoxIsOpen()
    {
        var game = new Game(2);
        game.Do("press space", "wait 1");
        // Space pressed away from anyone opens no box.
        Assert.Null(Game.Box);

        game.Do("enter Innkeeper");
        Assert.True(Engine.All.Any("Innkeeper Bubble", g => g.activeSelf));
        game.Do("press space", "wait 0.8");
        var text = Game.Box.GetComponent<TextMeshProUGUI>();
        // At 0.8 seconds the text is only partly shown: more than one character, but fewer than
        // all.
        Assert.InRange(text.maxVisibleCharacters, 1, text.textInfo.characterCount - 1);
        game.Do("press space");
        // The first space completes the text without closing the box, and time stays stopped while
        // the box is open.
        Assert.NotNull(Game.Box);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("<b>Innkeeper:</b></color>\n<size=80%>The inn's full right now", game.Written());
        game.Do("press space", "wait 1");
        Assert.Null(Game.Box);
        // The next space closes the box, and time runs again.
        Assert.Equal(1f, Time.timeScale);

        game.Do("press space");
        // Talking again gives the following line.
        Assert.EndsWith("If anyone vacates their room, you'll be the first to know.", game.Written());
        game.Do("press space", "wait 1", "exit Innkeeper", "wait 1.1");
        Assert.False(Engine.All.Any("Innkeeper Bubble", g => g.activeSelf));
        // Out and back in within the second: the bubble stays up, not closing.
        game.Do("enter Innkeeper", "exit Innkeeper", "wait 0.5", "enter Innkeeper", "wait 1");
        Assert.True(Engine.All.Any("Innkeeper Bubble", g => g.activeSelf && !g.GetComponent<Animator>().GetBool("close")));
    }

    [Fact]
    public void TheSignChaseCourtneyAndTheGuardSpeak()
    {
        var game = new Game(2);
        // Splitting the markup on angle brackets makes piece 2 the text after the first tag, which
        // is the area name.
        Assert.Equal("Kraxus Hollow", game.Talk("Sign").Split('<', '>')[2]);
        foreach (var (who, first, second) in new[] { ("Chase", "Come on Brendan! Let's go find Hannah!", "Hurry! Let's go!"),
            ("Courtney", "Brendan...<br><br><br>Let's see if Chase's lead knows something about Hannah...", "Let's head to Icemira...<br><br><br>...") })
        {
            Assert.Equal(first, game.Talk(who));
            Assert.Equal((who, who), (Game.Get<TextMeshProUGUI>("NameText").text, Game.Get<Image>("PortraitImage").sprite.name));
            // A second talk gives each of them a different line.
            Assert.Equal(second, game.Talk(who));
        }

        game.Do("bump Guard", "wait 0.5");
        // Bumping into the Guard opens a box that starts empty, and unlike the villagers' boxes,
        // time keeps running.
        Assert.Equal("", Game.Box.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("<b>Guard:</b></color>\n<size=100%>The road south is closed.", game.Written());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ChaseAndCourtneyJoinAtTheStatue()
    {
        var game = new Game(2);
        var manage = Game.Get<GameManage>("GameController");
        game.Do("enter Statue");
        Assert.Equal("<size=200%>So you're finally ready to go.\nWait for us!", game.Written());
        Assert.Equal("Chase", Game.Get<TextMeshProUGUI>("NameText").text);
        game.Do("press space", "wait 0.3");
        // Chase then walks up at 100.
        Assert.Equal(new Vector2(0f, 100f), Game.Get<Rigidbody2D>("Chase").velocity);
        Assert.Equal("Let's Go Find Hannah.", game.Written());
        // They end up 20 units either side of x 0, at y -40, with Courtney speaking next.
        Assert.Equal((-20, -40, 20, -40), ((int)Position("Chase").x, (int)System.Math.Round(Position("Chase").y), (int)Position("Courtney").x, (int)System.Math.Round(Position("Courtney").y)));
        Assert.Equal("Courtney", Game.Get<TextMeshProUGUI>("NameText").text);
        game.Do("press space");
        Assert.Equal("<color=#FFFFFF>Chase and Courtney joined your party!", game.Written());
        var jingle = Game.Get<AudioSource>("PartyPopup(Clone)");
        // The party jingle sets mute, which clears once the popup is dismissed.
        Assert.True(jingle.isPlaying && jingle.clip.name == "Party Jingle" && manage.mute);
        game.Do("press space", "wait 1");
        Assert.False(manage.mute);

        var party = Game.Get<PartyManager>("GameController").party;
        Assert.Equal(("Chase", "Courtney"), (party[1], party[2]));
        foreach (string name in new[] { "Chase", "Courtney" })
        {
            // Joined members become children of Brendan, with their sprite and colliders disabled,
            // and each carries a Member component.
            Assert.Equal("Brendan", Game.Get<Transform>(name).parent.name);
            Assert.False(Game.Get<SpriteRenderer>(name).enabled || Game.Get<CircleCollider2D>(name).enabled || Game.Get<BoxCollider2D>(name).enabled);
            Assert.NotNull(Game.Get<Member>(name));
        }
        Assert.False(manage.cutscene1);
        game.Do("wait 5");
        // cutscene1 turns on within five seconds of the join.
        Assert.True(manage.cutscene1);
        Assert.Empty(Engine.errors);
    }
}
