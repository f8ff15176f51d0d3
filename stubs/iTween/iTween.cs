// Stand-in for iTween (the tweening script): a small replacement written from its callers. Each tween is a component on its target that changes it over frames (linear, scaled time) and removes itself when done; a new tween of the same kind replaces one running on that target.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    enum Kind { Color, PunchScale, Canvas }

    Kind kind;
    float time, elapsed;
    Color colorFrom, colorTo;
    Vector3 scaleFrom, punch;
    float alphaFrom, alphaTo;
    bool begun;

    // "name", value, "name", value, ...
    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    // Turns the target's UI graphic to color.
    public static void ColorTo(GameObject target, Color color, float time) { Add(target, Kind.Color, time, 0f).colorTo = color; }

    // Knocks the target's scale by amount, swinging back to its scale with a fading wobble.
    public static void PunchScale(GameObject target, Vector3 amount, float time) { Add(target, Kind.PunchScale, time, 0f).punch = amount; }

    // Fades the target's CanvasGroup to "alpha" over "time" seconds after "delay" seconds.
    public static void CanvasTo(GameObject target, Hashtable args)
    {
        Add(target, Kind.Canvas, Number(args, "time", 1f), Number(args, "delay", 0f)).alphaTo = Number(args, "alpha", 1f);
    }

    static float Number(Hashtable args, string name, float otherwise) { return args.Contains(name) ? System.Convert.ToSingle(args[name]) : otherwise; }

    static iTween Add(GameObject target, Kind kind, float time, float delay)
    {
        foreach (iTween running in target.GetComponents<iTween>())
            if (running.kind == kind)
            {
                if (kind == Kind.PunchScale) running.Finish(); // back to its scale; a color or fade stays where it got to
                DestroyImmediate(running);
            }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.time = time;
        tween.elapsed = -delay;
        return tween;
    }

    internal override void EngineUpdate()
    {
        elapsed += Time.deltaTime;
        if (elapsed < 0f) return;
        if (!begun)
        {
            begun = true;
            Graphic graphic = GetComponent<Graphic>();
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (graphic != null) colorFrom = graphic.color;
            if (group != null) alphaFrom = group.alpha;
            scaleFrom = transform.localScale;
        }
        if (elapsed >= time) { Finish(); Destroy(this); }
        else Apply(elapsed / time);
    }

    void Finish() { if (begun) Apply(1f); }

    void Apply(float t)
    {
        if (kind == Kind.Color)
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null) graphic.color = Color.Lerp(colorFrom, colorTo, t);
        }
        else if (kind == Kind.Canvas)
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null) group.alpha = Mathf.Lerp(alphaFrom, alphaTo, t);
        }
        else transform.localScale = scaleFrom + punch * (Mathf.Sin(t * Mathf.PI * 6f) * (1f - t));
    }
}
