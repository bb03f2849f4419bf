/*
 * Drives a party status panel of up to four rows, each with an HP and an MP slider and their
 * labels, plus a fifth child that shows gold. OnEnable reveals a row for each party slot key 0 to
 * 3 found in PartyManager.party and sizes the panel. Update then refreshes every active row each
 * frame and moves the panel in sibling order depending on the pause screen. Row i always reads
 * members[i], so the members array must line up with both the slot numbers and the child order.
 */
using UnityEngine;
using UnityEngine.UI;

public class Status : MonoBehaviour
{
    /// <summary>
    /// Found by the GameController tag in OnEnable; it supplies both PartyManager and the
    /// GameManage gold value.
    /// </summary>
    public GameObject gameMan;
    public PartyManager partyMan;
    /// <summary>
    /// Read every frame for pauseScreen; this class never assigns it, so it must be set before
    /// Update runs.
    /// </summary>
    public UIManager UIman;
    /// <summary>
    /// Indexed 0 to 3 by row; OnEnable and Update read members[i] for each row that is shown, so it
    /// needs an entry with MemberStats for every such slot.
    /// </summary>
    public GameObject[] members;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Only active rows are refreshed, so slots OnEnable left hidden are skipped and their
        // members entries are never read here.
        if (transform.GetChild(0).gameObject.activeSelf)
        {
            // The slider value is a percentage: the float casts keep the division fractional, so
            // 45 of 60 health gives 0.75 * 100 = 75.
            gameObject.transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[0].GetComponent<MemberStats>().healthCurrent / (float)members[0].GetComponent<MemberStats>().healthMax) * 100;
            // The MP slider uses the same formula with manaCurrent over manaMax, so 10 of 40 mana
            // gives 25.
            gameObject.transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[0].GetComponent<MemberStats>().manaCurrent / (float)members[0].GetComponent<MemberStats>().manaMax) * 100;
            // Each slider's third child is its label, showing for instance "HP: 45/60".
            gameObject.transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "HP: " + members[0].GetComponent<MemberStats>().healthCurrent + "/" + members[0].GetComponent<MemberStats>().healthMax;
            gameObject.transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "MP: " + members[0].GetComponent<MemberStats>().manaCurrent + "/" + members[0].GetComponent<MemberStats>().manaMax;
        }
        // Rows 1 to 3 repeat the same layout, each reading its own members entry.
        if (transform.GetChild(1).gameObject.activeSelf)
        {
            gameObject.transform.GetChild(1).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[1].GetComponent<MemberStats>().healthCurrent / (float)members[1].GetComponent<MemberStats>().healthMax) * 100;
            gameObject.transform.GetChild(1).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[1].GetComponent<MemberStats>().manaCurrent / (float)members[1].GetComponent<MemberStats>().manaMax) * 100;
            gameObject.transform.GetChild(1).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "HP: " + members[1].GetComponent<MemberStats>().healthCurrent + "/" + members[1].GetComponent<MemberStats>().healthMax;
            gameObject.transform.GetChild(1).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "MP: " + members[1].GetComponent<MemberStats>().manaCurrent + "/" + members[1].GetComponent<MemberStats>().manaMax;
        }
        if (transform.GetChild(2).gameObject.activeSelf)
        {
            gameObject.transform.GetChild(2).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[2].GetComponent<MemberStats>().healthCurrent / (float)members[2].GetComponent<MemberStats>().healthMax) * 100;
            gameObject.transform.GetChild(2).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[2].GetComponent<MemberStats>().manaCurrent / (float)members[2].GetComponent<MemberStats>().manaMax) * 100;
            gameObject.transform.GetChild(2).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "HP: " + members[2].GetComponent<MemberStats>().healthCurrent + "/" + members[2].GetComponent<MemberStats>().healthMax;
            gameObject.transform.GetChild(2).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "MP: " + members[2].GetComponent<MemberStats>().manaCurrent + "/" + members[2].GetComponent<MemberStats>().manaMax;
        }
        if (transform.GetChild(3).gameObject.activeSelf)
        {
            gameObject.transform.GetChild(3).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[3].GetComponent<MemberStats>().healthCurrent / (float)members[3].GetComponent<MemberStats>().healthMax) * 100;
            gameObject.transform.GetChild(3).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[3].GetComponent<MemberStats>().manaCurrent / (float)members[3].GetComponent<MemberStats>().manaMax) * 100;
            gameObject.transform.GetChild(3).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "HP: " + members[3].GetComponent<MemberStats>().healthCurrent + "/" + members[3].GetComponent<MemberStats>().healthMax;
            gameObject.transform.GetChild(3).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "MP: " + members[3].GetComponent<MemberStats>().manaCurrent + "/" + members[3].GetComponent<MemberStats>().manaMax;
        }

        // On pause screen 12 the panel moves to the end of its parent's children, which Unity UI
        // draws on top of its siblings. On any other screen it moves to the front and is drawn
        // beneath them. This runs every frame, so the order follows pauseScreen as it changes.
        if (UIman.pauseScreen == 12)
        {
            transform.SetAsLastSibling();
        } else if (UIman.pauseScreen != 12)
        {
            transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Runs on each enable, so the rows shown, the panel size and the gold text reflect the party
    /// and gold at that moment.
    /// </summary>
    void OnEnable()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        partyMan = gameMan.GetComponent<PartyManager>();
        // Party keys 0 to 3 select rows. Each key present turns its row on and fills it at once,
        // so the values are right before the first Update refresh.
        if (partyMan.party.ContainsKey(0))
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
            gameObject.transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[0].GetComponent<MemberStats>().healthCurrent / (float)members[0].GetComponent<MemberStats>().healthMax) * 100;
            gameObject.transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[0].GetComponent<MemberStats>().manaCurrent / (float)members[0].GetComponent<MemberStats>().manaMax) * 100;
            gameObject.transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "HP: " + members[0].GetComponent<MemberStats>().healthCurrent + "/" + members[0].GetComponent<MemberStats>().healthMax;
            gameObject.transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "MP: " + members[0].GetComponent<MemberStats>().manaCurrent + "/" + members[0].GetComponent<MemberStats>().manaMax;
            // Panel height grows with each slot found: 20, 32.5, 45 and 60 for keys 0 to 3. The
            // checks run in key order, so the last present key sets the final size; keys 0 and 2
            // give 45.
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 20);
        }
        if (partyMan.party.ContainsKey(1))
        {
            gameObject.transform.GetChild(1).gameObject.SetActive(true);
            gameObject.transform.GetChild(1).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[1].GetComponent<MemberStats>().healthCurrent / (float)members[1].GetComponent<MemberStats>().healthMax) * 100;
            gameObject.transform.GetChild(1).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[1].GetComponent<MemberStats>().manaCurrent / (float)members[1].GetComponent<MemberStats>().manaMax) * 100;
            gameObject.transform.GetChild(1).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "HP: " + members[1].GetComponent<MemberStats>().healthCurrent + "/" + members[1].GetComponent<MemberStats>().healthMax;
            gameObject.transform.GetChild(1).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "MP: " + members[1].GetComponent<MemberStats>().manaCurrent + "/" + members[1].GetComponent<MemberStats>().manaMax;
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 32.5f);
        }
        if (partyMan.party.ContainsKey(2))
        {
            gameObject.transform.GetChild(2).gameObject.SetActive(true);
            gameObject.transform.GetChild(2).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[2].GetComponent<MemberStats>().healthCurrent / (float)members[2].GetComponent<MemberStats>().healthMax) * 100;
            gameObject.transform.GetChild(2).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[2].GetComponent<MemberStats>().manaCurrent / (float)members[2].GetComponent<MemberStats>().manaMax) * 100;
            gameObject.transform.GetChild(2).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "HP: " + members[2].GetComponent<MemberStats>().healthCurrent + "/" + members[2].GetComponent<MemberStats>().healthMax;
            gameObject.transform.GetChild(2).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "MP: " + members[2].GetComponent<MemberStats>().manaCurrent + "/" + members[2].GetComponent<MemberStats>().manaMax;
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 45);
        }
        if (partyMan.party.ContainsKey(3))
        {
            gameObject.transform.GetChild(3).gameObject.SetActive(true);
            gameObject.transform.GetChild(3).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[3].GetComponent<MemberStats>().healthCurrent / (float)members[3].GetComponent<MemberStats>().healthMax) * 100;
            gameObject.transform.GetChild(3).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[3].GetComponent<MemberStats>().manaCurrent / (float)members[3].GetComponent<MemberStats>().manaMax) * 100;
            gameObject.transform.GetChild(3).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "HP: " + members[3].GetComponent<MemberStats>().healthCurrent + "/" + members[3].GetComponent<MemberStats>().healthMax;
            gameObject.transform.GetChild(3).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = "MP: " + members[3].GetComponent<MemberStats>().manaCurrent + "/" + members[3].GetComponent<MemberStats>().manaMax;
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 60);
        }
        // Child 4 shows the gold total wrapped in <b> tags, which Text renders as bold when rich
        // text is on. It is set only here, so gold that changes while the panel stays enabled
        // shows only after the next enable.
        gameObject.transform.GetChild(4).transform.GetChild(0).GetComponent<Text>().text = "<b>" + gameMan.GetComponent<GameManage>().gold.ToString() + "</b>";
    }
}
