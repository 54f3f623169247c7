/*
 * Runs the attack minigame loop. While combat is active and the pause menu is not open, each frame
 * advances the target spawner and resolves an attack press. BeginCombat and EndCombat flip the
 * shared inCombat flag and start or stop the reticle and the spawner together. A press hits the
 * highest-priority target under the reticle, whose kind decides damage, block or heal, and the
 * spawner then removes it. A miss freezes the reticle and rolls for a debuff.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Мини-игра атаки в боевом экране. Пауза — через PauseMenu; по попаданию прицела урон
/// применяется напрямую через CombatController.ApplyHeroHit(HeroStats.Damage),
/// без DamageCalculator. macro-design.md §3.3, §6.1.
/// </summary>
public class AttackMinigameController : MonoBehaviour
{
    public static AttackMinigameController Instance { get; private set; }

    [Tooltip("На сколько секунд замирает прицел при промахе")]
    [SerializeField] private float missFreezeDuration = 1f;

    [Tooltip("Действие атаки из InputSystem_Actions.inputactions — доп. кнопки для теста добавляются прямо в этом ассете")]
    [SerializeField] private InputActionReference attackAction;

    private bool inCombat;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Starts outside combat, with the reticle paused and no active targets. This needs the
        // reticle and spawner Instance to be set already in their Awake.
        EndCombat();
    }

    private void OnEnable()
    {
        if (attackAction != null)
            attackAction.action.Enable();
    }

    private void OnDisable()
    {
        if (attackAction != null)
            attackAction.action.Disable();
    }

    private void Update()
    {
        // Pause is checked first, so while paused target lifetimes do not advance and presses do
        // not register.
        if (PauseMenu.Instance != null && PauseMenu.Instance.IsPaused)
            return;
        if (!inCombat)
            return;

        // Targets are ticked before the press is read, so a target that expires this frame can no
        // longer be hit.
        AttackTargetSpawner.Instance.Tick(Time.deltaTime);

        if (attackAction != null && attackAction.action.WasPressedThisFrame())
        {
            ResolveAttack();
        }
    }

    public void BeginCombat()
    {
        inCombat = true;
        AttackReticle.Instance.Resume();
        AttackTargetSpawner.Instance.BeginCombat();
    }

    public void EndCombat()
    {
        inCombat = false;
        AttackReticle.Instance.Pause();
        AttackTargetSpawner.Instance.EndCombat();
    }

    /// <summary>По приоритету крит→Base→Def→Heal: первая по приоритету мишень, которую
    /// сейчас перекрывает прицел, — срабатывает (урон / урон + блок / лечение),
    /// начисления — через CombatController/HeroStats. Ни одной — промах: прицел замирает + роллинг дебаффа.</summary>
    private void ResolveAttack()
    {
        HeroStats hero = HeroStats.Instance;
        AttackReticle reticle = AttackReticle.Instance;

        IReadOnlyList<AttackTargetView> targets = AttackTargetSpawner.Instance.ActiveTargets;
        // Each ?? step runs only when the previous kind found nothing, so a crit centred on its
        // base wins over the base itself.
        AttackTargetView hit =
            FindOverlap(targets, TargetKind.Crit, reticle) ??
            FindOverlap(targets, TargetKind.Base, reticle) ??
            FindOverlap(targets, TargetKind.Defense, reticle) ??
            FindOverlap(targets, TargetKind.Heal, reticle);

        if (hit == null)
        {
            SfxManager.Instance?.Play(SfxType.Miss);
            reticle.Freeze(missFreezeDuration);
            DebuffManager.Instance.RollForDebuff();
            return;
        }

        SfxManager.Instance?.Play(SfxType.HitEnemy);
        PlayHitFeedback(hit.gameObject);

        switch (hit.Kind)
        {
            case TargetKind.Crit:
                // A crit doubles the hero's damage, so Damage 7 deals 14.
                CombatController.Instance.ApplyHeroHit(hero.Damage * 2);
                HeroAvatarView.Instance?.TriggerAnger();
                break;
            case TargetKind.Base:
                CombatController.Instance.ApplyHeroHit(hero.Damage);
                break;
            case TargetKind.Defense:
                // Защита — урон + начисление блока в бою.
                CombatController.Instance.ApplyHeroHit(hero.Damage);
                if (inCombat)
                    CombatController.Instance.GrantBlock(0.5f);
                break;
            case TargetKind.Heal:
                // Heals a rounded fraction of max HP: MaxHP 90 with HealPercent 0.25 gives 22.5,
                // which Mathf.RoundToInt rounds to the even value 22.
                hero.Heal(Mathf.RoundToInt(hero.MaxHP * hero.HealPercentStat.Value));
                break;
        }

        if (inCombat)
        {
            // Removing the hit target also removes its linked crit or base, then refills the bar
            // to the minimum.
            AttackTargetSpawner.Instance.NotifyHit(hit);
        }
    }

    /// <summary>Запускает отклик нажатия (TargetHitEffect) на конкретной мишени, если он есть.</summary>
    private static void PlayHitFeedback(GameObject target)
    {
        TargetHitEffect feedback = target.GetComponent<TargetHitEffect>();
        if (feedback != null)
            feedback.Play();
    }

    private static AttackTargetView FindOverlap(IReadOnlyList<AttackTargetView> targets, TargetKind kind, AttackReticle reticle)
    {
        foreach (AttackTargetView target in targets)
        {
            if (target.Kind != kind)
                continue;
            if (Overlaps(reticle, target.RectTransform))
                return target;
        }
        return null;
    }

    private static bool Overlaps(AttackReticle reticle, RectTransform target)
    {
        float reticleHalf = reticle.Width / 2f;
        float targetHalf = target.sizeDelta.x / 2f;
        // Compares centres along x with a strict less-than: a reticle at 10 with width 20 and a
        // target at 35 with width 30 give 25 < 25, which is false, so edges that only touch are
        // not a hit.
        return Mathf.Abs(reticle.PositionX - target.anchoredPosition.x) < reticleHalf + targetHalf;
    }
}
