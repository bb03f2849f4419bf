/*
 * Shows the inspector-set msg unchanged. On each frame where the game manager's NPC matches this
 * object's name, the text is copied into the Dialog-tagged box if one exists.
 */
using UnityEngine;
using TMPro;
using System.Text;

public class Sign : MonoBehaviour
{
    //variable for the message content
    public string msg;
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
        StringBuilder message = new StringBuilder();
        message.Append(msg);
        dialog = GameObject.FindGameObjectWithTag("Dialog");
        if (dialog != null)
        {
            // Unlike the NPC scripts, this sets no name or portrait on ScrollText, only the text
            // itself.
            dialog.GetComponent<TextMeshProUGUI>().text = message.ToString();
        }
    }
}
