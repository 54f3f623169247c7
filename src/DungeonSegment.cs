using UnityEngine;

/// <summary>
/// Один сегмент тоннеля. Висит на префабе сегмента, сам содержит триггер середины
/// и точку выхода, через которую DungeonManager цепляет следующий сегмент.
/// </summary>
public class DungeonSegment : MonoBehaviour
{
    [Tooltip("Точка выхода сегмента — следующий сегмент спавнится отсюда")]
    [SerializeField] private Transform exitPoint;

    public Transform ExitPoint => exitPoint;

    public void NotifyHeroPassedMidpoint()
    {
        // Every call spawns a new segment, so a trigger firing twice adds two segments.
        DungeonManager.Instance.OnHeroPassedMidpoint(this);
    }
}
