// Stand-ins for the GAF movie-clip player, the GoKit tween library and iTween: small components updated per frame.
using UnityEngine;

namespace GAF.Core
{
    public class GAFMovieClip : MonoBehaviour
    {
        public bool isPlaying { get; private set; }
        public void play() => isPlaying = true;
    }
}

/// <summary>Moves or scales a transform towards a goal over a duration.</summary>
public class TransformTween : MonoBehaviour
{
    internal Vector3 start, goal;
    internal float duration, elapsed;
    internal bool scale;

    internal static void Begin(GameObject go, bool scale, Vector3 goal, float duration)
    {
        var tween = go.AddComponent<TransformTween>();
        tween.scale = scale;
        tween.start = scale ? go.transform.localScale : go.transform.position;
        tween.goal = goal;
        tween.duration = duration;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        var value = Vector3.Lerp(start, goal, duration <= 0 ? 1 : elapsed / duration);
        if (scale) transform.localScale = value; else transform.position = value;
        if (elapsed >= duration) Destroy(this);
    }
}

public static class GoKitTweenExtensions
{
    public static void positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) =>
        TransformTween.Begin(self.gameObject, false, isRelative ? self.position + endValue : endValue, duration);
}

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Scales at an even rate, whereas iTween's own ScaleTo eases out by default.
    /// </summary>
    public static void ScaleTo(GameObject target, Vector3 scale, float time) => TransformTween.Begin(target, true, scale, time);
}
