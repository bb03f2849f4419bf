/*
 * Shows a one-line hint from the Matilda speaker when the player enters this trigger: Dialog
 * spawns the dialog prefab, sets the name and portrait on its ScrollText, and after two real-time
 * waits sets the text. Start sets GameManage's NPC to "Cutscene" so that its Update does not
 * freeze time during this dialog. Leaving the trigger destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Hint : MonoBehaviour
{
    public string msg;
    public GameObject dialog;
    public string curName;
    public Sprite curPort;
    public GameObject speaker;

    private GameObject dialogbox;
    private GameObject dialogText;
    private GameObject diagBox;
    private GameObject gameMan;

    public bool start;

    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        gameMan.GetComponent<GameManage>().NPC = "Cutscene";
    }

    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Runs only between cutscene4 and cutscene5, and start stops a second entry from
        // restarting the hint.
        if (collision.tag == "Player" && gameMan.GetComponent<GameManage>().cutscene4 && !gameMan.GetComponent<GameManage>().cutscene5 && !start)
        {
            StartCoroutine(Dialog());
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            Destroy(gameObject);
        }
    }

    public IEnumerator Dialog()
    {
        // Set before any wait, so the trigger check rejects a re-entry while the hint is still
        // running.
        start = true;
        if (diagBox == null && dialogText == null)
        {
            diagBox = Instantiate(dialog);
            dialogbox = diagBox.transform.GetChild(0).transform.GetChild(0).gameObject;
            dialogbox.GetComponentInChildren<TextMeshProUGUI>().text = "";
            gameMan.GetComponent<GameManage>().NPC = "Cutscene";
            curName = "Matilda";
            curPort = speaker.GetComponent<Matilda>().port;

            dialogbox.GetComponent<ScrollText>().diagName = curName;
            dialogbox.GetComponent<ScrollText>().diagPort = curPort;

            msg = "<size=100%>Up there! By that rock, there's blood on those leaves!";

            // Real-time waits keep the hint running even if timeScale is 0.
            yield return new WaitForSecondsRealtime(0.75f);
            // The box may have been destroyed during the wait; in that case no text is shown.
            if (dialogbox != null)
            {
                StartCoroutine(dialogbox.GetComponent<ScrollText>().GetCharInfo());
                yield return new WaitForSecondsRealtime(0.5f);
                dialogbox.GetComponentInChildren<TextMeshProUGUI>().text = msg;
            }
        }
        diagBox = null;
        StopCoroutine(Dialog());
    }
}
