/*
 * Runs a scripted confrontation that starts when the player enters this object's trigger. This
 * object's audio starts, and the character in chars[3] walks down until its Terrian component
 * reports a collision. The characters in chars[0] and chars[1] then run in, and a numbered series
 * of lines plays. Update polls waiting as a step index and uses GameManage.dialog as a handshake,
 * moving on only when that flag is false. Step 8 runs MatildaMove and step 14 shows a join popup
 * with the audio paused. Step 16 adds chars[2] to the party, resets the scene, sets cutscene3 and
 * calls GameManage.Battle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Cutscene3 : MonoBehaviour
{
    public GameObject[] chars;
    public string msg;
    public GameObject dialog;
    public GameObject popup;
    public string curName;
    public Sprite curPort;
    private AudioSource audioSource;
    private GameObject dialogbox;
    private GameObject dialogText;
    private GameObject diagBox;
    private Animator anim;
    private Animator chaseAnim;
    private Animator courtneyAnim;
    private Animator matildaAnim;
    private Animator terrianAnim;
    private GameObject gameMan;
    private PartyManager partyMan;
    private GameObject player;
    /// <summary>
    /// All objects tagged Bounds, collected once in Start; OnTriggerEnter2D uses them to stop the
    /// audio of every other Bounds object.
    /// </summary>
    private GameObject[] bounds;
    /// <summary>
    /// Set by the first Dialog call. Once it is true, re-entering the trigger replays the audio but
    /// does not restart the walk.
    /// </summary>
    private bool init;
    /// <summary>
    /// Step index shared by Update and the coroutines: 0 is started by MoveChars, 1–7 and 9–13 by
    /// Update, 8 is MatildaMove, 14 the join popup, 15 a closing line, 16 the party change and
    /// battle, and 99 parks the scene.
    /// </summary>
    public int waiting;
    /// <summary>
    /// Set by MoveChars before its first yield, so Update starts MoveChars only once after the
    /// collision.
    /// </summary>
    public bool start;
    /// <summary>
    /// Update's step-8 branch stays matched until MatildaMove sets waiting to 9; this flag keeps it
    /// from launching MatildaMove more than once.
    /// </summary>
    public bool move;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        anim = player.GetComponent<Animator>();
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        partyMan = gameMan.GetComponent<PartyManager>();
        chaseAnim = chars[0].GetComponent<Animator>();
        courtneyAnim = chars[1].GetComponent<Animator>();
        // chars must hold at least four entries: 0 and 1 run in, 2 joins the party, and 3 carries
        // the Terrian component.
        matildaAnim = chars[2].GetComponent<Animator>();
        terrianAnim = chars[3].GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        bounds = GameObject.FindGameObjectsWithTag("Bounds");
    }
    void Update()
    {
        dialogText = GameObject.FindGameObjectWithTag("Dialog");

        // Terrian.collided is polled every frame. The first time it is true, chars[3] is stopped,
        // frozen and set to its down-facing idle, and MoveChars starts and sets start at once.
        if (chars[3].GetComponent<Terrian>().collided && !start)
        {
            chars[3].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
            chars[3].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            terrianAnim.Play("DownIdle");
            terrianAnim.SetInteger("dirY", 0);
            terrianAnim.SetBool("isMoving", false);
            StopCoroutine(Terrian());
            StartCoroutine(MoveChars());
        }

        //Dialog active AND text not active, check if currently inside a dialog.
        //(Goes back to gameman to check for guards.)
        if (waiting != 0 && waiting != 8 && waiting < 14 && !gameMan.GetComponent<GameManage>().dialog)
        {
            // Handles steps 1–7 and 9–13. The previous box, reached as the text object's
            // grandparent, is destroyed at once rather than after a delay as at step 15. The flag
            // is then raised and Dialog opens the next line in the same frame.
            if (dialogText != null)
            {
                Destroy(dialogText.transform.parent.transform.parent.gameObject);
                dialogText = null;
                gameMan.GetComponent<GameManage>().dialog = false;
            }

            if (dialogText == null)
            {
                gameMan.GetComponent<GameManage>().dialog = true;

                StartCoroutine(Dialog());
            }
        }
        else if (waiting == 8 && !gameMan.GetComponent<GameManage>().dialog && !move)
        {
            // move stays true once MatildaMove starts, so this branch does not restart it, even
            // though it matches on every frame while waiting is 8.
            StartCoroutine(MatildaMove());
        }
        else if (waiting == 14 && !gameMan.GetComponent<GameManage>().dialog)
        {
            // Step 14 does the usual handover but pauses this object's audio before Dialog shows
            // the join popup.
            if (dialogText != null)
            {
                Destroy(dialogText.transform.parent.transform.parent.gameObject);
                dialogText = null;
                gameMan.GetComponent<GameManage>().dialog = false;
            }

            if (dialogText == null)
            {
                gameMan.GetComponent<GameManage>().dialog = true;
                audioSource.Pause();
                StartCoroutine(Dialog());
            }
        }
        else if (waiting == 15 && !gameMan.GetComponent<GameManage>().dialog)
        {
            if (dialogText != null)
            {
                // At step 15 the popup-based box is removed 0.5 s later through DestroyText, and
                // the paused audio resumes.
                StartCoroutine(DestroyText(dialogText.transform.parent.transform.parent.gameObject));
                dialogText = null;
                gameMan.GetComponent<GameManage>().dialog = false;
            }

            if (dialogText == null)
            {
                gameMan.GetComponent<GameManage>().dialog = true;
                audioSource.UnPause();
                StartCoroutine(Dialog());
            }
        }
        else if (waiting == 16 && !gameMan.GetComponent<GameManage>().dialog)
        {
            // chars[2]'s name is added to the party under key 3. This happens once, because
            // Destroy sets waiting to 99 before its first yield.
            gameMan.GetComponent<PartyManager>().party.Add(3, chars[2].name);
            StartCoroutine(Destroy());
        }
    }

    IEnumerator DestroyText(GameObject diag)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        Destroy(diag);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the Player starts the scene, and only until cutscene3 is set. Every other Bounds
        // object with an AudioSource is stopped before this object's audio plays; the name
        // comparison skips this object's own source.
        if (collision.tag == "Player" && !gameMan.GetComponent<GameManage>().cutscene3)
        {
            for(int i = 0; i < bounds.Length; i++)
            {
                if(bounds[i].GetComponent<AudioSource>() != null && bounds[i].name != gameObject.name)
                {
                    bounds[i].GetComponent<AudioSource>().Stop();
                }
            }
            audioSource.Play();

            // The walk starts only before the first line has been shown; after that, re-entering
            // only restarts the audio.
            if (!init)
            {
                StartCoroutine(Terrian());
            }
        }
    }

    //COROUTINES==========================================================================
    public IEnumerator Terrian()
    {
        // Sets the shared flags and timeScale, then sends chars[3] down at 25 units per second
        // with its walking animation. It ends after this one step, and the movement continues
        // until Update sees the collision.
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        gameMan.GetComponent<GameManage>().dialog = true;
        Time.timeScale = 1;
        chars[3].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[3].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -25f);
        terrianAnim.SetInteger("dirY", -1);
        terrianAnim.SetBool("isMoving", true);

        StopCoroutine(Terrian());
        yield break;
    }

    public IEnumerator Dialog()
    {
        if (diagBox == null && dialogText == null)
        {
            // Step 14 instantiates the popup prefab instead of the dialog box and waits 0.75 s for
            // it. It then uses the object tagged Dialog as the box, so diagBox stays null on this
            // path.
            if(waiting == 14)
            {
                gameMan.GetComponent<GameManage>().NPC = "Cutscene";
                Instantiate(popup);
                yield return new WaitForSecondsRealtime(0.75f);
                dialogbox = GameObject.FindGameObjectWithTag("Dialog");
            }
            else
            {
                diagBox = Instantiate(dialog);
                dialogbox = diagBox.transform.GetChild(0).transform.GetChild(0).gameObject;
            }
            dialogbox.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "";
            gameMan.GetComponent<GameManage>().NPC = "Cutscene";

            StringBuilder sb = new StringBuilder();
            if (waiting == 0)
            {
                curName = "Terrian";
                curPort = chars[3].GetComponent<Terrian>().port;

                sb.Append("<size=200%>Who the hell are you lot?<br><br>I don't have time for this...");
            }
            else if (waiting == 1)
            {
                curName = "Courtney";
                curPort = chars[1].GetComponent<Courtney>().port;

                sb.Clear();
                sb.Append("<size=200%>What the hell is wrong with you? Your sister is all beat up...");
            }
            else if (waiting == 2)
            {
                curName = "Terrian";
                curPort = chars[3].GetComponent<Terrian>().port;

                sb.Clear();
                sb.Append("<size=200%>Insolence! Do not talk of that which you know nothing about child!");
            }
            else if (waiting == 3)
            {
                curName = "Brendan";
                curPort = player.GetComponent<Movement>().port;

                sb.Clear();
                sb.Append("<size=80%>Look at the black around his eyes... He is definitely not himself.");
            }
            else if (waiting == 4)
            {
                curName = "Chase";
                curPort = chars[0].GetComponent<Chase>().port;

                sb.Clear();
                sb.Append("A possession spell?");
            }
            else if (waiting == 5)
            {
                curName = "Brendan";
                curPort = player.GetComponent<Movement>().port;

                sb.Clear();
                sb.Append("<size=80%>It must be extremely powerful to control such a strong mage. But who could've...?");
            }
            else if (waiting == 6)
            {
                curName = "Terrian";
                curPort = chars[3].GetComponent<Terrian>().port;

                sb.Clear();
                sb.Append("<size=200%>Enough of this! I have work to do!<br><br>Get out of my way or I'll break you!");
            }
            else if (waiting == 7)
            {
                curName = "Matilda";
                curPort = chars[2].GetComponent<Matilda>().port;

                sb.Clear();
                sb.Append("<size=200%>Brother! Stop!");
            }
            else if (waiting == 9)
            {
                curName = "Matilda";
                curPort = chars[2].GetComponent<Matilda>().port;

                sb.Clear();
                sb.Append("<size=200%>Stop this madness!");
            }
            else if (waiting == 10)
            {
                curName = "Terrian";
                curPort = chars[3].GetComponent<Terrian>().port;

                sb.Clear();
                sb.Append("<size=200%>Enough!<br><br><size=150%>If you will not leave me be, I will crush you all!<br><size=80%>Even you sister...");
            }
            else if (waiting == 11)
            {
                curName = "Matilda";
                curPort = chars[2].GetComponent<Matilda>().port;

                sb.Clear();
                sb.Append("Ugh this isn't right...");
            }
            else if (waiting == 12)
            {
                curName = "Brendan";
                curPort = player.GetComponent<Movement>().port;

                sb.Clear();
                sb.Append("It looks like we have no choice but to fight before we find a way to remove this possession spell.");
            }
            else if (waiting == 13)
            {
                curName = "Matilda";
                curPort = chars[2].GetComponent<Matilda>().port;

                sb.Clear();
                sb.Append("Let me help you, he's my brother so I must stop him.");
            }
            else if (waiting == 14)
            {
                // The join message has no speaker or portrait, and its color tag makes the text
                // white.
                curName = "";
                curPort = null;

                sb.Clear();
                sb.Append("<color=#FFFFFF>Matilda joined your party!");
            }
            else if(waiting == 15)
            {
                curName = "Brendan";
                curPort = player.GetComponent<Movement>().port;

                sb.Clear();
                sb.Append("Let's do this...");
            }

            // Name and portrait go to ScrollText at once; the text is written only after both
            // real-time delays.
            msg = sb.ToString();
            dialogbox.GetComponent<ScrollText>().diagName = curName;
            dialogbox.GetComponent<ScrollText>().diagPort = curPort;

            yield return new WaitForSecondsRealtime(0.75f);

            if (dialogbox != null)
            {
                // Before a line is written, the player and chars[2] turn to face the speaker: the
                // player faces down for steps 3–5. For step 13 the player faces left and chars[2]
                // right, and for steps 1, 6 and 14 both face up.
                if(waiting == 3 || waiting == 4 || waiting == 5)
                {
                    anim.SetInteger("dirY", -1);
                }
                if(waiting == 13)
                {
                    anim.SetInteger("dirX", -1);
                    matildaAnim.SetInteger("dirX", 1);
                    matildaAnim.SetInteger("dirY", 0);
                }
                else if (waiting == 1 || waiting == 6 || waiting == 14)
                {
                    anim.SetInteger("dirY", 1);
                    anim.SetInteger("dirX", 0);
                    matildaAnim.SetInteger("dirX", 0);
                    matildaAnim.SetInteger("dirY", 1);
                }
                // Setting init stops OnTriggerEnter2D from starting a second walk. The text
                // appears 0.5 s after GetCharInfo starts and then waiting advances; if the box
                // vanished during the wait, waiting is left unchanged.
                init = true;
                StartCoroutine(dialogbox.GetComponent<ScrollText>().GetCharInfo());
                yield return new WaitForSecondsRealtime(0.5f);
                dialogbox.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = msg;

                waiting++;
            }
        }
        // Only diagBox is cleared; the box itself stays until Update removes it at the next step.
        diagBox = null;
        StopCoroutine(Dialog());
    }

    public IEnumerator MoveChars()
    {
        // start is set before the first yield so that Update's collision check does not launch a
        // second copy on later frames.
        start = true;
        Time.timeScale = 1;
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        //Wait to let dialog box disappear to prevent char stutter.
        yield return new WaitForSecondsRealtime(1f);
        //Chase move to player.
        chars[0].GetComponent<SpriteRenderer>().enabled = true;
        // Chase appears 20 units left of and 20 below the player and moves down at 50 units per
        // second for 0.5 s, about 25 units, with colliders off; Courtney then mirrors this 20
        // units to the right.
        chars[0].transform.position = player.transform.position + new Vector3(-20f, -20f, 0f);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(-1f, -50f);
        chars[0].GetComponent<CircleCollider2D>().enabled = false;
        chars[0].GetComponent<BoxCollider2D>().enabled = false;
        chaseAnim.SetInteger("dirY", -1);
        chaseAnim.SetBool("isMoving", true);
        //Stop chase after they hit Brendan.
        yield return new WaitForSecondsRealtime(0.5f);
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        chaseAnim.SetInteger("dirY", 1);
        chaseAnim.SetBool("isMoving", false);
        //Wait then move courtney
        yield return new WaitForSecondsRealtime(0.5f);
        //Courtney move to player.
        chars[1].GetComponent<SpriteRenderer>().enabled = true;
        chars[1].transform.position = player.transform.position + new Vector3(20f, -20f, 0f);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(1f, -50f);
        chars[1].GetComponent<CircleCollider2D>().enabled = false;
        chars[1].GetComponent<BoxCollider2D>().enabled = false;
        courtneyAnim.SetInteger("dirY", -1);
        courtneyAnim.SetBool("isMoving", true);
        //Stop courtney after they hit Brendan.
        yield return new WaitForSecondsRealtime(0.5f);
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        courtneyAnim.SetInteger("dirY", 1);
        courtneyAnim.SetBool("isMoving", false);

        // One more real-time second passes before step 0 is shown.
        yield return new WaitForSecondsRealtime(1f);

        StartCoroutine(Dialog());
        StopCoroutine(MoveChars());
    }

    public IEnumerator MatildaMove()
    {
        // move is set before the first yield, because Update keeps matching step 8 on every frame
        // until waiting becomes 9.
        move = true;
        yield return new WaitForSecondsRealtime(0.5f);

        //Matilda move to player.
        chars[2].GetComponent<SpriteRenderer>().enabled = true;
        // chars[2] takes this object's x and y rotation with z zeroed and starts 80 units left of
        // and 90 below the player. It rises at 50 units per second for 2.2 s, about 110 units,
        // ending roughly 20 above the player's starting height.
        chars[2].transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 0f);
        chars[2].transform.position = player.transform.position + new Vector3(-80f, -90f, 0f);
        chars[2].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[2].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 50f);
        chars[2].GetComponent<CircleCollider2D>().enabled = false;
        chars[2].GetComponent<BoxCollider2D>().enabled = false;
        matildaAnim.SetInteger("dirY", 1);
        matildaAnim.SetBool("isMoving", true);
        //Stop matilda after they hit Terrian.
        yield return new WaitForSecondsRealtime(2.2f);
        chars[2].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[2].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        matildaAnim.SetInteger("dirY", 1);
        matildaAnim.SetBool("isMoving", false);

        yield return new WaitForSecondsRealtime(1f);
        // waiting becomes 9 only after a further real second, so Update opens the next line once
        // the walk has settled.
        waiting = 9;
        StopCoroutine(MatildaMove());
    }

    public IEnumerator Destroy()
    {
        // waiting goes to 99 before the first yield, so Update's step-16 branch, including the
        // party Add, runs only once.
        waiting = 99;

        yield return new WaitForSecondsRealtime(0.25f);

        // chars[2] is made a child of the player, loses its colliders and gains a Member
        // component, and the animators of chars 0 to 2 are reset to idle.
        chars[2].transform.SetParent(player.transform);

        chars[2].GetComponent<CircleCollider2D>().enabled = false;
        chaseAnim.SetInteger("dirX", 0);
        chaseAnim.SetInteger("dirY", 0);
        chaseAnim.SetBool("isMoving", false);
        courtneyAnim.SetInteger("dirX", 0);
        courtneyAnim.SetInteger("dirY", 0);
        courtneyAnim.SetBool("isMoving", false);
        matildaAnim.SetInteger("dirX", 0);
        matildaAnim.SetInteger("dirY", 0);
        matildaAnim.SetBool("isMoving", false);
        chars[2].GetComponent<BoxCollider2D>().enabled = false;
        chars[2].GetComponent<CircleCollider2D>().enabled = false;
        chars[2].AddComponent<Member>();
        // Clears the shared flags and sets cutscene3, so OnTriggerEnter2D no longer starts the
        // scene, then stops this object's audio.
        gameMan.GetComponent<GameManage>().dialog = false;
        gameMan.GetComponent<GameManage>().NPC = "";
        gameMan.GetComponent<GameManage>().cutscene3 = true;
        audioSource.Stop();
        // Removes every BoxCollider2D on this object; Battle is called last, after all of this
        // scene's state has been reset.
        foreach(BoxCollider2D b in gameObject.GetComponents<BoxCollider2D>())
        {
            Destroy(b);
        }

        gameMan.GetComponent<GameManage>().Battle();
        StopCoroutine(Destroy());
    }
}
