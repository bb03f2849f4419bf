/*
 * Plays the intro cutscene as a step counter. Update waits until the one-second Wait has set init,
 * then, whenever no step is running (start and dialog both false), starts the step for the current
 * count. Counts 0–10, 12–13 and 15–19 each show one spoken line through Dialog, which advances
 * count. Count 11 plays footsteps, 14 switches the background, and 20 fades out and loads scene 2.
 * Each step sets start while it runs and clears it when done, so the steps run one after another.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Intro : MonoBehaviour
{
    public GameObject dialogBox;
    public GameObject dialogText;

    public string curName;

    public Sprite curPort;
    public Sprite port1;
    public Sprite port2;
    public Sprite port3;

    public bool dialog;
    public bool start;
    public bool init;

    public string msg;

    public int count;

    private AudioSource audioSource;

    private GameObject BG;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        BG = GameObject.FindGameObjectWithTag("BG");
        count = 0;
        StartCoroutine(Wait());
    }

    // Update is called once per frame
    void Update()
    {
        // Counts 11, 14 and 20 are excluded so that those steps go to the branches below instead
        // of Dialog. start is set here, before the coroutine begins, so the next frame does not
        // launch a second line.
        if (init && !start && !dialog && count != 11 && count != 14 && count != 20)
        {
            start = true;
            StartCoroutine(Dialog());
        }
        // These branches need no init check. Each coroutine sets start on its first pass, which
        // StartCoroutine runs at once, so it is not restarted on the next frame.
        if (!start && !dialog && count == 11)
        {
            
            StartCoroutine(Footsteps());
        }
        if (!start && !dialog && count == 14)
        {
            StartCoroutine(BGTransition());
        }
        if (!start && !dialog && count == 20)
        {
            StartCoroutine(ExitTransition());
        }
        // Refreshed every frame, so while Dialog is waiting this field is replaced by whichever
        // object is tagged Dialog, or by null if there is none.
        dialogText = GameObject.FindGameObjectWithTag("Dialog");
    }

    IEnumerator Wait()
    {
        yield return new WaitForSecondsRealtime(1.0f);
        init = true;
    }

    IEnumerator Footsteps()
    {
        audioSource.Play();
        // Jumps past 11 to 12, the next line of dialog.
        count = 12;
        start = true;
        yield return new WaitForSecondsRealtime(2.0f);
        start = false;
        StopCoroutine(Footsteps());
    }

    public IEnumerator Dialog()
    {
        // A new dialog box is created for every line; its first grandchild holds the ScrollText
        // and text components used below.
        GameObject diag = Instantiate(dialogBox);
        dialogText = diag.transform.GetChild(0).transform.GetChild(0).gameObject;
        StringBuilder sb = new StringBuilder();
        // Picks the speaker, portrait and line from count. A count with no branch leaves sb empty
        // and keeps the previous curName and curPort.
        if (count == 0)
        {
            curName = "Brendan";          
            curPort = port1;
            sb.Append("Father! It has been weeks now! We have to do something!");
        }
        else if (count == 1)
        {
            curName = "Angus";
            curPort = port2;
            sb.Append("This has gone on long enough. I have already told you, it is too dangerous for you. Nothing can be done.");
        }
        else if (count == 2)
        {
            curName = "Brendan";
            curPort = port1;
            sb.Append("Then send someone else!");
        }
        else if (count == 3)
        {
            curName = "Angus";
            curPort = port2;
            sb.Append("There is no one else. They are all still returning from the skirmish in Parchant. Everyone else is required at their station.");
        }
        else if (count == 4)
        {
            curName = "Brendan";
            curPort = port1;
            sb.Append("What about Nextalia!? Surely they can spare a few men for a rescue mission!");
        }
        else if (count == 5)
        {
            curName = "Angus";
            curPort = port2;
            sb.Append("Son, there are diplomatic reasons that you do not understand...");
        }
        else if (count == 6)
        {
            curName = "Brendan";
            curPort = port1;
            sb.Append("God damn it father! She’s your own daughter! It’s been weeks! Why have you done nothing!?");
        }
        else if (count == 7)
        {
            curName = "Angus";
            curPort = port2;
            sb.Append("Brendan, it is too dangerous. Trust me on this...");
        }
        else if (count == 8)
        {
            curName = "Brendan";
            curPort = port1;
            sb.Append("I cannot! She’s my sister! What would you do if it was me!? Would you also abandon me like you have Hannah?");
        }
        else if (count == 9)
        {
            curName = "Angus";
            curPort = port2;
            sb.Append("Son, it is different. You know it is...");
        }
        else if (count == 10)
        {          
            curName = "Brendan";
            curPort = port1;
            sb.Append("So you would throw her away because she is not heir? This is lunacy! If you won’t do anything about this...I will!");
        }
        else if (count == 12)
        {        
            curName = "Angus";
            curPort = port2;
            sb.Append("Brendan! Wait!");
        }
        else if (count == 13)
        {
            curName = "Angus";
            curPort = port2;
            sb.Append("He won’t get far with all the guards stationed around.");
        }
        else if (count == 15)
        {           
            curName = "Brendan";
            curPort = port1;
            sb.Append("Chase! There you are, I’ve been looking all over town for you. You said you had news?");
        }
        else if (count == 16)
        {
            curName = "Chase";
            curPort = port3;
            sb.Append("Yeah! My contact in Portsea told me something useful.");
        }
        else if (count == 17)
        {
            curName = "Brendan";
            curPort = port1;
            sb.Append("What is it?");
        }
        else if (count == 18)
        {
            curName = "Chase";
            curPort = port3;
            sb.Append("He said that up north, in the village of Icemira, there is a powerful mage that can help us.");
        }
        else if (count == 19)
        {
            curName = "Brendan";
            curPort = port1;
            // <br> is a TextMeshPro rich-text line break, so the two sentences appear with a blank
            // line between them.
            sb.Append("Then what are we waiting for!? Let’s get Courtney and sneak past the guards!<br><br>We’ll find Hannah, no matter what...");
        }

        msg = sb.ToString();

        dialogText.GetComponent<ScrollText>().diagName = curName;
        dialogText.GetComponent<ScrollText>().diagPort = curPort;

        yield return new WaitForSecondsRealtime(0.75f);
        // Only when dialogText is still found after the wait is the line shown and the next step
        // allowed to start.
        if (dialogText != null)
        {
            StartCoroutine(dialogText.GetComponent<ScrollText>().GetCharInfo());
            yield return new WaitForSecondsRealtime(0.5f);
            dialogText.GetComponent<TextMeshProUGUI>().text = msg;
            // Advancing count and clearing start together let Update start the next step on a
            // following frame. For example, count 10 becomes 11, which triggers Footsteps instead
            // of another line.
            count++;
            start = false;         
        }
    }

    IEnumerator BGTransition()
    {
        audioSource.Stop();
        // Jumps past 14 to Brendan's line at 15. The footsteps audio is stopped and the BG
        // object's own audio takes over.
        count = 15;
        start = true;
        BG.GetComponent<AudioSource>().Play();
        BG.GetComponent<Animator>().SetInteger("bg", 1);
        yield return new WaitForSecondsRealtime(2.5f);
        start = false;
        StopCoroutine(BGTransition());
    }

    IEnumerator ExitTransition()
    {
        // Stops the background audio that BGTransition started, sets the Animator's bg to 2, and
        // after 2.5 s of real time loads the scene at build index 2.
        BG.GetComponent<AudioSource>().Stop();
        start = true;
        BG.GetComponent<Animator>().SetInteger("bg", 2);
        yield return new WaitForSecondsRealtime(2.5f);
        start = false;
        SceneManager.LoadScene(2);
        StopCoroutine(BGTransition());
    }
}
