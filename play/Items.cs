/*
 * Builds the game's item and gear prefabs under a prefab holder and hands them to InventoryManager
 * as four arrays: weapons, armour, spells and items. Build then clones some of those prefabs as
 * the starting gear and bag contents, creates the eight gear-screen slots and the Equip mark, and
 * sets up five chests that share one found-item dialog box. Make must run before Placed, because
 * Placed only copies prefabs that already exist. The ItemStats callback passed to Make runs last,
 * so any value it sets wins over the defaults Make puts in first.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

// The items and gear InventoryManager lists, what the party starts with, the gear screen and the chests.
public static class Items
{
    // type: 0 an item, 1 a weapon, 2 a shield, 3 a helmet, 4 armour, 5 boots
    public static GameObject Make(string name, int type, string desc, GameObject parent, System.Action<ItemStats> stats)
    {
        // Each prefab carries a sprite, a sound source, an Item and an ItemStats. The sprite is a
        // blank placeholder that only has the item's name.
        GameObject g = Scenes.Make(name, null, parent, typeof(SpriteRenderer), typeof(AudioSource), typeof(Item), typeof(ItemStats));
        g.Set<SpriteRenderer>(r => r.sprite = Art(name));
        g.Set<Item>(i => { i.type = type; i.desc = desc; });
        // Every item gets the Heal and Revive clips before stats(s) runs, so a callback that sets
        // either clip replaces it.
        g.Set<ItemStats>(s => { s.heal = Clip("Heal"); s.rev = Clip("Revive"); stats(s); });
        return g;
    }

    // An instance of an item's prefab placed in the scene under its holder, as the editor places one.
    public static GameObject Placed(GameObject prefab, GameObject holder)
    {
        GameObject g = Object.Instantiate(prefab);
        // The copy takes the prefab's exact name, so name lookups find it under the same name as
        // the prefab.
        g.name = prefab.name;
        // Passing false keeps the prefab's local position relative to the holder instead of its
        // world position.
        g.transform.SetParent(holder.transform, false);
        return g;
    }

    /// <summary>
    /// Uses starts equal to maxUses, so a consumable begins full. For example, Apple gets 5 health,
    /// maxUses 2 and uses 2.
    /// </summary>
    static void Consumable(ItemStats s, int health, int uses, bool revive = false)
    {
        (s.health, s.consumable, s.maxUses, s.uses, s.revive) = (health, true, uses, uses, revive);
    }

    public static void Build(GameObject prefabs, GameObject controller, GameObject player, GameObject inventory, GameObject canvas, GameObject dialog)
    {
        GameObject[] weapons =
        {
            Make("Iron Sword", 1, "A plain iron blade.", prefabs, s => s.atk = 5),
            Make("Steel Sword", 1, "A sharp steel blade.", prefabs, s => (s.atk, s.acc) = (8, 2)),
            Make("Axe", 1, "Heavy, and slow to swing.", prefabs, s => (s.atk, s.spd) = (10, -2)),
            Make("Bow", 1, "For keeping a distance.", prefabs, s => (s.atk, s.dex) = (6, 4)),
        };
        GameObject[] armour =
        {
            Make("Wooden Shield", 2, "Better than nothing.", prefabs, s => s.def = 2),
            Make("Iron Helmet", 3, "Keeps the head whole.", prefabs, s => s.def = 2),
            Make("Leather Armour", 4, "Light and warm.", prefabs, s => (s.def, s.health) = (3, 5)),
            Make("Boots", 5, "Fur-lined boots for the snow.", prefabs, s => (s.def, s.spd) = (1, 1)),
        };
        GameObject[] spells =
        {
            Make("Fire", 6, "A burst of flame.", prefabs, s => s.mag = 5),
        };
        GameObject[] items =
        {
            Make("Potion", 0, "Heals 20 HP.", prefabs, s => Consumable(s, 20, 1)),
            Make("Revive", 0, "Brings a fallen member back.", prefabs, s => Consumable(s, 10, 1, true)),
            Make("Apple", 0, "Heals 5 HP, twice.", prefabs, s => Consumable(s, 5, 2)),
            Make("Bread", 0, "Heals 10 HP.", prefabs, s => Consumable(s, 10, 1)),
            Make("Ham", 0, "Heals 15 HP.", prefabs, s => Consumable(s, 15, 1)),
        };
        // All four arrays are handed over in a single tuple assignment before any prefab is cloned
        // into the scene.
        controller.Set<InventoryManager>(i => (i.weapons, i.armour, i.spells, i.items) = (weapons, armour, spells, items));

        // Brendan starts with a sword and armour on; the party's bag holds two Potions and a Revive.
        Placed(weapons[0], player).Set<Item>(i => i.equipped = true);
        // armour[2] is Leather Armour, the third entry in the armour array.
        Placed(armour[2], player).Set<Item>(i => i.equipped = true);
        // items[0] is placed twice, giving two separate Potion objects, and items[1] adds the
        // Revive.
        Placed(items[0], inventory);
        Placed(items[0], inventory);
        Placed(items[1], inventory);

        // The gear screen Member fills: slots tagged UI Item, each with its count, and the Equip mark.
        GameObject gear = Scenes.Make("Gear", null, canvas);
        // This loop makes eight slots, named Gear Slot 1 to Gear Slot 8, each with a matching
        // Count text child.
        for (int i = 1; i <= 8; i++)
        {
            GameObject slot = Scenes.Make("Gear Slot " + i, "UI Item", gear, typeof(Image));
            // An alpha of 0 keeps a slot invisible until something sets its image.
            slot.Set<Image>(im => im.color = new Color(1f, 1f, 1f, 0f));
            Scenes.Make("Count " + i, null, slot, typeof(Text));
        }
        // The Equip mark is made under the inactive prefab holder, so it stays out of the live
        // scene until it is used.
        player.Set<Member>(m => m.equip = Scenes.Make("Equip", "Equip", prefabs, typeof(Image)));

        // The found-item box is one shared instance that every chest receives as dialogFound, with
        // the jingles it plays.
        GameObject found = DialogBox("FoundBox", prefabs);
        found.AddComponent<AudioSource>();
        found.AddComponent<AudioPause>().Also(a => { a.party = Clip("Party Jingle"); a.item = Clip("Item Jingle"); });
        // The chests sit 40 apart along y = 150, so chest n is at x = 300 + 40 × (n − 1); Chest 5
        // holds null.
        var chests = new (string name, GameObject item, float x, float y)[]
        {
            ("Chest 1", items[0], 300f, 150f), ("Chest 2", weapons[0], 340f, 150f), ("Chest 3", items[2], 380f, 150f),
            ("Chest 4", items[3], 420f, 150f), ("Chest 5", null, 460f, 150f),
        };
        foreach (var (name, item, x, y) in chests)
        {
            // With a null parent, each chest is created at the scene root, which is why its
            // position is set directly.
            GameObject chest = Scenes.Make(name, null, null, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(ChestOpen), typeof(ContainsItem));
            chest.transform.position = new Vector3(x, y, 0f);
            // The collider is a trigger, so the player passes into it rather than being blocked.
            chest.Set<BoxCollider2D>(b => b.isTrigger = true);
            chest.Set<SpriteRenderer>(r => r.sprite = Art("Chest"));
            chest.Set<ChestOpen>(c => c.opened = Art("Chest Open"));
            GameObject bubble = Scenes.Make(name + " Bubble", null, chest, typeof(Animator));
            // The bubble starts hidden.
            bubble.SetActive(false);
            // All chests share the same dialogNone and the same dialogFound box.
            chest.Set<ContainsItem>(c => (c.bubble, c.item, c.dialogNone, c.dialogFound) = (bubble, item, dialog, found));
        }
    }
}
