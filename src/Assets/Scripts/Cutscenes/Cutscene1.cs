/*
 * Runs a staged scene in which two characters join the party, driven by the integer waiting that
 * Update checks each frame together with the shared GameManage.dialog flag. Entering the trigger
 * shows the first line and moves waiting from 0 to 1. When the flag is false again, MoveChars
 * walks both characters in and shows the second line (1 to 2). The next time it is false, the
 * popup announcement replaces the box (2 to 3), and the time after that Destroy folds both
 * characters into the player and sets waiting to 99.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Text;
using UnityEngine.EventSystems;

public class Cutscene1 : MonoBehaviour
{
    //variables for the movement of the characters
    public GameObject[] chars;

    //message to read out
    public string msg;
    //the dialog box used
    public GameObject dialog;
    /// <summary>
    /// Prefab that Update swaps into dialog for the closing announcement; Start sets its
    /// AudioSource clip from audioClip, so the instantiated copy carries that clip.
    /// </summary>
    public GameObject popup;
    public AudioClip audioClip;
    /// <summary>
    /// Speaker name and portrait that Dialog chooses for each stage and passes to ScrollText; both
    /// are cleared for the announcement.
    /// </summary>
    public string curName;
    public Sprite curPort;
    //referance to the dialog box prefab to not create more than one
    GameObject dialogbox;
    //reference to the text to see if it exists
    GameObject dialogText;
    //text reference for destruction
    GameObject diagBox;
    //variables for getting and referencing cominents and the game manager
    Animator anim;
    /// <summary>
    /// Animators of chars[0] and chars[1], used to play the walk-in and to reset their directions
    /// once they join.
    /// </summary>
    Animator chaseAnim;
    Animator courtneyAnim;
    GameObject gameMan;
    PartyManager partyMan;

    GameObject player;
    //used to check if cutscene has started
    bool init;
    //code to see which stage of the cutscene is taking place
    public int waiting;
    // Start is called before the first frame update
    void Start()
    {
        // Start expects tagged Player and GameController objects and at least two entries in
        // chars, with a Chase component on index 0 and a Courtney component on index 1, as Dialog
        // reads their portraits from them.
        player = GameObject.FindGameObjectWithTag("Player");
        anim = player.GetComponent<Animator>();
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        partyMan = gameMan.GetComponent<PartyManager>();
        chaseAnim = chars[0].GetComponent<Animator>();
        courtneyAnim = chars[1].GetComponent<Animator>();
        popup.GetComponent<AudioSource>().clip = audioClip;
        // A Chase component talks only when NPC equals its object's name, so this value keeps it
        // silent while the scene runs.
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
    }

    // Update is called once per frame
    void Update()
    {
        //checks if the dialog text exists or not
        dialogText = GameObject.FindGameObjectWithTag("Dialog");
        //activates when the characters have reached the position above the statue
        if (waiting == 1)
        {
            // Setting the flag before starting MoveChars stops later frames from starting it again
            // during its two seconds of waits, because waiting only becomes 2 when the Dialog call
            // at the end of MoveChars succeeds.
            if(gameMan.GetComponent<GameManage>().dialog == false)
            {
                gameMan.GetComponent<GameManage>().dialog = true;
                //set off movement coroutine
                StartCoroutine(MoveChars());
            }
        }
        //after movement has finished
        if(waiting == 2)
        {
            //only activates when a dialog is not currently in use
            if (gameMan.GetComponent<GameManage>().dialog == false)
            {
                //if there is an active dialog text
                if (dialogText != null)
                {
                    // Destroys the object two parents above the found text after a half-second
                    // real-time delay, so the old box stays visible briefly.
                    StartCoroutine(DestroyText(dialogText.transform.parent.transform.parent.gameObject));
                    dialogText = null;
                    // Because dialogText was just cleared, the next check passes in the same frame
                    // and sets the flag back to true, so this false never outlasts the frame.
                    gameMan.GetComponent<GameManage>().dialog = false;
                }               
                //creates the next dialog
                if (dialogText == null)
                {
                    gameMan.GetComponent<GameManage>().dialog = true;
                    // Changes the prefab that Dialog instantiates, so the third message appears in
                    // the popup instead of the usual box.
                    dialog = popup;
                    StartCoroutine(Dialog());
                }             
            }
        }
        //after the dialog has passed
        if (waiting == 3)
        {
            if (gameMan.GetComponent<GameManage>().dialog == false)
            {
                // Keys 1 and 2 go to chars[0] and chars[1] by their object names. Destroy sets
                // waiting to 99 before its first yield, and StartCoroutine runs up to that yield
                // at once, so this branch runs for only one frame.
                gameMan.GetComponent<PartyManager>().party.Add(1, chars[0].name);
                gameMan.GetComponent<PartyManager>().party.Add(2, chars[1].name);
                StartCoroutine(Destroy());
            }
        }
    }
    private IEnumerator DestroyText(GameObject diag)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        Destroy(diag);
    }
    //checks collision to see if player walks near and triggers cutscene
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // init becomes true only after Dialog has shown its box, so entering the trigger again
        // does not restart the scene.
        if (init == false)
        {
            // Battles are held off from the first line onward; Destroy hands this over to
            // GameManage.PreventBattle at the end.
            gameMan.GetComponent<GameManage>().preventBattle = true;
            StartCoroutine(Dialog());
        }
    }
    /// <summary>
    /// diagBox stays non-null through the yields below, so a second call made in that window skips
    /// the whole block; clearing it at the end lets the next stage build a new box.
    /// </summary>
    public IEnumerator Dialog()
    {
        if (diagBox == null && dialogText == null)
        {
            // The text holder is the first child of the first child of the new instance.
            diagBox = Instantiate(dialog);
            dialogbox = diagBox.transform.GetChild(0).transform.GetChild(0).gameObject;
            dialogbox.GetComponentInChildren<TextMeshProUGUI>().text = "";

            gameMan.GetComponent<GameManage>().NPC = "Cutscene";

            StringBuilder message = new StringBuilder();
            // Only stages 0 to 2 have text; any other value shows the box with an empty message
            // and still advances waiting.
            if (waiting == 0)
            {
                curName = "Chase";
                curPort = chars[0].GetComponent<Chase>().port;
                message.Append("<size=200%>So you're finally ready to go.\nWait for us!");
            }
            else if (waiting == 1)
            {
                curName = "Courtney";
                curPort = chars[1].GetComponent<Courtney>().port;
                message.Clear();
                message.Append("Let's Go Find Hannah.");
            }
            else if (waiting == 2)
            {
                // The one-second wait lets the previous box, which Update destroys after 0.5 s,
                // disappear before the announcement appears.
                yield return new WaitForSecondsRealtime(1f);
                curName = "";
                curPort = null;
                message.Clear();
                message.Append("<color=#FFFFFF>Chase and Courtney joined your party!");
            }
            msg = message.ToString();
            dialogbox.GetComponent<ScrollText>().diagName = curName;
            dialogbox.GetComponent<ScrollText>().diagPort = curPort;

            yield return new WaitForSecondsRealtime(0.005f);
            // If the box was destroyed during the short wait, waiting does not advance and this
            // stage's message can be shown again by a later call.
            if (dialogbox != null)
            {
                //halts movement and starts the dialog
                init = true;
                // Zeroing the player's direction parameters and forcing the idle state stops the
                // walk animation while the text plays.
                anim.SetInteger("dirX", 0);
                anim.SetInteger("dirY", 0);
                anim.Play("PlayerIdle");
                //starts the corroutine to output each character individually
                StartCoroutine(dialogbox.GetComponent<ScrollText>().GetCharInfo());

                dialogbox.GetComponentInChildren<TextMeshProUGUI>().text = msg;
                // The only place waiting advances; Update's next branch then waits for
                // GameManage.dialog to return to false.
                waiting++;
            }
            
        }
        diagBox = null;
        StopCoroutine(Dialog());
    }
    public IEnumerator MoveChars()
    {
        // Restores normal time scale so the Rigidbody velocities below move the characters; the
        // real-time waits do not depend on it.
        Time.timeScale = 1f;
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        // Chase starts 20 units left of and 90 below the player with both colliders off. At 100
        // units/s upward for 0.5 s it covers about 50 units, so it stops roughly 40 below the
        // player and is then frozen in place.
        chars[0].transform.position = player.transform.position + new Vector3(-20f,-90f, 0f);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(0f,100f);
        chars[0].GetComponent<CircleCollider2D>().enabled = false;
        chars[0].GetComponent<BoxCollider2D>().enabled = false;
        chaseAnim.SetInteger("dirY", 1);
        chaseAnim.SetBool("isMoving", true);
        yield return new WaitForSecondsRealtime(0.5f);
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        chaseAnim.SetInteger("dirY", 0);
        chaseAnim.SetBool("isMoving", false);
        yield return new WaitForSecondsRealtime(0.5f);

        // Courtney repeats the same walk, mirrored to 20 units right of the player, after Chase
        // has stopped.
        chars[1].transform.position = player.transform.position + new Vector3(20f, -90f,0f);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 100f);
        chars[1].GetComponent<CircleCollider2D>().enabled = false;
        chars[1].GetComponent<BoxCollider2D>().enabled = false;
        courtneyAnim.SetInteger("dirY", 1);
        courtneyAnim.SetBool("isMoving", true);
        yield return new WaitForSecondsRealtime(0.5f);
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        courtneyAnim.SetInteger("dirY", 0);
        courtneyAnim.SetBool("isMoving", false);
        yield return new WaitForSecondsRealtime(0.5f);
        // Showing Courtney's line here moves waiting from 1 to 2.
        StartCoroutine(Dialog());
        StopCoroutine(MoveChars());
    }
    public IEnumerator Destroy()
    {
        waiting = 99;
        yield return new WaitForSecondsRealtime(0.25f);
        // Both characters become children of the player and are placed at its position, with
        // sprites and colliders off, so they follow it unseen as party members.
        chars[0].transform.SetParent(player.transform);
        chars[1].transform.SetParent(player.transform);
        chars[0].transform.position = player.transform.position;
        chars[1].transform.position = player.transform.position;
        chaseAnim.SetInteger("dirX", 0);
        chaseAnim.SetInteger("dirY", 0);
        courtneyAnim.SetInteger("dirX", 0);
        courtneyAnim.SetInteger("dirY", 0);
        chars[0].GetComponent<SpriteRenderer>().enabled = false;
        chars[1].GetComponent<SpriteRenderer>().enabled = false;
        chars[0].GetComponent<BoxCollider2D>().enabled = false;
        chars[1].GetComponent<BoxCollider2D>().enabled = false;
        chars[0].GetComponent<CircleCollider2D>().enabled = false;
        chars[1].GetComponent<CircleCollider2D>().enabled = false;
        chars[0].AddComponent<Member>();
        chars[1].AddComponent<Member>();

        // Clears the dialog flag at once but keeps NPC as "Cutscene" for 5 more real seconds
        // before marking cutscene1 done.
        gameMan.GetComponent<GameManage>().dialog = false;
        yield return new WaitForSecondsRealtime(5f);
        gameMan.GetComponent<GameManage>().cutscene1 = true;
        gameMan.GetComponent<GameManage>().NPC = "";
        StartCoroutine(gameMan.GetComponent<GameManage>().PreventBattle());
        StopCoroutine(Destroy());
    }
}
