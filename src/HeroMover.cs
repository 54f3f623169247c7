using UnityEngine;

/// <summary>
/// Управляет движением героя по тоннелю и проверяет дистанцию до текущего врага.
/// Не атакует сам — только следит за дистанцией и выставляет IsInCombat.
/// </summary>
public class HeroMover : MonoBehaviour
{
    [Tooltip("Расстояние до врага, при котором герой останавливается и начинается бой")]
    [SerializeField] private float combatDistance = 2f;

    private HeroStats stats;
    private Rigidbody rb;
    private bool canMove;

    public bool IsInCombat { get; private set; }
    public Transform CurrentEnemy { get; set; }

    public void ExitCombat() => IsInCombat = false;

    public void SetCanMove(bool value)
    {
        canMove = value;

        //Остановка — цикл шагов выключается; в движении вне боя — включается.
        if (!value)
        {
            SfxManager.Instance?.StopDungeonMoveLoop();
            return;
        }

        if (!IsInCombat)
            SfxManager.Instance?.PlayDungeonMoveLoop();
    }

    private void Awake()
    {
        stats = GetComponent<HeroStats>();
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        // While stopped, both the combat check and movement freeze.
        if (!canMove)
            return;

        // Combat starts once per approach. IsInCombat stays set until ExitCombat is called from
        // outside.
        if (!IsInCombat && CurrentEnemy != null &&
            Vector3.Distance(transform.position, CurrentEnemy.position) <= combatDistance)
        {
            IsInCombat = true;
            SfxManager.Instance?.StopDungeonMoveLoop();
            Debug.Log($"{name} встретил врага {CurrentEnemy.name}. Начинается бой.");
        }

        if (!IsInCombat)
        {
            // Вперёд по тоннелю — Z. MoveSpeed в юнитах/сек, ход не зависит от FPS.
            rb.MovePosition(rb.position + Vector3.forward * stats.MoveSpeed * Time.fixedDeltaTime);
        }
    }
}
