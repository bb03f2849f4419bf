/*
 * Runs a dialogue box that reveals TextMeshPro text one character at a time, page by page. Awake
 * finds the border, name and portrait animators by tag and name, marks the game controller as in
 * dialog, and starts GetCharInfo to show or hide the name and portrait banners. The Start
 * coroutine reveals characters and clears IsWriting at the end of each page. Update then lets
 * space advance the page or start Close, which animates the borders out, clears the controller's
 * dialog state and destroys the Menu-tagged objects, unless a main-menu UIManager is found.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class ScrollText : MonoBehaviour
{
	public float RevealSpeed = 0.01f;
	private TextMeshProUGUI text;
	private GameObject pause;
	private GameObject carat;
	private GameObject[] menu;
	private Animator caratAnim;
	private Animator anim;
	private Animator animName;
	private Animator animPort;
	private AudioSource audioSource;
    private GameObject gameMan;
    private UIManager UIman;

    /// <summary>
    /// An empty value hides the name banner in GetCharInfo; any other value is written into it.
    /// </summary>
    public string diagName;
    public Sprite diagPort;
    public bool isTalking;
    /// <summary>
    /// Zero-based page index, while TextMeshPro's pageToDisplay is one-based.
    /// </summary>
    public int CurrentPage;
    /// <summary>
    /// True while characters of the current page are still being revealed; space input is ignored
    /// until the reveal loop sets it false.
    /// </summary>
    public bool IsWriting;

	void Awake()
    {
        pause = GameObject.FindGameObjectWithTag("Pause");
        carat = GameObject.FindGameObjectWithTag("Carat");
        // Each of the three loops scans every Border-tagged object, so if two share a name, the
        // last one found wins.
        for (int i = 0; i < (GameObject.FindGameObjectsWithTag("Border")).Length; i++)
        {
            if ((GameObject.FindGameObjectsWithTag("Border"))[i].name == "Border")
            {
                anim = (GameObject.FindGameObjectsWithTag("Border"))[i].GetComponent<Animator>();
            }
        }
        for (int v = 0; v < (GameObject.FindGameObjectsWithTag("Border")).Length; v++)
        {
            if ((GameObject.FindGameObjectsWithTag("Border"))[v].name == "Name")
            {
                animName = (GameObject.FindGameObjectsWithTag("Border"))[v].GetComponent<Animator>();
            }
        }
        for (int x = 0; x < (GameObject.FindGameObjectsWithTag("Border")).Length; x++)
        {
            if ((GameObject.FindGameObjectsWithTag("Border"))[x].name == "Portrait")
            {
                animPort = (GameObject.FindGameObjectsWithTag("Border"))[x].GetComponent<Animator>();
            }
        }
        // The main border starts open, while the name and portrait borders start closed until
        // GetCharInfo decides whether to show them.
        if (anim != null)
        {
            anim.SetBool("isEnd", false);
        }
        if (animName != null)
        {
            animName.SetBool("isEnd", true);
        }
        if (animPort != null)
        {
            animPort.SetBool("isEnd", true);
        }
        caratAnim = carat.GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        carat.GetComponent<AudioSource>().enabled = false;
        IsWriting = true;
		text = GetComponent<TextMeshProUGUI>();
        // Without a Pause-tagged object, the UIManager is taken from the first Menu-tagged object
        // instead.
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
        // If the controller has both components, only GameManage gets the dialog flag.
        if (gameMan != null && gameMan.GetComponent<GameManage>() != null)
        {
            gameMan.GetComponent<GameManage>().dialog = true;
        } else if (gameMan != null && gameMan.GetComponent<Intro>() != null)
        {
            gameMan.GetComponent<Intro>().dialog = true;
        }
        StartCoroutine(GetCharInfo());
    }

    void Update()
    {
        if (!IsWriting && Input.GetKeyDown("space"))
        {
            isTalking = true;
            // Example: with pageCount 3, pressing space at CurrentPage 2 closes the box, while at
            // CurrentPage 0 it shows page 2.
            if (CurrentPage + 1 == text.textInfo.pageCount)
            {
                StartCoroutine(Close());
            }
            else
            {
                CurrentPage = CurrentPage + 1;
				text.pageToDisplay = CurrentPage +1;
                // Setting this here blocks a second press until the reveal loop has checked the
                // new page.
                IsWriting = true;
            }
        }
    }

    public IEnumerator GetCharInfo()
    {
        // The short wait lets diagName and diagPort be assigned after Awake runs, before they are
        // read.
        yield return new WaitForSecondsRealtime(0.005f);
        if (diagName != "")
        {
            if (GameObject.FindGameObjectWithTag("Name") != null)
            {
                // The Name-tagged text sits inside a parent that holds the banner's Image and
                // Animator.
                GameObject.FindGameObjectWithTag("Name").transform.parent.gameObject.GetComponent<Image>().enabled = true;
                GameObject.FindGameObjectWithTag("Name").transform.parent.gameObject.GetComponent<Animator>().SetBool("isEnd", false);
                GameObject.FindGameObjectWithTag("Name").GetComponent<TextMeshProUGUI>().text = diagName;
            }
        } else
        {
            if (GameObject.FindGameObjectWithTag("Name") != null)
            {
                GameObject.FindGameObjectWithTag("Name").transform.parent.gameObject.GetComponent<Animator>().SetBool("isEnd", true);
                GameObject.FindGameObjectWithTag("Name").transform.parent.gameObject.GetComponent<Image>().enabled = false;
            }
        }
        if (diagPort != null)
        {
            if (GameObject.FindGameObjectWithTag("Portrait") != null)
            {
                GameObject.FindGameObjectWithTag("Portrait").transform.parent.gameObject.GetComponent<Image>().enabled = true;
                GameObject.FindGameObjectWithTag("Portrait").transform.parent.gameObject.GetComponent<Animator>().SetBool("isEnd", false);
                GameObject.FindGameObjectWithTag("Portrait").GetComponent<Image>().sprite = diagPort;
            }
        } else
        {
            if (GameObject.FindGameObjectWithTag("Portrait") != null)
            {
                GameObject.FindGameObjectWithTag("Portrait").transform.parent.gameObject.GetComponent<Animator>().SetBool("isEnd", true);
                GameObject.FindGameObjectWithTag("Portrait").transform.parent.gameObject.GetComponent<Image>().enabled = false;
            }
        }
        StopCoroutine(GetCharInfo());
    }

    private IEnumerator Start()
    {
		// Forces textInfo to be filled, so characterCount and pageInfo are valid before the loop
		// reads them.
		text.ForceMeshUpdate();
        var counter = 0;
        var visibleCount = 0;

        // WaitForSecondsRealtime ignores Time.timeScale, so the text keeps revealing while the
        // game is paused.
        yield return new WaitForSecondsRealtime(0.5f);

        audioSource.Play();

        while (true)
        {
			// Counter stops at the current page's last index plus one, and the last page ends at
			// characterCount minus one, so the modulo keeps the value within 0 to characterCount.
			visibleCount = counter % (text.textInfo.characterCount + 1);
            text.maxVisibleCharacters = visibleCount;  

            // Example: if page 0 ends at index 9, counter climbs to 10 and then stops. After a
            // page advance, page 1's larger last index lets the count resume from there without
            // resetting.
            if (text.textInfo.pageInfo[(CurrentPage)].lastCharacterIndex >= visibleCount)
            {
                caratAnim.SetBool("isBlink", false);
                IsWriting = true;
                counter = counter + 1;
            }
            else
            {
                IsWriting = false;
                audioSource.Stop();
                // The carat plays its end blink on the final page and its continue blink on other
                // pages.
                if (CurrentPage + 1 == text.textInfo.pageCount)
                {
                    caratAnim.SetBool("endBlink", true);
                }
                else
                {
                    caratAnim.SetBool("isBlink", true);
                }
            }

            yield return new WaitForSecondsRealtime(0.01f);
        }
    }

    private IEnumerator Close()
    {
        menu = GameObject.FindGameObjectsWithTag("Menu");
        for (int i = 0; i < menu.Length; i++)
        {
            // A UIManager flagged menuMain loads the scene at build index 1 instead of closing the
            // box.
            if (menu[i].GetComponent<UIManager>() != null && menu[i].GetComponent<UIManager>().menuMain == true)
            {
                SceneManager.LoadScene(1);
            } else if (menu[i].GetComponent<UIManager>() == null || menu[i].GetComponent<UIManager>().menuMain == false)
            {
                // The border, name and portrait animations, hiding the carat and clearing the
                // dialog flags all run only when the main border animator was found.
                if (anim != null)
                {
                    anim.SetBool("isEnd", true);
                    if(animName != null)
                    {
                        animName.SetBool("isEnd", true);
                    }
                    if (animPort != null)
                    {
                        animPort.SetBool("isEnd", true);
                    }
                    carat.SetActive(false);
                    isTalking = false;

                    if (gameMan != null && gameMan.GetComponent<GameManage>() != null)
                    {
                        gameMan.GetComponent<GameManage>().dialog = false;
                        // Clearing NPC along with dialog releases the controller's reference to
                        // the speaker.
                        gameMan.GetComponent<GameManage>().NPC = null;
                    }
                    else if (gameMan != null && gameMan.GetComponent<Intro>() != null)
                    {
                        gameMan.GetComponent<Intro>().dialog = false;
                    }
                }

                // The half-second delay lets the closing animations play before the object is
                // removed.
                GameObject.Destroy(menu[i], 0.5f);
            }
        }
		
		StopCoroutine(Close());
        yield break;
    }
}
