/*
 * Opens chests by walking up and pressing space, then checks where each found item goes:
 * consumables become objects under Inventory and counts in itemList, while weapons and armour go
 * under Brendan and onto the gear panel. A chest gives its item once; after that, or when it holds
 * nothing, it reports that it's empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChestTests
{
    /// <summary>
    /// Item counts are read from the GameController's InventoryManager.
    /// </summary>
    static InventoryManager Inventory => Game.Get<InventoryManager>("GameController");

    [Fact]
    public void AChestWithAPotionOpensPutsItInTheInventoryAndPlaysTheItemJingle()
    {
        var game = new Game(2);
        // Leaving and coming back within half a second keeps the chest's bubble up instead of
        // closing it.
        game.Do("enter Chest 1", "exit Chest 1", "wait 0.5", "enter Chest 1", "wait 1");
        Assert.True(Engine.All.Any("Chest 1 Bubble", g => g.activeSelf && !g.GetComponent<Animator>().GetBool("close")));
        game.Do("press space", "wait 0.1");
        Assert.Equal("Chest Open", Game.Get<SpriteRenderer>("Chest 1").sprite.name);
        Assert.Equal("You found a Potion!", game.Written());
        var jingle = Game.Get<AudioSource>("FoundBox(Clone)");
        // mute stays set while the item jingle plays.
        Assert.True(jingle.isPlaying && jingle.clip.name == "Item Jingle" && Game.Get<GameManage>("GameController").mute);
        Assert.Equal(3, Inventory.itemList["Potion"]);
        // Each Potion is its own object under Inventory, so the object count matches itemList's 3.
        Assert.Equal(3, Engine.All.Count(g => g.name.StartsWith("Potion") && g.transform.parent?.name == "Inventory"));
    }

    [Fact]
    public void AChestWithASwordPutsItUnderBrendanAndShowsHisGearWithCountsAndWhatIsEquipped()
    {
        var game = new Game(2);
        game.Do("enter Chest 2", "press space", "wait 1.4");
        Assert.Equal("Brendan", Engine.All.Last(g => g.name == "Iron Sword").transform.parent.name);
        Image[] slots = Enumerable.Range(1, 3).Select(i => Game.Get<Image>("Gear Slot " + i)).ToArray();
        Assert.Equal(new[] { "Iron Sword", "Leather Armour", null }, slots.Select(s => s.sprite?.name));
        // An empty gear slot is hidden with an alpha of zero.
        Assert.Equal((1f, 1f, 0f), (slots[0].color.a, slots[1].color.a, slots[2].color.a));
        // A count appears only above one: two swords read x2, while the single armour shows
        // nothing.
        Assert.Equal("<b>x2</b>", Game.Get<Text>("Count 1").text);
        Assert.Equal("", Game.Get<Text>("Count 2").text);
        // Equip-tagged markers sit in both filled slots, showing that the sword and the armour are
        // equipped.
        Assert.Equal(new[] { "Gear Slot 1", "Gear Slot 2" }, GameObject.FindGameObjectsWithTag("Equip").Select(e => e.transform.parent.name).OrderBy(n => n));
        Assert.Equal("You found an Iron Sword!", game.Written());

        // Four swords and four armours, as many as there are kinds of each: each slot shows its own count.
        game = new Game(2);
        // The 2 swords given plus the one held and the chest's sword make 4, and the 3 armours
        // given plus the one held also make 4.
        Game.Give("Iron Sword", "Player", 2);
        Game.Give("Leather Armour", "Player", 3);
        game.Do("enter Chest 2", "press space", "wait 1.4");
        Assert.Equal(new[] { "Iron Sword", "Leather Armour" }, Enumerable.Range(1, 2).Select(i => Game.Get<Image>("Gear Slot " + i).sprite?.name));
        Assert.Equal(("<b>x4</b>", "<b>x4</b>"), (Game.Get<Text>("Count 1").text, Game.Get<Text>("Count 2").text));
    }

    [Fact]
    public void AnOpenedOrEmptyChestIsEmptyAndTheArticleFitsTheItem()
    {
        var game = new Game(2);
        // Chest 1 is empty on the second visit and Chest 5 from the start, and the article follows
        // the item: a, an or some.
        Assert.Equal("You found a Potion!", game.Talk("Chest 1"));
        Assert.Equal("It's empty.", game.Talk("Chest 1"));
        Assert.Equal("It's empty.", game.Talk("Chest 5"));
        Assert.Equal("You found an Apple!", game.Talk("Chest 3"));
        Assert.Equal("You found some Bread!", game.Talk("Chest 4"));
    }
}
