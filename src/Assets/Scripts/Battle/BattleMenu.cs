/*
 * Drives the action menu for the party member whose name appears in the "Name"-tagged text. Start
 * finds that member's slot in BattleWindow.members, takes the Battle object at the same index in
 * battleMembers, stores the index in count and aims at the enemy. Attack and Defend each record
 * nextAction, hide the canvas and spawn the dialog, then move count to the next living member and
 * set turn. When no living member is left, they switch the window to phase 3. Flee rolls a random
 * value against the enemy's accuracy and hands the result to BattleWindow.Flee or FleeFail. Each
 * of these three actions destroys the menu afterwards.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattleMenu : MonoBehaviour
{
    public string action;
    public GameObject BattleWindow;
    public string nameTxt;
    public GameObject member;
    public GameObject target;
    /// <summary>
    /// Holds the roll made in Flee.
    /// </summary>
    public float fleeChance;

    // Start is called before the first frame update
    void Start()
    {
        BattleWindow = GameObject.FindGameObjectWithTag("Battle");

        // The text is read once here, and matching depends on the member GameObjects being named
        // exactly like that text.
        nameTxt = GameObject.FindGameObjectWithTag("Name").GetComponent<TextMeshProUGUI>().text;
        for (int i = 0; i < BattleWindow.GetComponent<BattleWindow>().members.Length; i++)
        {
            if (BattleWindow.GetComponent<BattleWindow>().members[i] != null && BattleWindow.GetComponent<BattleWindow>().members[i].GetComponent<MemberStats>().alive && nameTxt == BattleWindow.GetComponent<BattleWindow>().members[i].name)
            {
                // members and battleMembers are read as parallel arrays by index. If no living
                // member matches, member stays unset.
                member = BattleWindow.GetComponent<BattleWindow>().battleMembers[i];
                BattleWindow.GetComponent<BattleWindow>().count = i;
            }
        }
        target = BattleWindow.GetComponent<BattleWindow>().enemy;

        // The enemy counts as the boss when the names match; in that case the button at child 3 of
        // the first child is made non-interactive.
        if (BattleWindow.GetComponent<BattleWindow>().enemy.name == BattleWindow.GetComponent<BattleWindow>().boss.name)
        {
            transform.GetChild(0).transform.GetChild(3).GetComponent<Button>().interactable = false;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Attack the target
    public void Attack()
    {
        member.GetComponent<Battle>().nextAction = "Attack";
        gameObject.GetComponent<Canvas>().enabled = false;
        BattleWindow.GetComponent<BattleWindow>().curMenu = null;
        BattleWindow.GetComponent<BattleWindow>().curDiag = Instantiate(BattleWindow.GetComponent<BattleWindow>().diag);
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.SetParent(BattleWindow.transform);
        // A scale below 1 and an offsetMax of (0, -108) place the dialog inside the window, with
        // its top edge 108 units below the parent's top.
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
        BattleWindow.GetComponent<BattleWindow>().curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        BattleWindow.GetComponent<BattleWindow>().curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.GetChild(0).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = member.name + " prepares to attack " + target.name + "!";
        // Move to the next slot, then pick whose turn it is.
        BattleWindow.GetComponent<BattleWindow>().count += 1;

        // Example with three slots: count goes from 0 to 1. If members[1] is alive, turn becomes
        // its name. If it is dead, count goes to 2 and turn becomes members[2].name, without
        // checking whether that member is alive.
        if (BattleWindow.GetComponent<BattleWindow>().count <= BattleWindow.GetComponent<BattleWindow>().members.Length - 1 && BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count] != null && BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().turn = BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].name;
        }
        else if (BattleWindow.GetComponent<BattleWindow>().count <= BattleWindow.GetComponent<BattleWindow>().members.Length - 1 && BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count] != null && !BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().count += 1;
            if (BattleWindow.GetComponent<BattleWindow>().count < BattleWindow.GetComponent<BattleWindow>().members.Length && BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count] != null)
            {
                BattleWindow.GetComponent<BattleWindow>().turn = BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].name;
            }
        }
        // Short-circuit order matters: when count equals the array length, the bounds test
        // succeeds first and the array is never indexed. Otherwise, a null or dead slot ends the
        // party's input, phase 3 begins and count restarts at 0.
        if (BattleWindow.GetComponent<BattleWindow>().count >= BattleWindow.GetComponent<BattleWindow>().members.Length || BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count] == null || !BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().phase = 3;
            BattleWindow.GetComponent<BattleWindow>().count = 0;
        }
        Destroy(gameObject);
    }

    // Raise defense buffer
    public void Defend()
    {
        member.GetComponent<Battle>().nextAction = "Defend";
        // Integer division truncates the result. For example, def 0 and defBase 9 give 4, so def
        // becomes 4. A second Defend then adds (4 + 9) / 2 = 6, because the earlier bonus is
        // already included in def.
        int defStat = (member.GetComponent<Battle>().def + member.GetComponent<Battle>().defBase) / 2;
        member.GetComponent<Battle>().def += defStat;
        gameObject.GetComponent<Canvas>().enabled = false;
        BattleWindow.GetComponent<BattleWindow>().curMenu = null;
        BattleWindow.GetComponent<BattleWindow>().curDiag = Instantiate(BattleWindow.GetComponent<BattleWindow>().diag);
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.SetParent(BattleWindow.transform);
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
        BattleWindow.GetComponent<BattleWindow>().curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        BattleWindow.GetComponent<BattleWindow>().curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.GetChild(0).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text =
            member.name + " prepares to defend " + target.name + "'s attack (+" + defStat + " Defence)!";
        BattleWindow.GetComponent<BattleWindow>().count += 1;

        if (BattleWindow.GetComponent<BattleWindow>().count <= BattleWindow.GetComponent<BattleWindow>().members.Length - 1 && BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count] != null && BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().turn = BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].name;
        }
        else if (BattleWindow.GetComponent<BattleWindow>().count <= BattleWindow.GetComponent<BattleWindow>().members.Length - 1 && BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count] != null && !BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().count += 1;
            if (BattleWindow.GetComponent<BattleWindow>().count < BattleWindow.GetComponent<BattleWindow>().members.Length && BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count] != null)
            {
                BattleWindow.GetComponent<BattleWindow>().turn = BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].name;
            }
        }
        if (BattleWindow.GetComponent<BattleWindow>().count >= BattleWindow.GetComponent<BattleWindow>().members.Length || BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count] == null || !BattleWindow.GetComponent<BattleWindow>().members[BattleWindow.GetComponent<BattleWindow>().count].GetComponent<MemberStats>().alive)
        {
            BattleWindow.GetComponent<BattleWindow>().phase = 3;
            BattleWindow.GetComponent<BattleWindow>().count = 0;
        }
        Destroy(gameObject);
    }

    // Swap with battle member
    public void Swap()
    {
        // Only the action string is recorded; nothing else is changed here.
        action = "Swap";
    }

    // Chance to flee the battle
    public void Flee()
    {
        action = "Flee";
        // With int arguments, Random.Range returns an int from the enemy's total accuracy up to,
        // but not including, the member's total avoidance. If the two are equal, it returns that
        // value.
        fleeChance = Random.Range(BattleWindow.GetComponent<BattleWindow>().enemy.GetComponent<Battle>().accBase + BattleWindow.GetComponent<BattleWindow>().enemy.GetComponent<Battle>().acc, member.GetComponent<Battle>().avoBase + member.GetComponent<Battle>().avo);
        // With A as the enemy's total accuracy and r as the roll, the test is r > |r - 2A|. For A
        // = 5: r = 5 gives 5 > 5, which fails, while r = 6 gives 6 > 4, which succeeds. For a
        // positive A, any roll above A succeeds.
        if (fleeChance > Mathf.Abs(fleeChance - ((BattleWindow.GetComponent<BattleWindow>().enemy.GetComponent<Battle>().accBase + BattleWindow.GetComponent<BattleWindow>().enemy.GetComponent<Battle>().acc) * 2)))
        {
            BattleWindow.GetComponent<BattleWindow>().Flee();
        }
        else
        {
            BattleWindow.GetComponent<BattleWindow>().FleeFail();
            // Only a failed attempt sets phase 3 here; a successful one leaves the phase to
            // BattleWindow.Flee.
            BattleWindow.GetComponent<BattleWindow>().phase = 3;
        }
        // count is reset whether or not the attempt succeeds.
        BattleWindow.GetComponent<BattleWindow>().count = 0;
        Destroy(gameObject);
    }
}
