/*
 * Puts one item object, held as a child of a party member, into the inventory and equipment
 * bookkeeping, driven each frame by flags on the pause UI. The type field chooses the slot: 0 is a
 * shared inventory item, 1 a weapon, 2 a shield, 3 head, 4 arm and 5 leg. Weapons and armour are
 * counted in the parent Member's dictionaries, keyed by the object's name. Type 0 items are
 * counted in the inventory manager's itemList. newItem and added keep an item from being counted
 * twice. Giving an item away removes it from the old owner and reparents it under the new one,
 * then counts it again.
 */
using UnityEngine;

public class Item : MonoBehaviour {
    private GameObject player;
    private GameManage gameMan;
    private UIManager UIman;
    private PartyManager partyMan;
    private InventoryManager inventMan;
    public ItemStats itemStats;
    public Member member;
    public string owner;
    private string found;
    public bool newItem;
    public bool equipped;
    public bool equipable;
    private bool load;
    public int type;
    public string desc;
    public bool added = false;

    private void Start() {
        player = GameObject.FindGameObjectWithTag("Player");
        gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        partyMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<PartyManager>();
        inventMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<InventoryManager>();
        itemStats = GetComponent<ItemStats>();
        member = transform.parent.GetComponent<Member>();
        owner = transform.parent.name;
        newItem = true;
    }

    private void Update() {
        // party values are member names. found becomes owner only if owner appears among them, so
        // "found == owner" later means the holder is currently in the party.
        foreach (var mems in partyMan.party) {
            partyMan.party.TryGetValue(mems.Key, out string holder);
            if (holder == owner) {
                found = mems.Value;
            }
        }

        // While pause screen 2 is open, the owner is re-read from the parent every frame, since
        // giving an item can reparent it.
        if (gameMan.pause && UIman.pauseScreen == 2) {
            member = transform.parent.GetComponent<Member>();
            owner = transform.parent.name;
            LoadItems();
        }
        // Type 0 items register only after the inventory has been seeded and while it is not
        // flagged as drawn.
        if (gameMan.pause && inventMan.done && !inventMan.added && !added && newItem && type == 0) {
            AddItem();
        }
        if (UIman.equipCheck) {
            CheckEquip();
        }
        if (UIman.item == gameObject.name && UIman.member == owner && UIman.equip && !equipped) {
            Equip();
        }
        // The steps must run in this order. RemoveItem still needs the old owner to pass its party
        // check, then owner, parent and stats are switched. added is cleared so AddItem counts the
        // item again for the new owner. giveTo is cleared last so the transfer runs in one frame
        // only.
        if (UIman.item == gameObject.name && UIman.member == owner && UIman.giveTo != null && UIman.giveTo != "" && UIman.giveTo != owner) {
            member.RemoveItems(gameObject);
            RemoveItem();
            member.ShowItems();
            owner = UIman.giveTo;
            newItem = true;
            gameObject.transform.SetParent(GameObject.Find(UIman.giveTo).transform);
            member = transform.parent.GetComponent<Member>();
            itemStats.member = gameObject.transform.parent.gameObject;
            itemStats.memberStats = member.GetComponent<MemberStats>();
            added = false;
            member.AddItems(gameObject);
            AddItem();
            UIman.giveTo = null;
        }
    }

    public void LoadItems() {
        // Picked items are credited to the player's Member rather than the parent's.
        if (GetComponent<ItemStats>() != null && GetComponent<ItemStats>().pick) {
            member = player.GetComponent<Member>();
        } else {
            member = transform.parent.GetComponent<Member>();
        }
        foreach (var mems in partyMan.party) {
            partyMan.party.TryGetValue(mems.Key, out string holder);
            // load is never cleared in this class, so the counting below happens at most once for
            // each component.
            if (found == owner && !load) {
                member = transform.parent.GetComponent<Member>();
                load = true;
                foreach (var weapon in inventMan.Iweapons) {
                    inventMan.Iweapons.TryGetValue(weapon.Key, out string name);
                    if (gameObject.name == name && newItem && !added && found == owner) {
                        // member.weapons is keyed by item name. For example, a second "Sword"
                        // raises its entry from 1 to 2.
                        member.weapons[weapon.Value] += 1;
                        newItem = false;
                        added = true;
                        member.added = false;
                        // An item that is already equipped also becomes the member's current
                        // object for its slot and is no longer offered for equipping.
                        if (equipped && type == 1) {
                            transform.parent.GetComponent<Member>().equipWeap = gameObject;
                            equipable = false;
                        }
                    }
                }
                foreach (var arm in inventMan.Iarmour) {
                    inventMan.Iarmour.TryGetValue(arm.Key, out string name);
                    if (gameObject.name == name && newItem && !added && found == owner) {
                        member.armour[arm.Value] += 1;
                        newItem = false;
                        added = true;
                        member.added = false;
                        if (equipped && type == 2) {
                            transform.parent.GetComponent<Member>().equipShield = gameObject;
                            equipable = false;
                        } else if (equipped && type == 3) {
                            transform.parent.GetComponent<Member>().equipHead = gameObject;
                            equipable = false;
                        } else if (equipped && type == 4) {
                            transform.parent.GetComponent<Member>().equipArm = gameObject;
                            equipable = false;
                        } else if (equipped && type == 5) {
                            transform.parent.GetComponent<Member>().equipLeg = gameObject;
                            equipable = false;
                        }
                    }
                }
            }
        }
    }

    public void Equip() {
        equipped = true;
        equipable = false;
        // The UI request is cleared at once so Update doesn't call Equip again on the next frame.
        UIman.equip = false;
        UIman.equipable = false;
        if (equipped && type == 1) {
            // The slot must already hold an object with an Item. That object is marked unequipped
            // and equipable before the slot is pointed at this one.
            member.equipWeap.GetComponent<Item>().equipped = false;
            member.equipWeap.GetComponent<Item>().equipable = true;
            member.equipWeap = gameObject;
        } else if (equipped && type == 2) {
            member.equipShield.GetComponent<Item>().equipped = false;
            member.equipShield.GetComponent<Item>().equipable = true;
            member.equipShield = gameObject;
        } else if (equipped && type == 3) {
            member.equipHead.GetComponent<Item>().equipped = false;
            member.equipHead.GetComponent<Item>().equipable = true;
            member.equipHead = gameObject;
        } else if (equipped && type == 4) {
            member.equipArm.GetComponent<Item>().equipped = false;
            member.equipArm.GetComponent<Item>().equipable = true;
            member.equipArm = gameObject;
        } else if (equipped && type == 5) {
            member.equipLeg.GetComponent<Item>().equipped = false;
            member.equipLeg.GetComponent<Item>().equipable = true;
            member.equipLeg = gameObject;
        }
        member.ShowItems();
    }

    public void Unequip() {

    }

    public void CheckEquip() {
        member = transform.parent.GetComponent<Member>();
        if (UIman.item == gameObject.name && UIman.member == owner && !equipable) {
            UIman.equipable = false;
        }
        // Slots are compared by name, so an unequipped copy sharing a name with an equipped item
        // is treated the same as the equipped one. Either way it is reported as not equipable and
        // its flags are cleared.
        if (UIman.item == gameObject.name && UIman.member == owner && equipable) {
            if ((gameObject.name == member.equipWeap.name && !equipped) || 
                (gameObject.name == member.equipShield.name && !equipped) || 
                (gameObject.name == member.equipHead.name && !equipped) || 
                (gameObject.name == member.equipArm.name && !equipped) || 
                (gameObject.name == member.equipLeg.name && !equipped) || 
                equipped) {
                UIman.equipable = false;
                equipable = false;
                equipped = false;
                member.ShowItems();
            } else if ((gameObject.name != member.equipWeap.name && !equipped) || 
                (gameObject.name != member.equipShield.name && !equipped) || 
                (gameObject.name != member.equipHead.name && !equipped) || 
                (gameObject.name != member.equipArm.name && !equipped) || 
                (gameObject.name != member.equipLeg.name && !equipped)) {
                // If the branch above didn't match, the item is not equipped and its name differs
                // from all five slots, so this branch always matches and offers it for equipping.
                UIman.equipable = true;
                equipable = true;
                member.ShowItems();
            }
        }
    }

    public void RemoveItem() {
        foreach (var weapon in inventMan.Iweapons) {
            inventMan.Iweapons.TryGetValue(weapon.Key, out string name);
            // Weapon and armour counts drop only while the owner is in the party. The shared count
            // below drops without that check.
            if (gameObject.name == name && found == owner) {
                member.weapons[weapon.Value] -= 1;
            }
        }
        foreach (var arm in inventMan.Iarmour) {
            inventMan.Iarmour.TryGetValue(arm.Key, out string name);
            if (gameObject.name == name && found == owner) {
                member.armour[arm.Value] -= 1;
            }
        }
        foreach (var item in inventMan.Iitems) {
            inventMan.Iitems.TryGetValue(item.Key, out string name);
            if (gameObject.name == name) {
                // itemList is indexed by name, so the name must have been seeded by GetItems, or
                // the indexer throws.
                inventMan.itemList[item.Value] -= 1;
            }
        }
    }

    public void AddItem() {
        if (!added) {
            // found is recomputed here because a transfer has just changed owner.
            foreach (var mems in partyMan.party) {
                partyMan.party.TryGetValue(mems.Key, out string holder);
                if (holder == owner) {
                    found = mems.Value;
                }
            }

            foreach (var weapon in inventMan.Iweapons) {
                inventMan.Iweapons.TryGetValue(weapon.Key, out string name);
                if (gameObject.name == name && found == owner) {
                    member.weapons[weapon.Value] += 1;
                    // Weapons and armour are marked added whether or not newItem is set.
                    // Consumables also need newItem.
                    added = true;
                }
            }
            foreach (var arm in inventMan.Iarmour) {
                inventMan.Iarmour.TryGetValue(arm.Key, out string name);
                if (gameObject.name == name && found == owner) {
                    member.armour[arm.Value] += 1;
                    added = true;
                }
            }
            foreach (var item in inventMan.Iitems) {
                inventMan.Iitems.TryGetValue(item.Key, out string name);
                if (gameObject.name == name && newItem) {
                    inventMan.itemList[item.Value] += 1;
                    added = true;
                    newItem = false;
                    // Clearing the manager's added flag makes it redraw its slots the next time
                    // pause screen 3 opens.
                    inventMan.added = false;
                }
            }
        }
    }
}
