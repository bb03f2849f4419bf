/*
 * Builds the battle's objects as inactive prefabs and wires them together. Build is the entry
 * point: World.Build calls it and stores the returned window as GameManage.battleWindow. Build
 * makes the shared dialog, six monsters and the boss through Monster, and one figure per party
 * name. It then makes the window with its phase bar, member rows and turn plates, and hands all of
 * these, with the move, action and item menus and the game-over screen, to the BattleWindow
 * component. Only the item info panel goes on the live canvas, where UIManager reaches it through
 * ui.info.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Scenes;

// What a battle needs, as the prefabs the scripts instantiate: the window, the monsters and the boss,
// the party's figures, the move, action and item menus, the battle dialog and the game-over screen.
public static class Battles
{
    /// <summary>
    /// Order matters: a name's index sets its figure's position and its Home and Rearguard spots.
    /// The same names label the member rows, the move buttons and the portraits.
    /// </summary>
    static readonly string[] Party = { "Brendan", "Chase", "Courtney", "Matilda" };

    /// <summary>
    /// The arguments after the name go health, atk, def, spd, avo, acc, dex, gold. For example,
    /// Snow Wolf's (40, 14, 6, 15, 8, 8, 6, 35) gives 40 HP and 35 gold.
    /// </summary>
    static GameObject Monster(GameObject prefabs, string name, int health, int atk, int def, int spd, int avo, int acc, int dex, int gold)
    {
        GameObject g = Make(name, null, prefabs, typeof(Animator), typeof(AudioSource), typeof(Battle), typeof(AIDecisionTree));
        // The HP bar is a child named after the monster, for example "Slime HP" holding the text
        // "Slime HP Text".
        Bar(name + " HP", g, name + " HP Text");
        // Health fills both maxHealth and health, so each monster starts at full health, and every
        // monster stands at (-60, 10).
        g.Set<Battle>(b =>
        {
            (b.enemy, b.alive, b.maxHealth, b.health, b.maxGold, b.position) = (true, true, health, health, gold, new Vector3(-60f, 10f, 0f));
            (b.atkBase, b.defBase, b.spdBase, b.avoBase, b.accBase, b.dexBase) = (atk, def, spd, avo, acc, dex);
            (b.hit, b.crit) = (Clip("Hit"), Clip("Critical"));
        });
        return g;
    }

    public static GameObject Build(GameObject prefabs, GameObject canvas, UIManager ui)
    {
        GameObject diag = DialogBox("BattleDialog", prefabs);

        GameObject[] monsters =
        {
            Monster(prefabs, "Slime", 30, 10, 4, 5, 2, 5, 3, 20),
            Monster(prefabs, "Snow Wolf", 40, 14, 6, 15, 8, 8, 6, 35),
            Monster(prefabs, "Frost Bat", 35, 12, 4, 17, 12, 6, 5, 30),
            Monster(prefabs, "Ice Troll", 70, 18, 12, 7, 2, 6, 4, 60),
            Monster(prefabs, "Yeti", 80, 20, 10, 9, 4, 8, 6, 70),
            Monster(prefabs, "Frost Giant", 100, 24, 14, 8, 2, 8, 5, 90),
        };
        // The boss goes through the same builder but stays out of the monsters array; the window
        // gets it separately as w.boss.
        GameObject boss = Monster(prefabs, "Terrian", 150, 22, 12, 14, 10, 10, 8, 500);

        // Positions step 15 right and 25 down per member: Brendan (60, 40), Chase (75, 15),
        // Courtney (90, -10), Matilda (105, -35). These match the Home spot in MoveMenu. Figures
        // get no AIDecisionTree and leave enemy unset.
        GameObject[] figures = Party.Select((name, i) =>
        {
            GameObject g = Make(name, null, prefabs, typeof(Animator), typeof(AudioSource), typeof(Battle));
            Make(name + " Bonus", null, g, typeof(TextMeshProUGUI));
            g.Set<Battle>(b => (b.position, b.hit, b.crit) = (new Vector3(60f + 15f * i, 40f - 25f * i, 0f), Clip("Hit"), Clip("Critical")));
            return g;
        }).ToArray();

        // The window is tagged "Battle" and made under prefabs, like everything here except the
        // item info panel.
        GameObject window = Make("BattleWindow", "Battle", prefabs, typeof(RectTransform), typeof(Animator), typeof(AudioSource), typeof(BattleWindow));
        // PhaseBar is made first, so it is the window's child 0; the next line relies on this to
        // give its AudioSource the "Enemy Down" clip.
        Make("Phase", null, Make("PhaseBar", null, window, typeof(Image), typeof(AudioSource)), typeof(Text));
        window.transform.GetChild(0).GetComponent<AudioSource>().clip = Clip("Enemy Down");
        // One hidden row per member. Clicking a row calls UIManager.SetUseOn, and the row holds
        // its HP and MP bars under "<name> Bars".
        GameObject[] rows = Party.Select(name =>
        {
            GameObject row = Make(name, null, window, typeof(Image), typeof(Button));
            row.Set<Button>(b => b.onClick.AddPersistentListener(ui, "SetUseOn"));
            GameObject bars = Make(name + " Bars", null, row);
            Bar(name + " HP", bars, name + " HP Text");
            Bar(name + " MP", bars, name + " MP Text");
            row.SetActive(false);
            return row;
        }).ToArray();
        Make("Turn Name", "Name", Make("Turn", null, window, typeof(Image), typeof(Animator)), typeof(TextMeshProUGUI));
        Make("Turn Portrait", "Portrait", Make("Turn Frame", null, window, typeof(Image), typeof(Animator)), typeof(Image));
        // The opening dialog box starts hidden and is handed over as curDiag, while the shared
        // BattleDialog becomes w.diag.
        GameObject opening = DialogBox("Opening", window);
        opening.SetActive(false);

        window.Set<BattleWindow>(w =>
        {
            w.battleMusic = window.GetComponent<AudioSource>();
            (w.music, w.bossMusic, w.victory) = (new[] { Clip("Battle Theme 1"), Clip("Battle Theme 2") }, Clip("Boss Theme"), Clip("Victory"));
            (w.movePrefab, w.menuPrefab, w.itemPrefab) = (MoveMenu(prefabs), ActionMenu(prefabs), ItemMenu(prefabs));
            (w.diag, w.curDiag, w.gameOver) = (diag, opening, GameOverScreen(prefabs));
            (w.members, w.battleParty, w.battleMembers, w.membersUI) = (new GameObject[4], figures, new GameObject[4], rows);
            (w.monster, w.boss, w.ports) = (monsters, boss, Party.Select(Art).ToArray());
        });
        // The info panel is built on the live canvas rather than under prefabs, and stores itself
        // in ui.info.
        ItemInfo(canvas, ui);
        return window;
    }

    // The move window: a button a member, the places to move to with their bonuses, Cancel and Skip.
    static GameObject MoveMenu(GameObject prefabs)
    {
        GameObject move = Make("MoveMenu", null, prefabs, typeof(RectTransform));
        GameObject buttons = Make("Members", null, move);
        GameObject places = Make("Places", null, move);
        // Each spot holds a location code, bonuses to atk, def, avo, acc and dex, and its
        // positions. Home and Rearguard have one position per member, with Rearguard being Home
        // moved 30 right (Brendan at (90, 40)). The other spots have a single position. Behind,
        // for example, gives atk +6, dex +6 and def -4.
        var spots = new (string name, int location, int atk, int def, int avo, int acc, int dex, Vector3[] at)[]
        {
            ("Home", 0, 0, 0, 0, 0, 0, Party.Select((_, i) => new Vector3(60f + 15f * i, 40f - 25f * i, 0f)).ToArray()),
            ("Rearguard", -1, 0, 5, 2, 0, 0, Party.Select((_, i) => new Vector3(90f + 15f * i, 40f - 25f * i, 0f)).ToArray()),
            ("Upper Flank", 1, 2, 0, 0, 2, 0, new[] { new Vector3(0f, 60f, 0f) }),
            ("Lower Flank", 2, 2, 0, 2, 0, 0, new[] { new Vector3(0f, -40f, 0f) }),
            ("Upper Rear", 11, 4, 0, 0, 0, 4, new[] { new Vector3(-90f, 60f, 0f) }),
            ("Lower Rear", 12, 4, 0, 0, 0, 4, new[] { new Vector3(-90f, -40f, 0f) }),
            ("Behind", 20, 6, -4, 0, 0, 6, new[] { new Vector3(-120f, 10f, 0f) }),
        };
        BattleMoveLocation[] locations = spots.Select(s =>
        {
            GameObject place = Make(s.name, null, places, typeof(Image), typeof(Button), typeof(BattleMoveLocation));
            Make(s.name + " Label", null, place, typeof(Text)).Set<Text>(t => t.text = s.name);
            Make(s.name + " Bonus", null, place, typeof(TextMeshProUGUI));
            var l = place.GetComponent<BattleMoveLocation>();
            (l.location, l.atk, l.def, l.avo, l.acc, l.dex, l.position) = (s.location, s.atk, s.def, s.avo, s.acc, s.dex, s.at);
            // Clicking a place calls OnMouseDown on its BattleMoveLocation.
            place.Set<Button>(b => b.onClick.AddPersistentListener(l, "OnMouseDown"));
            return l;
        }).ToArray();
        // The places stay hidden until a member's button shows them.
        places.SetActive(false);
        GameObject cancel = Make("Cancel", null, move, typeof(Image), typeof(Button));
        GameObject skip = Make("Skip", null, move, typeof(Image), typeof(Button));
        // Cancel's click hides the places, the Cancel button and the Skip button, in that order.
        cancel.Set<Button>(b => { foreach (GameObject g in new[] { places, cancel, skip }) b.onClick.AddPersistentListener(g, "SetActive", false); });
        foreach (string name in Party)
        {
            GameObject b = Make("Move " + name, null, buttons, typeof(Image), typeof(Button), typeof(BattleMoveMember));
            // The icon and label start hidden, like the button itself, which starts
            // non-interactable.
            Make(name + " Icon", null, b, typeof(Image)).Set<Image>(i => i.sprite = Art(name)).gameObject.SetActive(false);
            Make(name + " Label", null, b, typeof(Text)).Set<Text>(t => t.text = name).gameObject.SetActive(false);
            var member = b.GetComponent<BattleMoveMember>();
            (member.MoveWindow, member.Cancel, member.skip) = (places, cancel, skip);
            // A member's click calls its own OnMouseDown first, then Init on each of the seven
            // locations.
            b.Set<Button>(x =>
            {
                x.interactable = false;
                x.onClick.AddPersistentListener(member, "OnMouseDown");
                foreach (BattleMoveLocation l in locations) x.onClick.AddPersistentListener(l, "Init");
            });
        }
        // Skip is bound to child 0 of Members, which is "Move Brendan", the first button the loop
        // made.
        skip.Set<Button>(b => b.onClick.AddPersistentListener(buttons.transform.GetChild(0).GetComponent<BattleMoveMember>(), "Skip"));
        cancel.SetActive(false);
        skip.SetActive(false);
        return move;
    }

    static GameObject ActionMenu(GameObject prefabs)
    {
        GameObject menu = Make("ActionMenu", null, prefabs, typeof(RectTransform), typeof(Canvas), typeof(BattleMenu));
        GameObject actions = Make("Actions", null, menu);
        // Each button calls the BattleMenu method that shares its label: Attack, Defend, Swap,
        // Flee.
        foreach (string action in new[] { "Attack", "Defend", "Swap", "Flee" }) Button(action, actions, menu.GetComponent<BattleMenu>(), action);
        return menu;
    }

    // The item menu: the slots InventoryManager fills, Use, Info, Party, Back and Done.
    static GameObject ItemMenu(GameObject prefabs)
    {
        GameObject menu = Make("ItemMenu", null, prefabs, typeof(RectTransform), typeof(BattleItemMenu));
        var items = menu.GetComponent<BattleItemMenu>();
        GameObject slots = Make("Item Slots", null, menu);
        // Eight slots, numbered 1 to 8, each tagged "Item Slot". A click calls
        // BattleItemMenu.OnMouseDown. The pointer entering calls GetItemHover.Hover through an
        // EventTrigger. Each slot also holds its own count text.
        for (int i = 1; i <= 8; i++)
        {
            GameObject slot = Button("Item Slot " + i, slots, items, "OnMouseDown");
            slot.tag = "Item Slot";
            slot.AddComponent<GetItemHover>();
            slot.AddComponent<EventTrigger>().onPointerEnter.AddPersistentListener(slot.GetComponent<GetItemHover>(), "Hover");
            Make("Item Count " + i, null, slot, typeof(Text));
        }
        GameObject actions = Make("Item Actions", null, menu);
        Button("Use", actions, items, "Use");
        Button("Info", actions, items, "Info");
        Button("Party", actions, items, "Party");
        // Back maps to ClearUse and Done to Reset. Done sits on the menu itself, outside Item
        // Actions.
        Button("Back", actions, items, "ClearUse");
        Button("Done", menu, items, "Reset");
        return menu;
    }

    // The chosen item's info panel that UIManager.Info opens.
    static void ItemInfo(GameObject canvas, UIManager ui)
    {
        GameObject info = Make("ItemInfo", null, canvas, typeof(Image), typeof(ItemStatsMenu));
        GameObject lines = Make("Info Lines", null, info);
        foreach (string name in new[] { "Info Text", "Info Left", "Info Right" }) Make(name, null, lines, typeof(Text));
        // The close button calls SetActive(false) on the panel itself, and the panel starts
        // hidden.
        Button("Info Close", info, info, "SetActive", false);
        info.SetActive(false);
        ui.info = info;
    }

    static GameObject GameOverScreen(GameObject prefabs)
    {
        GameObject over = Make("GameOver", null, prefabs, typeof(RectTransform), typeof(Animator), typeof(GameOver));
        Make("Game Over Text", null, over, typeof(Text)).Set<Text>(t => t.text = "Game Over");
        // Host calls GameOver's Load one second into the "retry" animation, so the Retry button
        // only starts what Load finishes.
        Button("Retry", over, over.GetComponent<GameOver>(), "Retry");
        Button("Quit", over, over.GetComponent<GameOver>(), "Quit");
        return over;
    }
}
