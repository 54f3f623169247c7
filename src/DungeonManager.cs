using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Управляет генерацией тоннеля: сегменты сменяют друг друга по мере движения героя вдоль оси Z.
/// Новый сегмент спавнится, когда герой проходит середину сегмента; самый старый удаляется,
/// когда активных сегментов становится больше трёх.
/// </summary>
public class DungeonManager : MonoBehaviour
{
    public static DungeonManager Instance { get; private set; }
    [Tooltip("Префаб сегмента тоннеля, который спавнится при движении героя")]
    [SerializeField] private DungeonSegment tunnelSegmentPrefab;

    [Tooltip("Точка в сцене, с которой начинается спавн первых двух сегментов")]
    [SerializeField] private Transform spawnStartPoint;

    /// <summary>
    /// The queue keeps spawn order: the front is the oldest segment and the back is the one to
    /// chain from.
    /// </summary>
    private readonly Queue<DungeonSegment> activeSegments = new Queue<DungeonSegment>();

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        SpawnSegment(spawnStartPoint.position);
        SpawnNextAfterLast();
    }

    /// <summary>
    /// Чистит тоннель полностью — уничтожает все заспавненные сегменты и спавнит заново два стартовых.
    /// Вызывается при старте забега и при переходе на следующий уровень.
    /// </summary>
    public void ResetDungeon()
    {
        while (activeSegments.Count > 0)
        {
            DungeonSegment segment = activeSegments.Dequeue();
            // Guards against segments already destroyed elsewhere.
            if (segment != null)
                Destroy(segment.gameObject);
        }

        SpawnSegment(spawnStartPoint.position);
        SpawnNextAfterLast();
    }

    public void OnHeroPassedMidpoint(DungeonSegment triggeredSegment)
    {
        SpawnNextAfterLast();

        // Start leaves two segments. The first midpoint makes three, and every later one spawns a
        // fourth and drops the oldest.
        if (activeSegments.Count > 3)
        {
            DungeonSegment oldestSegment = activeSegments.Dequeue();
            Destroy(oldestSegment.gameObject);
        }
    }

    private void SpawnNextAfterLast()
    {
        Vector3 spawnPosition = GetLastSegmentExitPosition();
        SpawnSegment(spawnPosition);
    }

    private Vector3 GetLastSegmentExitPosition()
    {
        // Queue has no accessor for its last element, so it is walked to the end. An empty queue
        // falls back to the start point.
        DungeonSegment lastSegment = null;
        foreach (DungeonSegment segment in activeSegments)
            lastSegment = segment;

        if (lastSegment == null)
            return spawnStartPoint.position;

        return lastSegment.ExitPoint.position;
    }

    private void SpawnSegment(Vector3 position)
    {
        // Identity rotation means segments chain only by exit point position.
        DungeonSegment newSegment = Instantiate(tunnelSegmentPrefab, position, Quaternion.identity);
        activeSegments.Enqueue(newSegment);
    }
}
