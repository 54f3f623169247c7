// Stand-in for the Unity engine's player loop (UnityEngine): the one scene, the life cycle of
// scripts (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnTriggerEnter),
// trigger checks, tweens, sounds and end-of-frame destroys. Not the engine; the console host and the
// tests call Frame/Run to drive it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.InputSystem;

namespace UnityEngine;

public static class PlayerLoop
{
    public const float FrameTime = 0.02f;

    internal static readonly List<GameObject> roots = new();
    internal static readonly List<AudioSource> sounds = new();
    static readonly List<MonoBehaviour> pendingStarts = new();
    static readonly List<Object> pendingDestroys = new();
    static HashSet<(Collider, Collider)> touching = new();
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();
    static double fixedTime;
    internal static int frameCount;

    // The scene's root objects in creation order (a snapshot).
    public static IReadOnlyList<GameObject> Roots => roots.ToArray();

    // Exceptions thrown by scripts inside the loop: logged and kept here, and the loop goes on, as in Unity.
    public static readonly List<Exception> Errors = new();

    public static void Frame()
    {
        frameCount++;
        InputAction.BeginFrame();
        RunStarts();
        fixedTime += FrameTime * Time.timeScale;
        while (fixedTime >= Time.fixedDeltaTime - 1e-6)
        {
            fixedTime -= Time.fixedDeltaTime;
            Time.inFixedStep = true;
            Broadcast("FixedUpdate");
            Time.inFixedStep = false;
            CheckTriggers();
        }
        Broadcast("Update");
        TweenEngine.Update(Time.deltaTime);
        Broadcast("LateUpdate");
        sounds.RemoveAll(s => !s.Advance(FrameTime));
        RunDestroys();
    }

    // Frames until that much unscaled time has passed; at least one.
    public static void Run(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-3));
        for (int i = 0; i < frames; i++)
            Frame();
    }

    // A fresh program: no objects, tweens, presses or sounds; default time, mouse and PlayerPrefs cache.
    public static void Reset()
    {
        roots.ForEach(MarkDestroyed);
        roots.Clear();
        sounds.Clear();
        pendingStarts.Clear();
        pendingDestroys.Clear();
        touching.Clear();
        Errors.Clear();
        fixedTime = 0;
        Time.Reset();
        TweenEngine.Reset();
        InputAction.ResetAll();
        Mouse.current.position.Set(Vector2.zero);
        PlayerPrefs.Forget();
    }

    // Called after activeSelf or the parent changed, with activeInHierarchy from before.
    internal static void HierarchyChanged(GameObject go, bool wasActive)
    {
        if (!wasActive && go.activeInHierarchy)
            Activate(go);
        else if (wasActive && !go.activeInHierarchy)
            Deactivate(go, false);
    }

    // The object just became active in the hierarchy: Awake (once) and OnEnable per component,
    // parent before children. If an Awake deactivates the object, the other Awakes still run.
    internal static void Activate(GameObject go)
    {
        foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            if (!b.destroyed)
                Wake(b);
        foreach (Transform child in go.tr.children.ToArray())
            if (child.go.activeInHierarchy)
                Activate(child.go);
    }

    // OnDisable for live behaviours no longer active (all of them when the object is destroyed).
    static void Deactivate(GameObject go, bool all)
    {
        foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            if (b.live && (all || !b.isActiveAndEnabled))
                Disable(b);
        foreach (Transform child in go.tr.children.ToArray())
            Deactivate(child.go, all);
    }

    // Also for AddComponent on an active object.
    internal static void Wake(MonoBehaviour b)
    {
        if (!b.awoken)
        {
            b.awoken = true;
            Send(b, "Awake");
        }
        if (!b.live && b.isActiveAndEnabled)
            Enable(b);
    }

    internal static void EnabledChanged(MonoBehaviour b)
    {
        if (!b.live && b.awoken && b.isActiveAndEnabled)
            Enable(b);
        else if (b.live && !b.enabled)
            Disable(b);
    }

    static void Enable(MonoBehaviour b)
    {
        b.live = true;
        if (!b.started && !b.startQueued)
        {
            b.startQueued = true;
            pendingStarts.Add(b);
        }
        Send(b, "OnEnable");
    }

    static void Disable(MonoBehaviour b)
    {
        b.live = false;
        Send(b, "OnDisable");
    }

    static void RunStarts()
    {
        // Starts queued by a Start run in this pass too.
        for (int i = 0; i < pendingStarts.Count; i++)
        {
            MonoBehaviour b = pendingStarts[i];
            b.startQueued = false;
            if (b.live && !b.started && !b.destroyed)
            {
                b.started = true;
                Send(b, "Start");
            }
        }
        pendingStarts.Clear();
    }

    // Calls the message on every started live behaviour, in hierarchy order, over a snapshot.
    static void Broadcast(string message)
    {
        List<MonoBehaviour> targets = ActiveObjects().SelectMany(go => go.components.OfType<MonoBehaviour>())
            .Where(b => b.live && b.started && Find(b.GetType(), message) != null).ToList();
        foreach (MonoBehaviour b in targets)
            if (b.live && !b.destroyed)
                Send(b, message);
    }

    static List<GameObject> ActiveObjects()
    {
        List<GameObject> list = new();
        void Walk(GameObject go)
        {
            if (!go.active)
                return;
            list.Add(go);
            go.tr.children.ForEach(child => Walk(child.go));
        }
        roots.ForEach(Walk);
        return list;
    }

    // Message methods may be private: the most derived declaration is called, once.
    static MethodInfo Find(Type type, string message)
    {
        if (messages.TryGetValue((type, message), out MethodInfo found))
            return found;
        Type[] args = message == "OnTriggerEnter" ? new[] { typeof(Collider) } : Type.EmptyTypes;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            found = t.GetMethod(message, flags, null, args, null);
        return messages[(type, message)] = found;
    }

    static void Send(MonoBehaviour b, string message, object arg = null)
    {
        MethodInfo method = Find(b.GetType(), message);
        if (method == null)
            return;
        try
        {
            method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
        }
        catch (Exception e)
        {
            Report(e, $"{b.GetType().Name}.{message}");
        }
    }

    internal static void Report(Exception e, string where)
    {
        Errors.Add(e);
        Debug.LogError($"{where}: {e}");
    }

    // Each rigidbody's own colliders against every other object's trigger colliders.
    static void CheckTriggers()
    {
        List<Component> all = ActiveObjects().SelectMany(go => go.components).ToList();
        List<Collider> triggers = all.OfType<Collider>().Where(c => c.enabled && c.isTrigger).ToList();
        HashSet<(Collider, Collider)> now = new();
        List<(Collider own, Collider trigger)> entered = new();
        foreach (Rigidbody rb in all.OfType<Rigidbody>())
            foreach (Collider own in rb.go.components.OfType<Collider>().Where(c => c.enabled))
                foreach (Collider trigger in triggers)
                    if (trigger.go != rb.go && own.Overlaps(trigger) && now.Add((own, trigger)) && !touching.Contains((own, trigger)))
                        entered.Add((own, trigger));
        touching = now;

        foreach ((Collider own, Collider trigger) in entered)
        {
            if (Alive(own) && Alive(trigger))
                SendToObject(trigger.go, own);
            if (Alive(own) && Alive(trigger))
                SendToObject(own.go, trigger);
        }
    }

    static bool Alive(Collider c) => !c.destroyed && c.go.activeInHierarchy;

    // As in Unity, trigger messages reach every script on the object.
    static void SendToObject(GameObject go, Collider other)
    {
        foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            if (!b.destroyed)
                Send(b, "OnTriggerEnter", other);
    }

    internal static void QueueDestroy(Object obj)
    {
        if (obj is not null && !obj.destroyed && !pendingDestroys.Contains(obj))
            pendingDestroys.Add(obj);
    }

    static void RunDestroys()
    {
        // Destroys asked for by an OnDisable here are done in this pass too.
        for (int i = 0; i < pendingDestroys.Count; i++)
        {
            Object obj = pendingDestroys[i];
            if (obj.destroyed)
                continue;
            if (obj is GameObject go)
            {
                Deactivate(go, true);
                go.tr.Detach();
                MarkDestroyed(go);
            }
            else if (obj is Transform t)
                Debug.LogError($"Destroying the Transform of {t.name} is not allowed; destroy the GameObject");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b && b.live)
                    Disable(b);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
                obj.destroyed = true;
        }
        pendingDestroys.Clear();
    }

    static void MarkDestroyed(GameObject go)
    {
        go.destroyed = true;
        foreach (Component c in go.components)
            c.destroyed = true;
        foreach (Transform child in go.tr.children)
            MarkDestroyed(child.go);
    }
}
