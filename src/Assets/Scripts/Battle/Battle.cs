/*
 * Holds one combatant's battle stats: base totals copied from a matching MemberStats, plus signed
 * modifiers (atk, def and so on) layered on top of them. GetStats finds the party entry in the
 * "Battle"-tagged BattleWindow whose name matches this GameObject and fills the *Base fields from
 * it. Every frame, Update turns the nonzero modifiers into coloured TextMeshPro rich text on the
 * first child. Hit and Crit switch the clip on the attached AudioSource and play it.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class Battle : MonoBehaviour
{
    public GameObject BattleWindow;
    /// <summary>
    /// Set by GetStats. If several entries in members share this object's name, the last one wins.
    /// It must be non-null before the sums in GetStats run.
    /// </summary>
    public MemberStats stats;
    public AudioClip hit;
    public AudioClip crit;
    public Vector3 position;
    public int location;
    /// <summary>
    /// BattleMenu writes "Attack" or "Defend" here.
    /// </summary>
    public string nextAction;

    public bool enemy;
    public int maxGold;

    public int maxHealth;
    public int health;
    public int atkBase;
    public int defBase;
    public int spdBase;
    public int avoBase;
    public int accBase;
    public int dexBase;
    public int magBase;
    public int resBase;
    public int mveBase;

    /// <summary>
    /// Signed modifiers on top of the *Base values; BattleMenu.Defend adds to def, and Update
    /// displays every one of them except mve.
    /// </summary>
    public int atk;
    public int def;
    public int spd;
    public int avo;
    public int acc;
    public int dex;
    public int mag;
    public int res;
    public int mve;

    public bool alive;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The mark tag draws a translucent backing behind the lines. Each nonzero modifier adds
        // one line, so with all of them at zero the text is only this opening tag.
        StringBuilder statChange = new StringBuilder("<mark=#00000033 padding=\"0, 0, 20, 0\">");

        // For example, atk = 3 yields a green "+3 Atk" and atk = -2 a red "-2 Atk"; the minus sign
        // comes from the number itself, so only positives get an explicit "+".
        if (atk > 0)
        {
            statChange.AppendLine("<color=\"green\">+" + atk + " Atk");
        }
        if (atk < 0)
        {
            statChange.AppendLine("<color=\"red\">" + atk + " Atk");
        }
        if (def > 0)
        {
            statChange.AppendLine("<color=\"green\">+" + def + " Def");
        }
        if (def < 0)
        {
            statChange.AppendLine("<color=\"red\">" + def + " Def");
        }
        if (spd > 0)
        {
            statChange.AppendLine("<color=\"green\">+" + spd + " Spd");
        }
        if (spd < 0)
        {
            statChange.AppendLine("<color=\"red\">" + spd + " Spd");
        }
        if (avo > 0)
        {
            statChange.AppendLine("<color=\"green\">+" + avo + " Avo");
        }
        if (avo < 0)
        {
            statChange.AppendLine("<color=\"red\">" + avo + " Avo");
        }
        if (acc > 0)
        {
            statChange.AppendLine("<color=\"green\">+" + acc + " Acc");
        }
        if (acc < 0)
        {
            statChange.AppendLine("<color=\"red\">" + acc + " Acc");
        }
        if (dex > 0)
        {
            statChange.AppendLine("<color=\"green\">+" + dex + " Dex");
        }
        if (dex < 0)
        {
            statChange.AppendLine("<color=\"red\">" + dex + " Dex");
        }
        if (mag > 0)
        {
            statChange.AppendLine("<color=\"green\">+" + mag + " Mag");
        }
        if (mag < 0)
        {
            statChange.AppendLine("<color=\"red\">" + mag + " Mag");
        }
        if (res > 0)
        {
            statChange.AppendLine("<color=\"green\">+" + res + " Res");
        }
        if (res < 0)
        {
            statChange.AppendLine("<color=\"red\">" + res + " Res");
        }

        // The text is written only when a first child exists and carries a TextMeshProUGUI;
        // otherwise this frame's string is dropped.
        if (gameObject.transform.childCount > 0 && gameObject.transform.GetChild(0).GetComponent<TextMeshProUGUI>() != null)
        {
            gameObject.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = statChange + "";
        }
        statChange.Clear();
    }

    public void GetStats()
    {
        BattleWindow = GameObject.FindGameObjectWithTag("Battle");
        for (int i = 0; i < BattleWindow.GetComponent<BattleWindow>().members.Length; i++)
        {
            if (BattleWindow.GetComponent<BattleWindow>().members[i] != null)
            {
                if (gameObject.name == BattleWindow.GetComponent<BattleWindow>().members[i].name)
                {
                    stats = BattleWindow.GetComponent<BattleWindow>().members[i].GetComponent<MemberStats>();
                }
            }
        }
        // Each total is the member's base stat plus its modifier, for example atkBase 10 + atk 2 =
        // 12. This object's own modifiers are left untouched.
        atkBase = stats.atkBase + stats.atk;
        defBase = stats.defBase + stats.def;
        spdBase = stats.spdBase + stats.spd;
        avoBase = stats.avoBase + stats.avo;
        accBase = stats.accBase + stats.acc;
        dexBase = stats.dexBase + stats.dex;
        magBase = stats.magBase + stats.mag;
        resBase = stats.resBase + stats.res;
        mveBase = stats.mveBase + stats.mve;
        alive = stats.alive;
    }

    public void Hit()
    {
        // The clip is stopped before it is replaced, so a sound that is still playing is cut off
        // and the new clip starts from the beginning.
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = hit;
        GetComponent<AudioSource>().Play();
    }

    public void Crit()
    {
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = crit;
        GetComponent<AudioSource>().Play();
    }
}
