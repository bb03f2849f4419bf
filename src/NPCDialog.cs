/*
 * Shows an NPC's dialog lines. While the GameManage NPC name matches this object's name, Dialog
 * runs every frame, builds a TextMeshPro rich-text message from ID and count, and writes it to the
 * Dialog-tagged text. Each call also starts CountUpdate, which moves count from 0 to 1 once the
 * dialog flag is off, so the next conversation shows the second line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

public class NPCDialog : MonoBehaviour
{
    public string msg;
    public string NPCname;
    public int ID;

    /// <summary>
    /// Index of the line to show; only 0 and 1 have text, and count is never raised past 1.
    /// </summary>
    public int count;
    private GameObject gameMan;
    private GameObject dialog;



    // Start is called before the first frame update
    void Start()
    {
        count = 0;
        gameMan = GameObject.FindGameObjectWithTag("GameController");
    }

    // Update is called once per frame
    void Update()
    {
        if(gameObject.name == gameMan.GetComponent<GameManage>().NPC)
        {
            Dialog();
        }
    }

    public void Dialog()
    {
        // The header shows the name in bold white, then shrinks the text that follows to 80%.
        StringBuilder builder = new StringBuilder("<size=12pt><color=#FFFFFF><b>" + NPCname + ":</b></color>\n<size=80%>");

        // An ID other than 1 to 5 adds no line, leaving only the header.
        switch (ID)
        {
            case 1:
                switch (count)
                {
                    case 0:
                        builder.Append(@"The inn's full right now, I'm so sorry! You look terribly cold!");
                        break;
                    case 1:
                        builder.Append(@"If anyone vacates their room, you'll be the first to know.");
                        break;
                }
                break;
            case 2:
                switch (count)
                {
                    case 0:
                        builder.Append(@"I haven't seen Matilda in a while...");
                        break;
                    case 1:
                        builder.Append(@"She ran to the temple saying something about Terrian, her brother.");
                        break;
                }
                break;
            case 3:
                switch (count)
                {
                    case 0:
                        builder.Append(@"I'm surprised you kids made it up here dressed like that!");
                        break;
                    case 1:
                        builder.Append(@"The shop's closed right now, but when they open you should buy some warmer clothes.");
                        break;
                }
                break;
            case 4:
                switch (count)
                {
                    case 0:
                        builder.Append(@"Damn it! Just my luck this happens! A landslide has blocked the path to Fran!");
                        break;
                    case 1:
                        builder.Append(@"The inn's full of visitors but I can't get any stock delivered! What am I going to do now?");
                        break;
                }
                break;
            case 5:
                switch (count)
                {
                    case 0:
                        builder.Append(@"Karina! Put your toys away! We're going to go look for Matilda!");
                        break;
                    case 1:
                        builder.Append(@"I'm so worried about her...");
                        break;
                }
                break;
        }

        msg = builder.ToString();
        dialog = GameObject.FindGameObjectWithTag("Dialog");

        // With no Dialog-tagged object present, nothing is shown and count is not advanced.
        if (dialog != null)
        {
            dialog.GetComponent<TextMeshProUGUI>().text = msg;
            StartCoroutine(CountUpdate());
        }

    }
    public IEnumerator CountUpdate()
    {
        // A realtime wait is used so the delay still passes when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.1f);

        // A coroutine is started for each frame Dialog runs; the count == 0 check lets only one of
        // them advance count after the dialog flag turns false.
        if (!gameMan.GetComponent<GameManage>().dialog && count == 0)
        {
            count++;
        }

        StopCoroutine(CountUpdate());
    }
}
