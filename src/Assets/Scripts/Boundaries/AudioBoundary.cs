/*
 * Plays one area's music while the player is inside this trigger zone and records the current area
 * in the shared game manager. Entering sets the manager's area, encounter chance and a battle
 * block, fades the music in and shows the area name as a banner; leaving starts a fade-out plus a
 * delayed stop. Each frame, Update pauses the music during battle, while muted, or when another
 * area is current and no fade is running, and resumes it otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AudioBoundary : MonoBehaviour
{
    GameObject gameMan;
    GameObject[] bounds;
    public AudioSource audioClip;
    public string area;
    public float chance;

    public GameObject dialog;
    public bool fading;
    Coroutine fadeOut, stop;

    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        bounds = GameObject.FindGameObjectsWithTag("Bounds");
        audioClip = GetComponent<AudioSource>();

        foreach(GameObject bound in bounds)
        {
            // Matched by object name, so a zone sharing this one's name is not stopped.
            if (bound.name != this.gameObject.name)
            { 
                if (bound.GetComponent<AudioSource>() != null)
                {
                    bound.GetComponent<AudioSource>().Stop();
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The fading check lets a fade-out finish after another area has taken over instead of
        // pausing mid-fade.
        if (gameMan.GetComponent<GameManage>().battle == true || gameMan.GetComponent<GameManage>().mute == true || (gameMan.GetComponent<GameManage>().area != area && !fading))
        {
            audioClip.Pause();
        }
        if (gameMan.GetComponent<GameManage>().battle == false && gameMan.GetComponent<GameManage>().mute == false && gameMan.GetComponent<GameManage>().area == area)
        {
            audioClip.UnPause();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Re-entering the current area does nothing; battles stay blocked until Dialog clears
        // preventBattle.
        if (collision.tag == "Player" && area != gameMan.GetComponent<GameManage>().area)
        {
            gameMan.GetComponent<GameManage>().area = area;
            gameMan.GetComponent<GameManage>().chance = chance;
            gameMan.GetComponent<GameManage>().preventBattle = true;
            // Cancels an earlier exit's fade-out and delayed stop so they can't silence this
            // fade-in.
            if (fadeOut != null) { StopCoroutine(fadeOut); StopCoroutine(stop); }
            StartCoroutine(FadeIn(audioClip, 0.5f));
            StartCoroutine(Dialog(area));
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player" && area == gameMan.GetComponent<GameManage>().area)
        {
            fadeOut = StartCoroutine(FadeOut(audioClip, 0.5f));
            stop = StartCoroutine(Stop(audioClip));
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // Snaps volume to 0.5 after an interrupted fade, but leaves a running fade-in alone
            // unless volume is exactly 0.
            if ((audioClip.volume < 0.5f && !fading) || audioClip.volume == 0)
            {
                audioClip.volume = 0.5f;
            }
        }
    }

    public IEnumerator Stop(AudioSource audio)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        audio.Stop();
        audio.volume = 0.5f;
        fading = false;
    }

    // Fade the song to 0 then stop and reset to original volume
    public IEnumerator FadeOut(AudioSource audio, float fade)
    {
        fading = true;
        float origVol = audio.volume;
        //Fade out
        while (audio.volume > 0)
        {
            // With origVol 0.5 and fade 0.5 this removes 1.0 per second, so volume hits 0 after
            // about half a second.
            audio.volume -= origVol * Time.deltaTime / fade;
            yield return null;
        }
        audio.Stop();
        audio.volume = origVol;
        fading = false;

        StopCoroutine(FadeOut(audio, fade));
    }

    // Raise the volume based on fade then stop the coroutine
    public IEnumerator FadeIn(AudioSource audio, float fade)
    {
        fading = true;
        float origVol = 0.1f;
        audio.volume = 0;
        audio.Play();

        //Fade in
        while (audio.volume < 0.5f)
        {
            // Adds 0.1 per fade seconds: with fade 0.5 that is 0.2 per second, so reaching 0.5
            // takes about 2.5 s.
            audio.volume += origVol * Time.deltaTime / fade;
            yield return null;
        }

        audio.volume = 0.5f;
        fading = false;

        StopCoroutine(FadeIn(audio, fade));
    }

    public IEnumerator Dialog(string area)
    {
        // A banner shows only once cutscene1 is set and none is already up; either branch clears
        // preventBattle, after three seconds here or at once.
        if (gameMan.GetComponent<GameManage>().cutscene1 && !gameMan.GetComponent<GameManage>().popup)
        {
            gameMan.GetComponent<GameManage>().popup = true;
            GameObject popup = Instantiate(dialog);
            if (area == "Frostlass" || area == "Tundras" || area == "Icemira" || area == "Tundras Tower")
            {
                popup.GetComponentInChildren<Text>().color = Color.black;
            }
            else
            {
                popup.GetComponentInChildren<Text>().color = Color.white;
            }
            popup.GetComponentInChildren<Text>().text = area;
            Destroy(popup, 3);
            yield return new WaitForSecondsRealtime(3);
            area = "";
            gameMan.GetComponent<GameManage>().popup = false;
            gameMan.GetComponent<GameManage>().preventBattle = false;
            StopCoroutine(Dialog(area));
        }
        else
        {
            gameMan.GetComponent<GameManage>().preventBattle = false;
        }
    }
}
