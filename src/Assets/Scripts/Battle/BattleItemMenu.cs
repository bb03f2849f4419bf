/*
 * Routes clicks and hovers on an in-battle item entry to the UIManager on the "Pause"-tagged
 * object, which Start caches together with the GameController. Reset hides the first two children
 * and starts Restart. Restart waits two real-time seconds when pauseScreen is 12, then unpauses
 * GameManage, zeroes pauseScreen, returns the BattleWindow to phase 1 with player set to true, and
 * destroys this entry.
 */
using System.Collections;
using UnityEngine;

public class BattleItemMenu : MonoBehaviour
{
    public GameObject gameMan;
    public UIManager UIman;

    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// These three UIManager calls run in this order on every click.
    /// </summary>
    public void OnMouseDown()
    {
        UIman.SetItem();
        UIman.Colour();
        UIman.SetEquip();
    }

    public void OnMouseEnter()
    {
        UIman.CheckEquip();
    }

    public void OnMouseExit()
    {
        UIman.CheckedEquip();
    }

    public void Use()
    {
        UIman.Colour();
        UIman.Use();
        UIman.SetUse();
    }

    public void Info()
    {
        UIman.Colour();
        UIman.Info();
    }

    public void Party()
    {
        UIman.Party();
    }

    public void ClearUse()
    {
        UIman.ClearUse();
        UIman.Party();
    }

    public void SetUseOn()
    {
        UIman.SetUseOn();
    }

    public void Reset()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
        StartCoroutine(Restart());
    }

    public IEnumerator Restart()
    {
        if (UIman.pauseScreen == 12)
        {
            // Real-time seconds keep this wait running even when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(2);
        }
        gameMan.GetComponent<GameManage>().pause = false;
        UIman.pauseScreen = 0;
        GameObject.FindGameObjectWithTag("Battle").GetComponent<BattleWindow>().phase = 1;
        GameObject.FindGameObjectWithTag("Battle").GetComponent<BattleWindow>().player = true;
        // Destroying the object also ends this coroutine.
        Destroy(gameObject);
        StopCoroutine(Restart());
    }
}
