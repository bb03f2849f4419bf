/*
 * Picks which member of the battle the AI fighter on this object attacks. PickTarget rebuilds
 * parallel lists, indexed like the battle window's turn order, and scores each living non-enemy
 * member. It then calls AssessTarget, which ranks the positive scores, randomly picks the first,
 * second or third highest, and writes that member's index into the battle window's target.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIDecisionTree : MonoBehaviour
{
    public List<GameObject> members = new List<GameObject>();
    public List<Battle> membBatt = new List<Battle>();

    public List<int> health = new List<int>();
    public List<int> def = new List<int>();
    public List<int> avo = new List<int>();

    /// <summary>
    /// Every member's stats sorted ascending, including enemies and dead members, so index 0 is the
    /// lowest value in the field.
    /// </summary>
    public List<int> healthSort = new List<int>();
    public List<int> defSort = new List<int>();
    public List<int> avoSort = new List<int>();

    /// <summary>
    /// Score per member, 0 for enemies and the dead; weightSort holds only positive scores, highest
    /// first.
    /// </summary>
    public List<int> weight = new List<int>();
    public List<int> weightSort = new List<int>();
    public GameObject BattleWindow;
    public Battle battle;
    public GameObject self;

    public int target;

    // Start is called before the first frame update
    void Start()
    {
        // PickTarget uses both of these, so it needs Start to have run.
        BattleWindow = GameObject.FindGameObjectWithTag("Battle");
        battle = GetComponent<Battle>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PickTarget()
    {
        // Resetting here matters because AssessTarget only appends to weightSort and only
        // sometimes sets target.
        target = 0;
        members.Clear();
        membBatt.Clear();
        weight.Clear();
        health.Clear();
        def.Clear();
        avo.Clear();
        healthSort.Clear();
        defSort.Clear();
        avoSort.Clear();
        weightSort.Clear();

        foreach (GameObject member in BattleWindow.GetComponent<BattleWindow>().order)
        {
            members.Add(member);
            membBatt.Add(member.GetComponent<Battle>());
            weight.Add(0);
            healthSort.Add(member.GetComponent<Battle>().health);
            defSort.Add(member.GetComponent<Battle>().defBase + member.GetComponent<Battle>().def);
            avoSort.Add(member.GetComponent<Battle>().avoBase + member.GetComponent<Battle>().avo);
            // self ends up as the last enemy in turn order and is used later to compare turn
            // positions.
            if (member.GetComponent<Battle>().enemy)
            {
                self = member;
            }
        }
        healthSort.Sort();
        defSort.Sort();
        avoSort.Sort();
        for (int i = 0; i < BattleWindow.GetComponent<BattleWindow>().order.Count; i++)
        {
            if (BattleWindow.GetComponent<BattleWindow>().order[i] != null)
            {
                members[i] = BattleWindow.GetComponent<BattleWindow>().order[i];
            }
        }
        for (int i = 0; i < members.Count; i++)
        {
            health.Add(members[i].GetComponent<Battle>().health);
            def.Add(members[i].GetComponent<Battle>().defBase + members[i].GetComponent<Battle>().def);
            avo.Add(members[i].GetComponent<Battle>().avoBase + members[i].GetComponent<Battle>().avo);

            membBatt[i] = members[i].GetComponent<Battle>();

            if (membBatt[i].enemy)
            {
                weight[i] = 0;
                self = members[i];
            }
            // Dead members keep weight 0 and are skipped, so they can never be chosen.
            if (membBatt[i].alive == false)
            {
                weight[i] = 0;
                continue;
            }

            // If human player is alive, target them
            if (membBatt[i].enemy == false && membBatt[i].alive == true)
            {
                weight[i] = 100;
                // If the player's avoid is better than the enemy's accuracy, down weight
                if (((membBatt[i].avoBase + membBatt[i].avo) / 2) > battle.accBase + battle.acc)
                {
                    weight[i] -= 50;
                }
                // If the player's HP is low, aggro
                if (membBatt[i].health < membBatt[i].maxHealth)
                {
                    weight[i] += 25;
                }
                // Aggro behind if attacking
                if (BattleWindow.GetComponent<BattleWindow>().order.IndexOf(members[i]) > BattleWindow.GetComponent<BattleWindow>().order.IndexOf(self))
                {
                    weight[i] += 25;
                }
                // Boost based on health, defence and avoid
                if (healthSort.Count > 0 && healthSort[0] == health[i])
                {
                    weight[i] += 100;
                }
                else if (healthSort.Count > 1 && healthSort[1] == health[i])
                {
                    weight[i] += 75;
                }
                else if (healthSort.Count > 2 && healthSort[2] == health[i])
                {
                    weight[i] += 50;
                }
                else if (healthSort.Count > 3 && healthSort[3] == health[i])
                {
                    weight[i] += 25;
                }
                if (defSort.Count > 0 && defSort[0] == def[i])
                {
                    weight[i] += 100;
                }
                else if (defSort.Count > 1 && defSort[1] == def[i])
                {
                    weight[i] += 75;
                }
                else if (defSort.Count > 2 && defSort[2] == def[i])
                {
                    weight[i] += 50;
                }
                else if (defSort.Count > 3 && defSort[3] == def[i])
                {
                    weight[i] += 25;
                }
                if (avoSort.Count > 0 && avoSort[0] == avo[i])
                {
                    weight[i] += 100;
                }
                else if (avoSort.Count > 1 && avoSort[1] == avo[i])
                {
                    weight[i] += 75;
                }
                else if (avoSort.Count > 2 && avoSort[2] == avo[i])
                {
                    weight[i] += 50;
                }
                else if (avoSort.Count > 3 && avoSort[3] == avo[i])
                {
                    weight[i] += 25;
                }
                // A member whose attack exceeds the AI's current health gets +100.
                if (membBatt[i].atkBase + membBatt[i].atk > battle.health)
                {
                    weight[i] += 100;
                }
                // If the player's defence is too high, focus on other members
                if (((membBatt[i].defBase + membBatt[i].def) / 2) > battle.atkBase + battle.atk)
                {
                    weight[i] = 25;
                }
            }
        }
        AssessTarget();
    }

    public void AssessTarget()
    {
        // Zero scores are left out of the ranking.
        for (int i = 0; i < weight.Count; i++)
        {
            if (weight[i] > 0)
            {
                weightSort.Add(weight[i]);
            }
        }
        weightSort.Sort();
        weightSort.Reverse();

        // Integer Random.Range excludes 50, so 30-49 (20 of 50 values) picks the top score, 16-29
        // (14) the second and 0-15 (16) the third; if fewer scores exist than the drawn rank
        // needs, target stays 0.
        int selection = Random.Range(0, 50);
        // Is AI smart?
        if (selection >= 30 && weightSort.Count > 0)
        {
            target = 0;
        }
        else if ((selection > 15 && selection < 30) && weightSort.Count > 1)
        {
            target = 1;
        }
        else if (selection <= 15 && weightSort.Count > 2)
        {
            target = 2;
        }

        // Maps the chosen rank back to a member index. With equal scores each match overwrites the
        // window's target, so the last in turn order wins; with no positive score the window's
        // target is unchanged.
        for (int i = 0; i < weightSort.Count; i++)
        {
            for (int h = 0; h < weight.Count; h++)
            {
                if (weightSort[i] == weight[h] && i == target)
                {
                    BattleWindow.GetComponent<BattleWindow>().target = h;
                }
            }
        }
    }

}
