/*
 * Tracks one character's weapon and armour counts, keyed by item name, and draws them into the
 * pause menu's gear slots. Update drives it: once the game pauses, GetItems seeds every inventory
 * weapon and armour name with a count of zero; when the pause menu shows this character, ShowItems
 * builds parallel lists of counts and sprites, fills the tagged slots in order, marks equipped
 * items and writes stack counts; when another character is shown, the slots are hidden again. The
 * done, added and complete flags limit each step to one run until they are reset, and RemoveItems
 * and AddItems edit the same lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Member : MonoBehaviour
{
    /// <summary>
    /// Counts per item name; GetItems fills these with zero, and only names with a count above zero
    /// reach the menu.
    /// </summary>
    public IDictionary<string, int> weapons = new Dictionary<string, int>();
    public IDictionary<string, int> armour = new Dictionary<string, int>();
    public IDictionary<string, int> spells = new Dictionary<string, int>();

    private GameObject player;
    private GameManage gameMan;
    private UIManager UIman;
    private PartyManager partyMan;
    private InventoryManager inventMan;

    private GameObject[] gearItems;
    private GameObject[] equipIcons;
    public GameObject equip;

    /// <summary>
    /// gearSprites and gearNum are parallel: entry n of each describes gear slot n, with weapons
    /// first and then armour.
    /// </summary>
    public List<Sprite> gearSprites;
    public List<int> gearNum;
    public GameObject equipWeap;
    public GameObject equipShield;
    public GameObject equipHead;
    public GameObject equipArm;
    public GameObject equipLeg;
    public GameObject none;
    public NPC NPC;

    public bool added;
    private bool removed;
    public bool done;
    public bool complete;
    /// <summary>
    /// Full and zero alpha; slots are hidden by transparency and stay active, so
    /// FindGameObjectsWithTag still finds them on later calls.
    /// </summary>
    private Color show;
    private Color hide;



    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        partyMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<PartyManager>();
        inventMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<InventoryManager>();
        // Each list starts with one placeholder entry, which ShowItems clears before its first
        // fill.
        gearSprites = new List<Sprite> { null };
        gearNum = new List<int> { 0 };
        show = new Color(1f, 1f, 1f, 1f);
        hide = new Color(1f, 1f, 1f, 0f);

        // Every character takes the equip marker prefab from the player's Member, so only the
        // player's needs to be set in the Inspector.
        equip = player.GetComponent<Member>().equip;
    }

    private void Update()
    {
        // done is never cleared in this class, so the names are seeded once per object.
        if (gameMan.pause && !done)
        {
            GetItems();
        }

        // Reaching pause screen 2 clears complete, so the next visit to screen 8 for this
        // character rebuilds the slots.
        if (UIman.pauseScreen == 2 && !added)
        {
            added = true;
            complete = false;
        }

        if (UIman.pauseScreen == 8 && UIman.member == gameObject.name && !complete)
        {
            ShowItems();
        }

        // Another character is now shown, so this one fades out the slots held in gearItems, the
        // array cached by the last ShowItems.
        if (UIman.pauseScreen == 8 && UIman.member != gameObject.name && complete)
        {
            complete = false;
            for (int i = 0; i < gearItems.Length; i++)
            {
                gearItems[i].GetComponent<Image>().color = hide;
            }
        }
    }

    /// <summary>
    /// Dictionary.Add throws on an existing key, so this relies on done blocking a second call.
    /// </summary>
    public void GetItems()
    {
        foreach(KeyValuePair<int, string> weapon in inventMan.Iweapons)
        {
            weapons.Add(weapon.Value, 0);
        }

        foreach (KeyValuePair<int, string> arm in inventMan.Iarmour)
        {
            armour.Add(arm.Value, 0);
        }

        done = true;
        removed = false;
    }

    public void ShowItems()
    {
        // Slots are gathered by tag on every call, and slot n is whatever object comes nth in the
        // returned array.
        gearItems = GameObject.FindGameObjectsWithTag("UI Item");
        equipIcons = GameObject.FindGameObjectsWithTag("Equip");

        if(gearSprites != null)
        {
            gearSprites.Clear();
            gearNum.Clear();
        }
        
        int i = 0;

        foreach(KeyValuePair<string, int> weapon in weapons)
        {
            if(weapon.Value > 0)
            {
                // Finds the inventory key holding this weapon name, then reads that name back by
                // key.
                KeyValuePair<int, string> send = inventMan.Iweapons.FirstOrDefault(s => s.Value == weapon.Key);
                inventMan.Iweapons.TryGetValue(send.Key, out string listItem);

                if (weapons.ContainsKey(listItem) && weapon.Value > 0)
                {
                    gearNum.Add(weapon.Value);

                    // Adds the sprite of each inventory weapon prefab whose name matches, so
                    // gearSprites stays aligned with gearNum only when exactly one prefab matches.
                    for (int j = 0; j < inventMan.weapons.Length; j++)
                    {
                        if(inventMan.weapons[j].name == send.Value)
                        {
                            gearSprites.Add(inventMan.weapons[j].GetComponent<SpriteRenderer>().sprite);
                        }
                    }
                    i++;
                    if (i > weapons.Count) break;
                }
            }
        }

        int k = 0;
        
        foreach(KeyValuePair<string, int> arm in armour)
        {
            if(arm.Value > 0)
            {
                KeyValuePair<int, string> send = inventMan.Iarmour.FirstOrDefault(s => s.Value == arm.Key);
                inventMan.Iarmour.TryGetValue(send.Key, out string listArm);

                if (armour.ContainsKey(listArm) && arm.Value > 0)
                {
                    gearNum.Add(arm.Value);

                    for (int j = 0; j < inventMan.armour.Length; j++)
                    {
                        if(inventMan.armour[j].name == send.Value)
                        {
                            gearSprites.Add(inventMan.armour[j].GetComponent<SpriteRenderer>().sprite);
                        }
                    }
                    k++;
                    if (k > armour.Count) break;
                }
            }
        }

        // Old equipped markers are removed before new ones are placed; Destroy takes effect at the
        // end of the frame.
        for (int j = 0; j < equipIcons.Length; j++)
        {
            Destroy(equipIcons[j].gameObject);
        }

        // Example: weapons {Sword: 2} and armour {Helm: 1} give gearNum [2, 1] and sprites [Sword,
        // Helm]; slot 0 shows the sword with x2, slot 1 shows the helm with no count text, and
        // slots 2 onward are hidden.
        for (int j = 0; j < gearItems.Length; j++)
        {

            gearItems[j].GetComponentInChildren<Text>().text = "";

            foreach(Sprite item in gearSprites)
            {
                if (gearSprites.IndexOf(item) == j)
                {
                    gearItems[j].GetComponent<Image>().sprite = item;
                    gearItems[j].GetComponent<Image>().color = show;

                    // Characters with an NPC component use that NPC's placeholder; others keep the
                    // none set on this component.
                    if(GetComponent<NPC>() != null)
                    {
                        NPC = GetComponent<NPC>();
                        none = NPC.none;
                    }

                    // Empty equip slots point to the placeholder so the name checks below have an
                    // object to compare.
                    if (equipWeap == null)
                    {
                        equipWeap = none;
                    }

                    if (equipShield == null)
                    {
                        equipShield = none;
                    }

                    if (equipHead == null)
                    {
                        equipHead = none;
                    }

                    if (equipArm == null)
                    {
                        equipArm = none;
                    }

                    if (equipLeg == null)
                    {
                        equipLeg = none;
                    }

                    // An item counts as equipped when its sprite name equals the name of any
                    // equipped object, so equipped objects must be named like their sprites.
                    if (equipWeap.name == item.name || equipShield.name == item.name || equipHead.name == item.name || equipArm.name == item.name || equipLeg.name == item.name)
                    {
                        // Places a copy of the marker at the slot's top-left, at unit scale, as
                        // its first child so it draws beneath the slot's other children.
                        GameObject text = Instantiate(equip);
                        text.transform.SetParent(gearItems[j].transform);
                        text.transform.localPosition = new Vector3(-10f, 10f, 0f);
                        text.transform.localScale = new Vector3(1f, 1f, 1f);
                        text.transform.SetAsFirstSibling();
                    }
                }

            }

            if (j > gearSprites.Count - 1)
            {
                gearItems[j].GetComponent<Image>().sprite = null;
                gearItems[j].GetComponent<Image>().color = hide;
            }

            // Only the count whose index matches this slot is written, as x and the number, into a
            // child whose name contains Count; UIman.multiple ends up reflecting the last slot
            // checked that has a count.
            for(int x = 0; x < gearNum.Count; x++)
            {
                int num = gearNum[x];
                if(x == j && num > 1)
                {
                    for(int n = 0; n < gearItems[j].transform.childCount; n++)
                    {
                        if (gearItems[j].transform.GetChild(n).name.Contains("Count"))
                        {
                            gearItems[j].transform.GetChild(n).GetComponent<Text>().text = "<b>x" + num + "</b>";
                            UIman.multiple = true;
                        }
                    }
                } else if(x == j && num <= 1)
                {
                    UIman.multiple = false;
                }
            }
        }

        // complete stops repeats until Update clears it; added is cleared so screen 2 can set up a
        // rebuild again.
        complete = true;
        added = false;
        removed = false;
    }

    /// <summary>
    /// Lowers by one the count of the first sprite named like remItem; removed then blocks further
    /// decrements until ShowItems or GetItems clears it, so the outer loop only repeats the same
    /// check.
    /// </summary>
    public void RemoveItems(GameObject remItem)
    {
        for(int x = 0; x < gearNum.Count; x++)
        {
            for(int y = 0; y < gearSprites.Count; y++)
            {
                if(gearSprites[y].name == remItem.name)
                {
                    if(!removed)
                    {
                        gearNum[y] -= 1;
                        removed = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends the counts and sprites of all held weapons and armour to the lists, using the same
    /// lookup as ShowItems but without clearing them first.
    /// </summary>
    public void AddItems(GameObject addItem)
    {
        int i = 0;

        foreach (KeyValuePair<string, int> weapon in weapons)
        {
            if (weapon.Value > 0)
            {
                KeyValuePair<int, string> send = inventMan.Iweapons.FirstOrDefault(s => s.Value == weapon.Key);
                inventMan.Iweapons.TryGetValue(send.Key, out string listItem);

                if (weapons.ContainsKey(listItem) && weapon.Value > 0)
                {
                    gearNum.Add(weapon.Value);

                    for (int j = 0; j < inventMan.weapons.Length; j++)
                    {
                        if (inventMan.weapons[j].name == send.Value)
                        {
                            gearSprites.Add(inventMan.weapons[j].GetComponent<SpriteRenderer>().sprite);
                        }
                    }
                    i++;
                    if (i > weapons.Count) break;
                }
            }
        }

        int k = 0;

        foreach (KeyValuePair<string, int> arm in armour)
        {
            if (arm.Value > 0)
            {
                KeyValuePair<int, string> send = inventMan.Iarmour.FirstOrDefault(s => s.Value == arm.Key);
                inventMan.Iarmour.TryGetValue(send.Key, out string listArm);

                if (armour.ContainsKey(listArm) && arm.Value > 0)
                {
                    gearNum.Add(arm.Value);

                    for (int j = 0; j < inventMan.armour.Length; j++)
                    {
                        if (inventMan.armour[j].name == send.Value)
                        {
                            gearSprites.Add(inventMan.armour[j].GetComponent<SpriteRenderer>().sprite);
                        }
                    }
                    k++;
                    if (k > armour.Count) break;
                }
            }
        }
    }
}
