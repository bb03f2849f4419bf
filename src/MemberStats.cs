/*
 * Tracks a member's stats and each frame derives current health and mana from base plus bonus
 * minus damage or mana spent, clamping both and updating alive.
 */
using UnityEngine;

public class MemberStats : MonoBehaviour
{
    public int healthBase;
    public int manaBase;
    public int atkBase;
    public int defBase;
    public int spdBase;
    public int avoBase;
    public int accBase;
    public int dexBase;
    public int magBase;
    public int resBase;
    public int mveBase;

    public int health;
    public int mana;
    public int atk;
    public int def;
    public int spd;
    public int avo;
    public int acc;
    public int dex;
    public int mag;
    public int res;
    public int mve;

    public int healthMax;
    public int manaMax;

    public int healthCurrent;
    public int manaCurrent;

    public int damage;
    public int expend;

    public bool alive;

    private void Start()
    {
        alive = true;
    }

    private void Update()
    {
        healthMax = healthBase + health;
        manaMax = manaBase + mana;

        // Example: healthBase 20, health 5 and damage 30 give healthMax 25 and healthCurrent -5,
        // which the checks below clamp to 0 and mark not alive.
        healthCurrent = healthMax - damage;
        manaCurrent = manaMax - expend;

        if (healthCurrent > healthMax)
        {
            healthCurrent = healthMax;
        }

        if(manaCurrent > manaMax)
        {
            manaCurrent = manaMax;
        }

        if (healthCurrent <= 0)
        {
            healthCurrent = 0;
            alive = false;
        }

        if (manaCurrent <= 0)
        {
            manaCurrent = 0;
        }

        if(healthCurrent > 0)
        {
            alive = true;
        }

        if(damage <= 0)
        {
            damage = 0;
        }

        if(expend <= 0)
        {
            expend = 0;
        }

        // Damage and expend are clamped only after the current values were computed, so the
        // clamped amounts feed the next frame's totals.
        if(damage > healthMax)
        {
            damage = healthMax;
        }

        if(expend > manaMax)
        {
            expend = manaMax;
        }
    }
}
