/*
 * Shows a dialog when anything collides with this object. It spawns the dialog prefab and records
 * "Boundary" as the current NPC in the game manager. After one second of real time, it writes the
 * speaker name and msg into the text of the Dialog-tagged box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Text;

public class Boundary : MonoBehaviour
{
    //variable for the message content
    public string msg;
    public string speaker;
    public GameObject dialog;
    private GameObject dialogbox;
    GameManage gameMan;
    void Start()
    {
        //retrieve game manager instance
        gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
    }
    void Update()
    {
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        StartCoroutine(Dialog());
    }
    public IEnumerator Dialog()
    {
        Instantiate(dialog);
        gameMan.GetComponent<GameManage>().NPC = "Boundary";
        // The speaker name is bold white at 12pt, and the size resets to 100% on the next line so
        // that msg renders at normal size.
        StringBuilder message = new StringBuilder("<size=12pt><color=#FFFFFF><b>" + speaker + "</b></color>\n<size=100%>");
        message.Append(msg);
        //delay to prevent dialog issues
        yield return new WaitForSecondsRealtime(1f);
        dialogbox = GameObject.FindGameObjectWithTag("Dialog");
        //set the message
        if(dialogbox != null)
        {
            dialogbox.GetComponentInChildren<TextMeshProUGUI>().text = message.ToString();
        }
        StopCoroutine(Dialog());
    }
}
