/*
 * Plays a scripted scene after a battle: it locates the three party members and the Terrian-tagged
 * object, then steps through dialog lines and animations. The `waiting` counter is the shared
 * state. `Update` reads it each frame together with `GameManage.dialog` and `battle`, and decides
 * whether to show the next line (`Dialog`), start the move sequence (`Terrian`) or end the scene
 * (`Destroy`). Each coroutine moves `waiting` forward when it finishes. `Destroy` finally marks
 * `cutscene4` done on `GameManage`, gives control back to the player and removes this object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;

public class Cutscene4 : MonoBehaviour
{
    /// <summary>
    /// Start fills slots 0, 1 and 2 from Party-tagged objects whose names match its strings; a slot
    /// with no match keeps whatever was assigned in the Inspector.
    /// </summary>
    public GameObject[] chars;
    public GameObject terrian;
    
    public string msg;
    public GameObject dialog;
    public GameObject popup;
    public string curName;
    public Sprite curPort;
    
    private GameObject dialogbox;
    private GameObject dialogText;
    private GameObject diagBox;

    private Animator chaseAnim;
    private Animator courtneyAnim;
    private Animator matildaAnim;
    private Animator terrianAnim;

    private GameObject gameMan;
    private GameObject player;
    
    /// <summary>
    /// Step counter for the scene. Values 0, 1, 2 and 4 pick the line `Dialog` shows and are raised
    /// by one after it shows, 3 starts `Terrian`, 5 starts `Destroy`, and 99 is set by `Destroy` so
    /// that no `Update` branch matches again.
    /// </summary>
    public int waiting;
    public bool start;
    /// <summary>
    /// Set at the start of `Terrian` so that `Update` does not start a second copy while the
    /// waiting state is still 3.
    /// </summary>
    public bool move;


    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        GameObject[] party = GameObject.FindGameObjectsWithTag("Party");
        for (int i = 0; i < party.Length; i++)
        {
            // The name checks are independent, so if two Party objects share a name, the later one
            // in the array fills the slot.
            if (party[i].name == "Chase") { chars[0] = party[i]; }
            if (party[i].name == "Courtney") { chars[1] = party[i]; }
            if (party[i].name == "Matilda") { chars[2] = party[i]; }
        }

        terrian = GameObject.FindGameObjectWithTag("Terrian");
        // Lays the Terrian object on its side (z = -90) while the opening lines play; `Terrian`
        // puts it back to z = 0 before it moves.
        terrian.transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, -90);

        chaseAnim = chars[0].GetComponent<Animator>();
        courtneyAnim = chars[1].GetComponent<Animator>();
        matildaAnim = chars[2].GetComponent<Animator>();
        terrianAnim = terrian.GetComponent<Animator>();

        // Sets `NPC` to "Cutscene" on the game manager for the whole scene; `Destroy` clears it to
        // an empty string at the end.
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
    }

    // Update is called once per frame
    void Update()
    {
        // Opens the first line once the battle is over. There is no `dialog` check here, so this
        // branch fires on every frame that `waiting` is still 0.
        if (!gameMan.GetComponent<GameManage>().battle && waiting == 0) { StartCoroutine(Dialog()); }

        dialogText = GameObject.FindGameObjectWithTag("Dialog");
        // Moves on to the next line for steps 1, 2 and 4 only after `GameManage.dialog` has gone
        // false. Step 3 is left out because it plays the move sequence instead of a line.
        if (waiting != 0 && waiting != 3 && waiting < 5 && !gameMan.GetComponent<GameManage>().dialog)
        {
            if (dialogText != null)
            {
                // The tagged text object sits two levels below the dialog prefab root (`Dialog`
                // reaches it through child(0).child(0)), so the grandparent is the whole previous
                // box.
                Destroy(dialogText.transform.parent.transform.parent.gameObject);
                dialogText = null;
                gameMan.GetComponent<GameManage>().dialog = false;
            }
            
            if (dialogText == null)
            {
                // Setting the flag before the coroutine starts keeps this branch from matching
                // again on the next frame, before the new line is up.
                gameMan.GetComponent<GameManage>().dialog = true;
                StartCoroutine(Dialog());
            }
        }

        if (waiting == 3 && !gameMan.GetComponent<GameManage>().dialog && !move) { StartCoroutine(Terrian()); }
        if (waiting == 5 && !gameMan.GetComponent<GameManage>().dialog) { StartCoroutine(Destroy()); }
    }

    public IEnumerator Terrian()
    {
        // Set before the first yield, and `dialog` is raised too, so the step-3 branch in `Update`
        // cannot start this again during the 7-second sequence.
        move = true;
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
        gameMan.GetComponent<GameManage>().dialog = true;
        // The scene resets the time scale to normal here. Every wait in this class uses realtime
        // seconds, so the timing of the script itself does not depend on the scale.
        Time.timeScale = 1f;

        

        terrian.transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, 0);
        yield return new WaitForSecondsRealtime(2f);

        terrian.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        // At 50 units per second for the 5-second wait below, the object moves about 250 units to
        // the right before it is frozen again.
        terrian.GetComponent<Rigidbody2D>().velocity = new Vector2(50f, 0f);

        terrianAnim.SetInteger("dirX", 1);
        terrianAnim.SetBool("isMoving", true);

        yield return new WaitForSecondsRealtime(5f);
        terrian.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        terrian.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0f);
        // After the move, the object jumps 200 units back on x and 400 up on y, and is set to face
        // up without animating.
        terrian.transform.position = new Vector3(terrian.transform.position.x-200f, terrian.transform.position.y+400f, terrian.transform.position.z);
        terrianAnim.SetInteger("dirX", 0);
        terrianAnim.SetInteger("dirY", 1);
        terrianAnim.SetBool("isMoving", false);

        // Moves to the final line, step 4. Dropping `dialog` below lets `Update` show it.
        waiting = 4;

        gameMan.GetComponent<GameManage>().dialog = false;
        StopCoroutine(Terrian());
    }

    public IEnumerator Dialog()
    {
        // The player stays frozen until `Destroy` turns movement back on.
        player.GetComponent<Movement>().movement = false;

        // A new box is only created when no box from this run exists and `Update` found no tagged
        // text this frame.
        if (diagBox == null && dialogText == null)
        {
            diagBox = Instantiate(dialog);
            dialogbox = diagBox.transform.GetChild(0).transform.GetChild(0).gameObject;
            dialogbox.GetComponentInChildren<TextMeshProUGUI>().text = "";
            gameMan.GetComponent<GameManage>().NPC = "Cutscene";

            StringBuilder voice = new StringBuilder();
            if (waiting == 0) { curName = "Terrian"; curPort = terrian.GetComponent<Terrian>().port; voice.Append("<size=100%>Urgh...God damn it..."); }
            else if (waiting == 1) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=100%>Brother, what has happened to you? You can't win against all of us. Come home so we can..."); }
            else if (waiting == 2) { curName = "Terrian"; curPort = terrian.GetComponent<Terrian>().port; voice.Clear(); voice.Append("<size=200%>Silence!<br><br>I will not so easily be defeated!"); }
            else if (waiting == 4) { curName = "Matilda"; curPort = chars[2].GetComponent<Matilda>().port; voice.Clear(); voice.Append("<size=200%>Brother! Wait..."); }

            msg = voice.ToString();
            dialogbox.GetComponent<ScrollText>().diagName = curName;
            dialogbox.GetComponent<ScrollText>().diagPort = curPort;

            // The 0.75-second wait lets the prefab settle before `ScrollText` is started. The text
            // is written 0.5 seconds after that, and only then is `waiting` advanced. If the box
            // was destroyed in the meantime, the step does not advance.
            yield return new WaitForSecondsRealtime(0.75f);
            if (dialogbox != null)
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

    public IEnumerator Destroy()
    {
        // Setting 99 at once makes sure the step-5 branch in `Update` cannot start this coroutine
        // a second time.
        waiting = 99;
        yield return new WaitForSecondsRealtime(0.25f);

        // Each member has its constraints released and its colliders turned off, so it can move
        // off without being blocked. Slots 0 and 1 go up at 50 units per second with a slight
        // spread to either side, and slot 2 goes right.
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(1f, 50f);
        chars[0].GetComponent<CircleCollider2D>().enabled = false;
        chars[0].GetComponent<BoxCollider2D>().enabled = false;

        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(-1f, 50f);
        chars[1].GetComponent<CircleCollider2D>().enabled = false;
        chars[1].GetComponent<BoxCollider2D>().enabled = false;

        chars[2].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        chars[2].GetComponent<Rigidbody2D>().velocity = new Vector2(50f, 0f);
        chars[2].GetComponent<CircleCollider2D>().enabled = false;
        chars[2].GetComponent<BoxCollider2D>().enabled = false;

        chaseAnim.SetInteger("dirY", 1);
        chaseAnim.SetBool("isMoving", true);

        courtneyAnim.SetInteger("dirY", 1);
        courtneyAnim.SetBool("isMoving", true);

        matildaAnim.SetInteger("dirX", 1);
        matildaAnim.SetBool("isMoving", true);

        yield return new WaitForSecondsRealtime(0.5f);
        // After 0.5 seconds (about 25 units of travel) the members are frozen in place and their
        // sprites hidden. Their animators are reset to idle so that they are neutral when they are
        // next shown.
        chars[0].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[0].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;

        chars[1].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[1].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;

        chars[2].GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        chars[2].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;

        chars[0].GetComponent<SpriteRenderer>().enabled = false;
        chars[1].GetComponent<SpriteRenderer>().enabled = false;
        chars[2].GetComponent<SpriteRenderer>().enabled = false;

        chaseAnim.SetInteger("dirX", 0);
        chaseAnim.SetInteger("dirY", 0);
        chaseAnim.SetBool("isMoving", false);

        courtneyAnim.SetInteger("dirX", 0);
        courtneyAnim.SetInteger("dirY", 0);
        courtneyAnim.SetBool("isMoving", false);

        matildaAnim.SetInteger("dirX", 0);
        matildaAnim.SetInteger("dirY", 0);
        matildaAnim.SetBool("isMoving", false);

        gameMan.GetComponent<GameManage>().dialog = false;
        gameMan.GetComponent<GameManage>().NPC = "";
        // Marks this scene done; `Cutscene5` needs this flag before it will trigger.
        gameMan.GetComponent<GameManage>().cutscene4 = true;
        player.GetComponent<Movement>().movement = true;

        // Removes only the object this script is on; the party and the Terrian object stay in the
        // scene.
        Destroy(gameObject);
    }
}
