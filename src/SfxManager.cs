using System.Collections.Generic;
using UnityEngine;

/// <summary>Запись одного разового звука: тип + клип + множитель громкости.</summary>
[System.Serializable]
public struct SfxEntry
{
    [Tooltip("Тип разового звука")]
    public SfxType type;

    [Tooltip("Аудиоклип разового звука")]
    public AudioClip clip;

    [Tooltip("Множитель громкости этого конкретного клипа (0..1), поверх общей громкости звуков")]
    [Range(0f, 1f)]
    public float volume;
}

/// <summary>
/// Менеджер звуков: разовые через PlayOneShot (по списку SfxType → клип) и зацикленный
/// звук перемещения между врагами по подземелью.
/// Громкость и on/off запоминаются между запусками (PlayerPrefs). Синглтон через Instance — по образцу ScreenManager.
/// </summary>
public class SfxManager : MonoBehaviour
{
    private const string VolumePrefKey = "sfx_volume";
    private const string MutedPrefKey = "sfx_muted";

    [Tooltip("Разовые звуки — по одной записи на каждый SfxType (Урон герою/врагу, промах, победа, поражение, бафф, мета, дебафф)")]
    [SerializeField] private List<SfxEntry> sounds = new List<SfxEntry>();

    [Tooltip("AudioSource для одноразовых звуков (PlayOneShot)")]
    [SerializeField] private AudioSource oneShotSource;

    [Tooltip("AudioSource для зацикленного звука перемещения по подземелью")]
    [SerializeField] private AudioSource loopSource;

    [Tooltip("Аудиоклип зацикленного звука перемещения между врагами по подземелью")]
    [SerializeField] private AudioClip dungeonMoveClip;

    [Tooltip("Громкость зацикленного звука перемещения (множитель поверх общей громкости звуков)")]
    [Range(0f, 1f)]
    [SerializeField] private float dungeonMoveVolume = 1f;

    private Dictionary<SfxType, SfxEntry> lookup;
    private float volume = 1f;
    private bool muted;

    public static SfxManager Instance { get; private set; }
    public bool IsMuted => muted;
    public float Volume => volume;

    private void Awake()
    {
        Instance = this;

        // A later entry with the same type overwrites an earlier one. A type missing from the list
        // plays nothing.
        lookup = new Dictionary<SfxType, SfxEntry>();
        foreach (SfxEntry entry in sounds)
            lookup[entry.type] = entry;

        volume = PlayerPrefs.GetFloat(VolumePrefKey, 1f);
        muted = PlayerPrefs.GetInt(MutedPrefKey, 0) == 1;

        // The loop clip is assigned once here; PlayDungeonMoveLoop only starts it.
        loopSource.clip = dungeonMoveClip;
        loopSource.loop = true;
        ApplyLoopVolume();
    }

    /// <summary>Проигрывает разовый звук по типу из настроенного списка. Ничего, если тип не настроен или клипа нет.</summary>
    public void Play(SfxType type)
    {
        // Muted one-shots are skipped outright rather than played at zero volume, so unmuting does
        // not bring back sounds that were requested while muted.
        if (muted)
            return;
        if (!lookup.TryGetValue(type, out SfxEntry entry) || entry.clip == null)
            return;

        // Final gain is the clip multiplier times the global volume, e.g. 0.5 * 0.8 = 0.4.
        oneShotSource.PlayOneShot(entry.clip, entry.volume * volume);
    }

    /// <summary>Запускает зацикленный звук перемещения по подземелью (если ещё не запущен и клип настроен).</summary>
    public void PlayDungeonMoveLoop()
    {
        // The isPlaying check makes repeated calls harmless; calling Play again would restart the
        // loop from the beginning.
        if (dungeonMoveClip == null || loopSource.isPlaying)
            return;
        loopSource.Play();
    }

    /// <summary>Останавливает зацикленный звук перемещения по подземелью (если он играет).</summary>
    public void StopDungeonMoveLoop()
    {
        if (loopSource.isPlaying)
            loopSource.Stop();
    }

    /// <summary>Громкость 0..1 — сразу меняет звучание (и зациклённого тоже) и запоминается.</summary>
    public void SetVolume(float value)
    {
        volume = Mathf.Clamp01(value);
        // One-shots that are already playing keep their volume; only the loop changes immediately.
        ApplyLoopVolume();
        PlayerPrefs.SetFloat(VolumePrefKey, volume);
        PlayerPrefs.Save();
    }

    /// <summary>Включает/выключает звуки (mute) — запоминается.</summary>
    public void SetMuted(bool value)
    {
        muted = value;
        ApplyLoopVolume();
        PlayerPrefs.SetInt(MutedPrefKey, muted ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>Переключает on/off.</summary>
    public void ToggleMuted()
    {
        SetMuted(!muted);
    }

    /// <summary>Применяет громкость к зациклённому звуку — разовые клипы получают её и mute в Play().</summary>
    private void ApplyLoopVolume()
    {
        // Mute zeroes the loop volume but keeps it playing, so unmuting resumes it mid-loop.
        // Example: a move volume of 0.5 times a global volume of 0.8 gives 0.4.
        loopSource.volume = muted ? 0f : dungeonMoveVolume * volume;
    }
}
