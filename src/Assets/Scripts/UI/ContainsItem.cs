/*
 * Lets the player search a container by pressing space while inside its trigger. With an item
 * assigned, FoundItem spawns it, gives it to the player, steps UIManager through pause screens,
 * adds it, and shows the found box; with no item, the empty box is shown. Both paths set the
 * GameManage.dialog flag and share the dialog field, which allows one box per visit until Close
 * clears it after the player leaves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;

public class ContainsItem : MonoBehaviour
{
    public string msg;
    public string prefix;
    public GameObject bubble;
    public GameObject item;
    public GameObject dialogNone;
    GameObject dialog;
    public GameObject dialogFound;
    GameObject gameMan;
    PartyManager partyMan;
    UIManager UIman;
    GameObject player;
    ChestOpen chestOpen;
    bool canSpeak;
    bool isTalking;
    /// <summary>
    /// Handle of the pending Close, kept so that entering the trigger again can cancel it before
    /// the bubble hides.
    /// </summary>
    Coroutine closing;
    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        partyMan = gameMan.GetComponent<PartyManager>();
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        player = GameObject.FindGameObjectWithTag("Player");
        chestOpen = gameObject.GetComponent<ChestOpen>();
        // "a " is the default article; Update may switch it to "an " or "some " and never sets it
        // back.
        prefix = "a ";
    }

    // Update is called once per frame
    void Update()
    {
        //check if player is already in conversation or not
        isTalking = gameMan.GetComponent<GameManage>().dialog;

        // Needs the player inside the trigger, no conversation running and a space press this
        // frame; setting the flag first keeps the next frame from repeating the search.
        if (canSpeak == true && isTalking == false && Input.GetKeyDown("space") == true)
        {
            gameMan.GetComponent<GameManage>().dialog = true;
            if(chestOpen != null)
            {
                chestOpen.open = true;
            }          
            gameMan.GetComponent<GameManage>().NPC = gameObject.name;
            if (item != null)
            {
                if (item.name.Contains("Iron") || item.name.Contains("Axe") || item.name.Contains("Apple"))
                {
                    prefix = "an ";
                }
                // This test runs after the "an " test, so a name matching both gets "some ": "Iron
                // Boots" gives "You found some Iron Boots!".
                if (item.name.Contains("Meat") || item.name.Contains("Ham") || item.name.Contains("Cheese") || item.name.Contains("Bread")|| item.name.Contains("Boots") || item.name.Contains("Armour"))
                {
                    prefix = "some ";
                }
                StringBuilder message = new StringBuilder("You found " + prefix + item.name + "!");
                msg = message.ToString();
                StartCoroutine(FoundItem());
            }
            //acts accordingly if the NPC contains no item
            else if (item == null)
            {
                StringBuilder message = new StringBuilder("It's empty.");
                msg = message.ToString();

                // The empty box is made only if none exists from this visit; Close clears dialog.
                if (dialog == null)
                {
                    dialog = Instantiate(dialogNone);
                    Dialog();
                }
            }
        }
    }

    //method to set active the bubble above npc
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == ("Player"))
        {
            if (closing != null) StopCoroutine(closing);
            bubble.GetComponent<Animator>().SetBool("close", false);
            bubble.SetActive(true);
            canSpeak = true;
        }
    }
    //method to reset npc bubble when layer not near npc
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == ("Player"))
        {
            closing = StartCoroutine(Close());
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {

    }
    public void Dialog()
    {
        if (dialog != null)
        {
            // The text component sits on the first child of the first child of the box.
            dialog.transform.GetChild(0).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = msg;
        }
    }
    public IEnumerator FoundItem()
    {
        //creates the item
        GameObject tempItem = Instantiate(item, player.transform.position + new Vector3(0f,40f,0f), Quaternion.identity);
        // Removes the "(Clone)" suffix Unity adds to instantiated objects, so the item keeps the
        // prefab's name.
        tempItem.name = tempItem.name.Replace("(Clone)", "");

        tempItem.GetComponent<ItemStats>().pick = true;

        //gives item ownership to player
        tempItem.GetComponent<Item>().member = player.GetComponent<Member>();
        tempItem.GetComponent<Item>().owner = player.name;

        //if type is key item
        if (tempItem.GetComponent<Item>().type == 0)
        {
            // Key items (type 0) go under the Inventory-tagged object and set pause screen 3;
            // other items go under the player.
            tempItem.transform.SetParent(GameObject.FindGameObjectWithTag("Inventory").transform);
            gameMan.GetComponent<GameManage>().pause = true;
            UIman.pauseScreen = 3;
        }
        //if type is not key item
        else
        {
            tempItem.transform.SetParent(player.transform);
            gameMan.GetComponent<GameManage>().pause = true;
            // Each party member not marked done is flagged added, marked incomplete and asked to
            // GetItems, then the screen switches to 2 after 0.1 s.
            for (int i = 0; i < partyMan.members.Length; i++)
            {
                if (partyMan.members[i].GetComponent<Member>().done == false)
                {
                    partyMan.members[i].GetComponent<Member>().added = true;
                    partyMan.members[i].GetComponent<Member>().complete = false;
                    partyMan.members[i].GetComponent<Member>().GetItems();
                }
            }         
            yield return new WaitForSecondsRealtime(0.1f);
            UIman.pauseScreen = 2;
        }
        // These waits use real time, unaffected by Time.timeScale. After 1 s the UI is set to the
        // player and screen 8, and the item is moved 2800 units below the player. After 0.5 s
        // more, AddItem runs, the game unpauses and the screen returns to 0.
        yield return new WaitForSecondsRealtime(1f);
        UIman.member = player.name; 
        UIman.pauseScreen = 8;
        tempItem.transform.position = player.transform.position +new Vector3(0f,-2800f,0f);
        yield return new WaitForSecondsRealtime(0.5f);
        tempItem.GetComponent<Item>().AddItem();
        gameMan.GetComponent<GameManage>().pause = false;
        UIman.pauseScreen = 0;
        if (dialog == null)
        {
            dialog = Instantiate(dialogFound);
            Dialog();
        }
        // Clearing item sends later searches of this container to the empty branch.
        item = null;
        StopCoroutine(FoundItem());
    }
    public IEnumerator Close()
    {
        if (bubble != null)
        {
            bubble.GetComponent<Animator>().SetBool("close",true);
            // canSpeak is cleared only when a bubble is set; the one-second wait gives the close
            // animation time to play, and clearing dialog lets the next visit create a box.
            canSpeak = false;
            yield return new WaitForSecondsRealtime(1f);
        }
        bubble.SetActive(false);
        dialog = null;
        StopCoroutine(Close());
    }
}
