using UnityEngine;

/// <summary>
/// Ловит вход героя в триггер и пересылает это событие в DungeonSegment,
/// чтобы подключить триггер к DungeonManager через родительский сегмент.
/// </summary>
[RequireComponent(typeof(Collider))]
public class MidpointTriggerRelay : MonoBehaviour
{
    [Tooltip("Родительский сегмент тоннеля, которому передаётся событие прохождения середины")]
    [SerializeField] private DungeonSegment segment;

    private void OnTriggerEnter(Collider other)
    {
        // Only a HeroMover on the collider's own object counts. Colliders on the hero's children,
        // or on anything else, are ignored.
        if (other.GetComponent<HeroMover>() != null)
            segment.NotifyHeroPassedMidpoint();
    }
}
