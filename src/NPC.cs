/*
 * Lets the player start a conversation with this character: entering its trigger shows a speech
 * bubble, pressing space while inside marks dialog active on GameManage, records this character's
 * name and spawns the dialog prefab, and leaving plays the bubble's close animation before hiding
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPC : MonoBehaviour
{
    private bool canSpeak;
    public GameObject none;
    public GameObject bubble;
    public GameObject dialog;
    private GameObject dialogBox;
    private GameObject dialogText;
    private GameObject gameMan;
    private bool isTalking;
    private Coroutine closing;

    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
    }

    // Update is called once per frame
    void Update()
    {
        isTalking = gameMan.GetComponent<GameManage>().dialog;

        if (canSpeak && !isTalking && Input.GetKeyDown("space"))
        {
            gameMan.GetComponent<GameManage>().dialog = true;
            gameMan.GetComponent<GameManage>().NPC = gameObject.name;
            dialogText = GameObject.FindGameObjectWithTag("Dialog");

            // Spawns a box only when this NPC has none and no Dialog-tagged object exists, so
            // repeated presses can't stack boxes.
            if (dialogBox == null && dialogText == null)
            {
                dialogBox = Instantiate(dialog);
            }
        }

    }



    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            // Stops a pending Close so re-entering within the second doesn't hide the new bubble.
            if (closing != null) StopCoroutine(closing);
            bubble.GetComponent<Animator>().SetBool("close", false);
            bubble.SetActive(true);
            canSpeak = true;
        }
    }


    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            closing = StartCoroutine(Close());
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
       
    }

    public IEnumerator Close()
    {
        if(bubble != null)
        {
            bubble.GetComponent<Animator>().SetBool("close", true);
            canSpeak = false;
            // Real-time wait, so the close animation finishes even when time scale is zero.
            yield return new WaitForSecondsRealtime(1f);
        }

        bubble.SetActive(false);
        dialogBox = null;
        
        StopCoroutine(Close());
    }
}
