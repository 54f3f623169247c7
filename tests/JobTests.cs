/*
 * Each test plays the game through GameScene commands (Click, Hover, Slide, Mouse, Attack, Wait,
 * Find) and checks the singletons exposed by Play. Play builds a fresh program with Random seeded
 * to 7 on an empty PlayerPrefs file, so enemy picks and debuff rolls repeat from run to run.
 * Restart rebuilds the scene on the same file to check saved state. Sounds() returns and clears
 * the captured console output, so a bare call before an action discards older lines and the next
 * call holds only what that action printed. The helper loops stop after a set count and then fail
 * instead of hanging.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test per job of DESIGN.md, played through the host's commands.
public class JobTests : Play
{
    [Fact]
    public void Job01_MetaScreenFirst_StartResetsRunAndHeroWalks()
    {
        Assert.NotNull(S.Find("MetaPanel"));
        Hero.MaxHPStat.AddRunPercent(1f); // leftover of an earlier run
        Hero.TakeDamage(50);
        // A click that goes through gives null; a refused one gives a non-null result, as with the
        // Defense upgrade further down.
        Assert.Null(S.Click("Start"));
        Assert.Null(S.Find("MetaPanel"));
        // Start must undo both leftovers set above: the run percent on MaxHP and the 50 damage.
        Assert.Equal(100, Hero.MaxHP);
        Assert.Equal(100, Hero.CurrentHP);
        Assert.Equal("Уровень 1: Сырые тоннели", Text("LevelName"));
        Assert.NotNull(Enemy);
        float z = Mover.transform.position.z;
        S.Wait(1f);
        // More than 5 units in one second of walking.
        Assert.True(Mover.transform.position.z > z + 5f);
        Assert.Null(S.Find("ShutterPanel"));
        Assert.Contains("♪ sfx_steps", Sounds());
    }

    [Fact]
    public void Job02_MidpointSpawnsNextSegmentAtExit_FourthDropsOldest()
    {
        S.Click("Start");
        // With no current enemy, nothing stops the walk, so only segment spawning is observed.
        Mover.CurrentEnemy = null; // walk on without fights
        // The z of each active dungeon segment, in PlayerLoop.Roots order. The run starts with
        // segments at -5 and 15. After 1.5 s a third appears at 35. By 4.5 s one at 55 has been
        // added and the one at -5 is gone, so three stay active.
        float[] Segments() => PlayerLoop.Roots.Where(g => g.activeInHierarchy && g.GetComponent<DungeonSegment>() != null)
            .Select(g => g.transform.position.z).ToArray();
        Assert.Equal(new[] { -5f, 15f }, Segments());
        S.Wait(1.5f);
        Assert.Equal(new[] { -5f, 15f, 35f }, Segments());
        S.Wait(3f);
        Assert.Equal(new[] { 15f, 35f, 55f }, Segments());
    }

    [Fact]
    public void Job03_HeroStopsWithinCombatDistance_FightShowsEnemy()
    {
        Fight();
        // The hero stops within 2 units of the enemy.
        Assert.True(Vector3.Distance(Mover.transform.position, Enemy.transform.position) <= 2f);
        Assert.Matches("^(Крыса: 20/20|Гоблин: 30/30) HP$", Text("EnemyName"));
        float z = Mover.transform.position.z;
        S.Wait(1f);
        // During the fight the hero does not move at all.
        Assert.Equal(z, Mover.transform.position.z);
    }

    [Fact]
    public void Job04_ReticleFollowsMouse_TargetsShrinkAndExpire_BaseHitDamages()
    {
        Fight();
        AttackTargetView t = Targets[0];
        float w = t.RectTransform.sizeDelta.x, tx = X(t);
        S.Mouse(300f);
        float x = Reticle.PositionX;
        S.Wait(0.5f);
        // In half a second the reticle moves more than 50 units toward the mouse, in either
        // direction.
        Assert.True(Reticle.PositionX > x + 50f);
        S.Mouse(-400f);
        x = Reticle.PositionX;
        S.Wait(0.5f);
        Assert.True(Reticle.PositionX < x - 50f);
        Assert.True(t.RectTransform.sizeDelta.x < w);
        S.Wait(2.5f);
        // After three seconds in all, the first target has either left the list or sits at another
        // x.
        Assert.True(!Targets.Contains(t) || X(t) != tx);

        int hp = Enemy.CurrentHP;
        Sounds();
        Hit(TargetKind.Base);
        // A base hit at starting stats takes 10 HP, the same 10 the stats label shows in the stats
        // test.
        Assert.Equal(hp - 10, Enemy.CurrentHP);
        Assert.Contains($": {hp - 10}/", Text("EnemyName"));
        Assert.Contains("♪ sfx_HitEnemy", Sounds());
        // The shake shows as the enemy's first child scaled above 1.
        Assert.True(Enemy.transform.GetChild(0).localScale.x > 1f); // shake

        // Without an AttackTargetView a second hit mid-fade still fades back to the image's own colour.
        GameObject flash = new GameObject("Flash", typeof(RectTransform));
        flash.SetActive(false);
        Image image = flash.AddComponent<Image>();
        image.color = Color.green;
        TargetHitEffect effect = flash.AddComponent<TargetHitEffect>();
        typeof(TargetHitEffect).GetField("targetImage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(effect, image);
        flash.SetActive(true);
        effect.Play();
        S.Wait(0.1f);
        effect.Play();
        S.Wait(1f);
        // The colour ends exactly at green, not at the colour caught mid-fade by the second Play.
        Assert.Equal(Color.green, image.color);
    }

    [Fact]
    public void Job05_EnemyHitsEachCooldown_DeathShowsAndBanksXp()
    {
        Fight();
        int damage = Enemy.Damage;
        Sounds();
        // The 0.1 s margin lets exactly one enemy attack land.
        S.Wait(Enemy.AttackCooldown + 0.1f);
        Assert.Equal(100 - damage, Hero.CurrentHP);
        Assert.Contains("♪ sfx_HitHero", Sounds());
        Assert.NotNull(S.Find("HitImpact(Clone)"));

        Kill();
        int xp = RunManager.Instance.TotalXP;
        Assert.True(xp > 0);
        Fight();
        RollUntil(() => Debuffs.EnemyDamageBonus > 0f);
        int hp = Hero.CurrentHP;
        S.Wait(Enemy.AttackCooldown + 0.1f);
        // Example: Damage 5 with a 0.25 bonus gives RoundToInt(6.25) = 6 HP lost.
        Assert.Equal(hp - Mathf.RoundToInt(Enemy.Damage * (1f + Debuffs.EnemyDamageBonus)), Hero.CurrentHP);
        Hero.TakeDamage(Hero.CurrentHP - 1);
        // At 1 HP the next enemy blow kills the hero, and 3.5 s leaves room for it and the defeat
        // screen.
        S.Wait(3.5f);
        Assert.Equal(0, Hero.CurrentHP);
        Assert.Equal("Опыт за забег: " + xp, Text("Xp"));
        // The PlayerPrefs file starts empty, so after death the banked currency equals the run's
        // XP.
        Assert.Equal(xp, Meta.Currency);
        Assert.Contains("♪ sfx_Defeat", Sounds());
        Assert.NotNull(S.Find("ShutterPanel"));
        Assert.Null(S.Click("ToMeta"));
        Assert.NotNull(S.Find("MetaPanel"));
    }

    [Fact]
    public void Job06_KillGivesXpAndCards_ChosenBuffAppliesAndHeroWalksOn()
    {
        Fight();
        EnemyStats e = Enemy;
        e.TakeDamage(e.CurrentHP - 1);
        Sounds();
        Hit(TargetKind.Base);
        // This is the first kill, so the run total is exactly this enemy's reward.
        Assert.Equal(e.XpReward, RunManager.Instance.TotalXP);
        Assert.Contains("♪ sfx_Victory", Sounds());
        Assert.Empty(Targets);
        Assert.All(new[] { "Card1", "Card2", "Card3" }, c => Assert.NotNull(S.Find(c)));
        // Four stats joined into one string, so a card that changes any of them makes it differ.
        string Stats() => $"{Hero.MaxHP} {Hero.AimSpeedStat.Value} {Hero.PrecisionStat.Value} {Hero.BarLengthStat.Value}";
        Transform card = S.Find("Card2").transform;
        Assert.Null(S.Hover("Card2"));
        S.Wait(0.2f);
        Assert.Equal(new Vector3(1.1f, 1.1f, 1.1f), card.localScale);
        Assert.Null(S.Hover("Card1"));
        S.Wait(0.2f);
        // Moving the pointer to Card1 returns Card2 from 1.1 to its normal scale within 0.2 s.
        Assert.Equal(Vector3.one, card.localScale);
        string before = Stats();
        Assert.Null(S.Click("Card1"));
        Assert.NotEqual(before, Stats());
        Assert.Null(S.Find("RewardPanel"));
        string sounds = Sounds();
        Assert.Contains("♪ sfx_BuffLevelUp", sounds);
        Assert.Contains("♪ sfx_steps", sounds);
        // After the card pick the hero has a new current enemy.
        Assert.NotSame(e, Enemy);
        float z = Mover.transform.position.z;
        S.Wait(0.5f);
        Assert.True(Mover.transform.position.z > z);
    }

    [Fact]
    public void Job07_MissMayGiveDebuff_BlueCardRemovesIt()
    {
        Fight();
        Sounds();
        // Up to 40 misses, healing before each so the hero survives, stopping at the first debuff
        // shown.
        for (int i = 0; i < 40 && Text("Debuffs") == ""; i++)
        {
            Hero.Heal(100);
            Miss();
        }
        // The debuff text splits on newlines into exactly two parts.
        Assert.Equal(2, Text("Debuffs").Split('\n').Length);
        string sounds = Sounds();
        Assert.Contains("♪ sfx_Miss", sounds);
        Assert.Contains("♪ sfx_DebuffReceived", sounds);

        // Blue cards come after the first reward; take the remove card when offered.
        for (int i = 0; i < 40 && Text("Debuffs") != ""; i++)
        {
            // Cards are shown directly each round rather than earned by kills.
            BuffManager.Instance.PresentRewardChoice(null);
            // Label strips rich-text tags before the card text is compared.
            GameObject remove = Cards().FirstOrDefault(c => Label(c) == "Удалить один случайный дебаф");
            if (remove != null)
                Assert.Null(S.Click(remove.name));
        }
        Assert.Equal("", Text("Debuffs"));
    }

    [Fact]
    public void Job08_BossAfterTwoKills_ExitLeadsToNextLevel()
    {
        Fight(); Kill();
        Fight(); Kill();
        Fight();
        // The third enemy, after two kills, is the boss.
        Assert.StartsWith("Король крыс", Text("EnemyName"));
        Kill();
        // Killing the boss leaves the hero without a current enemy.
        Assert.Null(Mover.CurrentEnemy);
        for (int i = 0; i < 500 && S.Find("NextLevel") == null; i++)
            PlayerLoop.Frame();
        Assert.Null(S.Click("NextLevel"));
        Assert.Equal("Уровень 2: Костяные залы", Text("LevelName"));
        Fight();
        Assert.Matches("^(Скелет|Гоблин-шаман):", Text("EnemyName"));
    }

    [Fact]
    public void Job09_MetaBoughtWithBankedXp_SavedAcrossRestart_AppliedToRun()
    {
        // With no branches, Buy only banks 100 and restarts.
        Buy(100);
        Sounds();
        Assert.Equal("Опыт на прокачку: 100", Text("Currency"));
        Assert.Null(S.Click("UpgradeBasic"));
        // Basic costs 10 here: 100 - 10 = 90.
        Assert.Equal(90, Meta.Currency);
        Assert.Contains("♪ sfx_MetaLevelUp", Sounds());
        Assert.NotNull(S.Click("UpgradeDefense")); // costs 100: refused
        // TryUpgrade refuses as well, and neither the currency nor the Defense level changes.
        Assert.False(Meta.TryUpgrade(MetaBranch.Defense));
        Assert.Equal(90, Meta.Currency);
        Assert.Equal(0, Meta.DefenseLevel);
        Restart();
        Assert.Equal("Опыт на прокачку: 90", Text("Currency"));
        Assert.Equal(1, Meta.BasicLevel);
        S.Click("Start");
        // Basic level 1, kept across the restart, raises damage from 10 to 11.
        Assert.Equal(11, Hero.Damage);
    }

    [Fact]
    public void Job10_StatsLabelAndOneIconLinePerKind()
    {
        S.Click("Start");
        Hero.TakeDamage(30);
        PlayerLoop.Frame();
        Assert.StartsWith("Здоровье: 70/100\nУрон: 10\n", Text("HeroStats"));
        Transform lines = S.Find("StatLines").transform;
        // Eight icon lines: health first and heal last.
        Assert.Equal(8, lines.childCount);
        Transform health = lines.GetChild(0), heal = lines.GetChild(7);
        Assert.Equal("Здоровье: 70/100", Label(health.gameObject));
        Assert.Equal("icon_health", health.GetComponentInChildren<Image>().sprite.name);
        Assert.Equal("icon_heal", heal.GetComponentInChildren<Image>().sprite.name);
        Assert.StartsWith("Лечение: ", Label(heal.gameObject));
    }

    [Fact]
    public void Job11_MusicLoops_VolumeAndMuteFromPauseAreSaved()
    {
        // Music starts looping at full volume before any run, right when the scene is built.
        Assert.Contains("♪ music_tunnel (громкость 1.00, по кругу)", Sounds());
        AudioSource source = S.Find("MusicSource").GetComponent<AudioSource>();
        Assert.Null(S.Click("Pause"));
        Assert.Null(S.Slide("MusicVolume", 0.5f));
        Assert.Equal(0.5f, source.volume);
        Assert.Null(S.Click("MusicMute"));
        // Mute drops the source to 0 while the stored volume stays 0.5, as the checks after the
        // restart show.
        Assert.Equal(0f, source.volume);
        Restart();
        Assert.True(MusicManager.Instance.IsMuted);
        Assert.Equal(0.5f, MusicManager.Instance.Volume);
        Assert.Contains("♪ music_tunnel (громкость 0.00, по кругу)", Sounds());
        // The menu opens with its slider on the saved volume.
        Assert.Null(S.Click("Pause"));
        // The screen prints the slider with its value.
        Assert.Contains("<MusicVolume> 0.50", S.Screen());
    }

    [Fact]
    public void Job12_SfxOneShotsAndStepsLoop_VolumeAndMuteFromPauseAreSaved()
    {
        S.Click("Start");
        Assert.Contains("♪ sfx_steps (громкость 0.50, по кругу)", Sounds());
        Fight();
        // The looping steps stop once the fight begins.
        Assert.False(S.Find("StepsSource").GetComponent<AudioSource>().isPlaying);
        S.Click("Pause");
        Assert.Null(S.Slide("SfxVolume", 0.5f));
        S.Click("Resume");
        Sounds();
        Hit(TargetKind.Base);
        // With the sfx slider at 0.5, the hit sound prints at volume 0.40.
        Assert.Contains("♪ sfx_HitEnemy (громкость 0.40)", Sounds());
        S.Click("Pause");
        Assert.Null(S.Click("SfxMute"));
        S.Click("Resume");
        Miss();
        S.Wait(3f);
        // Once sfx is muted, neither the miss nor three seconds of enemy attacks print any sfx
        // line.
        Assert.DoesNotContain("♪ sfx_", Sounds());
        Restart();
        Assert.True(SfxManager.Instance.IsMuted);
        Assert.Equal(0.5f, SfxManager.Instance.Volume);
    }

    [Fact]
    public void Job13_PauseFreezesWalkFightAndMinigame()
    {
        S.Click("Start");
        Assert.Null(S.Click("Pause"));
        float z = Mover.transform.position.z;
        S.Wait(1f);
        Assert.Equal(z, Mover.transform.position.z);
        Assert.Null(S.Click("Resume"));
        Fight();
        Assert.Null(S.Click("Pause"));
        float x = Reticle.PositionX, w = Targets[0].RectTransform.sizeDelta.x;
        int hp = Hero.CurrentHP;
        // The mouse goes to the far side, so any reticle movement during the pause would show.
        S.Mouse(x > 0 ? -300f : 300f);
        S.Wait(4f);
        Sounds();
        S.Attack(); // ignored: no hit or miss
        Assert.DoesNotContain("♪ sfx_", Sounds());
        Assert.Equal(x, Reticle.PositionX);
        Assert.Equal(w, Targets[0].RectTransform.sizeDelta.x);
        Assert.Equal(hp, Hero.CurrentHP);
        Assert.Null(S.Click("Resume"));
        Assert.Null(S.Find("PauseMenuPanel"));
        S.Wait(0.3f);
        // After resuming, the reticle moves toward the mouse again.
        Assert.NotEqual(x, Reticle.PositionX);
    }

    [Fact]
    public void Job14_ShutterUpAtStart_DownAtVictoryOnLastLevel()
    {
        // Two StartFloor upgrades make the run begin on level 3.
        Buy(5500, MetaBranch.StartFloor, MetaBranch.StartFloor);
        Assert.NotNull(S.Find("ShutterPanel"));
        S.Click("Start");
        S.Wait(0.6f);
        // The shutter is gone 0.6 s after Start.
        Assert.Null(S.Find("ShutterPanel"));
        Assert.Equal("Уровень 3: Глубины", Text("LevelName"));
        for (int i = 0; i < 3; i++)
        {
            Fight();
            Kill();
        }
        for (int i = 0; i < 500 && S.Find("VictoryScreen") == null; i++)
            PlayerLoop.Frame();
        S.Wait(0.6f);
        // After victory the shutter panel rests at anchored position zero, the down position.
        Assert.Equal(Vector2.zero, ((RectTransform)S.Find("ShutterPanel").transform).anchoredPosition);
        Assert.Equal(RunManager.Instance.TotalXP, Meta.Currency);
        // The run's XP is banked and shown on the result screen.
        Assert.Equal("Опыт за забег: " + Meta.Currency, Text("Xp"));
    }
}
