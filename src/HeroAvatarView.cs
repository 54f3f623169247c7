using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Портрет героя в HUD: после крита на время показывает злой спрайт, затем обычный.
/// </summary>
public class HeroAvatarView : MonoBehaviour
{
    public static HeroAvatarView Instance { get; private set; }

    [Tooltip("Image портрета героя")]
    [SerializeField] private Image portrait;

    [Tooltip("Обычный спрайт портрета")]
    [SerializeField] private Sprite normalSprite;

    [Tooltip("Злой спрайт портрета — после крита")]
    [SerializeField] private Sprite angerSprite;

    [Tooltip("Сколько секунд держится злой спрайт")]
    [SerializeField] private float angerDuration = 1f;

    private float angerTimer;

    private void Awake()
    {
        Instance = this;
        portrait.sprite = normalSprite;
    }

    private void Update()
    {
        if (angerTimer <= 0f)
            return;

        angerTimer -= Time.deltaTime;
        if (angerTimer <= 0f)
            portrait.sprite = normalSprite;
    }

    /// <summary>Показать злость; повторный крит продлевает её на полное время.</summary>
    public void TriggerAnger()
    {
        angerTimer = angerDuration;
        portrait.sprite = angerSprite;
    }
}
