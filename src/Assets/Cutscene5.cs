/*
 * Runs a longer scene that starts when the player walks into this trigger, but only after
 * `cutscene4` is marked done and `cutscene5` is not. `MoveChars` brings the three party members in
 * below the player and then opens the first line. From there `Update` moves the `waiting` counter
 * forward one line each time `GameManage.dialog` clears. At steps 7 and 11 it hands off to
 * `TerrianMove` and `House`, which play their own actions and set `waiting` past the step. At step
 * 31, `Dialog` starts `Fade`, which sets `cutscene5`, stops the music and spawns the `GameClear`
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;

public class Cutscene5 : MonoBehaviour
{
    /// <summary>
    /// Slots 0 to 2 are the party members and slot 3 is the Terrian object. These are
    /// Inspector-assigned and used from `Start` on with no null checks.
    /// </summary>
    public GameObject[] chars;

    public string msg;
    public GameObject dialog;
    public string curName;
    public Sprite curPort;

    /// <summary>
    /// Prefab created for each fade. Its first child's Animator has a "fade" bool that is set two
    /// seconds after it is created.
    /// </summary>
    public GameObject FadeToBlack;
    public GameObject house;

    public GameObject GameClear;

    /// <summary>
    /// `audioClip1` is loaded by `TerrianMove` and `audioClip2` by `House`; the source starts with
    /// whatever clip it was given in the Inspector.
    /// </summary>
    public AudioClip audioClip1;
    public AudioClip audioClip2;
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
    private GameObject player;
    /// <summary>
    /// All Bounds-tagged objects, gathered once in `Start`, so that entering this trigger can
    /// silence their music.
    /// </summary>
    private GameObject[] bounds;

    /// <summary>
    /// Line and step counter. Values 0 to 6, 8 to 10 and 12 to 30 pick lines. Value 7 plays
    /// `TerrianMove`, 11 plays `House`, and 31 ends the scene through `Fade`.
    /// </summary>
    public int waiting;
    /// <summary>
    /// Set by `MoveChars`. `Update` advances nothing until it is true, and a second entry into the
    /// trigger will not bring the party in again.
    /// </summary>
    public bool start;
    /// <summary>
    /// Set by `Fade` so that step 31 in `Dialog` only starts the fade once.
    /// </summary>
    public bool init;
    /// <summary>
    /// Set at the end of `TerrianMove`. During that coroutine, the raised `dialog` flag is what
    /// keeps it from being started again.
    /// </summary>
    public bool move;


    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        gameMan = GameObject.FindGameObjectWithTag("GameController");

        anim = player.GetComponent<Animator>();
        chaseAnim = chars[0].GetComponent<Animator>();
        courtneyAnim = chars[1].GetComponent<Animator>();
        matildaAnim = chars[2].GetComponent<Animator>();
        terrianAnim = chars[3].GetComponent<Animator>();

        audioSource = GetComponent<AudioSource>();

        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        bounds = GameObject.FindGameObjectsWithTag("Bounds");
    }

    // Update is called once per frame
    void Update()
    {
        dialogText = GameObject.FindGameObjectWithTag("Dialog");
        // Steps 7 and 11 are left out because they are actions, not lines. The upper bound of 32
        // is never reached, since `Dialog` stops raising `waiting` at 31.
        if (start && waiting != 7 && waiting != 11 && waiting < 32 && !gameMan.GetComponent<GameManage>().dialog)
        {
            if (dialogText != null)
            {
                // Removes the previous dialog prefab through the grandparent of its tagged text
                // object, the same root that `Dialog` creates.
                Destroy(dialogText.transform.parent.transform.parent.gameObject);
                dialogText = null;
                gameMan.GetComponent<GameManage>().dialog = false;
            }

            if (dialogText == null)
            {
                // Raised before `Dialog` starts so that this branch waits for the new line to be
                // dismissed before it matches again.
                gameMan.GetComponent<GameManage>().dialog = true;
                StartCoroutine(Dialog());
            }
        }

        if (waiting == 7 && !gameMan.GetComponent<GameManage>().dialog && !move) { StartCoroutine(TerrianMove()); }
        // There is no extra flag for step 11. `House` raises `dialog` before its first yield,
        // which blocks this branch from the next frame onward.
        if (waiting == 11 && !gameMan.GetComponent<GameManage>().dialog ) { StartCoroutine(House()); }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only reacts after the earlier scene is marked done and while this one is still open.
        // Reentering after `Fade` has set `cutscene5` does nothing.
        if (collision.tag == "Player" && gameMan.GetComponent<GameManage>().cutscene4 && !gameMan.GetComponent<GameManage>().cutscene5)
        {
            // Stops the music on every other Bounds object that has an AudioSource. Objects with
            // the same name as this one are skipped, which includes this object itself.
            for (int i = 0; i < bounds.Length; i++) { if (bounds[i].GetComponent<AudioSource>() != null && bounds[i].name != gameObject.name) { bounds[i].GetComponent<AudioSource>().Stop(); } }
            audioSource.Play();

            gameMan.GetComponent<GameManage>().dialog = true;
            // The trigger can fire again before `MoveChars` reaches its first yield, but `start`
            // is set synchronously at its top, so only the first entry starts it.
            if (!start) { StartCoroutine(MoveChars()); }
        }
    }

    public IEnumerator Dialog()
    {
        // A new box is created only when none exists from this run and `Update` found no tagged
        // text this frame.
        if (diagBox == null && dialogText == null)
        {
            diagBox = Instantiate(dialog);
            dialogbox = diagBox.transform.GetChild(0).transform.GetChild(0).gameObject;
            dialogbox.GetComponentInChildren<TextMeshProUGUI>().text = "";
            gameMan.GetComponent<GameManage>().NPC = "Cutscene";

            StringBuilder voice = new StringBuilder();
            if (waiting == 0) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Terrian, it's dangerous up there! Come down and talk to us, let us find a way to help you!"); }
            else if (waiting == 1) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=50%>Talk to <i>me</i> brother...I'm your sister..."); }
            else if (waiting == 2) { curName = "Terrian"; curPort = chars[3].GetComponent<Terrian>().port; voice.Clear(); voice.Append("<size=100%>There is nothing you can do sister..."); }
            else if (waiting == 3) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Brother! Wait..."); }
            else if (waiting == 4) { curName = "Terrian"; curPort = chars[3].GetComponent<Terrian>().port; voice.Clear(); voice.Append("<size=100%>He will take his secrets with him to a watery grave..."); }
            else if (waiting == 5) { curName = "Brendan"; curPort = player.GetComponent<Movement>().port; voice.Clear(); voice.Append("<size=100%>What...?"); }
            else if (waiting == 6) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Oh my god...<size=200%>Brother no!<br><size=300%>Brother!!!"); }
            else if (waiting == 8) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=300%>No!!!"); }
            else if (waiting == 9) { curName = "Brendan"; curPort = player.GetComponent<Movement>().port; voice.Clear(); voice.Append("<size=100%>Matilda...I'm sorry...<br><br><br>He's gone...There's nothing we can do..."); }
            else if (waiting == 10) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Brother..."); }
            else if (waiting == 12) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Uhh..."); }
            else if (waiting == 13) { curName = "Chase"; curPort = chars[0].GetComponent<Chase>().port; voice.Clear(); voice.Append("<size=100%>How are you feeling Matilda?"); }
            else if (waiting == 14) { curName = "Courtney"; curPort = chars[1].GetComponent<Courtney>().port; voice.Clear(); voice.Append("<size=100%>You passed out after..."); }
            else if (waiting == 15) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=80%>Terrian..."); }
            else if (waiting == 16) { curName = "Brendan"; curPort = player.GetComponent<Movement>().port; voice.Clear(); voice.Append("<size=100%>I'm sorry Matilda...He didn't deserve to die. We have a strong suspicion that he was under a mind control spell."); }
            else if (waiting == 17) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>What? But thats...<br>He's the most powerful mage I know, who could be strong enough to control him like that?"); }
            else if (waiting == 18) { curName = "Chase"; curPort = chars[0].GetComponent<Chase>().port; voice.Clear(); voice.Append("<size=100%>We talked it over while you were out, and we feel like we should try and find answers for you.<br>Find out who did this."); }
            else if (waiting == 19) { curName = "Courtney"; curPort = chars[1].GetComponent<Courtney>().port; voice.Clear(); voice.Append("<size=100%>We wanted to let you know that we will return when we have answers. Is there anything you need before we go..."); }
            else if (waiting == 20) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Wait...I'm coming with you!"); }
            else if (waiting == 21) { curName = "Courtney"; curPort = chars[1].GetComponent<Courtney>().port; voice.Clear(); voice.Append("<size=100%>Not in that shape..."); }
            else if (waiting == 22) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Give me a day. I know you are already on your own quest, but if you can spare me a day...<br>I promise I will be a boon on your quest as well. If you are going to help me, I cannot refuse to help you on your quest as well.<br>It is the right thing to do."); }
            else if (waiting == 23) { curName = "Brendan"; curPort = player.GetComponent<Movement>().port; voice.Clear(); voice.Append("<size=100%>Hmm..."); }
            else if (waiting == 24) { curName = "Chase"; curPort = chars[0].GetComponent<Chase>().port; voice.Clear(); voice.Append("<size=100%>We don't have any leads now anyway Brendan. Not on Hannah or your brother Matilda.<br>I say we all set off for Portsea again tomorrow, and we'll talk to Sigfried and see what we can find out."); }
            else if (waiting == 25) { curName = "Brendan"; curPort = player.GetComponent<Movement>().port; voice.Clear(); voice.Append("<size=100%>Are you up for that Matilda?"); }
            else if (waiting == 26) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Hmhm. I am."); }
            else if (waiting == 27) { curName = "Brendan"; curPort = player.GetComponent<Movement>().port; voice.Clear(); voice.Append("<size=100%>It's settled then, we leave for Portsea at sun up tomorrow."); }
            else if (waiting == 28) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Thank you all for showing me such care..."); }
            else if (waiting == 29) { curName = "Chase"; curPort = chars[0].GetComponent<Chase>().port; voice.Clear(); voice.Append("<size=100%>Aww shucks, it's nothing!"); }
            else if (waiting == 30) { curName = "Courtney"; curPort = chars[1].GetComponent<Courtney>().port; voice.Clear(); voice.Append("<size=100%>We'll leave you be Matilda. Rest up, we all have a big day tomorrow."); }

            else if (waiting == 31 && !init) { Destroy(diagBox); StartCoroutine(Fade()); StopCoroutine(Dialog()); yield break; }

            msg = voice.ToString();
            dialogbox.GetComponent<ScrollText>().diagName = curName;
            dialogbox.GetComponent<ScrollText>().diagPort = curPort;

            yield return new WaitForSecondsRealtime(0.75f);
            // After the 0.75-second delay the box may already be gone. Only when it still exists
            // and the step is below 31 are the text and `ScrollText` started and `waiting` raised
            // by one.
            if (dialogbox != null && waiting < 31)
            {
                StartCoroutine(dialogbox.GetComponent<ScrollText>().GetCharInfo());
                yield return new WaitForSecondsRealtime(0.5f);
                dialogbox.GetComponentInChildren<TextMeshProUGUI>().text = msg;
                waiting++;
            }
        }

        diagBox = null;
        StopCoroutine(Dialog());
    }

    public IEnumerator MoveChars()
    {
        start = true;
        // Restores normal time scale. All the waits below are realtime, so only the physics moves
        // depend on it.
        Time.timeScale = 1f;
        
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        yield return new WaitForSecondsRealtime(1f);

        chars[0].GetComponent<SpriteRenderer>().enabled = true;
        // Each member is shown at an offset from the player and slides down at about 50 units per
        // second, then freezes facing up. Slots 0, 2 and 1 start at x offsets 0, 15 and 30, all 20
        // units below the player, so they end in a row. Slots 0 and 1 move for 1 second (about 50
        // units), slot 2 for 0.5 seconds (about 25).
        chars[0].transform.position = player.transform.position + new Vector3(0, -20, 0);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(-1f, -50f);
        // Colliders are turned off while the members move, so they pass through the scene's bounds
        // and the player.
        chars[0].GetComponent<CircleCollider2D>().enabled = false;
        chars[0].GetComponent<BoxCollider2D>().enabled = false;

        chaseAnim.SetInteger("dirY", -1);
        chaseAnim.SetBool("isMoving", true);

        yield return new WaitForSecondsRealtime(1f);
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        chaseAnim.SetInteger("dirY", 1);
        chaseAnim.SetBool("isMoving", false);

        yield return new WaitForSecondsRealtime(0.5f);
        chars[1].GetComponent<SpriteRenderer>().enabled = true;
        chars[1].transform.position = player.transform.position + new Vector3(30, -20, 0);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(1f, -50f);
        chars[1].GetComponent<CircleCollider2D>().enabled = false;
        chars[1].GetComponent<BoxCollider2D>().enabled = false;

        courtneyAnim.SetInteger("dirY", -1);
        courtneyAnim.SetBool("isMoving", true);

        yield return new WaitForSecondsRealtime(1f);
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        courtneyAnim.SetInteger("dirY", 1);
        courtneyAnim.SetBool("isMoving", false);

        yield return new WaitForSecondsRealtime(0.5f);
        chars[2].GetComponent<SpriteRenderer>().enabled = true;
        chars[2].transform.position = player.transform.position + new Vector3(15, -20, 0);
        chars[2].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[2].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -50f);
        chars[2].GetComponent<CircleCollider2D>().enabled = false;
        chars[2].GetComponent<BoxCollider2D>().enabled = false;

        matildaAnim.SetInteger("dirY", -1);
        matildaAnim.SetBool("isMoving", true);

        yield return new WaitForSecondsRealtime(0.5f);
        chars[2].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[2].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        matildaAnim.SetInteger("dirY", 1);
        matildaAnim.SetBool("isMoving", false);

        yield return new WaitForSecondsRealtime(1f);
        // The first line is started here directly, because `Update` only begins advancing lines
        // once `start` is true and `dialog` is false.
        StartCoroutine(Dialog());
        StopCoroutine(MoveChars());
    }

    public IEnumerator TerrianMove()
    {
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        // Raising `dialog` before the first yield blocks `Update` from starting this again during
        // the 3-second sequence, since `move` is only set at the end.
        gameMan.GetComponent<GameManage>().dialog = true;

        Time.timeScale = 1f;
        // The clip is swapped while stopped, and the new clip is only played once the fall is
        // over.
        audioSource.Stop(); audioSource.clip = audioClip1;

        chars[3].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        // The Terrian object moves up at 25 units per second for 1 second, about 25 units, before
        // the "fall" bool is set on its animator.
        chars[3].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 25f);

        terrianAnim.SetInteger("dirY", 1);
        terrianAnim.SetBool("isMoving", true);

        yield return new WaitForSecondsRealtime(1f);
        terrianAnim.SetBool("fall", true);

        yield return new WaitForSecondsRealtime(2f);
        // Jumps past step 7 to the line for step 8, and lowers `dialog` so that `Update` shows it.
        waiting = 8;
        move = true;
        audioSource.Play();
        gameMan.GetComponent<GameManage>().dialog = false;
        StopCoroutine(TerrianMove());
    }

    public IEnumerator House()
    {
        // Clears both the box found by tag and any box this script still holds, so nothing from
        // the earlier steps is left on screen during the fade.
        if (dialogText != null)
        {
            Destroy(dialogText.transform.parent.transform.parent.gameObject);
            dialogText = null;
        }
        if (diagBox != null) { Destroy(diagBox); diagBox = null; }

        gameMan.GetComponent<GameManage>().dialog = true;
        GameObject fade = Instantiate(FadeToBlack);

        yield return new WaitForSecondsRealtime(2f);
        fade.transform.GetChild(0).GetComponent<Animator>().SetBool("fade", true);
        audioSource.Stop(); audioSource.clip = audioClip2; audioSource.Play();
        // The area is switched while the screen is faded, before the positions change.
        gameMan.GetComponent<GameManage>().area = "House";

        yield return new WaitForSecondsRealtime(2f);
        Destroy(fade);

        // Places the player and the three members at fixed world positions, with facings set to
        // match. Slot 2 is also turned 90 degrees on z.
        player.transform.position = new Vector3(7433.9f, 512.6f, 0f);
        anim.SetInteger("dirX", 0);
        anim.SetInteger("dirY", -1);

        chars[0].transform.position = new Vector3(7473.2f, 498.5f, 0f);
        chaseAnim.SetInteger("dirX", -1);
        chaseAnim.SetInteger("dirY", 0);

        chars[1].transform.position = new Vector3(7476.9f, 465.4f, 0f);
        courtneyAnim.SetInteger("dirX", -1);
        courtneyAnim.SetInteger("dirY", 0);

        chars[2].transform.position = new Vector3(7433.5f, 470.3f, 0f);
        matildaAnim.SetInteger("dirX", 0);
        matildaAnim.SetInteger("dirY", -1);
        chars[2].transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 90);

        // Jumps past step 11 to the first line in the house. Lowering `dialog` lets `Update` show
        // it.
        waiting = 12;

        gameMan.GetComponent<GameManage>().dialog = false;
        StopCoroutine(House());
    }

    public IEnumerator Fade()
    {
        // Set first, so that step 31 in `Dialog` cannot start a second fade.
        init = true;
        GameObject fade = Instantiate(FadeToBlack);

        yield return new WaitForSecondsRealtime(2f);
        fade.transform.GetChild(0).GetComponent<Animator>().SetBool("fade", true);
        audioSource.Stop();
        // Marks the scene done before `GameClear` is spawned. This also stops `OnTriggerEnter2D`
        // from reacting again.
        gameMan.GetComponent<GameManage>().cutscene5 = true;
        Instantiate(GameClear);
        
        yield return new WaitForSecondsRealtime(2f);
        // Only the fade object is removed; the `GameClear` instance and this object are left in
        // place.
        Destroy(fade);
        StopCoroutine(Fade());
    }
}
