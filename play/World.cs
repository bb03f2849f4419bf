/*
 * Builds the overworld scene, registered as scene 2. It sets up the canvas with the pause
 * UIManager and menu, and the GameController with GameManage, PartyManager and InventoryManager.
 * It adds Brendan as the player and the camera's post-processing, then the areas, people, story,
 * items and battle objects. Build's order matters. Story.Build looks up the Chase and Courtney
 * that People made. PauseMenu runs last because it looks up all four party members by name.
 * Battles.Build receives the pause UIManager for its item info panel. Talker and Stats are shared
 * with Story.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static Scenes;

// Scene 2: the overworld.
public static class World
{
    public static void Build()
    {
        GameObject prefabs = Prefabs();
        GameObject canvas = Make("Canvas");

        // This UIManager is tagged "Pause", which is how Status finds it later.
        GameObject pause = Make("UIManager", "Pause", canvas, typeof(UIManager));
        GameObject menu = Make("PauseMenu", null, canvas, typeof(Image));
        // The menu starts hidden, and both UIManager and GameManage hold it.
        menu.SetActive(false);
        pause.Set<UIManager>(u => u.menu = menu);
        Frames(canvas);

        GameObject controller = Make("GameController", "GameController", null, typeof(GameManage), typeof(PartyManager), typeof(InventoryManager));
        controller.Set<GameManage>(g =>
        {
            g.UIman = pause.GetComponent<UIManager>();
            g.menu = menu;
        });
        // The party list starts with no members.
        controller.Set<PartyManager>(p => p.members = new GameObject[0]);

        // Tagged "Player", which is how Host's Touch finds the collider to report.
        GameObject player = Make("Brendan", "Player", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CircleCollider2D),
            typeof(SpriteRenderer), typeof(Animator), typeof(MemberStats), typeof(Member), typeof(Movement));
        player.Set<SpriteRenderer>(s => s.sprite = Art("Brendan"));
        player.Set<Movement>(m => m.port = Art("Brendan"));
        // Stats in order: health 60, mana 20, atk 14, def 10, spd 12, avo 8, acc 10, dex 6, mag 4,
        // res 6.
        player.Set<MemberStats>(s => Stats(s, 60, 20, 14, 10, 12, 8, 10, 6, 4, 6));

        var volume = Make("MainCamera", "MainCamera", null, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
        // Depth of field, chromatic aberration, vignette and bloom are added to the volume's
        // profile.
        volume.profile.AddSettings<DepthOfField>();
        volume.profile.AddSettings<ChromaticAberration>();
        volume.profile.AddSettings<Vignette>();
        volume.profile.AddSettings<Bloom>();
        Make("Blizzard", "Blizzard", null, typeof(ParticleSystem));
        GameObject inventory = Make("Inventory", "Inventory");

        GameObject dialog = DialogBox("DialogBox", prefabs);
        // "None" is one empty object under prefabs, shared by the player's Member and every
        // Talker's NPC.
        GameObject none = Make("None", null, prefabs);
        player.Set<Member>(m => m.none = none);
        Areas(prefabs);
        People(prefabs, dialog, none, player);
        Story.Build(prefabs, controller, player, dialog, none);
        Items.Build(prefabs, controller, player, inventory, canvas, dialog);
        // The battle window is built after Story and Items and stored on GameManage.
        controller.Set<GameManage>(g => g.battleWindow = Battles.Build(prefabs, canvas, pause.GetComponent<UIManager>()));
        // Last, because it looks up all four party members by name, including Matilda, whom Story
        // made.
        PauseMenu(menu, player);
    }

    // The pause menu: the party's status and icons, a member's stats, and the settings.
    static void PauseMenu(GameObject menu, GameObject player)
    {
        Make("MenuBorder", "Border", menu, typeof(Image));
        // FirstOrDefault leaves a null slot for any name not found.
        GameObject[] members = new[] { "Brendan", "Chase", "Courtney", "Matilda" }.Select(n => Engine.All.FirstOrDefault(g => g.name == n)).ToArray();
        GameObject status = Make("Status", null, menu, typeof(RectTransform), typeof(Status));
        status.Set<Status>(s => { s.members = members; s.UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>(); });
        // Four hidden rows, each with bars named like "HP 1" with "HP Text 1" and "MP 1" with "MP
        // Text 1".
        for (int i = 1; i <= 4; i++)
        {
            GameObject row = Make("Row " + i, null, status);
            foreach (string bar in new[] { "HP", "MP" }) Bar(bar + " " + i, row, bar + " Text " + i);
            row.SetActive(false);
        }
        Make("Gold Text", null, Make("Gold", null, status, typeof(Image)), typeof(Text));

        foreach (GameObject member in members)
        {
            // One icon per member, tagged "Member" and named after it, so it shares its name with
            // the figure. A null slot falls back to the name "Matilda".
            GameObject icon = Make(member == null ? "Matilda" : member.name, "Member", menu, typeof(Member));
            Make("Icon", null, icon, typeof(Image)).Set<Image>(i => i.sprite = Art(icon.name)).gameObject.SetActive(false);
        }

        GameObject stats = Make("StatsPanel", null, menu, typeof(StatsMenu));
        GameObject lines = Make("Lines", null, stats, typeof(Image));
        Make("Left Stats", null, lines, typeof(Text));
        Make("Right Stats", null, lines, typeof(Text));
        // StatsPanel closes itself with this button, starts hidden, and the Stats button opens it.
        Button("Stats Close", stats, stats, "SetActive", false);
        stats.SetActive(false);
        Button("Stats", menu, stats, "SetActive", true);

        GameObject settings = Make("SettingsPanel", null, menu, typeof(Image));
        var effects = Make("Effects", null, settings, typeof(Toggle), typeof(Effects)).GetComponent<Effects>();
        var shadows = Make("Shadows", null, settings, typeof(Toggle), typeof(ShadowToggle)).GetComponent<ShadowToggle>();
        GameObject colour = Make("Colour", null, settings, typeof(Dropdown), typeof(ColourChange));
        var change = colour.GetComponent<ColourChange>();
        // The dropdown passes itself as the argument to ColourChange.OnValueChanged.
        colour.Set<Dropdown>(d => d.onValueChanged.AddPersistentListener(change, "OnValueChanged", d));
        // Save calls Save on the effects, shadows and colour settings, in that order, and leaves
        // the panel open.
        Button("Save", settings).Set<Button>(b =>
        {
            b.onClick.AddPersistentListener(effects, "Save");
            b.onClick.AddPersistentListener(shadows, "Save");
            b.onClick.AddPersistentListener(change, "Save");
        });
        // Back calls DontSave on each of the three settings, then hides the panel.
        Button("Back", settings).Set<Button>(b =>
        {
            b.onClick.AddPersistentListener(effects, "DontSave");
            b.onClick.AddPersistentListener(shadows, "DontSave");
            b.onClick.AddPersistentListener(change, "DontSave");
            b.onClick.AddPersistentListener(settings, "SetActive", false);
        });
        settings.SetActive(false);
        Button("Settings", menu, settings, "SetActive", true);

        // Shadows under the trees and houses, that the Shadows setting hides.
        foreach (var (x, y) in new[] { (-300f, 300f), (250f, 320f), (-120f, -260f) })
        {
            GameObject shadow = Make("Shadow", null, null, typeof(SpriteRenderer), typeof(Shadows));
            shadow.transform.position = new Vector3(x, y, 0f);
            shadow.Set<SpriteRenderer>(r => r.sprite = Art("Shadow"));
        }
    }

    // The six areas GameManage knows, each with its music, its encounter chance and its name popup.
    static void Areas(GameObject prefabs)
    {
        GameObject popup = Make("AreaName", null, prefabs);
        Make("AreaText", null, popup, typeof(Text));
        // The areas stand 1000 apart along x, from 0 to 5000. The encounter chance is 0 in Kraxus
        // Hollow, Icemira and Tundras Tower, and rises from 1.5 to 2.5 across the three areas
        // between.
        var areas = new (string name, float chance, float x)[]
        {
            ("Kraxus Hollow", 0f, 0f), ("Plains of Rhinoxis", 1.5f, 1000f), ("Frostlass", 2f, 2000f),
            ("Tundras", 2.5f, 3000f), ("Icemira", 0f, 4000f), ("Tundras Tower", 0f, 5000f),
        };
        foreach (var (name, chance, x) in areas)
        {
            // Each area is a trigger tagged "Bounds" that plays "<name> Theme" at half volume, and
            // all of them share the one AreaName popup.
            GameObject bound = Make(name, "Bounds", null, typeof(BoxCollider2D), typeof(AudioSource), typeof(AudioBoundary));
            bound.transform.position = new Vector3(x, 0f, 0f);
            bound.Set<BoxCollider2D>(b => b.isTrigger = true);
            bound.Set<AudioSource>(a => { a.clip = Clip(name + " Theme"); a.volume = 0.5f; });
            bound.Set<AudioBoundary>(a => { a.area = name; a.chance = chance; a.dialog = popup; });
        }
        Make("SnowField", null, null, typeof(BoxCollider2D), typeof(Snow)).Set<BoxCollider2D>(b => b.isTrigger = true);
        // The wind starts playing at 0.8 volume as the scene is built.
        Make("Wind", null, null, typeof(AudioSource), typeof(AudioLevel)).Set<AudioSource>(a => { a.clip = Clip("Wind"); a.volume = 0.8f; a.Play(); });
    }

    // Villagers, the sign, the guard at the closed road, and Chase and Courtney by the statue.
    static void People(GameObject prefabs, GameObject dialog, GameObject none, GameObject player)
    {
        GameObject popup = DialogBox("PartyPopup", prefabs);
        popup.AddComponent<AudioSource>();
        popup.AddComponent<AudioPause>().Also(a => { a.party = Clip("Party Jingle"); a.item = Clip("Item Jingle"); });

        // Each villager gets an NPCDialog with its name and an ID from 1 to 5.
        var villagers = new (string name, int id, float x, float y)[]
        {
            ("Innkeeper", 1, 120f, 80f), ("Villager", 2, -150f, 60f), ("Old Man", 3, 200f, -120f), ("Merchant", 4, -220f, -90f), ("Mother", 5, 60f, -200f),
        };
        foreach (var (name, id, x, y) in villagers)
        {
            GameObject villager = Talker(name, null, x, y, dialog, none, typeof(NPCDialog));
            villager.Set<NPCDialog>(d => { d.NPCname = name; d.ID = id; });
        }
        // Two villagers walk their rounds; Mother's girl Karina runs on the spot.
        Walker(Engine.All.First(g => g.name == "Villager"), 0f, (1f, 0f, 2f, 1f), (0f, -1f, 1f, 1f), (-1f, 0f, 2f, 1f), (0f, 1f, 1f, 1f));
        // The merchant starts half a second late and walks up and down for 1.5 s each, waiting 2
        // s. Its all-zero legs have walk 0, so move2 and move4 are false.
        Walker(Engine.All.First(g => g.name == "Merchant"), 0.5f, (0f, 1f, 1.5f, 2f), (0f, 0f, 0f, 0f), (0f, -1f, 1.5f, 2f), (0f, 0f, 0f, 0f));
        // Karina stands at (80, -210), beside Mother at (60, -200).
        Make("Karina", null, null, typeof(Animator), typeof(MakeRun)).transform.position = new Vector3(80f, -210f, 0f);

        Talker("Sign", null, 30f, 150f, dialog, none, typeof(Sign)).Set<Sign>(s => s.msg = "<b>Kraxus Hollow</b>\nNorth: the Plains of Rhinoxis, Frostlass and Icemira");
        // The guard's BoxCollider2D is not a trigger, so the player bumps into it; Host's "bump"
        // sends it OnCollisionEnter2D.
        GameObject guard = Make("Guard", null, null, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Boundary));
        guard.transform.position = new Vector3(0f, -400f, 0f);
        guard.Set<Boundary>(b => { b.speaker = "Guard:"; b.msg = "The road south is closed. Nobody leaves Kraxus Hollow tonight."; b.dialog = dialog; });

        // Chase and Courtney stand at x -60 and 60, y 260, above the statue at (0, 200), whose
        // trigger starts Cutscene1 with both of them.
        GameObject chase = Talker("Chase", "Party", -60f, 260f, dialog, none, typeof(Chase), typeof(MemberStats));
        chase.Set<Chase>(c => c.port = Art("Chase"));
        chase.Set<MemberStats>(s => Stats(s, 45, 25, 12, 8, 16, 14, 12, 10, 6, 6));
        GameObject courtney = Talker("Courtney", "Party", 60f, 260f, dialog, none, typeof(Courtney), typeof(MemberStats));
        courtney.Set<Courtney>(c => c.port = Art("Courtney"));
        courtney.Set<MemberStats>(s => Stats(s, 40, 40, 9, 7, 13, 12, 11, 8, 14, 12));

        GameObject statue = Make("Statue", null, null, typeof(BoxCollider2D), typeof(Cutscene1));
        statue.transform.position = new Vector3(0f, 200f, 0f);
        statue.Set<BoxCollider2D>(b => b.isTrigger = true);
        statue.Set<Cutscene1>(c => { c.chars = new[] { chase, courtney }; c.dialog = dialog; c.popup = popup; c.audioClip = Clip("Party Jingle"); });
    }

    // Someone to talk to: a trigger to walk into, a speech bubble and the dialog box.
    public static GameObject Talker(string name, string tag, float x, float y, GameObject dialog, GameObject none, params System.Type[] scripts)
    {
        // Every talker gets these six components, followed by the given scripts. The circle
        // collider is its trigger and the box collider stays solid.
        GameObject g = Make(name, tag, null, new[] { typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Animator), typeof(NPC) }.Concat(scripts).ToArray());
        g.transform.position = new Vector3(x, y, 0f);
        // Frozen entirely so the player cannot push it; Walker loosens this to FreezeRotation for
        // those that walk.
        g.Set<Rigidbody2D>(r => r.constraints = RigidbodyConstraints2D.FreezeAll);
        g.Set<CircleCollider2D>(c => c.isTrigger = true);
        g.Set<SpriteRenderer>(r => r.sprite = Art(name));
        GameObject bubble = Make(name + " Bubble", null, g, typeof(Animator));
        // The bubble starts hidden and is handed to NPC along with the dialog box and None.
        bubble.SetActive(false);
        g.Set<NPC>(n => { n.bubble = bubble; n.dialog = dialog; n.none = none; });
        return g;
    }

    // The four legs of a villager's round: direction x, y, seconds walking, seconds waiting.
    static void Walker(GameObject g, float delay, params (float x, float y, float walk, float wait)[] legs)
    {
        // Reads legs 0 to 3, so it needs at least four legs. A leg with walk 0 sets its move flag
        // false.
        g.Set<Rigidbody2D>(r => r.constraints = RigidbodyConstraints2D.FreezeRotation);
        NPCMove m = g.AddComponent<NPCMove>();
        m.delay = delay;
        (m.x1, m.y1, m.for1, m.wait1, m.move1) = (legs[0].x, legs[0].y, legs[0].walk, legs[0].wait, legs[0].walk > 0f);
        (m.x2, m.y2, m.for2, m.wait2, m.move2) = (legs[1].x, legs[1].y, legs[1].walk, legs[1].wait, legs[1].walk > 0f);
        (m.x3, m.y3, m.for3, m.wait3, m.move3) = (legs[2].x, legs[2].y, legs[2].walk, legs[2].wait, legs[2].walk > 0f);
        (m.x4, m.y4, m.for4, m.wait4, m.move4) = (legs[3].x, legs[3].y, legs[3].walk, legs[3].wait, legs[3].walk > 0f);
    }

    /// <summary>
    /// The parameters fill the base stats in order, and mveBase is always 2.
    /// </summary>
    public static void Stats(MemberStats s, int health, int mana, int atk, int def, int spd, int avo, int acc, int dex, int mag, int res)
    {
        (s.healthBase, s.manaBase, s.atkBase, s.defBase, s.spdBase, s.avoBase, s.accBase, s.dexBase, s.magBase, s.resBase, s.mveBase) = (health, mana, atk, def, spd, avo, acc, dex, mag, res, 2);
    }
}
