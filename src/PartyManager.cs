/*
 * Keeps the party roster keyed by slot, starting with the player at slot 0, and while paused shows
 * the first child of each Member-tagged object whose name matches the roster entry at its index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PartyManager : MonoBehaviour
{
    public IDictionary<int, string> party = new Dictionary<int, string>();
    private GameObject player;
    public GameObject[] members;
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        party.Add(0, player.name);


    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<GameManage>().pause)
        {
            ShowParty();
        }
    }

    public void ShowParty()
    {
        members = GameObject.FindGameObjectsWithTag("Member");

        for (int j = 0; j < members.Length; j++)
        {
            // Pairs roster key j with the jth object found by tag, so order matters.
            if (party.Count > j && members.Length > j && party[j] == members[j].name)
            {
                members[j].transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }
}
