/*
 * Plays a short jingle over the area music. On start it sets the manager's mute flag, pauses a
 * Bounds object's music, and plays the party clip for the "Cutscene" NPC or the item clip
 * otherwise. After 11 real seconds, or sooner if this object is disabled, it clears mute and
 * resumes that music.
 */
using System.Collections;
using UnityEngine;

public class AudioPause : MonoBehaviour
{
    public AudioClip party;
    public AudioClip item;
    GameObject[] bounds;
    AudioSource audioSource;
    AudioSource audioOther;
    GameObject gameMan;


    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        bounds = GameObject.FindGameObjectsWithTag("Bounds");
        audioSource = GetComponent<AudioSource>();

        foreach (GameObject bound in bounds)
        {
            // Keeps the last Bounds object found with an AudioSource.
            if (bound.GetComponent<AudioSource>() != null)
            {
                audioOther = bound.GetComponent<AudioSource>();
            }
        }
        gameMan.GetComponent<GameManage>().mute = true;
        audioOther.Pause();
        StartCoroutine(Wait());

        if (gameMan.GetComponent<GameManage>().NPC == "Cutscene")
        {
            audioSource.clip = party;
            audioSource.Play();
        }
        else
        {
            audioSource.clip = item;
            audioSource.Play();
        }
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public IEnumerator Wait()
    {
        yield return new WaitForSecondsRealtime(11f);
        gameMan.GetComponent<GameManage>().mute = false;
        audioOther.UnPause();
        StopCoroutine(Wait());
    }


    /// <summary>
    /// Restores the music if the object is disabled before Wait finishes.
    /// </summary>
    private void OnDisable()
    {
        gameMan.GetComponent<GameManage>().mute = false;
        audioOther.UnPause();
    }
}
