/*
 * Lets the player choose which party member moves, and lets them skip the move. Start reads the
 * member's name from the second child's Text. A click writes that name into the battle window's
 * turn and opens MoveWindow in two timed steps. Skip sets phase 2 and hands the turn to the first
 * living member without moving anyone, then removes the current menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleMoveMember : MonoBehaviour {

    public GameObject BattleWindow;
    public GameObject MoveWindow;
    public GameObject Cancel;
    public GameObject skip;
    public UIManager UIman;
    public string member;
    // Start is called before the first frame update
    void Start() {
        BattleWindow = GameObject.FindGameObjectWithTag("Battle");
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        // member is set only when a second child exists; otherwise it stays null, and clicking
        // would set turn to null.
        if (gameObject.transform.childCount > 1) {
            member = gameObject.transform.GetChild(1).GetComponent<Text>().text;
        }
    }

    // Update is called once per frame
    void Update() {

    }

    public void OnMouseDown()
    {
        BattleWindow.GetComponent<BattleWindow>().turn = member;
        StartCoroutine(ShowWind());
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the delays still elapse when time is
    /// scaled to zero. Cancel and skip appear 0.55 seconds after the window, and Colour runs after
    /// each step.
    /// </summary>
    public IEnumerator ShowWind()
    {
        MoveWindow.gameObject.SetActive(true);
        UIman.Colour();
        yield return new WaitForSecondsRealtime(0.55f);
        Cancel.gameObject.SetActive(true);
        skip.gameObject.SetActive(true);
        UIman.Colour();
        yield return new WaitForSecondsRealtime(0.05f);
        StopCoroutine(ShowWind());
    }
    /// <summary>
    /// Uses the same first-alive scan over members[0..3] as BattleMoveLocation. If none is alive,
    /// turn is left unchanged.
    /// </summary>
    public void Skip()
    {
        BattleWindow.GetComponent<BattleWindow>().phase = 2;
        if (BattleWindow.GetComponent<BattleWindow>().members[0] != null && BattleWindow.GetComponent<BattleWindow>().members[0].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().turn = BattleWindow.GetComponent<BattleWindow>().members[0].name;
        }
        else if (BattleWindow.GetComponent<BattleWindow>().members[1] != null && BattleWindow.GetComponent<BattleWindow>().members[1].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().turn = BattleWindow.GetComponent<BattleWindow>().members[1].name;
        }
        else if (BattleWindow.GetComponent<BattleWindow>().members[2] != null && BattleWindow.GetComponent<BattleWindow>().members[2].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().turn = BattleWindow.GetComponent<BattleWindow>().members[2].name;
        }
        else if (BattleWindow.GetComponent<BattleWindow>().members[3] != null && BattleWindow.GetComponent<BattleWindow>().members[3].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().turn = BattleWindow.GetComponent<BattleWindow>().members[3].name;
        }
        // curMenu is destroyed and then cleared, so later code sees no open menu.
        Destroy(BattleWindow.GetComponent<BattleWindow>().curMenu);
        BattleWindow.GetComponent<BattleWindow>().curMenu = null;
    }
}
