using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared setup: a seeded, fresh program on a temporary PlayerPrefs file, sounds captured.
public abstract class Play : IDisposable
{
    protected GameScene S;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter oldOut = Console.Out;
    readonly string prefs = Path.GetTempFileName();

    protected Play()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.SetOut(output);
        UnityEngine.Random.InitState(7);
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        S = GameScene.Build();
    }

    public void Dispose()
    {
        Console.SetOut(oldOut);
        File.Delete(prefs);
        Assert.Empty(PlayerLoop.Errors);
    }

    // A program restart on the same PlayerPrefs file.
    protected void Restart()
    {
        PlayerLoop.Reset();
        S = GameScene.Build();
    }

    // Sound lines printed since the last call.
    protected string Sounds()
    {
        string s = output.ToString();
        output.GetStringBuilder().Clear();
        return s;
    }

    protected static HeroStats Hero => HeroStats.Instance;
    protected static MetaProgressionData Meta => MetaProgressionData.Instance;
    protected static DebuffManager Debuffs => DebuffManager.Instance;
    protected static AttackReticle Reticle => AttackReticle.Instance;
    protected static IReadOnlyList<AttackTargetView> Targets => AttackTargetSpawner.Instance.ActiveTargets;
    protected HeroMover Mover => S.Find("Hero").GetComponent<HeroMover>();
    protected EnemyStats Enemy => Mover.CurrentEnemy?.GetComponent<EnemyStats>();
    protected GameObject[] Cards() => new[] { "Card1", "Card2", "Card3" }.Select(S.Find).Where(c => c != null).ToArray();
    protected static string Label(GameObject o) => Regex.Replace(o.GetComponentInChildren<TMPro.TMP_Text>().text, "<[^>]+>", "");
    protected string Text(string name) => S.Find(name)?.GetComponent<TMPro.TMP_Text>()?.text;

    // Rolls debuffs until the condition holds.
    protected static void RollUntil(Func<bool> done)
    {
        for (int i = 0; i < 2000 && !done(); i++)
            Debuffs.RollForDebuff();
        Assert.True(done());
    }

    // Banks currency, restarts so the meta screen shows it, then buys the branches.
    protected void Buy(int currency, params MetaBranch[] branches)
    {
        Meta.AddCurrency(currency);
        Restart();
        foreach (MetaBranch b in branches)
            Assert.Null(S.Click("Upgrade" + b));
    }

    // Starts a run (unless one is on) and walks until the mini-game has targets.
    protected void Fight()
    {
        if (S.Find("Start") != null)
            Assert.Null(S.Click("Start"));
        for (int i = 0; i < 1000 && Targets.Count == 0; i++)
            PlayerLoop.Frame();
        Assert.NotEmpty(Targets);
    }

    protected static float X(AttackTargetView t) => t.RectTransform.anchoredPosition.x;

    // The youngest target of a kind (alpha fades with age), or null.
    protected static AttackTargetView Youngest(TargetKind kind) =>
        Targets.Where(v => v.Kind == kind).OrderByDescending(v => v.CurrentColor.a).FirstOrDefault();

    // Steers the reticle onto a young target of this kind and attacks; returns the target hit.
    protected AttackTargetView Hit(TargetKind kind)
    {
        for (int tries = 0; tries < 30; tries++)
        {
            AttackTargetView t = Youngest(kind);
            if (t == null || t.CurrentColor.a <= 0.4f) { S.Wait(0.2f); continue; }
            S.Mouse(X(t));
            for (int f = 0; f < 400 && Targets.Contains(t) && t.Kind == kind && t.CurrentColor.a > 0.4f; f++)
            {
                if (Math.Abs(Reticle.PositionX - X(t)) < (Reticle.Width + t.RectTransform.sizeDelta.x) / 2f - 8f)
                {
                    S.Attack();
                    return t;
                }
                PlayerLoop.Frame();
            }
        }
        throw new Exception("no " + kind + " target reached");
    }

    protected static bool Clear(float x) =>
        Targets.All(t => Math.Abs(x - X(t)) > (Reticle.Width + t.RectTransform.sizeDelta.x) / 2f + 10f);

    // Steers the reticle to a spot no target covers and attacks.
    protected void Miss()
    {
        for (int tries = 0; tries < 30; tries++)
        {
            float x = Enumerable.Range(-38, 77).Select(i => i * 10f).Where(Clear).OrderBy(v => Math.Abs(v - Reticle.PositionX)).FirstOrDefault(float.NaN);
            if (float.IsNaN(x)) { S.Wait(0.2f); continue; }
            S.Mouse(x);
            for (int f = 0; f < 400 && Clear(x); f++)
            {
                if (Math.Abs(Reticle.PositionX - x) < 4f && Clear(Reticle.PositionX))
                {
                    S.Attack();
                    return;
                }
                PlayerLoop.Frame();
            }
        }
        throw new Exception("no free spot reached");
    }

    // Brings the enemy to 1 HP, finishes it with a base hit and takes the first card.
    protected void Kill()
    {
        EnemyStats e = Enemy;
        e.TakeDamage(e.CurrentHP - 1);
        for (int i = 0; i < 20 && e.CurrentHP > 0; i++)
            Hit(TargetKind.Base);
        Assert.Null(S.Click("Card1"));
    }
}
