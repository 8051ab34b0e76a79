// Stand-in for the game engine and its frame loop; the console is the screen: a line when an object shows, hides or fades.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public static readonly Vector3 zero = new(0f, 0f, 0f), one = new(1f, 1f, 1f);

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(float f, Vector3 v) => new(f * v.x, f * v.y, f * v.z);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + Mathf.Clamp01(t) * (b - a);
}

// Rotation is ignored: nothing draws it.
public struct Quaternion
{
    public static readonly Quaternion identity;
    public static Quaternion Euler(Vector3 angles) => identity;
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => identity;
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public static Color Lerp(Color x, Color y, float t) => new(Mathf.Lerp(x.r, y.r, t), Mathf.Lerp(x.g, y.g, t), Mathf.Lerp(x.b, y.b, t), Mathf.Lerp(x.a, y.a, t));
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static float Clamp01(float f) => Math.Clamp(f, 0f, 1f);
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public class AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
{
    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new(timeStart, valueStart, timeEnd, valueEnd);

    public float Evaluate(float time) => Mathf.Lerp(valueStart, valueEnd, (time - timeStart) / (timeEnd - timeStart));
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}

public enum KeyCode { BackQuote }

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Time
{
    public static float deltaTime, time;
    public static int frameCount;
}

public class Object
{
    public static GameObject Instantiate(GameObject original, Transform parent) => original.Copy(parent);
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    private readonly List<Component> components = new();
    public string name;
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && transform.parent?.gameObject.activeInHierarchy != false;

    public GameObject(string name)
    {
        this.name = name;
        // Every object gets a RectTransform here, whereas in Unity a new GameObject gets a plain
        // Transform.
        transform = (Transform)Add(new RectTransform());
        all.Add(this);
    }

    public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (activeSelf != value)
        {
            Console.WriteLine((value ? "shown: " : "hidden: ") + name);
        }
        activeSelf = value;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

    private Component Add(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        if (component is MonoBehaviour behaviour)
        {
            Engine.behaviours.Add(behaviour);
        }
        return component;
    }

    internal GameObject Copy(Transform parent)
    {
        // The copy keeps the original's name, whereas Unity's Instantiate appends "(Clone)".
        GameObject copy = new(name) { activeSelf = activeSelf };
        copy.transform.SetParent(parent);
        foreach (Component component in components)
        {
            Component clone = component is Transform ? copy.transform : copy.Add((Component)Activator.CreateInstance(component.GetType()));
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Field values are copied as they stand, so a reference to an object inside the
                // original hierarchy still points at the original. Unity's Instantiate redirects
                // such references to the matching clones.
                field.SetValue(clone, field.GetValue(component));
            }
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.Copy(copy.transform);
        }
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>()
    {
        T found = GetComponent<T>();
        return found != null || transform.parent == null ? found : transform.parent.GetComponentInParent<T>();
    }
}

public class Transform : Component
{
    private readonly List<Transform> children = new();
    public Transform parent { get; private set; }
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion rotation;
    public int childCount => children.Count;
    private Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
        set => localPosition = parent == null ? value : Vector3.Scale(value - parent.position, new(1f / parent.lossyScale.x, 1f / parent.lossyScale.y, 1f / parent.lossyScale.z));
    }

    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform newParent)
    {
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
    }
}

public class RectTransform : Transform
{
    public Vector3 anchoredPosition3D
    {
        get => localPosition;
        set => localPosition = value;
    }
}

public class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

public class MonoBehaviour : Component
{
    private readonly Dictionary<IEnumerator, (int frame, float time)> routines = new();

    public void StartCoroutine(IEnumerator routine) => Step(routine);
    public void StopAllCoroutines() => routines.Clear();

    internal void RunCoroutines()
    {
        foreach ((IEnumerator routine, (int frame, float time)) in routines.ToList())
        {
            if (routines.ContainsKey(routine) && Time.frameCount >= frame && Time.time >= time)
            {
                Step(routine);
            }
        }
    }

    // null and WWW resume next frame, WaitForSeconds after its time.
    private void Step(IEnumerator routine)
    {
        routines.Remove(routine);
        try
        {
            if (routine.MoveNext())
            {
                routines[routine] = (Time.frameCount + 1, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f));
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }
}

public static class Engine
{
    internal static readonly List<MonoBehaviour> behaviours = new();
    private static readonly HashSet<MonoBehaviour> awoken = new(), started = new();

    // Forgets the scene built before.
    public static void Clear()
    {
        behaviours.Clear();
        awoken.Clear();
        started.Clear();
        GameObject.all.Clear();
    }

    // One frame; false once the app has quit.
    public static bool Frame(float deltaTime)
    {
        Time.frameCount++;
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        List<MonoBehaviour> active = behaviours.Where(b => b.gameObject.activeInHierarchy).ToList();
        // Awake runs at the start of the first frame in which the object is active. Unity calls it
        // at once when the component is added or the scene loads, so here singletons stay null
        // until a frame has run.
        active.Where(awoken.Add).ToList().ForEach(b => Call(b, "Awake"));
        active.Where(started.Add).ToList().ForEach(b => Call(b, "Start"));
        active.ForEach(b => Call(b, "Update"));
        // FixedUpdate runs once, after Update. Unity runs FixedUpdate before Update, and zero or
        // several times a frame.
        active.ForEach(b => Call(b, "FixedUpdate"));
        // Coroutines step for every behaviour, even on inactive objects. Unity stops a behaviour's
        // coroutines when its object is deactivated.
        behaviours.ToList().ForEach(b => b.RunCoroutines());
        if (!Application.quitRequested)
        {
            return true;
        }
        Application.quitRequested = Application.quitCancelled = false;
        behaviours.ToList().ForEach(b => Call(b, "OnApplicationQuit"));
        return Application.quitCancelled;
    }

    // An exception ends that call alone.
    private static void Call(MonoBehaviour behaviour, string method)
    {
        try
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException);
        }
    }
}

public static class Application
{
    internal static bool quitRequested, quitCancelled;

    public static void Quit() => quitRequested = true;
    public static void CancelQuit() => quitCancelled = true;
}

public static class Input
{
    private static readonly Dictionary<KeyCode, int> pressed = new();

    public static void Press(KeyCode key) => pressed[key] = Time.frameCount + 1;
    public static bool GetKeyDown(KeyCode key) => pressed.GetValueOrDefault(key) == Time.frameCount;
}

// A file a key, beside the running program.
public static class PlayerPrefs
{
    private static string PathOf(string key) => Path.Combine(AppContext.BaseDirectory, key + ".pref");

    public static string GetString(string key) => File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : "";
    public static void SetString(string key, string value) => File.WriteAllText(PathOf(key), value);
    public static void DeleteAll() => Array.ForEach(Directory.GetFiles(AppContext.BaseDirectory, "*.pref"), File.Delete);
}

// Downloads at once, through the HTTP_PROXY setting; "" on failure.
public class WWW
{
    private static readonly HttpClient client = new();
    public string text { get; }

    public WWW(string url) => text = client.GetStringAsync(url).ContinueWith(t => t.IsCompletedSuccessfully ? t.Result : "").Result;
}

public class CanvasGroup : Component
{
    private float shownAlpha;

    public float alpha
    {
        get => shownAlpha;
        set
        {
            if ((value == 0f || value == 1f) && value != shownAlpha)
            {
                Console.WriteLine(gameObject.name + (value == 1f ? " faded in" : " faded out"));
            }
            shownAlpha = value;
        }
    }
}
