/*
 * Drives the battle system end to end through the scripted game: encounters while walking, the
 * enemy drawn for each area, the Movement, action, item and end phases, and the damage and
 * targeting rules. The static lookups find the live GameManage, BattleWindow and combatants by
 * object name on every read, so they follow a window that is replaced or a scene that is reloaded.
 * Begin opens a battle at phase 1, Blow stages a single attack and Fight clicks through whole
 * rounds up to a given phase. This lets the later tests set stats directly and then read the
 * resulting dialog text through Said.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    static GameManage Manage => Game.Get<GameManage>("GameController");
    static BattleWindow Window => Game.Get<BattleWindow>("BattleWindow(Clone)");
    /// <summary>
    /// Null slots in battleMembers are skipped; First throws if no member has that name.
    /// </summary>
    static Battle Figure(string name) => Window.battleMembers.First(m => m != null && m.name == name).GetComponent<Battle>();
    static Battle Enemy => Window.enemy.GetComponent<Battle>();
    /// <summary>
    /// The dialog's text sits on the first child of curDiag's first child.
    /// </summary>
    static string Said => Window.curDiag.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text;

    // A battle in the area, started as GameManage starts one, up to its Movement Phase.
    static BattleWindow Begin(Game game, string area = "Plains of Rhinoxis", bool join = false)
    {
        // Joining before Battle gives the three-member party that the later battleMembers asserts
        // expect.
        if (join) AreaTests.JoinChaseAndCourtney(game);
        Manage.area = area;
        Manage.Battle();
        Assert.EndsWith(" appeared!", game.Written());
        // Space dismisses the opening line, and the one-second wait lets the window reach the
        // phase checked below.
        game.Do("press space", "wait 1");
        Assert.Equal(1, Window.phase);
        return Window;
    }

    [Fact]
    public void WalkingInAnAreaWithEncountersStartsABattleButNotInKraxusHollowNorStandingStillNorWhileHeldOff()
    {
        var game = new Game(2);
        AreaTests.JoinChaseAndCourtney(game);
        // Twelve seconds of walking in the starting area must not set wind, the field that holds
        // the battle window.
        game.Do("hold left", "wait 12", "release left");
        Assert.Null(Manage.wind);
        // Under three seconds of walking in an area with encounters does not start a battle, and
        // twelve seconds standing still afterwards starts none either.
        game.Do("enter Plains of Rhinoxis", "hold right", "wait 2.9");
        Assert.Null(Manage.wind);
        game.Do("release right", "wait 12");
        Assert.Null(Manage.wind);
        // A roll begun in the last frame of a walk is called off: Brendan stands still when it comes.
        game.Do("hold right", "wait 0.02", "release right", "wait 1");
        Assert.Equal(0f, Manage.random);
        game.Do("hold right");
        // The loop stops in the first second that wind is set and gives up after 120 seconds.
        for (int i = 0; i < 120 && Manage.wind == null; i++) game.Do("wait 1");
        Assert.NotNull(Manage.wind);
        // The battle holds for as long as its window is open, past the five seconds a roll waits.
        for (int i = 0; i < 360; i++)
        {
            // Both flags are checked every frame, so a flag dropped for a single frame in between
            // fails the test.
            Assert.True(Manage.battle && Manage.mute);
            game.Frames(1);
        }
        game.Do("wait 0.1");
        // The area's music is silenced while the battle plays.
        Assert.False(Game.Get<AudioSource>("Plains of Rhinoxis").isPlaying);
    }

    [Fact]
    public void TheEnemyComesFromTheAreasMonstersAndTheOpeningShowsItAndTheParty()
    {
        var game = new Game(2);
        // Each area's names go into a set, so duplicates collapse, and the sorted compare ignores
        // draw order: each area must yield exactly the listed monsters within its twelve draws.
        var drawn = new Dictionary<string, HashSet<string>>();
        foreach (string area in new[] { "Plains of Rhinoxis", "Frostlass", "Tundras", "Tundras Tower" })
        {
            drawn[area] = new HashSet<string>();
            for (int i = 0; i < 12; i++)
            {
                Manage.area = area;
                Manage.Battle();
                // The short wait lets the window set itself up before its enemy is read.
                game.Do("wait 0.6");
                drawn[area].Add(Window.enemy.name);
                // Each draw is torn down by hand by destroying the window and clearing the dialog
                // and battle flags, rather than by playing the battle out.
                Object.Destroy(Window.gameObject);
                Manage.dialog = Manage.battle = false;
                game.Do("wait 0.1");
            }
        }
        Assert.Equal(new[] { "Frost Bat", "Slime", "Snow Wolf" }, drawn["Plains of Rhinoxis"].OrderBy(n => n));
        Assert.Equal(new[] { "Frost Bat", "Ice Troll", "Snow Wolf" }, drawn["Frostlass"].OrderBy(n => n));
        Assert.Equal(new[] { "Frost Giant", "Ice Troll", "Yeti" }, drawn["Tundras"].OrderBy(n => n));
        // Tundras Tower draws only Terrian, and further down that battle also has Flee disabled.
        Assert.Equal(new[] { "Terrian" }, drawn["Tundras Tower"]);

        AreaTests.JoinChaseAndCourtney(game);
        Manage.area = "Frostlass";
        Manage.Battle();
        string opening = game.Written();
        string enemy = Window.enemy.name;
        // Written returns the opening line exactly as shown: the enemy's name followed by "
        // appeared!".
        Assert.Equal(enemy + " appeared!", opening);
        string screen = game.Do("show");
        // The enemy's HP shows only its maximum, while each member shows current over maximum.
        Assert.Contains($"{enemy} HP Text: {Enemy.maxHealth} HP", screen);
        Assert.Contains("Brendan HP Text: 65/65 HP\nBrendan MP Text: 20/20 MP\nChase HP Text: 45/45 HP\nChase MP Text: 25/25 MP\nCourtney HP Text: 40/40 HP", screen);
        Assert.Contains("Phase: Movement Phase", screen);
        // battleMembers keeps the party order, and null slots are filtered out before comparing.
        Assert.Equal(new[] { "Brendan", "Chase", "Courtney" }, Window.battleMembers.Where(m => m != null).Select(m => m.name));
    }

    [Fact]
    public void AMemberMovesToAPlaceItMayReachAndTakesItsBonusesOrSkipsToTheActions()
    {
        var game = new Game(2);
        Begin(game);
        // The 0.7-second wait lets the move places open before their buttons are read.
        game.Do("click Move Brendan", "wait 0.7");
        var places = new[] { "Home", "Rearguard", "Upper Flank", "Lower Flank", "Upper Rear", "Lower Rear", "Behind" };
        // From Home, where Brendan stands, only Rearguard and the two Flanks are offered; Home
        // itself is not.
        Assert.Equal(new[] { false, true, true, true, false, false, false }, places.Select(p => Game.Get<Button>(p).interactable));
        game.Do("click Upper Flank");
        Assert.Equal("Brendan moved to Upper Flank!", game.Written());
        // Upper Flank is location 1 and gives atk 2 and acc 2, and the move ends the Movement
        // Phase, so the window is in phase 2.
        Assert.Equal((1, 2, 2, 2), (Figure("Brendan").location, Figure("Brendan").atk, Figure("Brendan").acc, Window.phase));

        game = new Game(2);
        Begin(game);
        game.Do("click Move Brendan", "wait 0.7", "click Skip", "wait 0.1");
        // Skip leaves Brendan at location 0 and opens his turn in phase 2 with the action menu.
        Assert.Equal((2, "Brendan", 0), (Window.phase, Window.turn, Figure("Brendan").location));
        Assert.NotNull(GameObject.Find("ActionMenu(Clone)"));
    }

    [Fact]
    public void WhereAMemberMayMoveFollowsWhereItStandsAndWhatIsTaken()
    {
        var game = new Game(2);
        Begin(game, join: true);
        game.Do("click Move Brendan", "wait 0.7");
        // All places are collected once, and Reachable reuses them for each starting location.
        var places = Object.FindObjectsOfType(typeof(BattleMoveLocation)).Cast<BattleMoveLocation>().ToList();
        int[] Reachable(int from)
        {
            // Reachable sets Brendan's location, clears every place's occupied flag and reruns
            // Init, then returns the sorted locations whose buttons Init left enabled.
            Figure("Brendan").location = from;
            foreach (BattleMoveLocation p in places) { p.occupied = false; p.Init(); }
            return places.Where(p => p.GetComponent<Button>().interactable).Select(p => p.location).OrderBy(l => l).ToArray();
        }
        // The places form a graph. For example, 0 reaches -1, 1 and 2, location 1 reaches 0 and
        // 11, and 20 reaches back to 11 and 12.
        Assert.Equal(new[] { -1, 1, 2 }, Reachable(0));
        Assert.Equal(new[] { 0 }, Reachable(-1));
        Assert.Equal(new[] { 0, 11 }, Reachable(1));
        Assert.Equal(new[] { 0, 12 }, Reachable(2));
        Assert.Equal(new[] { 1, 20 }, Reachable(11));
        Assert.Equal(new[] { 2, 20 }, Reachable(12));
        Assert.Equal(new[] { 11, 12 }, Reachable(20));
        // Reachable clears every occupied flag first, yet 11 drops out from 1 once Chase stands on
        // it, so Init must take occupancy from the figures' locations.
        Figure("Chase").location = 11;
        Assert.Equal(new[] { 0 }, Reachable(1));
    }

    [Fact]
    public void EachMemberActsInTurnAttackingDefendingOrFleeing()
    {
        var game = new Game(2);
        Begin(game, join: true);
        // With the enemy's accBase at 20 the flee below fails; with 2 in the second run it
        // succeeds.
        Enemy.accBase = 20;
        game.Do("click Move Brendan", "wait 0.7", "click Skip", "wait 0.1");
        // The action menu shows the acting member's name and a portrait sprite of the same name.
        Assert.Equal(("Brendan", "Brendan"), (Game.Get<TextMeshProUGUI>("NameText").text, Game.Get<Image>("PortraitImage").sprite.name));
        game.Do("click Attack");
        Assert.Equal($"Brendan prepares to attack {Window.enemy.name}!", game.Written());
        // Once Brendan's line is closed, the turn passes to the next member in party order, Chase.
        game.Do("press space", "wait 1");
        Assert.Equal(("Chase", "Chase"), (Game.Get<TextMeshProUGUI>("NameText").text, Game.Get<Image>("PortraitImage").sprite.name));
        game.Do("click Defend");
        Assert.Equal($"Chase prepares to defend {Window.enemy.name}'s attack (+4 Defence)!", game.Written());
        // def holds the +4 Defend bonus that the dialog states.
        Assert.Equal(4, Figure("Chase").def);
        // Courtney's failed flee is the last choice of the round, and the window then moves on to
        // phase 3.
        game.Do("press space", "wait 1", "click Flee");
        Assert.Equal($"The party was unable to flee {Window.enemy.name}!", game.Written());
        Assert.Equal(3, Window.phase);

        game = new Game(2);
        Begin(game);
        Enemy.accBase = 2;
        game.Do("click Move Brendan", "wait 0.7", "click Skip", "wait 0.1", "click Flee");
        Assert.Equal($"The party fled {Window.enemy.name}!", game.Written());
        // The flee flag is set on the window, and after the closing line the window goes, leaving
        // wind null.
        Assert.True(Window.flee);
        game.Do("press space", "wait 1.5");
        Assert.True(Manage.wind == null);

        game = new Game(2);
        Begin(game, "Tundras Tower");
        game.Do("click Move Brendan", "wait 0.7", "click Skip", "wait 0.1");
        // Flee is disabled in Tundras Tower, whose only enemy is Terrian.
        Assert.False(Game.Get<Button>("Flee").interactable);
    }

    // One blow of the round, as BattleWindow.Attack deals it.
    static string Blow(Battle attacker)
    {
        // Health is refilled to 500 before each blow, so no blow kills the enemy and every result
        // starts from the same total.
        Enemy.health = Enemy.maxHealth = 500;
        (attacker.nextAction, attacker.alive) = ("Attack", true);
        // The order holds just the attacker and the enemy, and count 0 makes the attacker the one
        // acting.
        Window.order = new List<GameObject> { attacker.gameObject, Window.enemy };
        Window.count = 0;
        Window.Attack();
        return Said;
    }

    [Fact]
    public void ABlowDealsTheAttackLessHalfTheDefenceTripledOnACriticalDoubledWhenTwiceAsFastAndNothingOnAMiss()
    {
        var game = new Game(2);
        Begin(game);
        string enemy = Window.enemy.name;
        (Enemy.defBase, Enemy.def, Enemy.avoBase, Enemy.spdBase) = (10, 0, 0, 10);
        Battle brendan = Figure("Brendan");
        (brendan.atkBase, brendan.atk, brendan.dexBase, brendan.accBase, brendan.spdBase) = (20, 0, 0, 0, 10);
        // Worked example: attack 20 less half the enemy's defence of 10 gives 15, which takes
        // health from 500 to 485.
        Assert.Equal($"Brendan attacks {enemy} for 15 damage!", Blow(brendan));
        Assert.Equal(485, Enemy.health);
        brendan.dexBase = 100;
        // With dexBase 100 the blow is critical, and 15 tripled is 45.
        Assert.Equal($"Brendan lands a critical hit on {enemy} for 45 damage!!!", Blow(brendan));
        (brendan.dexBase, brendan.spdBase) = (0, 21);
        // Speed 21 against the enemy's 10 is more than double, so two blows land, for 2 × 15 = 30.
        Assert.Equal($"Brendan attacks {enemy} twice for 30 damage!", Blow(brendan));
        (brendan.spdBase, brendan.accBase) = (10, 100);
        Assert.Equal($"Brendan attacks {enemy}...\nbut the attack missed!", Blow(brendan));
        // The missed blow leaves health at the 500 that Blow set.
        Assert.Equal(500, Enemy.health);
        (brendan.accBase, brendan.atkBase) = (0, 3);
        // Attack 3 less half of 10 gives -2, which is reported as 0 damage.
        Assert.Equal($"Brendan attacks {enemy} for 0 damage!", Blow(brendan));
    }

    [Fact]
    public void TheRoundGoesBySpeedAndTheEnemyHitsTheMemberItsWeightsPick()
    {
        var game = new Game(2);
        Begin(game, join: true);
        (Enemy.spdBase, Enemy.spd) = (14, 0);
        Window.Battle();
        Assert.Equal(new[] { "Chase", Window.enemy.name, "Courtney", "Brendan" }, Window.order.Select(o => o.name));

        // Weights: 100 each, less 50 where half the avoid beats the enemy's accuracy, 25 more when hurt and
        // when acting after the enemy, and 100, 75, 50 or 25 by the place of its health, defence and avoid
        // among all in the battle, lowest first.
        foreach (Battle b in Window.order.Select(o => o.GetComponent<Battle>()).Where(b => !b.enemy))
        {
            (b.health, b.maxHealth, b.defBase, b.def, b.avoBase, b.avo, b.atkBase, b.atk) = (30, 30, 10, 0, 10, 0, 5, 0);
        }
        (Enemy.accBase, Enemy.acc, Enemy.atkBase, Enemy.atk, Enemy.health) = (4, 0, 20, 0, 100);
        (Enemy.defBase, Enemy.def, Enemy.avoBase, Enemy.avo) = (4, 0, 2, 0);
        // Courtney's avoid of 4 halves to 2, which does not beat the enemy's accuracy of 4, so she
        // loses no 50; Brendan at 20 of 30 health counts as hurt.
        Figure("Courtney").avoBase = 4;
        Figure("Brendan").health = 20;
        var tree = Window.enemy.GetComponent<AIDecisionTree>();
        tree.PickTarget();
        // Weights follow the order, with 0 for the enemy at index 1. Worked for Courtney: 100
        // base, plus 25 for acting after the enemy, 75 for health (tied with Chase at 30, above
        // Brendan's 20), 75 for defence (members tie at 10, above the enemy's 4) and 75 for avoid
        // (4, above the enemy's 2), for 350.
        Assert.Equal(new[] { 100 - 50 + 75 + 75 + 50, 0, 100 + 25 + 75 + 75 + 75, 100 - 50 + 25 + 25 + 100 + 75 + 50 }, tree.weight);
        // The picked target's weight, read through weightSort at tree.target, equals the weight at
        // Window.target; since the member weights differ, both indices name the same member.
        Assert.Equal(tree.weightSort[tree.target], tree.weight[Window.target]);

        // Damage counters are snapshotted by name so that the enemy's blow can be measured as a
        // difference.
        var damage = Window.members.Where(m => m != null).ToDictionary(m => m.name, m => m.GetComponent<MemberStats>().damage);
        // count 1 is the enemy's slot in the order, so Attack plays the enemy's turn against the
        // picked target.
        Window.count = 1;
        Window.Attack();
        // The pattern accepts a plain, critical or double blow, and captures the target's name and
        // the damage dealt.
        var hit = System.Text.RegularExpressions.Regex.Match(Said, $"^{Window.enemy.name} (?:attacks|lands a critical hit on) (\\w+)(?: twice)? for (\\d+) damage");
        Assert.True(hit.Success, Said);
        // The struck member's damage counter must grow by exactly the damage shown.
        Assert.Equal(damage[hit.Groups[1].Value] + int.Parse(hit.Groups[2].Value), Game.Get<MemberStats>(hit.Groups[1].Value).damage);

        // As fast as another, each still acts once, the party first.
        Window.order.Clear();
        // Both lists are emptied so that the order checked next comes only from the second Battle
        // call.
        Window.speed.Clear();
        // The enemy's spd was zeroed above, so its base alone now equals Courtney's total of base
        // plus bonus, giving a tie.
        Enemy.spdBase = Figure("Courtney").spdBase + Figure("Courtney").spd;
        Window.Battle();
        Assert.Equal(new[] { "Chase", "Courtney", Window.enemy.name, "Brendan" }, Window.order.Select(o => o.name));
    }

    // Plays the battle as a player would, attacking with each member, until the window reaches the phase
    // or goes; returns what the dialog boxes said.
    public static List<string> Fight(Game game, int until)
    {
        var said = new List<string>();
        var read = new HashSet<ScrollText>();
        // The loop runs at most 600 steps of 0.1 seconds, and ends early once the window is gone
        // or has reached until.
        for (int i = 0; i < 600 && Manage.wind != null && Manage.wind.GetComponent<BattleWindow>().phase != until; i++)
        {
            // Each step answers whichever menu is open: Attack on the action menu, Done on the
            // item menu, and Skip on the move menu for the first member still alive.
            if (GameObject.Find("ActionMenu(Clone)") != null) game.Do("click Attack");
            else if (GameObject.Find("ItemMenu(Clone)") != null) game.Do("click Done", "wait 2.1");
            else if (GameObject.Find("MoveMenu(Clone)") != null)
            {
                string mover = Window.members.First(m => m != null && m.GetComponent<MemberStats>().alive).name;
                game.Do("click Move " + mover, "wait 0.7", "click Skip");
            }
            ScrollText box = Game.Box;
            // A box is recorded only once it has finished writing and holds text, and read keeps
            // the same box from being recorded twice while it stays on screen.
            if (box != null && !read.Contains(box) && !box.IsWriting && box.GetComponent<TextMeshProUGUI>().text != "")
            {
                read.Add(box);
                said.Add(box.GetComponent<TextMeshProUGUI>().text);
                game.Do("press space");
            }
            game.Do("wait 0.1");
        }
        return said;
    }

    [Fact]
    public void InTheItemPhaseAPotionHealsAndARevivesBringsBackAMemberWhoIsDown()
    {
        var game = new Game(2);
        // Chest 1 adds a Potion before the battle, and Written drains its line so that the next
        // read comes from the battle.
        game.Do("enter Chest 1", "press space");
        game.Written();
        game.Do("press space", "wait 1");
        Begin(game, join: true);
        (Enemy.atkBase, Enemy.health) = (0, 999);
        // Brendan starts 30 down, at 35 of 65, and Chase's 999 damage puts him down.
        Game.Get<MemberStats>("Brendan").damage = 30;
        Game.Get<MemberStats>("Chase").damage = 999;
        Fight(game, 4);
        string screen = game.Do("wait 0.2", "show");
        Assert.Contains("Phase: Item Phase", screen);
        Assert.Contains("Item Count 1: <b>x3</b>", screen);
        // Slot 3 has no sprite, so its name reads as null.
        Assert.Equal(new[] { "Potion", "Revive", null }, Enumerable.Range(1, 3).Select(i => Game.Get<Image>("Item Slot " + i).sprite?.name));

        game.Do("hover Item Slot 1", "click Item Slot 1", "click Info");
        Assert.Equal("<b>Potion</b>\nHeals 20 HP.\nNo. of Uses: 1/1", Game.Get<Text>("Info Text").text);
        game.Do("click Info Close", "click Use", "click Brendan", "wait 0.1");
        // The Potion heals 20: damage falls from 30 to 10, and the Potion count drops from 3 to 2.
        Assert.Equal((10, 2), (Game.Get<MemberStats>("Brendan").damage, Game.Get<InventoryManager>("GameController").itemList["Potion"]));
        Assert.Contains(Engine.All, g => g.name == "Potion" && g.GetComponent<AudioSource>().isPlaying && g.GetComponent<AudioSource>().clip.name == "Heal");
        Assert.Contains("Item Count 1: <b>x2</b>", game.Do("show"));

        Assert.False(Game.Get<MemberStats>("Chase").alive);
        game.Do("hover Item Slot 2", "click Item Slot 2", "click Use", "click Chase", "wait 0.1");
        Assert.True(Game.Get<MemberStats>("Chase").alive);
        // Revive brings Chase back with 10 health and, being the only one, leaves slot 2 empty.
        Assert.Equal(10, Game.Get<MemberStats>("Chase").healthCurrent);
        Assert.Contains(Engine.All, g => g.name == "Revive" && g.GetComponent<AudioSource>().clip?.name == "Revive" && g.GetComponent<AudioSource>().isPlaying);
        Assert.Null(Game.Get<Image>("Item Slot 2").sprite);

        game.Do("click Done", "wait 2.1");
        // Done ends the Item Phase, and the next round opens at the Movement Phase.
        Assert.Contains("Phase: Movement Phase", game.Do("show"));

        // Five Potions and five Revives, as many as there are kinds of item: each slot shows its own count.
        game = new Game(2);
        Game.Give("Potion", "Inventory", 3);
        Game.Give("Revive", "Inventory", 4);
        Begin(game);
        (Enemy.atkBase, Enemy.health) = (0, 999);
        Fight(game, 4);
        screen = game.Do("wait 0.2", "show");
        Assert.Contains("Item Count 1: <b>x5</b>", screen);
        Assert.Contains("Item Count 2: <b>x5</b>", screen);
    }

    [Fact]
    public void TheLastBlowWinsTheBattleWithItsGoldAndTheWorldComesBack()
    {
        var game = new Game(2);
        // Entering the area first starts its music, which must be playing again once the battle is
        // over.
        game.Do("enter Plains of Rhinoxis", "wait 3");
        Begin(game);
        string enemy = Window.enemy.name;
        int maxGold = Enemy.maxGold;
        (Enemy.health, Enemy.atkBase, Enemy.defBase, Enemy.avoBase) = (1, 0, 0, -100);
        List<string> said = Fight(game, 5);
        // The last line read is the finishing blow, while the victory text is still on screen and
        // is read through Said.
        Assert.Matches($"^Brendan finishes {enemy} off with \\d+ damage!!!$", said.Last());
        string won = Said;
        int gold = int.Parse(System.Text.RegularExpressions.Regex.Match(won, $"^{enemy} is defeated!!! Obtained (\\d+) gold!$").Groups[1].Value);
        // Gold falls between a tenth of maxGold and maxGold - 1 (for maxGold 50, that is 5 to 49),
        // and Manage.gold, which starts at 0, ends up equal to it.
        Assert.InRange(gold, maxGold / 10, maxGold - 1);
        Assert.Equal(gold, Manage.gold);
        Assert.Contains("Phase: Battle Won!", game.Do("show"));
        Assert.Equal("Victory", Window.battleMusic.clip.name);
        game.Do("press space", "wait 0.6");
        // Space sets the window's End animation flag, and half a second later the window is gone.
        Assert.True(Window.GetComponent<Animator>().GetBool("End"));
        game.Do("wait 0.5");
        Assert.True(Manage.wind == null);
        Assert.False(Manage.battle || Manage.mute);
        Assert.True(Game.Get<AudioSource>("Plains of Rhinoxis").isPlaying);
        // preventBattle holds encounters off after the battle and clears within five seconds.
        Assert.True(Manage.preventBattle);
        game.Do("wait 5");
        Assert.False(Manage.preventBattle);
    }

    /// <summary>
    /// Plays a battle to defeat and returns the game with the game-over screen up.
    /// </summary>
    static Game Lose()
    {
        var game = new Game(2);
        Begin(game);
        (Enemy.health, Enemy.atkBase, Enemy.accBase, Enemy.dexBase) = (999, 200, 0, 0);
        Fight(game, 0);
        return game;
    }

    [Fact]
    public void WhenEveryMemberIsDownTheBattleIsLostAndRetryLoadsTheWorldAnew()
    {
        var game = Lose();
        Assert.Contains("Phase: Battle Lost...", game.Do("show"));
        // On defeat the battle music stops and the game-over screen appears.
        Assert.False(Window.battleMusic.isPlaying);
        Assert.NotNull(GameObject.Find("GameOver(Clone)"));
        Assert.True(Window.battleMembers[0].GetComponent<Animator>().GetBool("down"));
        GameManage before = Manage;
        game.Do("click Retry", "wait 1.1");
        Assert.Equal(2, Engine.scene);
        // Retry reloads scene 2, so the GameManage held from before is destroyed and compares
        // equal to null, while the new one starts with no battle and Brendan unhurt.
        Assert.True(before == null);
        Assert.Equal((false, 0), (Manage.battle, Game.Get<MemberStats>("Brendan").damage));

        game = Lose();
        game.Do("click Quit");
        Assert.True(Engine.quit);
    }
}
