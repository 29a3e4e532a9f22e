// Stand-in for the Unity engine's inspector attributes, which do nothing outside the editor.
using System;

namespace UnityEngine
{
    public sealed class HideInInspector : Attribute { }
    public sealed class SerializeField : Attribute { }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.UI
{
    // The namespace is named by a script's using directive; the UI kit itself is NGUI.
    internal static class Namespace { }
}
