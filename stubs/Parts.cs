// Stand-in for the Unity engine's UnityEngine parts: audio (each sound that starts prints one
// line), sprites, canvas and camera, colliders and rigidbodies (trigger boxes only), and
// RectTransformUtility. Not the engine; just enough for the game's scripts to run in a console.
using System;
using System.Globalization;

namespace UnityEngine;

public sealed class AudioClip : Object
{
    int samples, frequency;

    AudioClip() { }

    public float length => frequency > 0 ? (float)samples / frequency : 0f;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
}

public sealed class AudioSource : Behaviour
{
    float vol = 1f;
    [NonSerialized] bool playing;
    [NonSerialized] float remaining;

    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
    public bool isPlaying => playing;

    public void Play()
    {
        if (clip == null || !CanPlay())
            return;
        playing = true;
        remaining = clip.length;
        if (!PlayerLoop.sounds.Contains(this))
            PlayerLoop.sounds.Add(this);
        Announce(clip, volume, loop);
    }

    public void Stop() => playing = false;

    public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
    {
        if (clip != null && CanPlay())
            Announce(clip, volume * volumeScale, false);
    }

    bool CanPlay()
    {
        if (isActiveAndEnabled)
            return true;
        Debug.LogWarning($"AudioSource on {name} is disabled or inactive and cannot play");
        return false;
    }

    static void Announce(AudioClip clip, float volume, bool looped) =>
        Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture,
            looped ? "♪ {0} (громкость {1:0.00}, по кругу)" : "♪ {0} (громкость {1:0.00})", clip.name, volume));

    // A non-looping sound ends after its clip's length of unscaled time; false once it is over.
    internal bool Advance(float dt)
    {
        if (destroyed || !playing)
            return false;
        if (loop)
            return true;
        remaining -= dt;
        playing = remaining > 1e-4f;
        return playing;
    }
}

public sealed class Sprite : Object { }

public sealed class SpriteRenderer : Component
{
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
}

public sealed class Canvas : Behaviour
{
    public Camera worldCamera { get; set; }
}

public sealed class Camera : Behaviour { }

public class Collider : Component
{
    public bool isTrigger { get; set; }
    public bool enabled { get; set; } = true;

    // World-space box: transform position + center, half the size each way (rotation and scale ignored).
    internal virtual (Vector3 min, Vector3 max) Box => (transform.position, transform.position);

    internal bool Overlaps(Collider other)
    {
        (Vector3 aMin, Vector3 aMax) = Box;
        (Vector3 bMin, Vector3 bMax) = other.Box;
        return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y && aMin.z < bMax.z && bMin.z < aMax.z;
    }
}

public sealed class BoxCollider : Collider
{
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = Vector3.one;

    internal override (Vector3 min, Vector3 max) Box
    {
        get
        {
            Vector3 c = transform.position + center, half = size / 2f;
            return (c - half, c + half);
        }
    }
}

// No simulation: MovePosition moves the object at once; trigger checks run in the player loop.
public sealed class Rigidbody : Component
{
    public bool isKinematic { get; set; }
    public Vector3 position { get => transform.position; set => transform.position = value; }
    public void MovePosition(Vector3 position) => transform.position = position;
}

public static class RectTransformUtility
{
    // Screen coordinates are the canvas's world coordinates (canvas root at the origin, scale 1).
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
    {
        Vector3 p = rect.position;
        localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
        return true;
    }
}
