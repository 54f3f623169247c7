/*
 * Slides a shutter panel over the game with DOTween: RollDown activates it and moves it to the
 * origin, and RollUp moves it raisedY above the screen, then deactivates it once that move ends.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Шторка поверх игры: опускается при смерти и победе, поднимается в начале забега.
/// </summary>
public class GameShutter : MonoBehaviour
{
    public static GameShutter Instance { get; private set; }

    [Tooltip("Панель шторки; опущенная стоит в (0, 0) и закрывает игру")]
    [SerializeField] private RectTransform shutter;

    [Tooltip("Высота поднятой шторки над экраном, пиксели UI")]
    [SerializeField] private float raisedY = 1080f;

    [Tooltip("Длительность опускания/подъёма, сек")]
    [SerializeField] private float duration = 0.5f;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>Опустить шторку.</summary>
    public void RollDown()
    {
        // The running roll is killed first so an opposite tween cannot fight this one, and a
        // killed RollUp never runs its deactivate callback.
        shutter.DOKill();
        // A finished RollUp leaves the panel inactive.
        shutter.gameObject.SetActive(true);
        shutter.DOAnchorPos(Vector2.zero, duration).SetEase(Ease.OutQuad);
    }

    /// <summary>Поднять шторку; поднятая выключается.</summary>
    public void RollUp()
    {
        shutter.DOKill();
        shutter.DOAnchorPos(new Vector2(0f, raisedY), duration).SetEase(Ease.InQuad)
            .OnComplete(() => shutter.gameObject.SetActive(false));
    }
}
