using UnityEngine;

/// <summary>
/// Спавнит эффекты попадания врага по герою: каждый эффект появляется в случайном месте
/// вокруг позиции, заданной префабом, и сам проигрывает свою анимацию (HitImpactView).
/// </summary>
public class HitImpactSpawner : MonoBehaviour
{
    public static HitImpactSpawner Instance { get; private set; }

    [Tooltip("Префаб UI-эффекта попадания (со скриптом HitImpactView, обычно с Image на Canvas)")]
    [SerializeField] private HitImpactView impactPrefab;

    [Tooltip("Родитель для заспавненных эффектов (тот же World Space Canvas, что и у цифр урона) — позиция берётся из самого префаба")]
    [SerializeField] private Transform container;

    [Tooltip("Радиус (в пикселях UI) вокруг точки из префаба, в пределах которого эффект попадания появляется в случайном месте")]
    [SerializeField] private float spawnRadius = 20f;

    void Awake()
    {
        Instance = this;
    }

    public void Spawn()
    {
        if (impactPrefab == null)
        {
            return;
        }

        // Instantiating under the container keeps the prefab's own anchored position, which
        // becomes the centre of the scatter.
        HitImpactView impact = Instantiate(impactPrefab, container);

        // Случайный разброс считаем вокруг позиции, заданной самим префабом.
        RectTransform rt = impact.transform as RectTransform;
        if (rt != null)
        {
            // The offset lands anywhere inside a circle of spawnRadius UI units. An instance
            // without a RectTransform gets no scatter.
            rt.anchoredPosition += Random.insideUnitCircle * spawnRadius;
        }

        impact.Play();
    }
}
