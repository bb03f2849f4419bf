/*
 * On start, picks the UIManager from the Pause-tagged object, or from the Menu-tagged one when no
 * Pause object exists, calls its Colour method, and marks dialog as active on the GameController
 * object.
 */
using UnityEngine;

public class DialogText : MonoBehaviour
{
    private GameObject pause;
    private UIManager UIman;
    private GameObject gameMan;

    // Start is called before the first frame update
    void Start()
    {
        pause = GameObject.FindGameObjectWithTag("Pause");
        if (pause != null)
        {
            UIman = pause.GetComponent<UIManager>();
        }
        else
        {
            UIman = GameObject.FindGameObjectWithTag("Menu").GetComponent<UIManager>();
        }
        UIman.Colour();
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        // GameManage is checked first, then Intro; if there is no controller or it has neither
        // component, no flag is set.
        if (gameMan != null && gameMan.GetComponent<GameManage>() != null)
        {
            gameMan.GetComponent<GameManage>().dialog = true;
        }
        else if (gameMan != null && gameMan.GetComponent<Intro>() != null)
        {
            gameMan.GetComponent<Intro>().dialog = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
