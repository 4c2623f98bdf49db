// Stand-in for iTween: Hash (case-insensitive keys), MoveTo, MoveBy, ScaleTo and Stop. A tween is a
// component on its object that moves ("position", "x"/"y"/"z", "path") or scales ("scale") it over
// "time" (or distance / "speed") after "delay", eased by "easetype", then sends "oncomplete" (with
// "oncompleteparams") to "oncompletetarget" or to its own object.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutExpo, linear, easeInSine, easeInOutSine, easeInBack, easeOutBack }

    Hashtable _args;
    string _kind;
    bool _running, _stopped;
    float _elapsed, _delay, _time;
    Vector3[] _path;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "moveby"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>()) { tween._stopped = true; Destroy(tween); }
    }

    static void Launch(GameObject target, Hashtable args, string kind)
    {
        var tween = target.AddComponent<iTween>();
        tween._args = args;
        tween._kind = kind;
        tween._delay = Float("delay", args, 0);
    }

    static float Float(string key, Hashtable args, float fallback) { return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback; }

    Vector3 Axes(Vector3 v)
    {
        return new Vector3(Float("x", _args, v.x), Float("y", _args, v.y), Float("z", _args, v.z));
    }

    void Begin()
    {
        Vector3 from = _kind == "scale" ? transform.localScale : transform.position;
        // A "path" is used exactly as given and followed in straight segments, while iTween runs a
        // curved spline through its nodes.
        if (_args["path"] is Vector3[] path) _path = path;
        else if (_kind == "moveby") _path = new[] { from, from + Axes(Vector3.zero) };
        else _path = new[] { from, _args[_kind == "scale" ? "scale" : "position"] is Vector3 to ? to : Axes(from) };
        float length = 0;
        for (int i = 1; i < _path.Length; i++) length += Vector3.Distance(_path[i - 1], _path[i]);
        _time = _args.Contains("time") ? Float("time", _args, 1) : _args.Contains("speed") ? length / Float("speed", _args, 1) : 1f;
    }

    Vector3 PointAt(float t)
    {
        if (_path.Length == 2) return Vector3.LerpUnclamped(_path[0], _path[1], t);
        float segment = Mathf.Clamp01(t) * (_path.Length - 1);
        int i = Math.Min((int)segment, _path.Length - 2);
        return Vector3.LerpUnclamped(_path[i], _path[i + 1], segment - i);
    }

    static float Ease(EaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case EaseType.easeInOutSine: return (1 - Mathf.Cos(Mathf.PI * t)) / 2;
            case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
            case EaseType.easeOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
            default: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
        }
    }

    void Update()
    {
        if (_stopped) return;
        float dt = _args["ignoretimescale"] is bool unscaled && unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!_running)
        {
            _delay -= dt;
            if (_delay > 0) return;
            Begin();
            _running = true;
        }
        _elapsed += dt;
        float t = _time > 0 ? Mathf.Clamp01(_elapsed / _time) : 1f;
        // Only an EaseType value counts here; iTween also accepts the ease name as a string.
        var point = PointAt(Ease(_args["easetype"] is EaseType e ? e : EaseType.easeOutExpo, t));
        if (_kind == "scale") transform.localScale = point; else transform.position = point;
        // "looptype" is ignored, so the tween ends once t reaches 1, unlike iTween, which can loop
        // or ping-pong.
        if (t < 1f) return;
        _stopped = true;
        Destroy(this);
        if (_args["oncomplete"] is string message)
        {
            var target = _args["oncompletetarget"] as GameObject ?? gameObject;
            if (_args.Contains("oncompleteparams")) target.SendMessage(message, _args["oncompleteparams"]);
            else target.SendMessage(message);
        }
    }
}
