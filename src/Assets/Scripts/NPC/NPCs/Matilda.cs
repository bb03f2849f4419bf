/*
 * Runs Matilda's dialog the same way as the other NPCs. While the game manager names this object
 * as the current NPC, Dialog fills the Dialog-tagged box with her header, name, portrait and the
 * line picked by count. CountUpdate reacts once the manager reports the dialog closed, and that
 * close also sets the Cutscene2 component's trigger. The manager's cutscene2 flag turns her
 * collider on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Text;

public class Matilda : MonoBehaviour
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
        if(gameObject.name == gameMan.GetComponent<GameManage>().NPC)
        {
            Dialog();
        }
        // The collider is re-enabled on every frame while cutscene2 is true, so disabling it
        // elsewhere will not stick during that time.
        if (gameMan.GetComponent<GameManage>().cutscene2 == true)
        {
            GetComponent<CircleCollider2D>().enabled = true;
        }
    }
    public void Dialog()
    {
        StringBuilder message = new StringBuilder("<size=12pt><color=#FFFFFF><b>Matilda:</b></color>\n<size=100%>");
        switch (count)
        {
            case 0:
                message.Append("Damn it! Wait... who are you people?");
                break;
            case 1:
                message.Append("The temple's just over there. He can't have gotten far...");
                break;
        }
        msg = message.ToString();
        dialog = GameObject.FindGameObjectWithTag("Dialog");
        if(dialog != null)
        {
            dialog.GetComponent<ScrollText>().diagName = "Matilda";
            dialog.GetComponent<ScrollText>().diagPort = port;
            dialog.GetComponent<TextMeshProUGUI>().text = msg;
            StartCoroutine(CountUpdate());
        }
    }
    public IEnumerator CountUpdate()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        if (gameMan.GetComponent<GameManage>().dialog == false)
        {
            // The trigger is set on every close whatever count is, while count only steps from 0
            // to 1.
            GetComponent<Cutscene2>().trigger = true;
            if (count == 0)
            {
                count++;
            }
        }
        StopCoroutine(CountUpdate());
    }
}
