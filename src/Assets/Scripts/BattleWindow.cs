/*
 * Runs one turn-based fight inside a UI window. Start spawns an enemy chosen by the current area
 * and a battle copy of each party slot. Update then works as a phase-driven state machine: it
 * spawns the move, action and item menus, resolves each round, and reacts to a win, a loss or an
 * escape. Battle ranks every fighter by speed into order, and Attack walks that list one entry per
 * call, with count as the cursor and action as the flag that a step is finished. Open dialogs and
 * menus in curDiag and curMenu hold the loop until they close. Party health and mana come from
 * MemberStats on the objects in members, while combat stats and the battle-side alive flag live on
 * the Battle components of battleMembers and enemy, paired by matching GameObject names.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Most public fields are filled in the inspector; the four manager references are overwritten by
/// Start's tag lookups, so values set on them beforehand do not survive.
/// </summary>
public class BattleWindow : MonoBehaviour
{
    /// <summary>
    /// Drives the window's load animation and the background index chosen in Start.
    /// </summary>
    private Animator anim;
    /// <summary>
    /// Located by the GameController tag in Start; its GameManage component carries the battle,
    /// pause, area, gold and bossDown values this window reads and writes.
    /// </summary>
    public GameObject gameMan;
    public UIManager UIman;
    public PartyManager partyMan;
    public InventoryManager inventMan;
    public AudioSource battleMusic;
    /// <summary>
    /// One clip from music is picked at random for normal fights; bossMusic replaces it for the
    /// boss, and EndBattle plays victory.
    /// </summary>
    public AudioClip[] music;
    public AudioClip bossMusic, victory;
    
    /// <summary>
    /// Instantiated into curMenu: movePrefab in phase 1, menuPrefab in phase 2, itemPrefab in phase
    /// 4.
    /// </summary>
    public GameObject movePrefab, menuPrefab, itemPrefab;
    /// <summary>
    /// Only one menu and one dialog are referenced at a time. Update spawns a new menu or runs the
    /// next Attack step only while both compare equal to null, which in Unity also holds for a
    /// destroyed object. Whatever closes them therefore holds the turn loop until it does. gameOver
    /// is spawned by CheckIfDown on a loss.
    /// </summary>
    public GameObject curMenu, diag, curDiag, gameOver;

    /// <summary>
    /// Arrays indexed by party slot 0 to 3: members holds the overworld objects with MemberStats,
    /// battleParty the prefabs, battleMembers their spawned copies with Battle components, and
    /// membersUI the health and mana panels. Slot i in each array must describe the same character,
    /// because the code pairs them both by index and by name.
    /// </summary>
    public GameObject[] party, members, battleParty, battleMembers, membersUI;
    /// <summary>
    /// Enemy prefabs; each area in Start draws from its own index range, and the ranges overlap.
    /// </summary>
    public GameObject[] monster;
    public GameObject enemy, boss;
    /// <summary>
    /// Portraits indexed like members; phase 2 shows ports[i] for the member whose name equals
    /// turn.
    /// </summary>
    public Sprite[] ports;

    public string diagName;
    public Sprite diagPort;

    /// <summary>
    /// Name of the acting character; this class only reads it, copying it into diagName when the
    /// action menu opens and matching it against member names for the portrait.
    /// </summary>
    public string turn;
    /// <summary>
    /// phase selects the Update branch: 0 lost, 1 movement, 2 action, 3 round resolution, 4 items,
    /// 5 won or fled. count is the cursor into order during phase 3 and returns to 0 when the round
    /// ends.
    /// </summary>
    public int phase, count;
    /// <summary>
    /// True while input is expected from the party; the enemy's step sets it false, and each member
    /// step and the round cleanup set it true again.
    /// </summary>
    public bool player;
    /// <summary>
    /// damage and target are scratch values for one Attack call and are reset at its end; target
    /// indexes order, not members. index records which monster prefab was drawn.
    /// </summary>
    public int damage, target, index;
    /// <summary>
    /// action is true when the current phase 3 step is finished and the next may run. flee switches
    /// the phase 5 label and is set only by Flee.
    /// </summary>
    public bool action, flee;
    public int gold;
    /// <summary>
    /// Set by CheckIfDown when no member in members is alive; it stops phase from moving on to 4
    /// after a round.
    /// </summary>
    public bool over;
    /// <summary>
    /// Total speed of every fighter for the current round, sorted high to low; cleared together
    /// with order when the round ends.
    /// </summary>
    public List<int> speed = new List<int>();
    /// <summary>
    /// Turn order built by Battle, with speed ties putting party members before the enemy; Attack
    /// consumes it through count.
    /// </summary>
    public List<GameObject> order = new List<GameObject>();

    /// <summary>
    /// Runs as a coroutine so setup can wait on real time. It ends by setting phase 1, which is
    /// what lets Update open the first menu.
    /// </summary>
    IEnumerator Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController");
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        partyMan = gameMan.GetComponent<PartyManager>();
        inventMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<InventoryManager>();

        party = GameObject.FindGameObjectsWithTag("Party");

        anim = GetComponent<Animator>();
        // Integer Random.Range excludes the upper bound, so every index of music can be drawn and
        // none falls outside it.
        int track = Random.Range(0, music.Length);
        battleMusic.clip = music[track];

        gameMan.GetComponent<GameManage>().battle = true;

        // Loads the item list only once, when it is still empty and the inventory has not marked
        // itself done.
        if (inventMan.itemList.Count == 0 && !inventMan.done)
        {
            inventMan.GetItems();
        }

        // The game is paused on pause screen 3 for half a second before the window's load
        // animation starts.
        gameMan.GetComponent<GameManage>().pause = true;
        UIman.pauseScreen = 3;
        inventMan.added = false;

        // WaitForSecondsRealtime keeps counting while the game is paused, so this delay still
        // ends.
        yield return new WaitForSecondsRealtime(0.5f);

        gameMan.GetComponent<GameManage>().pause = false;
        anim.SetBool("Load", true);

        // The area name picks the background and the enemy. Random.Range(0, 3) yields 0 to 2, (1,
        // 4) yields 1 to 3 and (3, 6) yields 3 to 5, so neighbouring areas share monsters. Only
        // the tower uses the boss prefab and bossMusic.
        if (gameMan.GetComponent<GameManage>().area == "Plains of Rhinoxis")
        {
            anim.SetInteger("BG", 1);
            index = Random.Range(0, 3);
            enemy = Instantiate(monster[index]);
        }
        else if (gameMan.GetComponent<GameManage>().area == "Frostlass")
        {
            anim.SetInteger("BG", 2);
            index = Random.Range(1, 4);
            enemy = Instantiate(monster[index]);
        }
        else if (gameMan.GetComponent<GameManage>().area == "Tundras")
        {
            anim.SetInteger("BG", 3);
            index = Random.Range(3, 6);
            enemy = Instantiate(monster[index]);
        }
        else if (gameMan.GetComponent<GameManage>().area == "Tundras Tower")
        {
            anim.SetInteger("BG", 4);
            enemy = Instantiate(boss);
            battleMusic.clip = bossMusic;
        }
        
        // Played after the area check, so the boss clip, when chosen, is the one that starts.
        battleMusic.Play();

        // Parenting the enemy to the window makes its localPosition, taken from Battle.position,
        // relative to the window. Sibling index 1 sets its draw order, since later UI siblings
        // draw on top.
        enemy.transform.SetParent(this.gameObject.transform);
        enemy.transform.SetSiblingIndex(1);
        enemy.transform.localPosition = enemy.GetComponent<Battle>().position;
        enemy.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        // Instantiate appends (Clone) to the name. Stripping it matters because turn order, the
        // boss check and member pairing all compare names.
        enemy.name = enemy.name.Replace("(Clone)", "");

        // The float casts avoid integer division, which would give 0 for any health below the
        // maximum. The slider works in percent, so 45 of 60 HP shows 75.
        enemy.transform.GetChild(0).GetComponent<Slider>().value = ((float)enemy.GetComponent<Battle>().health / (float)enemy.GetComponent<Battle>().maxHealth) * 100;
        enemy.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = enemy.GetComponent<Battle>().health + " HP";

        // -2 is the same atk value the round resets write back to the enemy animator.
        enemy.GetComponent<Animator>().SetInteger("atk", -2);

        curDiag.gameObject.SetActive(true);
        curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = enemy.name + " appeared!";

        // A second half-second wait separates the appearance message from the party spawning.
        yield return new WaitForSecondsRealtime(0.5f);

        // Each of the four blocks handles one party slot key. Only slots present in the party
        // dictionary get a battle copy and a visible status panel.
        if (partyMan.party.ContainsKey(0))
        {
            // Slot 0 uses the Player-tagged object; the other slots search the Party-tagged
            // objects by a fixed name.
            members[0] = GameObject.FindGameObjectWithTag("Player");
             
            battleMembers[0] = Instantiate(battleParty[0]);
            battleMembers[0].name = battleMembers[0].name.Replace("(Clone)", "");

            // Called before position and alive are read from the copy's Battle component.
            battleMembers[0].GetComponent<Battle>().GetStats();
            battleMembers[0].transform.SetParent(this.gameObject.transform);
            // Slots 0 to 3 take sibling indices 5, 4, 3 and 2 to set their draw order relative to
            // the enemy and to each other.
            battleMembers[0].transform.SetSiblingIndex(5);
            battleMembers[0].transform.localPosition = battleMembers[0].GetComponent<Battle>().position;
            battleMembers[0].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            // A member whose Battle reports not alive starts the fight already in the hit and down
            // pose.
            if (battleMembers[0] != null && !battleMembers[0].GetComponent<Battle>().alive)
            {
                battleMembers[0].GetComponent<Animator>().SetBool("hit", true);
                battleMembers[0].GetComponent<Animator>().SetBool("down", true);
            }

            membersUI[0].gameObject.SetActive(true);
            UIman.Colour();

            // The panel hierarchy is fixed: child 0 holds the health slider at index 0 and the
            // mana slider at index 1, each with its number text at child 2. Update repeats these
            // four lines every frame for each active panel.
            membersUI[0].transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[0].GetComponent<MemberStats>().healthCurrent / (float)members[0].GetComponent<MemberStats>().healthMax) * 100;
            membersUI[0].transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[0].GetComponent<MemberStats>().manaCurrent / (float)members[0].GetComponent<MemberStats>().manaMax) * 100;
            membersUI[0].transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = members[0].GetComponent<MemberStats>().healthCurrent + "/" + members[0].GetComponent<MemberStats>().healthMax + " HP";
            membersUI[0].transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = members[0].GetComponent<MemberStats>().manaCurrent + "/" + members[0].GetComponent<MemberStats>().manaMax + " MP";
        }

        if (partyMan.party.ContainsKey(1))
        {
            // If no Party-tagged object has this name, members[1] keeps whatever it held before,
            // and the stat lines below read from that.
            foreach (GameObject pm in party)
            {
                if (pm.name == "Chase")
                {
                    members[1] = pm;
                }
            }

            battleMembers[1] = Instantiate(battleParty[1]);
            battleMembers[1].name = battleMembers[1].name.Replace("(Clone)", "");

            battleMembers[1].GetComponent<Battle>().GetStats();
            battleMembers[1].transform.SetParent(this.gameObject.transform);
            battleMembers[1].transform.SetSiblingIndex(4);
            battleMembers[1].transform.localPosition = battleMembers[1].GetComponent<Battle>().position;
            battleMembers[1].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            if (battleMembers[1] != null && !battleMembers[1].GetComponent<Battle>().alive)
            {
                battleMembers[1].GetComponent<Animator>().SetBool("hit", true);
                battleMembers[1].GetComponent<Animator>().SetBool("down", true);
            }

            membersUI[1].gameObject.SetActive(true);
            UIman.Colour();

            membersUI[1].transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[1].GetComponent<MemberStats>().healthCurrent / (float)members[1].GetComponent<MemberStats>().healthMax) * 100;
            membersUI[1].transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[1].GetComponent<MemberStats>().manaCurrent / (float)members[1].GetComponent<MemberStats>().manaMax) * 100;
            membersUI[1].transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = members[1].GetComponent<MemberStats>().healthCurrent + "/" + members[1].GetComponent<MemberStats>().healthMax + " HP";
            membersUI[1].transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = members[1].GetComponent<MemberStats>().manaCurrent + "/" + members[1].GetComponent<MemberStats>().manaMax + " MP";
        }

        if (partyMan.party.ContainsKey(2))
        {
            foreach (GameObject pm in party)
            {
                if (pm.name == "Courtney")
                {
                    members[2] = pm;
                }
            }

            battleMembers[2] = Instantiate(battleParty[2]);
            battleMembers[2].name = battleMembers[2].name.Replace("(Clone)", "");

            battleMembers[2].GetComponent<Battle>().GetStats();
            battleMembers[2].transform.SetParent(this.gameObject.transform);
            battleMembers[2].transform.SetSiblingIndex(3);
            battleMembers[2].transform.localPosition = battleMembers[2].GetComponent<Battle>().position;
            battleMembers[2].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            if (battleMembers[2] != null && !battleMembers[2].GetComponent<Battle>().alive)
            {
                battleMembers[2].GetComponent<Animator>().SetBool("hit", true);
                battleMembers[2].GetComponent<Animator>().SetBool("down", true);
            }

            membersUI[2].gameObject.SetActive(true);
            UIman.Colour();

            membersUI[2].transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[2].GetComponent<MemberStats>().healthCurrent / (float)members[2].GetComponent<MemberStats>().healthMax) * 100;
            membersUI[2].transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[2].GetComponent<MemberStats>().manaCurrent / (float)members[2].GetComponent<MemberStats>().manaMax) * 100;
            membersUI[2].transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = members[2].GetComponent<MemberStats>().healthCurrent + "/" + members[2].GetComponent<MemberStats>().healthMax + " HP";
            membersUI[2].transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = members[2].GetComponent<MemberStats>().manaCurrent + "/" + members[2].GetComponent<MemberStats>().manaMax + " MP";
        }

        if (partyMan.party.ContainsKey(3))
        {
            foreach (GameObject pm in party)
            {
                if (pm.name == "Matilda")
                {
                    members[3] = pm;
                }
            }

            battleMembers[3] = Instantiate(battleParty[3]);
            battleMembers[3].name = battleMembers[3].name.Replace("(Clone)", "");

            battleMembers[3].GetComponent<Battle>().GetStats();
            battleMembers[3].transform.SetParent(this.gameObject.transform);
            battleMembers[3].transform.SetSiblingIndex(2);
            battleMembers[3].transform.localPosition = battleMembers[3].GetComponent<Battle>().position;
            battleMembers[3].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            if (battleMembers[3] != null && !battleMembers[3].GetComponent<Battle>().alive)
            {
                battleMembers[3].GetComponent<Animator>().SetBool("hit", true);
                battleMembers[3].GetComponent<Animator>().SetBool("down", true);
            }

            membersUI[3].gameObject.SetActive(true);
            UIman.Colour();

            membersUI[3].transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[3].GetComponent<MemberStats>().healthCurrent / (float)members[3].GetComponent<MemberStats>().healthMax) * 100;
            membersUI[3].transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[3].GetComponent<MemberStats>().manaCurrent / (float)members[3].GetComponent<MemberStats>().manaMax) * 100;
            membersUI[3].transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = members[3].GetComponent<MemberStats>().healthCurrent + "/" + members[3].GetComponent<MemberStats>().healthMax + " HP";
            membersUI[3].transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = members[3].GetComponent<MemberStats>().manaCurrent + "/" + members[3].GetComponent<MemberStats>().manaMax + " MP";
        }

        // Setting player and phase 1 last keeps Update from building a menu before the fighters
        // exist.
        player = true;
        phase = 1;
    }

    /// <summary>
    /// Runs every frame. It refreshes labels and status panels, then a series of gated blocks
    /// advance the battle. Several blocks test the same fields, so their order matters: one block
    /// can change state that a later block tests in the same frame.
    /// </summary>
    void Update()
    {
        // The header text is child 0 of the window's child 0; during phase 3 Attack writes a
        // per-turn text there instead.
        if (phase == 1)
        {
            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "Movement Phase";
        }

        if (phase == 2)
        {
            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "Action Phase";
        }

        if (phase == 4)
        {
            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "Item Phase";
        }

        if (phase == 5 && !flee)
        {
            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "Battle Won!";
        }
        
        if (phase == 5 && flee)
        {
            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "Battle Fled";
        }

        // phase 0 is also the value before Start finishes, so the loss label additionally needs
        // over.
        if (phase == 0 && over)
        {
            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "Battle Lost...";
        }

        // Reasserted every frame, so clearing the flag elsewhere has no lasting effect while this
        // window exists.
        gameMan.GetComponent<GameManage>().battle = true;

        // Status panels are refreshed from MemberStats each frame, so any change to health or mana
        // made elsewhere shows up here. A panel's active state, set in Start, marks which slots
        // exist.
        if (membersUI[0].gameObject.activeSelf)
        {
            membersUI[0].transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[0].GetComponent<MemberStats>().healthCurrent / (float)members[0].GetComponent<MemberStats>().healthMax) * 100;
            membersUI[0].transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[0].GetComponent<MemberStats>().manaCurrent / (float)members[0].GetComponent<MemberStats>().manaMax) * 100;
            membersUI[0].transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = members[0].GetComponent<MemberStats>().healthCurrent + "/" + members[0].GetComponent<MemberStats>().healthMax + " HP";
            membersUI[0].transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = members[0].GetComponent<MemberStats>().manaCurrent + "/" + members[0].GetComponent<MemberStats>().manaMax + " MP";
        }

        if (membersUI[1].gameObject.activeSelf)
        {
            membersUI[1].transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[1].GetComponent<MemberStats>().healthCurrent / (float)members[1].GetComponent<MemberStats>().healthMax) * 100;
            membersUI[1].transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[1].GetComponent<MemberStats>().manaCurrent / (float)members[1].GetComponent<MemberStats>().manaMax) * 100;
            membersUI[1].transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = members[1].GetComponent<MemberStats>().healthCurrent + "/" + members[1].GetComponent<MemberStats>().healthMax + " HP";
            membersUI[1].transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = members[1].GetComponent<MemberStats>().manaCurrent + "/" + members[1].GetComponent<MemberStats>().manaMax + " MP";
        }

        if (membersUI[2].gameObject.activeSelf)
        {
            membersUI[2].transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[2].GetComponent<MemberStats>().healthCurrent / (float)members[2].GetComponent<MemberStats>().healthMax) * 100;
            membersUI[2].transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[2].GetComponent<MemberStats>().manaCurrent / (float)members[2].GetComponent<MemberStats>().manaMax) * 100;
            membersUI[2].transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = members[2].GetComponent<MemberStats>().healthCurrent + "/" + members[2].GetComponent<MemberStats>().healthMax + " HP";
            membersUI[2].transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = members[2].GetComponent<MemberStats>().manaCurrent + "/" + members[2].GetComponent<MemberStats>().manaMax + " MP";
        }

        if (membersUI[3].gameObject.activeSelf)
        {
            membersUI[3].transform.GetChild(0).transform.GetChild(0).GetComponent<Slider>().value = ((float)members[3].GetComponent<MemberStats>().healthCurrent / (float)members[3].GetComponent<MemberStats>().healthMax) * 100;
            membersUI[3].transform.GetChild(0).transform.GetChild(1).GetComponent<Slider>().value = ((float)members[3].GetComponent<MemberStats>().manaCurrent / (float)members[3].GetComponent<MemberStats>().manaMax) * 100;
            membersUI[3].transform.GetChild(0).transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = members[3].GetComponent<MemberStats>().healthCurrent + "/" + members[3].GetComponent<MemberStats>().healthMax + " HP";
            membersUI[3].transform.GetChild(0).transform.GetChild(1).transform.GetChild(2).GetComponent<Text>().text = members[3].GetComponent<MemberStats>().manaCurrent + "/" + members[3].GetComponent<MemberStats>().manaMax + " MP";
        }

        // In the movement and item phases, a member whose overworld stats say alive but whose
        // battle copy is still posed down is revived: the pose is cleared, Battle.alive is set and
        // its bar, child 0, is shown again.
        if (phase == 1 || phase == 4)
        {
            foreach (GameObject m in members)
            {
                foreach (GameObject bm in battleMembers)
                {
                    if (m != null && bm != null && m.name == bm.name && m.GetComponent<MemberStats>().alive)
                    {
                        if (bm.GetComponent<Animator>().GetBool("down"))
                        {
                            bm.GetComponent<Animator>().SetBool("down", false);
                            bm.GetComponent<Animator>().SetBool("hit", false);

                            bm.GetComponent<Battle>().alive = true;
                            bm.transform.GetChild(0).gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        // On pause screen 12 during the item phase, every active status panel is moved to the end
        // of the window's children so it draws above the rest.
        if (phase == 4 && UIman.pauseScreen == 12)
        {
            for (int i = 0; i < membersUI.Length; i++)
            {
                if (membersUI[i].gameObject.activeSelf)
                {
                    membersUI[i].transform.SetAsLastSibling();
                }
            }
        }

        // On pause screen 2 during the item phase, the current menu is brought to the front
        // instead.
        if (phase == 4 && UIman.pauseScreen == 2)
        {
            curMenu.transform.SetAsLastSibling();   
        }

        // Spawns the movement menu once per visit to phase 1; the curMenu check keeps it from
        // respawning every frame.
        if (curDiag == null && curMenu == null && player && phase == 1)
        {
            curMenu = Instantiate(movePrefab);
            curMenu.transform.SetParent(this.gameObject.transform);
            UIman.Colour();

            // Button i under the menu's first child maps to party slot i. Present slots are made
            // interactable in white, then dead members are greyed to half alpha and disabled.
            // Slots not in the party keep the prefab's state.
            if (partyMan.party.ContainsKey(0))
            {
                curMenu.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<Button>().interactable = true;
                curMenu.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
                curMenu.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                curMenu.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
                curMenu.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).GetComponent<Text>().color = new Color32(255, 255, 255, 255);

                if (battleMembers[0] != null && !battleMembers[0].GetComponent<Battle>().alive)
                {
                    curMenu.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<Button>().interactable = false;
                    curMenu.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().color = new Color32(128, 128, 128, 128);
                    curMenu.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).GetComponent<Text>().color = new Color32(128, 128, 128, 128);
                }
            }

            if (partyMan.party.ContainsKey(1))
            {
                curMenu.transform.GetChild(0).transform.GetChild(1).gameObject.GetComponent<Button>().interactable = true;
                curMenu.transform.GetChild(0).transform.GetChild(1).transform.GetChild(0).gameObject.SetActive(true);
                curMenu.transform.GetChild(0).transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                curMenu.transform.GetChild(0).transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(true);
                curMenu.transform.GetChild(0).transform.GetChild(1).transform.GetChild(1).GetComponent<Text>().color = new Color32(255, 255, 255, 255);

                if (battleMembers[1] != null && !battleMembers[1].GetComponent<Battle>().alive)
                {
                    curMenu.transform.GetChild(0).transform.GetChild(1).gameObject.GetComponent<Button>().interactable = false;
                    curMenu.transform.GetChild(0).transform.GetChild(1).transform.GetChild(0).GetComponent<Image>().color = new Color32(128, 128, 128, 128);
                    curMenu.transform.GetChild(0).transform.GetChild(1).transform.GetChild(1).GetComponent<Text>().color = new Color32(128, 128, 128, 128);
                }
            }

            if (partyMan.party.ContainsKey(2))
            {
                curMenu.transform.GetChild(0).transform.GetChild(2).gameObject.GetComponent<Button>().interactable = true;
                curMenu.transform.GetChild(0).transform.GetChild(2).transform.GetChild(0).gameObject.SetActive(true);
                curMenu.transform.GetChild(0).transform.GetChild(2).transform.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                curMenu.transform.GetChild(0).transform.GetChild(2).transform.GetChild(1).gameObject.SetActive(true);
                curMenu.transform.GetChild(0).transform.GetChild(2).transform.GetChild(1).GetComponent<Text>().color = new Color32(255, 255, 255, 255);

                if (battleMembers[2] != null && !battleMembers[2].GetComponent<Battle>().alive)
                {
                    curMenu.transform.GetChild(0).transform.GetChild(2).gameObject.GetComponent<Button>().interactable = false;
                    curMenu.transform.GetChild(0).transform.GetChild(2).transform.GetChild(0).GetComponent<Image>().color = new Color32(128, 128, 128, 128);
                    curMenu.transform.GetChild(0).transform.GetChild(2).transform.GetChild(1).GetComponent<Text>().color = new Color32(128, 128, 128, 128);
                }
            }

            if (partyMan.party.ContainsKey(3))
            {
                curMenu.transform.GetChild(0).transform.GetChild(3).gameObject.GetComponent<Button>().interactable = true;
                curMenu.transform.GetChild(0).transform.GetChild(3).transform.GetChild(0).gameObject.SetActive(true);
                curMenu.transform.GetChild(0).transform.GetChild(3).transform.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                curMenu.transform.GetChild(0).transform.GetChild(3).transform.GetChild(1).gameObject.SetActive(true);
                curMenu.transform.GetChild(0).transform.GetChild(3).transform.GetChild(1).GetComponent<Text>().color = new Color32(255, 255, 255, 255);

                if (battleMembers[3] != null && !battleMembers[3].GetComponent<Battle>().alive)
                {
                    curMenu.transform.GetChild(0).transform.GetChild(3).gameObject.GetComponent<Button>().interactable = false;
                    curMenu.transform.GetChild(0).transform.GetChild(3).transform.GetChild(0).GetComponent<Image>().color = new Color32(128, 128, 128, 128);
                    curMenu.transform.GetChild(0).transform.GetChild(3).transform.GetChild(1).GetComponent<Text>().color = new Color32(128, 128, 128, 128);
                }
            }
        }

        // Spawns the action menu and fills the shared name and portrait panels, found by the Name
        // and Portrait tags, for the character in turn.
        if (curDiag == null && curMenu == null && player && phase == 2)
        {
            curMenu = Instantiate(menuPrefab);
            curMenu.transform.SetParent(this.gameObject.transform);
            UIman.Colour();

            diagName = turn;

            // An empty turn hides the name panel by setting its animator's isEnd and disabling its
            // image; nothing happens when no Name-tagged object exists.
            if (diagName != "")
            {

                if (GameObject.FindGameObjectWithTag("Name") != null)
                {
                    GameObject.FindGameObjectWithTag("Name").transform.parent.gameObject.GetComponent<Image>().enabled = true;
                    GameObject.FindGameObjectWithTag("Name").transform.parent.gameObject.GetComponent<Animator>().SetBool("isEnd", false);
                    GameObject.FindGameObjectWithTag("Name").GetComponent<TextMeshProUGUI>().text = diagName;
                }
            }

            else if (diagName == "" && GameObject.FindGameObjectWithTag("Name") != null)
            {
                GameObject.FindGameObjectWithTag("Name").transform.parent.gameObject.GetComponent<Animator>().SetBool("isEnd", true);
                GameObject.FindGameObjectWithTag("Name").transform.parent.gameObject.GetComponent<Image>().enabled = false;
            }

            // diagPort is not cleared first, so when no member matches turn, the portrait of the
            // last match stays.
            for (int i = 0; i < members.Length; i++)
            {
                if (members[i] != null && turn == members[i].name)
                {
                    diagPort = ports[i];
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
            }

            else if (diagPort == null && GameObject.FindGameObjectWithTag("Portrait") != null)
            {
                GameObject.FindGameObjectWithTag("Portrait").transform.parent.gameObject.GetComponent<Animator>().SetBool("isEnd", true);
                GameObject.FindGameObjectWithTag("Portrait").transform.parent.gameObject.GetComponent<Image>().enabled = false;
            }
        }

        // First phase 3 frame: with order empty, Battle builds the turn list and action is set so
        // the next block starts stepping through it.
        if (curDiag == null && curMenu == null && player && phase == 3 && !action && order.Count == 0)
        {
            Battle();
            action = true;
        }

        // Runs one Attack per frame while no dialog is open. Steps that skip a fighter leave
        // action true and continue next frame. Steps that open a dialog leave action false and
        // wait for the space key.
        if (curDiag == null && curMenu == null && phase == 3 && action && order.Count > 0 && count < order.Count)
        {
            Attack();
        }

        // Space on an open turn dialog finishes that step. CheckIfDown handles any member the last
        // hit took out, action re-arms the loop, and every fighter returns to its resting pose and
        // Battle.position. The dialog itself must still close before the next Attack can run.
        if (curDiag != null && curMenu == null && phase == 3 && !action && order.Count > 0 && count < order.Count && Input.GetKeyDown("space"))
        {
            CheckIfDown();
            action = true;
        
            foreach (GameObject bm in battleMembers)
            {
                if (bm != null)
                {
                    bm.GetComponent<Animator>().SetBool("atk", false);
                    bm.transform.localPosition = new Vector3(bm.GetComponent<Battle>().position.x, bm.GetComponent<Battle>().position.y, bm.GetComponent<Battle>().position.z);
                }
            }

            enemy.GetComponent<Animator>().SetBool("hit", false);
            enemy.GetComponent<Animator>().SetInteger("atk", -2);
            enemy.GetComponent<Animator>().SetBool("atk", false);
        }

        // Space while the enemy is dead runs EndBattle. This test comes after the previous block,
        // so one key press can trigger both.
        if (curDiag != null && curMenu == null && phase == 3 && !enemy.GetComponent<Battle>().alive && Input.GetKeyDown("space"))
        {
            EndBattle();
        }

        // Once count reaches the end of order and no dialog is open, the round is wrapped up, and
        // the lists are cleared so Battle rebuilds them next round.
        if (curDiag == null && curMenu == null && phase == 3 && order.Count > 0 && count == order.Count)
        {
            CheckIfDown();

            player = true;
            action = false;

            foreach (GameObject bm in battleMembers)
            {
                if (bm != null)
                {
                    bm.GetComponent<Animator>().SetBool("atk", false);
                    bm.transform.localPosition = new Vector3(bm.GetComponent<Battle>().position.x, bm.GetComponent<Battle>().position.y, bm.GetComponent<Battle>().position.z);
                }

                // A member that chose Defend has def reset to 0 and its choice cleared, so the
                // effect lasts one round.
                if (bm != null && bm.GetComponent<Battle>().nextAction == "Defend")
                {
                    bm.GetComponent<Battle>().def = 0;
                    bm.GetComponent<Battle>().nextAction = "";
                }

                // A member at location -1 gets def 20 at every round end. This runs after the
                // Defend reset, so this value wins when both apply.
                if (bm != null && bm.GetComponent<Battle>().location == -1)
                {
                    bm.GetComponent<Battle>().def = 20;
                }

                // Dead members have their bar, child 0, hidden.
                if (bm != null && !bm.GetComponent<Battle>().alive)
                {
                    bm.transform.GetChild(0).gameObject.SetActive(false);
                }
            }

            enemy.GetComponent<Animator>().SetBool("hit", false);
            enemy.GetComponent<Animator>().SetInteger("atk", -2);
            enemy.GetComponent<Animator>().SetBool("atk", false);

            // A loss found by CheckIfDown has already set phase 0, so phase moves on to the item
            // phase only while someone is alive.
            if (!over)
            {
                phase = 4;
            }

            // Clearing order and speed is what lets the phase 3 blocks call Battle again next
            // round.
            count = 0;
            order.Clear();
            speed.Clear();
        }

        // Item phase: pauses the game on pause screen 3 and opens the item menu, stretched across
        // the window with fixed offsets.
        if (curDiag == null && curMenu == null && player && phase == 4)
        {
            gameMan.GetComponent<GameManage>().pause = true;
            UIman.pauseScreen = 3;
            inventMan.added = false;

            curMenu = Instantiate(itemPrefab);
            curMenu.transform.SetParent(this.gameObject.transform);
            curMenu.transform.localScale = new Vector3(1, 1, 1);
            curMenu.GetComponent<RectTransform>().offsetMin = new Vector2(75, -106.5f);
            curMenu.GetComponent<RectTransform>().offsetMax = new Vector2(-55, -106.5f);
            UIman.Colour();
        }

        // Phase 5 with no open dialog hands control back: inventory flags and the pause screen are
        // reset and GameManage.EndBattle is started. The condition stays true until something else
        // changes one of its fields.
        if (curDiag == null && curMenu == null && phase == 5)
        {
            inventMan.added = false;
            inventMan.complete = false;
            UIman.pauseScreen = 0;

            // Compares names, which relies on the (Clone) suffix removed in Start.
            if (enemy.name == boss.name)
            {
                gameMan.GetComponent<GameManage>().bossDown = true;
            }

            StartCoroutine(gameMan.GetComponent<GameManage>().EndBattle());
        }
    }

    /// <summary>
    /// Builds order for one round. Speed is base plus modifier; totals are sorted high to low and
    /// each distinct value is matched back to its fighters. Example: members at 12 and 8 with the
    /// enemy at 12 give speed 12, 12, 8, distinct values 12 and 8, and order member-12, enemy,
    /// member-8. Ties put members first, in battleMembers order, then the enemy.
    /// </summary>
    public void Battle()
    {
        foreach (GameObject bm in battleMembers)
        {
            if (bm != null)
            {
                speed.Add(bm.GetComponent<Battle>().spdBase + bm.GetComponent<Battle>().spd);
            }
        }

        speed.Add(enemy.GetComponent<Battle>().spdBase + enemy.GetComponent<Battle>().spd);
        speed.Sort();
        speed.Reverse();

        // Distinct keeps a shared total from adding the same fighters twice, because every fighter
        // with that total is already added in one pass.
        foreach (int s in speed.Distinct())
        {
            foreach (GameObject bm in battleMembers)
            {
                if (bm != null)
                {
                    if (s == bm.GetComponent<Battle>().spdBase + bm.GetComponent<Battle>().spd)
                    {
                        order.Add(bm);
                    }
                }
            }

            if (s == enemy.GetComponent<Battle>().spdBase + enemy.GetComponent<Battle>().spd)
            {
                order.Add(enemy);
            }
        }

        // Reset here, but Update sets action true right after this call returns.
        action = false;
    }

    /// <summary>
    /// Resolves order[count] and advances count by one. Dead fighters and members with no chosen
    /// action are skipped without a dialog. Attack, Defend and the enemy's turn each open a dialog
    /// and end with damage and target reset. Party and enemy attacks share one formula: total
    /// attack minus half total defence, floored at 0. A crit roll triples it; failing that, more
    /// than double the defender's speed doubles it; failing that, a miss roll sets it to 0.
    /// </summary>
    public void Attack()
    {
        // Cleared so dialog steps wait for space; the skip branches set it back to true.
        action = false;

        if (damage < 0)
        {
            damage = 0;
        }

        // A dead fighter, party member or enemy, is skipped without a dialog.
        if (order[count] != null && count < order.Count && !order[count].GetComponent<Battle>().alive)
        {
            count++;
            action = true; 
            return;
        }

        else if (order[count] != null && count < order.Count && order[count].GetComponent<Battle>().nextAction == "" && order[count].name != enemy.name)
        {
            // A member with no nextAction loses its step; the enemy never takes this branch,
            // because it is excluded by name.
            count++;
            action = true;
            return;
        }

        else if (order[count].GetComponent<Battle>().nextAction == "Attack" && order[count].name != enemy.name && count < order.Count && order[count].GetComponent<Battle>().alive)
        {
            // Each member's step sets player back to true, undoing the enemy's step.
            player = true;
            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = order[count].name + "'s Turn";
     
            // Unless at location 20, the attacker steps to 25 units right of the enemy's position
            // for the swing; the space key or the round cleanup moves it back.
            if(order[count].GetComponent<Battle>().location != 20)
            {
                order[count].transform.localPosition = new Vector3(enemy.GetComponent<Battle>().position.x + 25, enemy.GetComponent<Battle>().position.y, 0);
            }

            order[count].GetComponent<Animator>().SetBool("atk", true);

            curDiag = Instantiate(diag);
            curDiag.transform.SetParent(this.gameObject.transform);
            curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
            curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);

            // Example: atkBase 10 plus atk 4 is 14; defBase 6 plus def 5 is 11, halved by integer
            // division to 5; damage is 9.
            damage = (order[count].GetComponent<Battle>().atkBase + order[count].GetComponent<Battle>().atk) - (enemy.GetComponent<Battle>().defBase + enemy.GetComponent<Battle>().def)/2;

            if (damage < 0)
            {
                damage = 0;
            }

            // Both rolls compare a value from 0 to 99 against a percentage: dexBase 5 with dex 6
            // gives critChance 5 + 3 = 8, an 8% crit. A crit skips the speed and miss checks, so
            // it cannot miss.
            int critChance = order[count].GetComponent<Battle>().dexBase + (order[count].GetComponent<Battle>().dex)/2;
            int ran = Random.Range(0,100);

            // The attack misses when ranTwo is below this value, checked only after the crit and
            // double-speed cases fail; a value of 0 or less means no miss.
            int missChance = order[count].GetComponent<Battle>().accBase + (order[count].GetComponent<Battle>().acc * 2) - (enemy.GetComponent<Battle>().avoBase + (enemy.GetComponent<Battle>().avo)/2);
            int ranTwo = Random.Range(0, 100);

            if (ran < critChance)
            {
                damage = damage * 3;
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = order[count].name + " lands a critical hit on " + enemy.name + " for " + damage + " damage!!!";
                order[count].GetComponent<Battle>().Crit();
                enemy.GetComponent<Animator>().SetBool("hit", true);
            }

            else if ((order[count].GetComponent<Battle>().spdBase + order[count].GetComponent<Battle>().spd) > (enemy.GetComponent<Battle>().spdBase + enemy.GetComponent<Battle>().spd) * 2)
            {
                // Applies only when the attacker's speed is strictly more than twice the enemy's:
                // 25 against 12 doubles, 24 against 12 does not.
                damage = damage * 2;
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = order[count].name + " attacks " + enemy.name + " twice for " + damage + " damage!";
                order[count].GetComponent<Battle>().Hit();
                enemy.GetComponent<Animator>().SetBool("hit", true);
            }

            else if (ranTwo < missChance)
            {
                damage = 0;
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = order[count].name + " attacks " + enemy.name + "...\nbut the attack missed!";
            }

            else
            {
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = order[count].name + " attacks " + enemy.name + " for " + damage + " damage!";
                order[count].GetComponent<Battle>().Hit();
                enemy.GetComponent<Animator>().SetBool("hit", true);
            }

            // Enemy health is lowered and its bar updated with the same percent formula as in
            // Start.
            enemy.GetComponent<Battle>().health = enemy.GetComponent<Battle>().health - damage;
            enemy.transform.GetChild(0).GetComponent<Slider>().value = ((float)enemy.GetComponent<Battle>().health / (float)enemy.GetComponent<Battle>().maxHealth) * 100;
            enemy.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = enemy.GetComponent<Battle>().health + " HP";

            // At 0 or below, health is clamped, a finishing dialog replaces the one in curDiag,
            // and the enemy is marked dead, which the space-key block in Update turns into
            // EndBattle.
            if (enemy.GetComponent<Battle>().health <= 0)
            {
                enemy.GetComponent<Battle>().health = 0;
                enemy.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>().text = "0";
                curDiag = Instantiate(diag);
                curDiag.transform.SetParent(this.gameObject.transform);
                curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
                curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = order[count].name + " finishes " + enemy.name + " off with " + damage + " damage!!!";
                order[count].GetComponent<Battle>().Crit();
                enemy.GetComponent<Battle>().alive = false;
            }
        }

        else if (order[count].GetComponent<Battle>().nextAction == "Defend" && order[count].name != enemy.name && count < order.Count && order[count].GetComponent<Battle>().alive)
        {
            // Defend only reports the choice here; its def effect is handled at round end.
            player = true;
            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = order[count].name + "'s Turn";
            curDiag = Instantiate(diag);
            curDiag.transform.SetParent(this.gameObject.transform);
            curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
            curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
            curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = order[count].name + " defends!";
        }

        else if (order[count].name == enemy.name && count < order.Count)
        {
            // The enemy acts through this branch whenever its name comes up in order. target is a
            // public field that this class only resets to 0, so any other value has to be set
            // before this point, and it indexes order rather than members.
            enemy.GetComponent<AIDecisionTree>().PickTarget();

            transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = enemy.name + "'s Turn";
            player = false;

            // The target's location is passed to the enemy animator as the atk integer.
            enemy.GetComponent<Animator>().SetInteger("atk", order[target].GetComponent<Battle>().location);
            enemy.GetComponent<Animator>().SetBool("atk", true);

            curDiag = Instantiate(diag);
            curDiag.transform.SetParent(this.gameObject.transform);
            curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
            curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);

            // Same formula as the party's attack, with the roles reversed.
            damage = (enemy.GetComponent<Battle>().atkBase + enemy.GetComponent<Battle>().atk) - (order[target].GetComponent<Battle>().defBase + order[target].GetComponent<Battle>().def)/2;

            if (damage < 0)
            {
                damage = 0;
            }

            int critChance = enemy.GetComponent<Battle>().dexBase + (enemy.GetComponent<Battle>().dex)/2;
            int ran = Random.Range(0, 100);

            int missChance = enemy.GetComponent<Battle>().accBase + (enemy.GetComponent<Battle>().acc * 2) - (order[target].GetComponent<Battle>().avoBase + (order[target].GetComponent<Battle>().avo)/2);
            int ranTwo = Random.Range(0, 100);

            if (ran < critChance)
            {
                damage = damage * 3;
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = enemy.name + " lands a critical hit on " + order[target].name + " for " + damage + " damage!!!";
                enemy.GetComponent<Battle>().Crit();
            }

            else if ((enemy.GetComponent<Battle>().spdBase + enemy.GetComponent<Battle>().spd) > (order[target].GetComponent<Battle>().spdBase + order[target].GetComponent<Battle>().spd) * 2)
            {
                damage = damage * 2;
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = enemy.name + " attacks " + order[target].name + " twice for " + damage + " damage!";
                enemy.GetComponent<Battle>().Hit();
            }

            else if (ranTwo < missChance)
            {
                damage = 0;
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = enemy.name + " attacks " + order[target].name + "...\nbut the attack missed!";
            }

            else
            {
                curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = enemy.name + " attacks " + order[target].name + " for " + damage + " damage!";
                enemy.GetComponent<Battle>().Hit();
            }

            // Health is lowered on the target's Battle copy, and the damage is also added to
            // MemberStats.damage of the member with the same name; the hit pose plays only when
            // damage is not 0.
            order[target].GetComponent<Battle>().health = order[target].GetComponent<Battle>().health - damage;

            foreach (GameObject m in members)
            {
                if (m != null && order[target].name == m.name)
                {
                    m.GetComponent<MemberStats>().damage = m.GetComponent<MemberStats>().damage + damage;

                    foreach (GameObject bm in battleMembers)
                    {
                        if (bm != null && m != null && bm.name == m.name && damage != 0)
                        {
                            bm.gameObject.GetComponent<Animator>().SetBool("hit", true);
                        }
                    }
                }
            }
        }

        // Resetting damage and target keeps one step's values from carrying into the next; count
        // then moves to the next fighter.
        damage = 0;
        target = 0;
        count++;
    }

    /// <summary>
    /// Copies deaths from MemberStats into the battle copies and decides a loss. over starts true
    /// and any living member clears it, so a members array with no non-null entries also counts as
    /// lost.
    /// </summary>
    public void CheckIfDown()
    {
        over = true;

        foreach (GameObject m in members)
        {
            if (m != null && !m.GetComponent<MemberStats>().alive)
            {
                foreach (GameObject bm in battleMembers)
                {
                    if (bm != null && m != null && bm.name == m.name)
                    {
                        // The down flag makes this a one-time event: a member gets its down dialog
                        // and is marked dead only the first time, and later checks find down
                        // already set.
                        if (!bm.gameObject.GetComponent<Animator>().GetBool("down"))
                        {
                            bm.gameObject.GetComponent<Animator>().SetBool("down", true);
                            curDiag = Instantiate(diag);
                            curDiag.transform.SetParent(this.gameObject.transform);
                            curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
                            curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                            curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
                            curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = bm.name + " is down!";
                            bm.gameObject.GetComponent<Battle>().alive = false;
                            bm.transform.GetChild(0).gameObject.SetActive(false);
                        }
                    }
                }
            }

            // Members that were hit but not downed are taken out of the hit pose.
            foreach (GameObject bm in battleMembers)
            {
                if (bm != null && m != null && bm.name == m.name && bm.gameObject.GetComponent<Animator>().GetBool("hit") && !bm.gameObject.GetComponent<Animator>().GetBool("down"))
                {
                    bm.gameObject.GetComponent<Animator>().SetBool("hit", false);
                }
            }

            if (m != null && m.GetComponent<MemberStats>().alive)
            {
                over = false;
            }
        }

        // On a loss, phase drops to 0, music stops and the game-over screen fills the window. The
        // open dialog and menu are destroyed, and with phase 0 no advancing block of Update
        // matches.
        if (over)
        {
            phase = 0;
            
            battleMusic.Stop();
            
            GameObject go = Instantiate(gameOver);
            go.transform.SetParent(this.gameObject.transform);
            go.transform.localScale = new Vector3(1, 1, 1);
            go.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            go.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

            Destroy(curDiag);
            Destroy(curMenu);
            
            // Moved last so it draws above every other child of the window.
            go.transform.SetAsLastSibling();
            UIman.Colour();
        }
    }

    /// <summary>
    /// Closes a won fight. The first child's AudioSource is stopped and restarted by Dead, the
    /// enemy is posed down and the victory clip plays. Gold is then rolled, shown and added to
    /// GameManage, and phase 5 lets Update finish the battle once the dialog closes.
    /// </summary>
    public void EndBattle()
    {    
        transform.gameObject.transform.GetChild(0).GetComponent<AudioSource>().Stop();
        Dead();
        enemy.GetComponent<Animator>().SetBool("down", true);
        battleMusic.clip = victory;
        battleMusic.Play();

        if (enemy.name != boss.name)
        {
            // Integer Random.Range excludes the maximum: maxGold 50 gives 5 to 49 gold. The boss
            // always gives its full maxGold.
            gold = Random.Range(enemy.GetComponent<Battle>().maxGold / 10, enemy.GetComponent<Battle>().maxGold);
        }

        else if (enemy.name == boss.name)
        {
            gold = enemy.GetComponent<Battle>().maxGold;
        }
        
        // The current dialog is destroyed before the victory message replaces it in curDiag.
        Destroy(curDiag);
        curDiag = Instantiate(diag);
        curDiag.transform.SetParent(this.gameObject.transform);
        curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
        curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
        curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = enemy.name + " is defeated!!! Obtained " + gold + " gold!";
        gameMan.GetComponent<GameManage>().gold = gameMan.GetComponent<GameManage>().gold + gold;
        phase = 5;
    }

    /// <summary>
    /// Successful escape: shows the message and moves to phase 5 with flee set, so Update labels
    /// the battle as fled and ends it once the dialog closes. No gold is given on this path.
    /// </summary>
    public void Flee()
    {
        curDiag = Instantiate(diag);
        curDiag.transform.SetParent(this.gameObject.transform);
        curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
        curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
        curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = "The party fled " + enemy.name + "!";
        flee = true;
        phase = 5;
    }

    /// <summary>
    /// Failed escape only shows a dialog; phase and turn state stay as they are.
    /// </summary>
    public void FleeFail()
    {
        curDiag = Instantiate(diag);
        curDiag.transform.SetParent(this.gameObject.transform);
        curDiag.transform.localScale = new Vector3(0.8056395f, 0.8056395f, 0.8056395f);
        curDiag.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        curDiag.GetComponent<RectTransform>().offsetMax = new Vector2(0, -108);
        curDiag.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = "The party was unable to flee " + enemy.name + "!";
    }

    /// <summary>
    /// Plays the AudioSource on the window's first child; EndBattle stops that source first, so its
    /// clip restarts from the beginning.
    /// </summary>
    public void Dead()
    {
        transform.gameObject.transform.GetChild(0).GetComponent<AudioSource>().Play();
    }
}
