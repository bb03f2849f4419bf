/*
 * Drives Courtney's dialog lines. On every frame where the game manager's NPC field equals this
 * object's name, Dialog fills the Dialog-tagged box with Courtney's name, her portrait and the
 * line chosen by count, then starts CountUpdate. CountUpdate moves count from 0 to 1 once the
 * manager reports the dialog closed, so the first line is shown only once and the second line on
 * every later talk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Text;

public class Courtney : MonoBehaviour
{
    //variable for the message content
    public string msg;
    public Sprite port;
    //count for different messages
    public int count;

    private GameObject gameMan;
    private GameObject dialog;

    void Start()
    {
        count = 0;
        gameMan = GameObject.FindGameObjectWithTag("GameController");
    }

    void Update()
    {
        if (gameObject.name == gameMan.GetComponent<GameManage>().NPC)
        {
            Dialog();
        }
    }
    public void Dialog()
    {
        StringBuilder message = new StringBuilder("");
        // Only counts 0 and 1 have lines; any other count leaves the message empty.
        switch (count)
        {
            case 0:
                message.Append("Brendan...<br><br><br>Let's see if Chase's lead knows something about Hannah...");
                break;
            case 1:
                message.Append("Let's head to Icemira...<br><br><br>...");
                break;
        }
        msg = message.ToString();
        dialog = GameObject.FindGameObjectWithTag("Dialog");
        if (dialog != null)
        {
            dialog.GetComponent<ScrollText>().diagName = "Courtney";
            dialog.GetComponent<ScrollText>().diagPort = port;
            dialog.GetComponent<TextMeshProUGUI>().text = msg;
            StartCoroutine(CountUpdate());
        }
    }
    public IEnumerator CountUpdate()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        // This check runs 0.1 seconds of real time later, and count never goes past 1.
        if (gameMan.GetComponent<GameManage>().dialog == false && count == 0)
        {
            count++;
        }
        StopCoroutine(CountUpdate());
    }
}
