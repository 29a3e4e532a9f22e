// Stand-in for the NGUI user-interface kit: widgets, labels, sprites, tables, event listener, camera focus and scale tween.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Widgets hold plain fields; a few members add small behaviours.
/// </summary>
public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIBasicSprite : UIWidget
{
    public float fillAmount = 1;
}

public class UISprite : UIBasicSprite { }

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D;
    /// <summary>Shown from the next frame on.</summary>
    public Sprite nextSprite;

    void Update()
    {
        if (nextSprite != null) { sprite2D = nextSprite; nextSprite = null; }
    }
}

public class UITable : MonoBehaviour
{
    public float cellHeight = 100;

    /// <summary>Lays the active children out in a column.</summary>
    public void Reposition()
    {
        var list = GetChildList();
        // Rows sit a fixed cellHeight apart, unlike NGUI, which spaces them by each child's
        // bounds.
        for (int i = 0; i < list.Count; i++) list[i].localPosition = new Vector3(0, -i * cellHeight, 0);
    }

    public List<Transform> GetChildList() => transform.children.Where(t => t.gameObject.activeSelf).ToList();
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) { if (go) go.SetActive(state); }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab);
        go.transform.parent = parent.transform;
        // Rotation and scale keep the prefab's values here, while NGUI resets them to identity and
        // one.
        go.transform.localPosition = Vector3.zero;
        go.layer = parent.layer;
        return go;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();

    void OnClick() => onClick?.Invoke(gameObject);
}

public static class UICamera
{
    public static GameObject selectedObject;
}

public class TweenScale : MonoBehaviour
{
    public Vector3 from, to;
    public float duration;
    float elapsed;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        var tween = go.GetComponent<TweenScale>() ?? go.AddComponent<TweenScale>();
        tween.from = go.transform.localScale;
        tween.to = scale;
        tween.duration = duration;
        tween.elapsed = 0;
        tween.enabled = true;
        return tween;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        transform.localScale = Vector3.Lerp(from, to, duration <= 0 ? 1 : elapsed / duration);
        if (elapsed >= duration) enabled = false;
    }
}
