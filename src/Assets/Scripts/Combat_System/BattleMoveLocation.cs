/*
 * Lets the battle member whose turn it is pick a new location from a grid of buttons, and applies
 * that location's stat modifiers. Init finds the window tagged "Battle" and scans its
 * battleMembers to mark this slot as occupied and to find the acting member. It then enables or
 * disables the button from a fixed table of reachable locations and writes the coloured modifier
 * text. OnMouseDown copies the location and modifiers onto the member, moves and reorders its
 * transform, and swaps the current menu for a dialog. It then sets phase 2 and passes the turn to
 * the first living entry of members. Init must run before OnMouseDown, because it sets
 * BattleWindow and member.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

public class BattleMoveLocation : MonoBehaviour {

    public GameObject BattleWindow;
    /// <summary>
    /// Set by Init to the battleMembers entry whose name equals the window's turn string;
    /// OnMouseDown writes to this object.
    /// </summary>
    public GameObject member;
    public int location;
    /// <summary>
    /// For locations 0 and -1 this is indexed by the member's slot in battleMembers; every other
    /// location uses only element 0.
    /// </summary>
    public Vector3[] position;
    /// <summary>
    /// Init only ever sets this to true and never resets it, so a true value from an earlier Init
    /// carries over.
    /// </summary>
    public bool occupied = false;
    /// <summary>
    /// These modifiers overwrite the member's matching Battle fields on click rather than adding to
    /// them; zero values are left out of the label.
    /// </summary>
    public int atk = 0;
    public int def = 0;
    public int spd = 0;
    public int avo = 0;
    public int acc = 0;
    public int dex = 0;
    public int mag = 0;
    public int res = 0;
    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void Init()
    {
        BattleWindow = GameObject.FindGameObjectWithTag("Battle");
        foreach (GameObject g in BattleWindow.GetComponent<BattleWindow>().battleMembers)
        {
            // Any member already standing on this location marks it occupied, including the acting
            // member itself.
            if (g != null && g.GetComponent<Battle>().location == location)
            {
                occupied = true;
            }
            if (g != null && g.name == BattleWindow.GetComponent<BattleWindow>().turn)
            {
                member = g.gameObject;
            }
        }
        // Reachability table keyed on the acting member's current location, e.g. from 1 the member
        // can reach 11 or 0, and from 11 it can reach 1 or 20. A location named in neither list
        // keeps its previous interactable state. A member at a location outside the table, such as
        // 10, leaves the button unchanged.
        if (member.GetComponent<Battle>().location == 0)
        {
            if (location == -1 || location == 1 || location == 2) { GetComponent<Button>().interactable = true; }
            else if (location == 0 || location == 10 || location == 20 || location == 11 || location == 12) { GetComponent<Button>().interactable = false; }
        }
        else if (member.GetComponent<Battle>().location == -1)
        {
            if (location == 0) { GetComponent<Button>().interactable = true; }
            else if (location == -1 || location == 1 || location == 2 || location == 10 || location == 20 || location == 11 || location == 12) { GetComponent<Button>().interactable = false; }
        }
        else if (member.GetComponent<Battle>().location == 1)
        {
            if (location == 11 || location == 0) { GetComponent<Button>().interactable = true; }
            else if (location == -1 || location == 1 || location == 2 || location == 10 || location == 20 || location == 12) { GetComponent<Button>().interactable = false; }
        }
        else if (member.GetComponent<Battle>().location == 2)
        {
            if (location == 12 || location == 0) { GetComponent<Button>().interactable = true; }
            else if (location == -1 || location == 1 || location == 2 || location == 10 || location == 20 || location == 11) { GetComponent<Button>().interactable = false; }
        }
        else if (member.GetComponent<Battle>().location == 11)
        {
            if (location == 1 || location == 20) { GetComponent<Button>().interactable = true; }
            else if (location == -1 || location == 0 || location == 2 || location == 10 || location == 11 || location == 12) { GetComponent<Button>().interactable = false; }
        }
        else if (member.GetComponent<Battle>().location == 12)
        {
            if (location == 2 || location == 20) { GetComponent<Button>().interactable = true; }
            else if (location == -1 || location == 0 || location == 1 || location == 10 || location == 11 || location == 12) { GetComponent<Button>().interactable = false; }
        }
        else if (member.GetComponent<Battle>().location == 20)
        {
            if (location == 11 || location == 12) { GetComponent<Button>().interactable = true; }
            else if (location == -1 || location == 0 || location == 1 || location == 2 || location == 10 || location == 20) { GetComponent<Button>().interactable = false; }
        }
        // Overrides the table so an occupied slot is disabled, except 0 and -1, which stay
        // selectable while occupied.
        if (occupied == true && location != 0 && location != -1) { GetComponent<Button>().interactable = false; }

        StringBuilder text = new StringBuilder();
        // Each nonzero stat adds one line. For example, atk 2 and def -1 give a green "+2 Atk"
        // then a red "-1 Def"; negative values carry their own minus sign from concatenation.
        if (atk > 0) { text.AppendLine("<color=\"green\">+" + atk + " Atk"); }
        if (atk < 0) { text.AppendLine("<color=\"red\">" + atk + " Atk"); }
        if (def > 0) { text.AppendLine("<color=\"green\">+" + def + " Def"); }
        if (def < 0) { text.AppendLine("<color=\"red\">" + def + " Def"); }
        if (spd > 0) { text.AppendLine("<color=\"green\">+" + spd + " Spd"); }
        if (spd < 0) { text.AppendLine("<color=\"red\">" + spd + " Spd"); }
        if (avo > 0) { text.AppendLine("<color=\"green\">+" + avo + " Avo"); }
        if (avo < 0) { text.AppendLine("<color=\"red\">" + avo + " Avo"); }
        if (acc > 0) { text.AppendLine("<color=\"green\">+" + acc + " Acc"); }
        if (acc < 0) { text.AppendLine("<color=\"red\">" + acc + " Acc"); }
        if (dex > 0) { text.AppendLine("<color=\"green\">+" + dex + " Dex"); }
        if (dex < 0) { text.AppendLine("<color=\"red\">" + dex + " Dex"); }
        if (mag > 0) { text.AppendLine("<color=\"green\">+" + mag + " Mag"); }
        if (mag < 0) { text.AppendLine("<color=\"red\">" + mag + " Mag"); }
        if (res > 0) { text.AppendLine("<color=\"green\">+" + res + " Res"); }
        if (res < 0) { text.AppendLine("<color=\"red\">" + res + " Res"); }

        // Child 1 of this button holds the TextMeshPro label for the modifiers.
        gameObject.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = text.ToString();
        text.Clear();

    }

    /// <summary>
    /// Applies the move for the member found by Init, so Init must have run on this button first.
    /// </summary>
    public void OnMouseDown()
    {
        // Unity's Destroy takes effect at the end of the frame, so the rest of this method still
        // runs normally.
        Destroy(BattleWindow.GetComponent<BattleWindow>().curMenu.gameObject);
        member.GetComponent<Battle>().location = location;
        member.GetComponent<Battle>().atk = atk;
        member.GetComponent<Battle>().def = def;
        member.GetComponent<Battle>().spd = spd;
        member.GetComponent<Battle>().avo = avo;
        member.GetComponent<Battle>().acc = acc;
        member.GetComponent<Battle>().dex = dex;
        member.GetComponent<Battle>().mag = mag;
        member.GetComponent<Battle>().res = res;
        // Maps the member's battleMembers slot to a sibling index: slot 0 gives 5, 1 gives 4, 2
        // gives 3, 3 gives 2. Any other slot, or no match, leaves 0. Later siblings in a UI
        // hierarchy draw over earlier ones.
        int inc = 0;
        for (int i = 0; i < BattleWindow.GetComponent<BattleWindow>().battleMembers.Length; i++)
        {
            if (BattleWindow.GetComponent<BattleWindow>().battleMembers[i] != null && member.name == BattleWindow.GetComponent<BattleWindow>().battleMembers[i].name)
            {
                if (i == 0) { inc = 5; }
                else if (i == 1) { inc = 4; }
                else if (i == 2) { inc = 3; }
                else if (i == 3) { inc = 2; }
            }
        }
        // Location 0 puts the member back at the position for its own slot, with no rotation and
        // the child at its default offset.
        if (location == 0)
        {
            for (int i = 0; i < BattleWindow.GetComponent<BattleWindow>().battleMembers.Length; i++)
            {
                if (BattleWindow.GetComponent<BattleWindow>().battleMembers[i] != null && member.name == BattleWindow.GetComponent<BattleWindow>().battleMembers[i].name)
                {
                    member.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    member.transform.localPosition = position[i];
                    member.transform.GetChild(0).transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    member.transform.GetChild(0).transform.localPosition = new Vector3(32, 20, 0);
                    member.GetComponent<Battle>().position = position[i];
                    member.transform.SetSiblingIndex(inc);
                }
            }
        }
        else if (location == -1)
        {
            // Location -1 repeats the slot-based placement of location 0, using this button's own
            // position array.
            for (int i = 0; i < BattleWindow.GetComponent<BattleWindow>().battleMembers.Length; i++)
            {
                if (BattleWindow.GetComponent<BattleWindow>().battleMembers[i] != null && member.name == BattleWindow.GetComponent<BattleWindow>().battleMembers[i].name)
                {
                    member.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    member.transform.localPosition = position[i];
                    member.transform.GetChild(0).transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    member.transform.GetChild(0).transform.localPosition = new Vector3(32, 20, 0);
                    member.GetComponent<Battle>().position = position[i];
                    member.transform.SetSiblingIndex(inc);
                }
            }
        }
        else if (location == 1 || location == 11)
        {
            // Locations 1 and 11 move the member to the last sibling index, so it draws above the
            // other children of its parent.
            member.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            member.transform.localPosition = position[0];
            member.transform.GetChild(0).transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            member.transform.GetChild(0).transform.localPosition = new Vector3(32, 20, 0);
            member.GetComponent<Battle>().position = position[0];
            member.transform.SetSiblingIndex(member.transform.parent.childCount - 1);
        }
        else if (location == 2 || location == 12)
        {
            member.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            member.transform.localPosition = position[0];
            member.transform.GetChild(0).transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            member.transform.GetChild(0).transform.localPosition = new Vector3(32, 20, 0);
            member.GetComponent<Battle>().position = position[0];
            // Locations 2 and 12 use sibling index 1, placing the member near the back of the draw
            // order.
            member.transform.SetSiblingIndex(1);
        }
        else if (location == 20)
        {
            // Location 20 rotates the member and its child by 180 degrees about Y and uses child
            // offset (8, 32) instead of (32, 20).
            member.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            member.transform.localPosition = position[0];
            member.transform.GetChild(0).transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            member.transform.GetChild(0).transform.localPosition = new Vector3(8, 32, 0);
            member.GetComponent<Battle>().position = position[0];
            member.transform.SetSiblingIndex(inc);
        }
        else
        {
            // Any other location, such as 10, is placed like 1 but keeps the slot-based sibling
            // index.
            member.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            member.transform.localPosition = position[0];
            member.transform.GetChild(0).transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            member.transform.GetChild(0).transform.localPosition = new Vector3(32, 20, 0);
            member.GetComponent<Battle>().position = position[0];
            member.transform.SetSiblingIndex(inc);
        }

        // curMenu is cleared after its object was destroyed above, then a new dialog is created
        // from the diag prefab and parented to the battle window.
        BattleWindow.GetComponent<BattleWindow>().curMenu = null;
        BattleWindow.GetComponent<BattleWindow>().curDiag = Instantiate(BattleWindow.GetComponent<BattleWindow>().diag);
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.SetParent(BattleWindow.transform);
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
        BattleWindow.GetComponent<BattleWindow>().curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        // Stretching through offsets: offsetMax y of -108 leaves 108 units free at the top edge.
        BattleWindow.GetComponent<BattleWindow>().curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
        // The dialog names the mover and this button's GameObject name as the destination.
        BattleWindow.GetComponent<BattleWindow>().curDiag.transform.GetChild(0).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = member.name + " moved to " + gameObject.name + "!";

        // Entering phase 2 passes the turn to the first non-null, alive entry of members[0..3]. If
        // none qualifies, turn keeps the acting member's name. members needs at least four
        // elements or the indexing throws.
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
    }
}
