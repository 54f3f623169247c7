/*
 * Rule tests that drive the game through the shared test helpers and check numeric results against
 * traced values. They cover stat layering, meta upgrade costs and caps, per-run bonus application,
 * unlocks, enemy spawn weighting, reward card mixes, debuff bookkeeping, target spawning and
 * attack priority. Several tests sample random outcomes over hundreds or thousands of frames or
 * rolls and assert ranges or sets. Others read private state by reflection or move views directly
 * to force a case. The debuff helpers turn the on-screen debuff label into per-type unit counts so
 * that it can be compared with the live stat values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules, branches and error paths the jobs rest on.
public class RuleTests : Play
{
    [Fact]
    public void ModifiableStat_AddsWithinLayer_MultipliesBetween_ResetsKeepMetaOrAll()
    {
        // Layers multiply: 10 × (1 + 0.2 meta) × (1 + 0.1 + 0.1 run) × (1 − 0.5 debuff) = 10 × 1.2
        // × 1.2 × 0.5 = 7.2, while percents within one layer add.
        ModifiableStat s = new ModifiableStat(10f);
        s.AddMetaPercent(0.2f);
        s.AddRunPercent(0.1f);
        s.AddRunPercent(0.1f);
        s.AddDebuffPercent(-0.5f);
        Assert.Equal(7.2f, s.Value, 4);
        // ResetRun clears both the run and debuff layers but keeps meta, so 10 × 1.2 = 12;
        // ResetAll then drops meta as well, giving 10.
        s.ResetRun();
        Assert.Equal(12f, s.Value, 4);
        s.AddRunPercent(1f);
        s.ResetAll();
        Assert.Equal(10f, s.Value, 4);

        // Every hero stat drops its run and debuff layers at run start.
        ModifiableStat[] all = { Hero.DamageStat, Hero.MaxHPStat, Hero.AimSpeedStat, Hero.PrecisionStat, Hero.CritSizeStat,
            Hero.BarLengthStat, Hero.DefenseSizeStat, Hero.HealSizeStat, Hero.HealPercentStat };
        float[] before = all.Select(m => m.Value).ToArray();
        foreach (ModifiableStat m in all)
        {
            m.AddRunPercent(0.5f);
            m.AddDebuffPercent(0.5f);
        }
        // The values captured before the bumps are the meta-only values, so starting a run must
        // restore exactly them.
        S.Click("Start");
        Assert.Equal(before, all.Select(m => m.Value).ToArray());
    }

    [Fact]
    public void MetaCosts_CurveRoundsHalfToEven_StartFloorCappedEvenWithCurrency()
    {
        // The sum is 81 for four Basic levels (10 + 15 + 22 + 34), 5500 for two StartFloor levels
        // and 50000 left over, so the refused third level is not blocked by a lack of currency.
        Buy(55581);
        List<int> costs = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            costs.Add(Meta.CostForNextLevel(MetaBranch.Basic));
            Assert.Null(S.Click("UpgradeBasic"));
        }
        // Each cost comes from the base rather than from the previous price: 10 × 1.5² = 22.5
        // rounds to even 22, and 10 × 1.5³ = 33.75 rounds to 34, whereas 22 × 1.5 would give 33.
        Assert.Equal(new[] { 10, 15, 22, 34 }, costs); // 22.5 -> 22, 33.75 -> 34
        Assert.Equal(new[] { 100, 50, 300, 500 }, new[] { MetaBranch.Defense, MetaBranch.Crit, MetaBranch.Heal, MetaBranch.StartFloor }
            .Select(Meta.CostForNextLevel));
        Assert.Null(S.Click("UpgradeStartFloor"));
        Assert.Null(S.Click("UpgradeStartFloor"));
        Assert.Equal(50000, Meta.Currency); // what a third level would cost
        Assert.NotNull(S.Click("UpgradeStartFloor"));
        Assert.False(Meta.TryUpgrade(MetaBranch.StartFloor));
        Assert.Equal(50000, Meta.Currency);
        Assert.Equal(2, Meta.StartFloorLevel);
        Assert.Contains(S.Find("RowStartFloor").GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "Максимум");
    }

    [Fact]
    public void MetaBonuses_AppliedOncePerRun_NotStackedOverTwoRuns_AllLevelsSaved()
    {
        MetaBranch[] buys = { MetaBranch.Basic, MetaBranch.Basic, MetaBranch.Basic, MetaBranch.Defense, MetaBranch.Crit, MetaBranch.Heal, MetaBranch.StartFloor };
        Buy(1000, buys);
        Restart();
        Assert.Equal(new[] { 3, 1, 1, 1, 1, 3 }, new[] { Meta.BasicLevel, Meta.DefenseLevel, Meta.HealLevel, Meta.CritLevel, Meta.StartFloorLevel, Meta.Currency });
        // The stats string is compared after two separate runs; if meta bonuses were applied again
        // on each run start, the second run would show larger numbers.
        string expected = "11 1.10 1.10 1.10 0.22 0.55";
        string Stats() => string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00} {2:0.00} {3:0.00} {4:0.00} {5:0.00}", Hero.Damage,
            Hero.AimSpeedStat.Value, Hero.PrecisionStat.Value, Hero.DefenseSizeStat.Value, Hero.CritSizeStat.Value, Hero.HealSizeStat.Value);
        Fight();
        Assert.Equal(expected, Stats());
        // A debuff is rolled so that the second run can prove that debuffs are cleared between
        // runs.
        RollUntil(() => Text("Debuffs") != "");
        Hero.TakeDamage(Hero.CurrentHP - 1);
        // Dropping the hero to 1 HP leads to death, and frames are stepped until the
        // return-to-meta button appears, with a cap of 500 frames.
        for (int i = 0; i < 500 && S.Find("ToMeta") == null; i++)
            PlayerLoop.Frame();
        Assert.Null(S.Click("ToMeta"));
        Fight();
        Assert.Equal(expected, Stats());
        Assert.Equal(100, Hero.CurrentHP);
        Assert.Equal("", Text("Debuffs"));
        Assert.True(Reticle.PositionX < -390f); // starts at the left edge again
    }

    [Fact]
    public void Unlocks_CritDefenseHealTargetsAndCards_OnlyAfterPurchase()
    {
        string[] locked = { "Размер цели крита", "Размер цели \"Защита+удар\"", "Лечение больше" };
        int most = 0;
        (HashSet<TargetKind> kinds, HashSet<string> cards) Observe()
        {
            Fight();
            HashSet<TargetKind> kinds = new HashSet<TargetKind>();
            // Healing on every frame keeps the hero alive for all 400 frames, so spawning carries
            // on across the whole sample.
            for (int i = 0; i < 400; i++, PlayerLoop.Frame())
            {
                Hero.Heal(100);
                kinds.UnionWith(Targets.Select(t => t.Kind));
                most = Math.Max(most, Targets.Count);
            }
            HashSet<string> cards = new HashSet<string>();
            for (int i = 0; i < 30; i++)
            {
                // Card labels are filtered to the three locked prefixes, so that only cards tied
                // to the purchased branches are counted.
                BuffManager.Instance.PresentRewardChoice(null);
                cards.UnionWith(Cards().Select(Label).Where(l => locked.Any(l.StartsWith)));
            }
            return (kinds, cards);
        }
        var before = Observe();
        Assert.Equal(new[] { TargetKind.Base }, before.kinds);
        Assert.Equal(3, most); // base max 3, below the minimum 4
        Assert.Empty(before.cards);
        Buy(450, MetaBranch.Crit, MetaBranch.Defense, MetaBranch.Heal);
        var after = Observe();
        Assert.Equal(4, after.kinds.Count);
        Assert.Equal(3, after.cards.Count);
    }

    [Fact]
    public void EnemySpawner_WeightsWithDropPenalty_EmptyPoolSpawnsNothing()
    {
        S.Click("Start");
        // Level 1 pool: rat weight 2, goblin 1, penalty 0.5.
        int[] rat = new int[3], all = new int[3]; // after one goblin, one rat, two rats
        // Each spawn is sorted by what came before it: index 0 after a single goblin, 1 after one
        // rat, and 2 after two rats in a row; any other history is skipped.
        string prev = Enemy.DisplayName;
        int run = 1;
        for (int i = 0; i < 3000; i++)
        {
            EnemySpawner.Instance.SpawnNext();
            string name = Enemy.DisplayName;
            // For example, if the previous name is the rat and run is 2, then c = 2; a goblin on a
            // run of 2 gives −1 and is not counted.
            int c = prev == "Гоблин" ? (run == 1 ? 0 : -1) : run <= 2 ? run : -1;
            if (c >= 0)
            {
                all[c]++;
                if (name == "Крыса") rat[c]++;
            }
            run = name == prev ? run + 1 : 1;
            prev = name;
        }
        PlayerLoop.Frame();
        // The ratios fit a penalty that compounds on each consecutive repeat: after two rats the
        // rat weight is 2 × 0.5 × 0.5 = 0.5 against the goblin's 1.
        Assert.InRange(rat[0] / (float)all[0], 0.75f, 0.85f); // 2 : 0.5
        Assert.InRange(rat[1] / (float)all[1], 0.45f, 0.55f); // 1 : 1
        Assert.InRange(rat[2] / (float)all[2], 0.28f, 0.39f); // 0.5 : 1

        // A freshly created level asset has an empty enemy pool, and spawning from it has to leave
        // no current enemy.
        LevelDataSO empty = ScriptableObject.CreateInstance<LevelDataSO>();
        EnemySpawner.Instance.LoadLevel(empty);
        EnemySpawner.Instance.SpawnNext();
        PlayerLoop.Frame();
        Assert.Null(Mover.CurrentEnemy);
    }

    [Fact]
    public void Rewards_FirstGreyOnly_ThenTwoToOneMix_ShortfallFilled()
    {
        S.Click("Start");
        // A card counts as blue only when its image is strongly blue and almost without red, so
        // grey cards fail this test.
        bool[] Blue() => Cards().Select(c => c.GetComponent<Image>().color.b > 0.9f && c.GetComponent<Image>().color.r < 0.1f).ToArray();
        BuffManager.Instance.PresentRewardChoice(null);
        Assert.Equal(new[] { false, false, false }, Blue());
        HashSet<int> blueCounts = new HashSet<int>();
        for (int i = 0; i < 30; i++)
        {
            BuffManager.Instance.PresentRewardChoice(null);
            Assert.Equal(3, Cards().Length);
            blueCounts.Add(Blue().Count(b => b));
        }
        // Across 30 later rolls the blue count takes both the value 1 and the value 2 and never 0
        // or 3.
        Assert.Equal(new[] { 1, 2 }, blueCounts.OrderBy(n => n));
        RunManager.Instance.StartRun(); // a new run: grey only again
        BuffManager.Instance.PresentRewardChoice(null);
        Assert.Equal(new[] { false, false, false }, Blue());

        // With one blue card left, a blue-heavy roll is filled up with grey ones.
        List<BuffCardData> cards = (List<BuffCardData>)typeof(BuffManager).GetField("allCards", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BuffManager.Instance);
        cards.RemoveAll(c => c.buffType is BuffType.BlueRemoveOneDebuff or BuffType.BlueDebuffChanceDown10);
        for (int i = 0; i < 30; i++)
        {
            BuffManager.Instance.PresentRewardChoice(null);
            // Three distinct labels mean that the shortfall is filled without duplicating a card.
            Assert.Equal(3, Cards().Select(Label).Distinct().Count());
            Assert.Equal(1, Blue().Count(b => b));
        }
    }

    // Label prefix and size per DebuffType, in enum order.
    static readonly (string prefix, float unit)[] Kinds =
    {
        ("Урон -", 25f), ("Скорость прицела", 25f), ("Полоска", 25f), ("Крит", 25f), ("Шанс", 25f), ("Урон врагов", 30f), ("Базовые", 25f)
    };

    // Debuff strengths per type as the label shows them.
    float[] Shown()
    {
        // The first line of the label is skipped as a header; each following line adds its percent
        // divided by the type's unit, so "+60%" on the enemy-damage line counts as 60 / 30 = 2.
        float[] sum = new float[7];
        foreach (string line in Text("Debuffs").Split('\n').Skip(1))
        {
            // Order in Kinds matters for prefix matching: the trailing dash in the first prefix
            // keeps damage debuff lines apart from enemy-damage lines, which begin with the same
            // word.
            int k = Array.FindIndex(Kinds, d => line.StartsWith(d.prefix));
            sum[k] += float.Parse(Regex.Match(line, @"[\d.]+(?=%)").Value, CultureInfo.InvariantCulture) / Kinds[k].unit;
        }
        return sum;
    }

    // The effects on stats and rules, in the same units (the chance has no reader here).
    static float[] Effects() => new[]
    {
        (10f - Hero.DamageStat.Value) / 2.5f, (1f - Hero.AimSpeedStat.Value) / 0.25f, (Hero.BarLengthStat.Value - 5f) / 1.25f,
        Debuffs.CritSkipChance / 0.25f, 0f, Debuffs.EnemyDamageBonus / 0.3f, Debuffs.BaseShrinkSpeedBonus / 0.25f
    };

    void AssertEffectsMatchLabel()
    {
        float[] shown = Shown(), effects = Effects();
        // Index 4 is skipped because Effects has no reading for it.
        for (int k = 0; k < 7; k++)
            if (k != 4)
                Assert.Equal(shown[k], effects[k], 3);
    }

    int Lines() => Text("Debuffs").Split('\n').Length;

    int Rolls(int n)
    {
        int before = Lines();
        for (int i = 0; i < n; i++)
            Debuffs.RollForDebuff();
        // The result is the number of label lines added, so 0 means that none of the n rolls
        // produced a debuff line.
        return Lines() - before;
    }

    [Fact]
    public void Debuffs_EachTypeActs_MitigateHalvesTwo_RemoveOne_ChanceRaisedAndLowered()
    {
        // Rolling stops once all seven types are present, and after each roll the label must still
        // agree with the stats.
        for (int i = 0; i < 2000 && Shown().Count(s => s > 0) < 7; i++)
        {
            Debuffs.RollForDebuff();
            AssertEffectsMatchLabel();
        }
        Assert.All(Shown(), s => Assert.True(s >= 1f));

        // A base target ticked 0.2 s of a 1 s life shrinks faster by the bonus.
        AttackTargetView view = S.Find("AttackBar").GetComponentsInChildren<AttackTargetView>(true)[0];
        // With no bonus the width goes from 100 to 90 after the 0.2 s tick; with a 0.25 bonus the
        // expected width is 100 − 12.5 = 87.5.
        view.Activate(TargetKind.Base, 0f, 100f, 1f, 0.5f);
        view.Tick(0.2f);
        Assert.Equal(100f - 10f * (1f + Debuffs.BaseShrinkSpeedBonus), view.RectTransform.sizeDelta.x, 3);
        view.Deactivate();

        float total = Shown().Sum();
        Debuffs.MitigateTwoRandom(0.5f);
        // A total drop of exactly 1 unit means that each of the two picked debuffs lost half a
        // unit.
        Assert.Equal(total - 1f, Shown().Sum(), 3);
        AssertEffectsMatchLabel();
        int lines = Lines();
        Debuffs.RemoveOneRandom();
        Assert.Equal(lines - 1, Lines());
        AssertEffectsMatchLabel();

        // Reduction cancels the base 0.3 and all but 0.2 of the chance debuffs: they still roll.
        float reduction = 0.3f + Shown()[4] * 0.25f - 0.2f;
        Debuffs.AddRunDebuffChanceReduction(reduction);
        Assert.True(Rolls(100) > 0);
        // The chance debuffs are read again here because the rolls just made may have added more
        // of them; the new total overshoots by 0.05, which leaves a negative chance and no rolls.
        Debuffs.AddRunDebuffChanceReduction(0.3f + Shown()[4] * 0.25f - reduction + 0.05f);
        Assert.Equal(0, Rolls(200));
    }

    [Fact]
    public void TargetSpawner_KeepsMinAndMaxCounts_CritLivesAndDiesWithBase_NothingSpawnsUnderReticle()
    {
        Buy(450, MetaBranch.Crit, MetaBranch.Defense, MetaBranch.Heal);
        Fight();
        Hero.DamageStat.AddRunPercent(-0.9f); // 1 damage, so the enemy lives
        // Each target is checked for overlap with the reticle only the first time it appears at a
        // given x, so the reticle sweeping over it later is not flagged.
        HashSet<(AttackTargetView, float)> seen = new HashSet<(AttackTargetView, float)>();
        bool critHit = false;
        for (int i = 0; i < 1500; i++)
        {
            Hero.Heal(100);
            int Count(TargetKind k) => Targets.Count(t => t.Kind == k);
            Assert.True(Count(TargetKind.Base) <= 3 && Count(TargetKind.Defense) <= 1 && Count(TargetKind.Heal) <= 1 && Count(TargetKind.Crit) <= 1);
            Assert.True(Targets.Count(t => t.Kind != TargetKind.Crit) <= 4);
            foreach (AttackTargetView c in Targets.Where(t => t.Kind == TargetKind.Crit))
                Assert.Contains(Targets, b => b.Kind == TargetKind.Base && X(b) == X(c));
            foreach (AttackTargetView t in Targets.Where(t => t.Kind != TargetKind.Crit && seen.Add((t, X(t)))))
                Assert.False(AttackZoneUtility.Overlaps(X(t), t.RectTransform.sizeDelta.x, Reticle.PositionX, Reticle.Width));
            AttackTargetView crit = Targets.FirstOrDefault(t => t.Kind == TargetKind.Crit);
            if (i > 1000 && !critHit && crit != null && Clear(Reticle.PositionX))
            {
                // A base hit off its crit takes the crit with it.
                float x = Reticle.PositionX + 45f;
                // The base and its crit are moved to the same x, so after the attack the assert
                // can look up either one by position and require both to be gone.
                AttackZoneUtility.SetX(Targets.First(b => b.Kind == TargetKind.Base && X(b) == X(crit)).RectTransform, x);
                AttackZoneUtility.SetX(crit.RectTransform, x);
                S.Attack();
                critHit = true;
                Assert.DoesNotContain(Targets, t => X(t) == x);
            }
            PlayerLoop.Frame();
        }
        Assert.True(critHit);
        // Once the loop ends, the non-crit targets must be back at the maximum of 4.
        Assert.Equal(4, Targets.Count(t => t.Kind != TargetKind.Crit));

        // Crit-skip debuffs at full chance: new bases come without crits.
        RollUntil(() => Debuffs.CritSkipChance >= 1f);
        for (int i = 0; i < 400; i++, PlayerLoop.Frame())
        {
            Hero.Heal(100);
            // The first 160 frames are allowed for crits that spawned before the skip chance
            // reached full to expire.
            Assert.True(i < 160 || Targets.All(t => t.Kind != TargetKind.Crit)); // older crits expire first
        }
    }

    [Fact]
    public void Attack_PriorityCritBaseDefenseHeal_BlockHalvesOneHit_MissFreezes()
    {
        Buy(450, MetaBranch.Crit, MetaBranch.Defense, MetaBranch.Heal);
        Fight();
        Hero.DamageStat.AddRunPercent(-0.9f); // 1 damage, so the enemy lives
        Reticle.Pause();
        float x = Reticle.PositionX;
        TargetKind[] order = { TargetKind.Crit, TargetKind.Base, TargetKind.Defense, TargetKind.Heal };
        // With damage cut to 1, a crit hit deals 2, base and defense hits deal 1, and a heal hit
        // deals 0.
        int[] damage = { 2, 1, 1, 0 };
        for (int step = 0; step < 4; step++)
        {
            // Stack a young target of each remaining kind on the reticle (a crit with its base).
            TargetKind[] kinds = order.Skip(step).ToArray();
            AttackTargetView[] picked = null;
            for (int i = 0; i < 500 && (picked == null || picked.Contains(null)); i++, PlayerLoop.Frame())
                picked = kinds.Select(k => Targets.Where(v => v.Kind == k && v.CurrentColor.a > 0.5f && (k != TargetKind.Base || !Targets.Any(c => c.Kind == TargetKind.Crit && X(c) == X(v))))
                    .OrderByDescending(v => v.CurrentColor.a).FirstOrDefault()).ToArray();
            if (step == 0)
                AttackZoneUtility.SetX(Targets.First(b => b.Kind == TargetKind.Base && X(b) == X(picked[0])).RectTransform, x);
            foreach (AttackTargetView t in picked)
                AttackZoneUtility.SetX(t.RectTransform, x);
            Hero.Heal(100);
            // Dropping to 50 HP leaves room for the heal hit at step 3 to show as +10.
            Hero.TakeDamage(50);
            int enemyHp = Enemy.CurrentHP, heroHp = Hero.CurrentHP;
            S.Attack();
            // Each attack must remove only the highest-priority kind; the sorted comparison holds
            // only if TargetKind sorts in the same order as the order array.
            Assert.Equal(order.Skip(step + 1), Targets.Where(t => X(t) == x).Select(t => t.Kind).OrderBy(k => k));
            Assert.Equal(enemyHp - damage[step], Enemy.CurrentHP);
            Assert.Equal(heroHp + (step == 3 ? 10 : 0), Hero.CurrentHP);
            Assert.Equal(step == 0 ? "avatar_anger" : "avatar_normal", S.Find("Avatar").GetComponent<Image>().sprite.name);
            if (step == 0)
                S.Wait(1.1f);
        }

        // The defense hit blocks half of the next enemy hit only.
        List<int> hits = new List<int>();
        for (int i = 0; hits.Count < 2 && i < 500; i++)
        {
            int hp = Hero.CurrentHP;
            PlayerLoop.Frame();
            if (Hero.CurrentHP < hp)
                hits.Add(hp - Hero.CurrentHP);
        }
        // Only the first enemy hit after the defense hit is halved and rounded; the second one is
        // taken in full.
        Assert.Equal(new[] { Mathf.RoundToInt(Enemy.Damage * 0.5f), Enemy.Damage }, hits);

        Reticle.Resume();
        Miss();
        float frozen = Reticle.PositionX;
        // The mouse is moved to the far side, so any reticle movement during the freeze would
        // change its x.
        S.Mouse(frozen > 0 ? -390f : 390f);
        S.Wait(0.9f);
        // The position is still frozen after 0.9 s and has moved by 1.2 s, which places the freeze
        // length between those two times.
        Assert.Equal(frozen, Reticle.PositionX);
        S.Wait(0.3f);
        Assert.NotEqual(frozen, Reticle.PositionX);
    }
}
