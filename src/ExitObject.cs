using UnityEngine;

/// <summary>
/// Выход на поляну. Висит в дальней точке поляны.
/// Когда герой подошёл достаточно близко — запрещает ему двигаться,
/// на последнем уровне засчитывает победу, иначе показывает переход на следующий уровень.
/// </summary>
public class ExitObject : MonoBehaviour
{
    [SerializeField] private float activationDistance = 2f;

    private HeroMover heroMover;
    /// <summary>
    /// Makes the exit fire once. Without it, Update would repeat victory or the transition every
    /// frame while the hero stays in range.
    /// </summary>
    private bool activated;

    public void Init(HeroMover mover)
    {
        heroMover = mover;
    }

    private void Update()
    {
        // The exit stays inert until Init supplies the hero.
        if (activated || heroMover == null)
            return;

        if (Vector3.Distance(transform.position, heroMover.transform.position) <= activationDistance)
        {
            activated = true;
            // Movement stops before either outcome, so OnVictory itself does not need to stop the
            // hero.
            heroMover.SetCanMove(false);

            if (RunManager.Instance.IsLastLevel)
                RunManager.Instance.OnVictory();
            else
                LevelTransition.Instance?.ShowUI();
        }
    }
}
