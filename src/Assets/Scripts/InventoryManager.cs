/*
 * Keeps the party's shared inventory and draws it into the pause menu's item slots. At Start it
 * turns the inspector-assigned weapon, armour, spell and item prefab arrays into index-to-name
 * tables. The first time the game pauses, it sets a zero count in itemList for every item name.
 * Item and ItemStats then raise and lower those counts and clear added. The next time pause screen
 * 3 is shown, Update calls ShowItems, which rebuilds matching sprite and count lists and writes
 * them into the slots. Item reads done and added, and ItemStats calls RemoveItems and ShowItems
 * after an item is used up.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour {
    private GameManage gameMan;
    private UIManager UIman;
    private PartyManager partyMan;

    private GameObject[] itemSlots;
    public List<Sprite> itemSprites;
    public List<int> itemNum;

    public GameObject[] weapons;
    public GameObject[] armour;
    public GameObject[] spells;
    public GameObject[] items;
    public IDictionary<int, string> Iweapons = new Dictionary<int, string>();
    public IDictionary<int, string> Iarmour = new Dictionary<int, string>();
    public IDictionary<int, string> Ispells = new Dictionary<int, string>();
    public IDictionary<int, string> Iitems = new Dictionary<int, string>();
    public IDictionary<string, int> itemList = new Dictionary<string, int>();

    public bool added = false;
    public bool done = false;
    public bool complete = false;

    private Color show;
    private Color hide;

    private void Start() {
        gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        partyMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<PartyManager>();

        // Each list starts with one empty entry; ShowItems clears both lists before it fills them.
        itemSprites = new List<Sprite>(new Sprite[1]);
        itemNum = new List<int>(new int[1]);

        show = new Color(1, 1, 1, 1);
        hide = new Color(1, 1, 1, 0);

        Weapons();
        Armour();
        Spells();
        Items();
    }

    private void Update() {
        // done and the empty-dictionary check mean the list is seeded once, and never before the
        // first pause.
        if (gameMan.pause && !done && itemList.Count == 0) {
            GetItems();
        }
        // added stays true until an Item adds a new consumable, so the slots are redrawn only
        // after a change.
        if (UIman.pauseScreen == 3 && !added) {
            added = true;
            complete = false;
            ShowItems();
        }
    }

    /// <summary>
    /// Keys are array positions, so two prefabs with the same name get two keys here.
    /// </summary>
    public void Weapons() {
        for (int i = 0; i < weapons.Length; i++) {
            Iweapons.Add(i, weapons[i].name);
        }
    }

    public void Armour() {
        for (int i = 0; i < armour.Length; i++) {
            Iarmour.Add(i, armour[i].name);
        }
    }

    public void Spells() {
        for (int i = 0; i < spells.Length; i++) {
            Ispells.Add(i, spells[i].name);
        }
    }

    public void Items() {
        for (int i = 0; i < items.Length; i++) {
            Iitems.Add(i, items[i].name);
        }
    }


    public void GetItems() {
        // Every name starts at zero. If two prefabs in items share a name, Add throws on the
        // second one.
        foreach (KeyValuePair<int, string> i in Iitems) {
            itemList.Add(i.Value, 0);
        }
        done = true;
    }

    public void ShowItems() {
        if (itemSprites != null) {
            itemSprites.Clear();
            itemNum.Clear();
        }
        // Slots are ordered by the default string comparison, so "Slot 10" comes before "Slot 2".
        itemSlots = GameObject.FindGameObjectsWithTag("Item Slot").OrderBy(slots => slots.name).ToArray();
        foreach (var item in itemList) {
            int num = 0;
            if (item.Value > 0) {
                // This is a reverse lookup: it scans Iitems for the index whose name equals this
                // itemList key.
                var itemName = Iitems.FirstOrDefault(s => s.Value == item.Key);
                Iitems.TryGetValue(itemName.Key, out string name);
                if (itemList.ContainsKey(name) && item.Value > 0) {
                    // itemNum and itemSprites grow in step, so index k in both describes the same
                    // item. This holds only while exactly one prefab in items has the name.
                    itemNum.Add(item.Value);
                    for (int i = 0; i < items.Length; i++) {
                        if (items[i].name == itemName.Value) {
                            itemSprites.Add(items[i].GetComponent<SpriteRenderer>().sprite);
                        }
                    }
                    num++;
                    if (num > itemList.Count) {
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < itemSlots.Length; i++) {
            // This clears the first Text found under the slot, which may be the count label
            // itself.
            itemSlots[i].GetComponentInChildren<Text>().text = "";
            foreach (Sprite sprite in itemSprites) {
                if (itemSprites.IndexOf(sprite) == i) {
                    itemSlots[i].GetComponent<Image>().sprite = sprite;
                    itemSlots[i].GetComponent<Image>().color = show;
                }
            }
            // Slots past the last sprite are emptied and made fully transparent. With 3 sprites
            // and 8 slots, slots 3 to 7 are hidden.
            if (i > itemSprites.Count - 1) {
                itemSlots[i].GetComponent<Image>().sprite = null;
                itemSlots[i].GetComponent<Image>().color = hide;
            }
            // A count label appears only for stacks above one, as rich text "<b>x3</b>".
            // UIman.multiple ends up reflecting the last slot that had a count.
            for (int n = 0; n < itemNum.Count; n++) {
                int num = itemNum[n];
                if (n == i && num > 1) {
                    for (int c = 0; c < itemSlots[i].transform.childCount; c++) {
                        if (itemSlots[i].transform.GetChild(c).name.Contains("Count")) {
                            itemSlots[i].transform.GetChild(c).GetComponent<Text>().text = "<b>x" + num + "</b>";
                            UIman.multiple = true;
                        }
                    }
                } else if (n == i && num <= 1) {
                    UIman.multiple = false;
                }
            }
        }
        complete = true;
    }

    public void RemoveItems(GameObject remItem) {
        // The check i == c means only position i is compared. The count at each position whose
        // sprite name equals the object's name drops by one. itemList itself is not changed here.
        for (int i = 0; i < itemNum.Count; i++) {
            for (int c = 0; c < itemSprites.Count; c++) {
                if (itemSprites[c].name == remItem.name && i == c) {
                    itemNum[i] -= 1;
                }
            }
        }
    } 
}
