/*
 * Runs the closing screen. Pressing space starts FinalText, which waits one real-time second,
 * hides the first child's text, stops the audio and spawns a dialog with the ending message. Once
 * that dialog has been destroyed and end is set, Update loads scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;

public class Complete : MonoBehaviour
{
    public GameObject dialog;
    GameObject diag;
    bool start;
    bool end;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(start == false)
        {
            if(Input.GetKeyDown("space") == true)
            {
                StartCoroutine(FinalText());
            }
        }
        if(start == true)
        {
            if(diag == null && end == true)
            {
                SceneManager.LoadScene(0);
            }
        }
    }
    public IEnumerator FinalText()
    {
        // Set before the first wait so that further space presses in Update cannot start the
        // sequence again.
        start = true;
        yield return new WaitForSecondsRealtime(1f);
        transform.GetChild(0).GetComponent<TextMeshProUGUI>().enabled = false;
        GetComponent<AudioSource>().Stop();
        diag = Instantiate(dialog);
        diag.transform.GetChild(0).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text="<size=200%>This is only the beginning...<br><br><size=100%>The dragons of Valkalore are angry. A darkness is spreading. I see much pain and suffering in your future...<br>The time will soon come when your will is to be tested...<br>Prepare...";
        // end is set only a second after spawning, so scene 0 cannot load before then.
        yield return new WaitForSecondsRealtime(1f);
        end = true;
        StopCoroutine(FinalText());
    }
}
