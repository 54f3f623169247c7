using UnityEngine;

/// <summary>
/// Фоновая музыка — один зацикленный трек, играет постоянно.
/// Громкость и on/off запоминаются между запусками (PlayerPrefs).
/// Синглтон через Instance — по образцу ScreenManager.
/// </summary>
public class MusicManager : MonoBehaviour
{
    private const string VolumePrefKey = "music_volume";
    private const string MutedPrefKey = "music_muted";

    [Tooltip("Трек фоновой музыки — играет зациклено")]
    [SerializeField] private AudioClip track;

    [Tooltip("AudioSource для музыки")]
    [SerializeField] private AudioSource source;

    private float volume = 1f;
    private bool muted;

    public static MusicManager Instance { get; private set; }
    public bool IsMuted => muted;
    public float Volume => volume;

    private void Awake()
    {
        Instance = this;

        // Defaults of full volume and unmuted apply on the first run, before anything has been
        // saved.
        volume = PlayerPrefs.GetFloat(VolumePrefKey, 1f);
        muted = PlayerPrefs.GetInt(MutedPrefKey, 0) == 1;

        // The clip and loop flag are set here so ApplyVolume already has the saved state before
        // Start plays. The source is not null-checked and must be assigned.
        source.clip = track;
        source.loop = true;
        ApplyVolume();
    }

    private void Start()
    {
        // With no track assigned, the source stays silent. Mute never stops playback; it only
        // zeroes the volume.
        if (track != null)
            source.Play();
    }

    /// <summary>Громкость 0..1 — сразу меняет звучание и запоминается.</summary>
    public void SetVolume(float value)
    {
        volume = Mathf.Clamp01(value);
        ApplyVolume();
        PlayerPrefs.SetFloat(VolumePrefKey, volume);
        PlayerPrefs.Save();
    }

    /// <summary>Включает/выключает музыку (mute) — запоминается.</summary>
    public void SetMuted(bool value)
    {
        muted = value;
        ApplyVolume();
        PlayerPrefs.SetInt(MutedPrefKey, muted ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>Переключает on/off.</summary>
    public void ToggleMuted()
    {
        SetMuted(!muted);
    }

    /// <summary>Единственное место, куда применяется громкость — и при смене громкости, и при mute музыки.</summary>
    private void ApplyVolume()
    {
        // Mute leaves the stored volume untouched, so unmuting restores the previous level.
        source.volume = muted ? 0f : volume;
    }
}
