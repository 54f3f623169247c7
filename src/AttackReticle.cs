/*
 * Moves the reticle along the attack bar toward the mouse at the hero's aim speed, clamped to the
 * bar's current edges. The minigame controller starts and stops it through Resume and Pause. On a
 * miss, Freeze holds it in place and then drops it at a random point on the bar.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Прицел-бегунок атаки. Едет по полоске в сторону мыши; после промаха замирает,
/// а затем переносится в случайную точку полоски. Мёртвая зона вокруг позиции мыши —
/// мелкие дрожания ей игнорируются.
/// macro-design.md §3.3.
/// </summary>
public class AttackReticle : MonoBehaviour
{
    public static AttackReticle Instance { get; private set; }

    [Tooltip("Мёртвая зона вокруг позиции мыши, px — чтобы прицел не дрожал, когда мышь совсем рядом")]
    [SerializeField] private float mouseDeadZonePixels = 2f;

    private RectTransform rectTransform;
    private Canvas canvas;
    /// <summary>
    /// Always 1 or -1. It stays unchanged while the mouse is inside the dead zone or cannot be
    /// mapped onto the bar.
    /// </summary>
    private int direction = 1;
    private float posX;
    private bool paused = true;
    private float freezeTimer;
    private bool isFirstSpawn = true;

    public float PositionX => posX;
    public float Width => rectTransform.sizeDelta.x;

    private void Awake()
    {
        Instance = this;
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
    }

    public void Pause()
    {
        paused = true;
    }

    private void Update()
    {
        if (paused)
            return;

        if (freezeTimer > 0f)
        {
            freezeTimer -= Time.deltaTime;
            // The teleport happens once, on the frame the timer crosses zero, and movement resumes
            // only on the next frame.
            if (freezeTimer <= 0f)
            {
                TeleportToRandomPosition();
            }
            return;
        }

        if (Mouse.current != null && TryGetMouseLocalX(out float mouseX))
        {
            if (mouseX > posX + mouseDeadZonePixels)
                direction = 1;
            else if (mouseX < posX - mouseDeadZonePixels)
                direction = -1;
        }

        // Aim speed is in bar units per second: a 400 px bar with BarLengthMax 10 gives 40 px per
        // unit, so AimSpeed 5 moves 200 px per second.
        float speed = AttackBar.Instance.UnitsToPixels(HeroStats.Instance.AimSpeedStat.Value);
        posX = Mathf.Clamp(posX + direction * speed * Time.deltaTime, AttackBar.Instance.MinX, AttackBar.Instance.MaxX);
        ApplyPosition();
    }

    /// <summary>Позиция мыши в локальных координатах полоски.</summary>
    private bool TryGetMouseLocalX(out float localX)
    {
        Vector2 screenPos = Mouse.current.position.ReadValue();
        Camera eventCamera = canvas != null ? canvas.worldCamera : null;
        bool hit = RectTransformUtility.ScreenPointToLocalPointInRectangle(AttackBar.Instance.RectTransform, screenPos, eventCamera, out Vector2 localPoint);
        localX = localPoint.x;
        return hit;
    }

    public void Resume()
    {
        // Only the first resume of a run puts the reticle at the left edge, moving right. Later
        // resumes continue from where it stopped.
        if (isFirstSpawn)
        {
            isFirstSpawn = false;
            posX = AttackBar.Instance.MinX;
            direction = 1;
        }
        paused = false;
        // Clearing the timer cancels any pending freeze and its teleport.
        freezeTimer = 0f;
        ApplyPosition();
    }

    /// <summary>Перезапуск рана с нуля — следующий вход в бой снова с левого края.</summary>
    public void ResetRun()
    {
        isFirstSpawn = true;
    }

    public void Freeze(float duration)
    {
        // Overwrites the timer rather than adding to it, so a new miss restarts the full duration.
        freezeTimer = duration;
    }

    private void TeleportToRandomPosition()
    {
        posX = Random.Range(AttackBar.Instance.MinX, AttackBar.Instance.MaxX);
        ApplyPosition();
    }

    private void ApplyPosition()
    {
        AttackZoneUtility.SetX(rectTransform, posX);
    }
}
