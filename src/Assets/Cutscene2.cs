/*
 * Plays a scripted scene once trigger is set. The two characters in chars run in beside the
 * player, a fixed sequence of lines is shown one dialog box at a time, and then the characters are
 * hidden on the player. Update works as a polling state machine keyed on waiting, the index of the
 * next line. It uses the shared GameManage.dialog flag as a handshake and starts the next step
 * only after that flag has gone false. Dialog writes one line and advances waiting, CharLook
 * covers step 5 with a head turn, and Destroy runs at step 14 and sets cutscene2 on the game
 * manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Cutscene2 : MonoBehaviour
{
    /// <summary>
    /// Polled by Update; the first frame it is true while start is still false, the scene begins.
    /// </summary>
    public bool trigger;
    private bool start;
    public GameObject[] chars;
    public string msg;
    public GameObject dialog;
    private GameObject dialogText;
    private GameObject diagBox;
    public GameObject popup;
    public AudioClip audioClip;
    public string curName;
    public Sprite curPort;
    private GameObject dialogbox;
    private Animator anim;
    private Animator chaseAnim;
    private Animator courtneyAnim;
    private Animator matildaAnim;
    private GameObject gameMan;
    private PartyManager partyMan;
    private GameObject player;
    private bool init;
    /// <summary>
    /// Index of the next line, shared by Update and every coroutine: 0 is played by MoveChars, 1–4
    /// and 6–13 by Update through Dialog, 5 is a pause handled by CharLook, 14 ends the scene, and
    /// 99 parks it so that no branch of Update matches again.
    /// </summary>
    public int waiting;

    void Start()
    {
        // Start needs an object tagged Player, one tagged GameController, at least two entries in
        // chars that carry Animators, and an Animator on this object; if any of them is missing,
        // it fails here.
        player = GameObject.FindGameObjectWithTag("Player");
        anim = player.GetComponent<Animator>();
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        partyMan = gameMan.GetComponent<PartyManager>();
        chaseAnim = chars[0].GetComponent<Animator>();
        courtneyAnim = chars[1].GetComponent<Animator>();
        matildaAnim = GetComponent<Animator>();
        popup.GetComponent<AudioSource>().clip = audioClip;
        // Marks the game manager as busy with a cutscene as soon as the scene loads, before
        // trigger is ever set.
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
    }
    void Update()
    {
        // Queried again every frame, so dialogText holds whichever Dialog-tagged object exists
        // now, or null when there is none.
        dialogText = GameObject.FindGameObjectWithTag("Dialog");

        //Start cutscene.
        if (trigger && !start)
        {
            // Zeroes the z rotation of this object and of its first child, places the child at a
            // fixed offset of (10.4, 38.5) from this object, and hides it before the scene runs.
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 0f);
            gameObject.transform.GetChild(0).transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 0f);
            gameObject.transform.GetChild(0).transform.position = transform.position + new Vector3(10.4f, 38.5f, 0f);
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            start = true;
            // start is set before MoveChars begins, so later frames skip this block while
            // MoveChars is still waiting.
            StartCoroutine(MoveChars());
        }

        //Dialog active AND text not active, check if currently inside a dialog.
        //(Goes back to gameman to check for guards.)
        if ((waiting != 0 && waiting != 5) && waiting < 14 && !gameMan.GetComponent<GameManage>().dialog)
        {
            // Runs for steps 1–4 and 6–13 once GameManage.dialog is false. The old box is reached
            // as the text object's grandparent and removed half a second later. dialogText is
            // nulled so that the block below opens the next line in this same frame.
            if (dialogText != null)
            {
                StartCoroutine(DestroyText(dialogText.transform.parent.transform.parent.gameObject));
                dialogText = null;
                gameMan.GetComponent<GameManage>().dialog = false;
            }

            if (dialogText == null)
            {
                // Raising the flag before Dialog starts keeps this branch from firing again on
                // later frames until something clears the flag.
                gameMan.GetComponent<GameManage>().dialog = true;

                StartCoroutine(Dialog());
            }
        }
        else if (waiting == 5 && !gameMan.GetComponent<GameManage>().dialog)
        {

            // CharLook sets waiting to 6 before its first yield, so this branch runs only once.
            StartCoroutine(CharLook());
        }
        else if (waiting == 14 && !gameMan.GetComponent<GameManage>().dialog)
        {
            // Destroy sets waiting to 99 before its first yield, so no branch matches after this.
            StartCoroutine(Destroy());
        }
    }

    /// <summary>
    /// Removes a dialog box after 0.5 s of real time, which Time.timeScale does not affect, so the
    /// old box stays on screen while the next one is created.
    /// </summary>
    IEnumerator DestroyText(GameObject diag)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        Destroy(diag);
    }
    //COROUTINES==========================================================================
    public IEnumerator Dialog()
    {
        // Opens a line only when neither a box from this coroutine nor Dialog-tagged text exists.
        // It instantiates the dialog prefab, reaches the box two levels down through first
        // children, and blanks its text. It then picks speaker, portrait and text from waiting.
        // Step 5 has no branch here because Update sends step 5 to CharLook.
        if (diagBox == null && dialogText == null)
        {
            diagBox = Instantiate(dialog);
            dialogbox = diagBox.transform.GetChild(0).transform.GetChild(0).gameObject;
            dialogbox.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "";
            gameMan.GetComponent<GameManage>().NPC = "Cutscene";

            StringBuilder sb = new StringBuilder();
            if (waiting == 0)
            {
                curName = "Chase";
                curPort = chars[0].GetComponent<Chase>().port;

                sb.Append("We're here looking for a powerful mage.");
            }
            else if (waiting == 1)
            {
                curName = "Courtney";
                curPort = chars[1].GetComponent<Courtney>().port;

                sb.Clear();
                sb.Append("Never mind that! Are you ok? You're hurt!");
            }
            else if (waiting == 2)
            {
                curName = "Matilda";
                curPort = GetComponent<Matilda>().port;

                sb.Clear();
                sb.Append("I'm a mage, I can heal my wounds. He just caught me by surprise... Bastard...");
            }
            else if (waiting == 3)
            {
                curName = "Brendan";
                curPort = player.GetComponent<Movement>().port;

                sb.Clear();
                sb.Append("Who did?");
            }
            else if (waiting == 4)
            {
                curName = "Matilda";
                curPort = GetComponent<Matilda>().port;

                sb.Clear();
                sb.Append("My brother. Terrian. He's probably the powerful mage you're looking for.");
            }
            else if (waiting == 6)
            {
                curName = "Courtney";
                curPort = chars[1].GetComponent<Courtney>().port;

                sb.Clear();
                sb.Append("Your brother!? Why would he do this to you!?");
            }
            else if (waiting == 7)
            {
                curName = "Chase";
                curPort = chars[0].GetComponent<Chase>().port;

                sb.Clear();
                sb.Append("And how is he the one we're looking for? My intel was solid!");
            }
            else if (waiting == 8)
            {
                curName = "Matilda";
                curPort = GetComponent<Matilda>().port;

                sb.Clear();
                // The size and br tags are TextMesh Pro rich-text tags, which the TextMeshProUGUI
                // component renders.
                sb.Append("<size=100%>Something's not right with him.<br>He's not himself lately... He's been locking himself in that damn tower for days on end. I don't know what's come over him.");
            }
            else if (waiting == 9)
            {
                curName = "Brendan";
                curPort = player.GetComponent<Movement>().port;

                sb.Clear();
                sb.Append("Hmm...We'll go check it out. You stay here and heal up.");
            }
            else if (waiting == 10)
            {
                curName = "Chase";
                curPort = chars[0].GetComponent<Chase>().port;

                sb.Clear();
                sb.Append("Don't worry, we'll get to the bottom of whatever is going on with your brother!");
            }
            else if (waiting == 11)
            {
                curName = "Matilda";
                curPort = GetComponent<Matilda>().port;

                sb.Clear();
                sb.Append("<size=200%>...<br><br><br>Thank you...");
            }
            else if (waiting == 12)
            {
                curName = "Courtney";
                curPort = chars[1].GetComponent<Courtney>().port;

                sb.Clear();
                sb.Append("By the way, what's your name?");
            }
            else if (waiting == 13)
            {
                curName = "Matilda";
                curPort = GetComponent<Matilda>().port;

                sb.Clear();
                sb.Append("Matilda. Thanks for asking. You all go on, I'll catch up with you.");
            }

            // The speaker's name and portrait go to ScrollText at once, but the text is kept in
            // msg and written only after the delays below.
            msg = sb.ToString();
            dialogbox.GetComponent<ScrollText>().diagName = curName;
            dialogbox.GetComponent<ScrollText>().diagPort = curPort;

            // Both waits use real time. After 0.75 s, if the box still exists,
            // ScrollText.GetCharInfo is started, the text is written 0.5 s later, and waiting
            // advances. If the box was destroyed meanwhile, waiting is left unchanged.
            yield return new WaitForSecondsRealtime(0.75f);

            if (dialogbox != null)
            {
                init = true;
                StartCoroutine(dialogbox.GetComponent<ScrollText>().GetCharInfo());
                yield return new WaitForSecondsRealtime(0.5f);
                dialogbox.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = msg;

                waiting++;
            }
        }
        // Clearing diagBox lets the next call create a fresh box; the box itself stays on screen
        // until Update removes it.
        diagBox = null;
        StopCoroutine(Dialog());
    }

    public IEnumerator MoveChars()
    {
        // timeScale is forced to 1 so that the velocity-driven movement below runs; the real-time
        // waits are unaffected either way.
        Time.timeScale = 1;
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        GetComponent<CircleCollider2D>().enabled = false;
        //Wait to let dialog box disappear to prevent char stutter.
        yield return new WaitForSecondsRealtime(1f);
        //Chase move to player.
        chars[0].GetComponent<SpriteRenderer>().enabled = true;
        // Chase appears 30 units left of and 20 below the player. It moves left at 50 units per
        // second with a slight downward drift for 0.5 s, about 25 units, with both colliders off.
        chars[0].transform.position = player.transform.position + new Vector3(-30f, -20f, 0f);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(-50f, -1f);
        chars[0].GetComponent<CircleCollider2D>().enabled = false;
        chars[0].GetComponent<BoxCollider2D>().enabled = false;
        chaseAnim.SetInteger("dirX", -1);
        chaseAnim.SetBool("isMoving", true);
        //Stop chase after they hit Brendan.
        yield return new WaitForSecondsRealtime(0.5f);
        // Zeroing the velocity and then freezing all constraints holds the character in place once
        // the run ends.
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        chaseAnim.SetInteger("dirX", 1);
        chaseAnim.SetBool("isMoving", false);
        //Wait then move courtney
        yield return new WaitForSecondsRealtime(0.5f);
        //Courtney move to player.
        chars[1].GetComponent<SpriteRenderer>().enabled = true;
        // Courtney repeats Chase's run but starts 20 units above the player instead of below and
        // drifts upward.
        chars[1].transform.position = player.transform.position + new Vector3(-30f, 20f, 0f);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(-50f, 1f);
        chars[1].GetComponent<CircleCollider2D>().enabled = false;
        chars[1].GetComponent<BoxCollider2D>().enabled = false;
        courtneyAnim.SetInteger("dirX", -1);
        courtneyAnim.SetBool("isMoving", true);
        //Stop courtney after they hit Brendan.
        yield return new WaitForSecondsRealtime(0.5f);
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        courtneyAnim.SetInteger("dirX", 1);
        courtneyAnim.SetBool("isMoving", false);
        //Brendan face matilda.
        yield return new WaitForSecondsRealtime(0.5f);
        // Matilda turns left and the player turns right, then Dialog plays step 0; Update starts
        // every later step.
        matildaAnim.SetInteger("dirX", -1);
        anim.SetInteger("dirX", 1);
        StartCoroutine(Dialog());
        StopCoroutine(MoveChars());
    }

    public IEnumerator CharLook()
    {
        // waiting jumps from 5 to 6 before any yield, so Update's step-5 branch fires once.
        // Because the flag is still false, Update can open step 6 while the player faces left for
        // 2 real seconds before turning back right.
        anim.SetInteger("dirX", -1);
        waiting = 6;

        yield return new WaitForSecondsRealtime(2f);
        anim.SetInteger("dirX", 1);

        StopCoroutine(CharLook());
    }

    public IEnumerator Destroy()
    {
        // waiting moves to 99 before the first yield so that Update stops starting this coroutine
        // on the following frames.
        waiting = 99;

        yield return new WaitForSecondsRealtime(0.25f);

        // Both characters become children of the player and are placed on it, with animators reset
        // to idle and sprites and colliders off, so they travel with the player unseen.
        chars[0].transform.SetParent(player.transform);
        chars[1].transform.SetParent(player.transform);
        //Reset charpositions.
        chars[0].transform.position = player.transform.position;
        chars[1].transform.position = player.transform.position;
        //Stop moving animations.
        chaseAnim.SetInteger("dirX", 0);
        chaseAnim.SetInteger("dirY", 0);
        chaseAnim.SetBool("isMoving", false);
        courtneyAnim.SetInteger("dirX", 0);
        courtneyAnim.SetInteger("dirY", 0);
        courtneyAnim.SetBool("isMoving", false);
        chars[0].GetComponent<SpriteRenderer>().enabled = false;
        chars[1].GetComponent<SpriteRenderer>().enabled = false;
        chars[0].GetComponent<BoxCollider2D>().enabled = false;
        chars[1].GetComponent<BoxCollider2D>().enabled = false;
        chars[0].GetComponent<CircleCollider2D>().enabled = false;
        chars[1].GetComponent<CircleCollider2D>().enabled = false;
        // Releases the shared dialog and NPC state and records that the scene has finished by
        // setting cutscene2 on the game manager.
        gameMan.GetComponent<GameManage>().dialog = false;
        gameMan.GetComponent<GameManage>().NPC = "";
        gameMan.GetComponent<GameManage>().cutscene2 = true;
    }
}
