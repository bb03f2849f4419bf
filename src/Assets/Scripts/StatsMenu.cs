/*
 * Fills two text panels with the stats of the party member whose name the pause UIManager holds in
 * its member field. Each time the menu is enabled it looks up its references by tag and child
 * position, picks the matching MemberStats, then writes the totals.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsMenu : MonoBehaviour
{
    public GameObject gameMan;
    public PartyManager partyMan;
    public UIManager UIman;
    public Text leftStats;
    public Text rightStats;

    public MemberStats member;
    public GameObject[] members;
    public GameObject player;

    private void Start()
    {

    }

    private void Update()
    {

    }

    void OnEnable()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        partyMan = gameMan.GetComponent<PartyManager>();
        leftStats = gameObject.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
        rightStats = gameObject.transform.GetChild(0).transform.GetChild(1).GetComponent<Text>();
        members = GameObject.FindGameObjectsWithTag("Party");
        player = GameObject.FindGameObjectWithTag("Player");
        // A Party object whose name matches wins; for each other Party object the player's name is
        // tested instead, so the player can only be chosen when at least one Party object exists.
        for (int i = 0; i < members.Length; i++)
        {
            if (members[i].name == UIman.member)
            {
                member = members[i].GetComponent<MemberStats>();
            }
            else if (player.name == UIman.member)
            {
                member = player.GetComponent<MemberStats>();
            }
        }
        GetStats();
    }

    public void GetStats()
    {
        // Each shown stat is its base plus its bonus field, so atkBase 10 and atk 3 print "Attack:
        // 13".
        leftStats.text = "Health: " + member.healthCurrent + "/" + member.healthMax + 
            "\nMana: " + member.manaCurrent + "/" + member.manaMax +
            "\nAttack: " + (member.atkBase + member.atk) +
            "\nDefense: " + (member.defBase + member.def) +
            "\nSpeed: " + (member.spdBase + member.spd);
        rightStats.text = "Avoid: " + (member.avoBase + member.avo) +
            "\nAccuracy: " + (member.accBase + member.acc) +
            "\nDexterity: " + (member.dexBase + member.dex) +
            "\nMagic: " + (member.magBase + member.mag) +
            "\nResistance: " + (member.resBase + member.res);
            
    }
}
