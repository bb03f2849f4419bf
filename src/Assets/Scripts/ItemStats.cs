/*
 * Holds an item's stat modifiers and applies them to a member's MemberStats. At Start, an equipped
 * item adds its bonuses to its parent once. On pause screen 3 a non-picked item counts itself into
 * the shared itemList. On screen 12, when the UI names this item and a target, it finds that
 * target by name and applies the item. Each use lowers the number of uses. When uses run out, the
 * item is removed from its owner's counts and from the inventory display.
 */
using UnityEngine;

public class ItemStats : MonoBehaviour {
    private GameManage gameMan;
    private UIManager UIman;
    private PartyManager partyMan;
    private InventoryManager inventMan;
    public AudioSource audioSource;
    public AudioClip heal;
    public AudioClip rev;
    public GameObject[] members;
    public GameObject player;
    public GameObject member;
    public MemberStats memberStats;
    public Item item;
    public int health;
    public int mana;
    public int atk;
    public int def;
    public int spd;
    public int avo;
    public int acc;
    public int dex;
    public int mag;
    public int res;
    public int mve;
    public int hit;
    public int rng;
    public bool consumable;
    public bool use;
    public int maxUses;
    public int uses;
    public bool revive;
    public bool pick;
    private bool load;

    private void Start() {
        gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        partyMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<PartyManager>();
        inventMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<InventoryManager>();

        audioSource = GetComponent<AudioSource>();
        member = gameObject.transform.parent.gameObject;
        memberStats = member.GetComponent<MemberStats>();
        item = gameObject.GetComponent<Item>();
        UpdateStats();
    }

    private void Update() {
        // Picked items never count themselves here.
        if (gameMan.pause && UIman.pauseScreen == 3 && !load && !pick) {
            LoadItems();
        }

        if (gameMan.pause && UIman.pauseScreen == 12 && UIman.item == gameObject.name && UIman.useOn != "") {
            members = GameObject.FindGameObjectsWithTag("Party");
            player = GameObject.FindGameObjectWithTag("Player");

            // A Party-tagged object with a matching name wins, otherwise the player is used. If no
            // object has the Party tag, the loop never runs and member keeps its earlier value.
            for (int i = 0; i < members.Length; i++) {
                if (members[i].name == UIman.useOn) {
                    member = members[i].gameObject;
                } else if (player.name == UIman.useOn) {
                    member = player.gameObject;
                }
            }
            memberStats = member.GetComponent<MemberStats>();
            // useOn is cleared inside UseItem, so the item is applied once for each request.
            use = true;                        
            UseItem();
        }
    }

    public void LoadItems() {
        foreach (var items in inventMan.Iitems) {
            inventMan.Iitems.TryGetValue(items.Key, out string name);
            // A name counts only after itemList has been seeded. load is set even when nothing
            // matched, so this check runs once.
            if (gameObject.name == name && !gameObject.GetComponent<Item>().added && inventMan.itemList.ContainsKey(name)) {
                inventMan.itemList[items.Value] += 1;
                gameObject.GetComponent<Item>().added = true;
                gameObject.GetComponent<Item>().newItem = false;
            }
        }
        load = true;
    }

    public void UpdateStats() {
        if (item.GetComponent<Item>().equipped) {
            // This runs only from Start, so an equipped item's bonuses are added once, when the
            // item is created.
            memberStats.health += health;
            memberStats.mana += mana;
            memberStats.atk += atk;
            memberStats.def += def;
            memberStats.spd += spd;
            memberStats.avo += avo;
            memberStats.acc += acc;
            memberStats.dex += dex;
            memberStats.mag += mag;
            memberStats.res += res;
            memberStats.mve += mve;
        }
    }

    public void UseItem() {
        if (consumable && use) {
            // health and mana lower accumulated damage and expend. For example, health 20 on
            // damage 35 leaves 15.
            memberStats.damage -= health;
            memberStats.expend -= mana;
            memberStats.atk += atk;
            memberStats.def += def;
            memberStats.spd += spd;
            memberStats.avo += avo;
            memberStats.acc += acc;
            memberStats.dex += dex;
            memberStats.mag += mag;
            memberStats.res += res;
            memberStats.mve += mve;
            if (revive) {
                Revive();
                memberStats.alive = true;
                // A revive item with zero health still removes one point of damage.
                if (health == 0) {
                    memberStats.damage--;
                }
            } else {
                Heal();
            }
        }
        UIman.useOn = "";
        use = false;
        // Revive items are used up after a single use. Other items lose one use each time; for
        // example, uses 3 becomes 2.
        if (revive) {
            uses = 0;
        } else {
            uses--;
        }
        if (uses <= 0) {
            // The shared count is lowered first, then the matching slot count, and then the slots
            // are redrawn.
            item.RemoveItem();
            inventMan.RemoveItems(gameObject);
            inventMan.ShowItems();
        }
    }

    public void Heal() {
        // Stopping first makes the new clip start from its beginning even if another sound is
        // playing.
        audioSource.Stop();
        audioSource.clip = heal;
        audioSource.Play();
    }

    public void Revive() {
        audioSource.Stop();
        audioSource.clip = rev;
        audioSource.Play();
    }
}
