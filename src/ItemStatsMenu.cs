/*
 * Fills an item details panel when it is enabled. OnEnable finds the selected item's prefab by
 * name in the inventory manager's item, weapon and armour arrays, then finds the matching instance
 * under the Inventory-tagged object, and finally calls GetStats. GetStats writes a title and
 * description plus either a uses counter (type 0) or nonzero stats split across two Text columns.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ItemStatsMenu : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }

    public GameObject gameMan;
    public UIManager UIman;
    public InventoryManager inventMan;
    public Text textStats;
    public Text leftStats;
    public Text rightStats;
    public GameObject items;
    public Item item;
    public ItemStats itemStats;
    public GameObject itemInst;

    private void OnEnable()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        inventMan = gameMan.GetComponent<InventoryManager>();
        // The panel's first child holds the description Text as its own first child; the stat
        // columns, when present, are its second and third children.
        textStats = gameObject.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();

        // Only panels whose first child has more than two children get stat columns; otherwise
        // leftStats and rightStats keep whatever value they had, and GetStats writes to them for
        // any item whose type is not 0.
        if (gameObject.transform.GetChild(0).childCount > 2)
        {
            leftStats = gameObject.transform.GetChild(0).transform.GetChild(1).GetComponent<Text>();
            rightStats = gameObject.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>();
        }

        // The three searches run in turn without stopping, so a name found in more than one array
        // resolves to the last match: armour over weapons over items.
        for (int i = 0; i < inventMan.items.Length; i++)
        {
            if (inventMan.items[i].name == UIman.item)
            {
                items = inventMan.items[i];
            }
        }

        for(int i = 0; i < inventMan.weapons.Length; i++)
        {
            if(inventMan.weapons[i].name == UIman.item)
            {
                items = inventMan.weapons[i];
            }
        }

        for(int i = 0; i < inventMan.armour.Length; i++)
        {
            if (inventMan.armour[i].name == UIman.item)
            {
                items = inventMan.armour[i];
            }
        }

        item = items.GetComponent<Item>();
        itemStats = items.GetComponent<ItemStats>();
        itemInst = GameObject.FindGameObjectWithTag("Inventory");

        // If no child shares the prefab's name, itemInst stays the Inventory object itself.
        for (int i = 0; i < itemInst.transform.childCount; i++)
        {
            if (itemInst.transform.GetChild(i).name == items.name)
            {
                itemInst = itemInst.transform.GetChild(i).gameObject;
            }
        }

        GetStats();
    }

    public void GetStats()
    {
        StringBuilder builder = new StringBuilder("<b>" + items.name + "</b>\n" + item.desc + "\n");

        // Uses come from the instance's ItemStats and the limit from the prefab's, so uses 2 and
        // maxUses 5 print 2/5.
        if(item.type == 0)
        {
            builder.Append(("No. of Uses: " + itemInst.GetComponent<ItemStats>().uses + "/" + itemStats.maxUses));
        }

        textStats.text = builder.ToString();
        builder.Clear();

        // Zero stats are left out; atk 3, def 0 and avo 2 give a left column of Atk: 3 and a right
        // column of Avo: 2.
        if (item.type != 0)
        {
            if (itemStats.health != 0)
            {
                builder.AppendLine("Health: " + itemStats.health);
            }
            if (itemStats.mana != 0)
            {
                builder.AppendLine("Mana: " + itemStats.mana);
            }
            if (itemStats.atk != 0)
            {
                builder.AppendLine("Atk: " + itemStats.atk);
            }
            if (itemStats.def != 0)
            {
                builder.AppendLine("Def: " + itemStats.def);
            }
            if (itemStats.spd != 0)
            {
                builder.AppendLine("Spd: " + itemStats.spd);
            }
            leftStats.text = builder.ToString();
            builder.Clear();

            if (itemStats.avo != 0)
            {
                builder.AppendLine("Avo: " + itemStats.avo);
            }
            if (itemStats.acc != 0)
            {
                builder.AppendLine("Acc: " + itemStats.acc);
            }
            if (itemStats.dex != 0)
            {
                builder.AppendLine("Dex: " + itemStats.dex);
            }
            if (itemStats.mag != 0)
            {
                builder.AppendLine("Mag: " + itemStats.mag);
            }
            if (itemStats.res != 0)
            {
                builder.AppendLine("Res: " + itemStats.res);
            }
            rightStats.text = builder.ToString();
            builder.Clear();
        }

    }
}
