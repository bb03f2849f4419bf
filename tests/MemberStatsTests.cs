/*
 * MemberStats turns base values, bonuses and its damage and expend counters into maximum and
 * current health and mana and the alive flag on each frame step, clamping the counters so that the
 * current values stay in range.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MemberStatsTests
{
    [Fact]
    public void HealthAndManaStayBetweenZeroAndTheirMaximumAndAliveFollowsHealth()
    {
        Engine.Reset();
        MemberStats stats = null;
        Engine.Build(() =>
        {
            stats = new GameObject("Brendan").AddComponent<MemberStats>();
            stats.healthBase = 30; stats.health = 5; stats.manaBase = 10; stats.mana = 2;
            stats.damage = 12; stats.expend = 4;
        });
        Engine.Frame(Host.Step);
        // Worked example: maximum health is 30 + 5 = 35 and current is 35 - 12 = 23; maximum mana
        // is 10 + 2 = 12 and current is 12 - 4 = 8.
        Assert.Equal((35, 23, 12, 8, true), (stats.healthMax, stats.healthCurrent, stats.manaMax, stats.manaCurrent, stats.alive));

        stats.damage = 50; stats.expend = 20;
        Engine.Frame(Host.Step);
        Engine.Frame(Host.Step);
        // Damage 50 is cut to 35 and expend 20 to 12, so both current values reach 0 and alive
        // drops.
        Assert.Equal((0, 0, false, 35, 12), (stats.healthCurrent, stats.manaCurrent, stats.alive, stats.damage, stats.expend));

        stats.damage = -10;
        Engine.Frame(Host.Step);
        Engine.Frame(Host.Step);
        // Negative damage is reset to 0, which restores full health and alive.
        Assert.Equal((35, true, 0), (stats.healthCurrent, stats.alive, stats.damage));
    }
}
