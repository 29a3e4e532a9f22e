// The start: does the engine's part (scenes, frame loop) and feeds the player's input, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Builds the scenes and shows the first one, then echoes and runs each input line. After each
    /// command it lets the engine run again before printing the screen, so effects the command
    /// queued (such as ad results scheduled with EngineHost.Later) appear in that print.
    /// </summary>
    public static void Main()
    {
        Scenes.Register();
        EngineHost.LoadFirstScene();
        EngineHost.Run(1);
        PrintScreen();
        string line;
        // Stops at end of input or once the engine reports a quit request, which the quit command
        // asks for through Application.Quit.
        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A failing command prints one line starting with ! and the loop goes on. Methods
            // called by reflection wrap their exceptions in TargetInvocationException, so the
            // inner message is the one shown.
            try { Commands.Execute(line); }
            catch (Exception e) { Console.WriteLine("! " + (e is TargetInvocationException t ? t.InnerException : e).Message); }
            EngineHost.Run(1);
            if (!EngineHost.quitRequested) PrintScreen();
        }
    }

    /// <summary>Prints each active label with text and each active 2D sprite with a sprite.</summary>
    public static void PrintScreen()
    {
        // Every GameObject has a Transform, so this visits each object that FindObjectsOfType
        // returns.
        foreach (var go in Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
        {
            if (go.GetComponent<UILabel>() is UILabel label && !string.IsNullOrEmpty(label.text))
                Console.WriteLine("[screen] " + Commands.PathOf(go) + ": " + label.text);
            if (go.GetComponent<UI2DSprite>() is UI2DSprite sprite && sprite.sprite2D != null)
                Console.WriteLine("[screen] " + Commands.PathOf(go) + ": " + sprite.sprite2D.name);
        }
    }
}

/// <summary>
/// The verbs quit, wait, click, show, hide, get and set are handled directly. Any other first word
/// is read as Type.Method or Type[N].Method and invoked by reflection, with the remaining words as
/// arguments.
/// </summary>
public static class Commands
{
    static readonly Assembly[] assemblies = { typeof(GameManager).Assembly, typeof(GameObject).Assembly };

    /// <summary>Runs one input line; returns the value a called method or `get` gave, if any.</summary>
    public static object Execute(string line)
    {
        // Splits on whitespace but keeps quoted text as one word without its quotes: set
        // Dialog.title.text "You won" gives three words, the last being You won.
        var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        var args = words.Skip(1).ToArray();
        switch (words[0])
        {
            case "quit": Application.Quit(); return null;
            case "wait": EngineHost.Run(float.Parse(args[0], CultureInfo.InvariantCulture)); return null;
            // Only an object active in its hierarchy can be clicked; show and hide also find
            // inactive objects, so a hidden panel can be shown.
            case "click": Find(args[0], true).SendMessage("OnClick"); return null;
            case "show": Find(args[0], false).SetActive(true); return null;
            case "hide": Find(args[0], false).SetActive(false); return null;
            case "get": return Print(Member(args[0], out var owner, out var member) is var m ? m.GetValue(owner) : null);
            case "set":
                var target = Member(args[0], out var obj, out var type);
                target.SetValue(obj, Convert(args[1], type));
                return null;
        }
        int dot = words[0].LastIndexOf('.');
        var (typeName, index) = Split(words[0].Substring(0, dot));
        var found = TypeNamed(typeName);
        var methodName = words[0].Substring(dot + 1);
        // A static class is abstract and sealed and has no instance; any other type uses its N-th
        // active component, with N taken from Type[N] or defaulting to 0.
        object instance = found.IsAbstract && found.IsSealed ? null : Instance(found, index);
        // With an instance only instance methods are tried, and without one only static methods,
        // so static methods on a component type are never reached here.
        foreach (var method in found.GetMethods().Where(m => m.Name == methodName && (instance != null) != m.IsStatic))
        {
            var parameters = method.GetParameters();
            // An overload fits when it takes at least as many parameters as there are words and
            // all the others are optional: two words fit (int a, int b = 0) but not (int a).
            if (args.Length > parameters.Length || parameters.Skip(args.Length).Any(p => !p.IsOptional)) continue;
            object[] values;
            // A word that doesn't convert to its parameter's type moves on to the next overload
            // instead of failing the command.
            try { values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray(); }
            catch (Exception) { continue; }
            var result = method.Invoke(instance, values);
            return method.ReturnType == typeof(void) ? null : Print(result);
        }
        throw new ArgumentException("no method " + words[0] + " takes " + args.Length + " argument(s) like these");
    }

    static object Print(object value)
    {
        Console.WriteLine("= " + value);
        return value;
    }

    public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

    static GameObject Find(string name, bool activeOnly) =>
        EngineHost.objects.FirstOrDefault(g => g.name == name && (!activeOnly || g.activeInHierarchy)) ?? throw new ArgumentException("no object named " + name);

    static (string name, int index) Split(string text)
    {
        // UILabel[2] gives UILabel and 2, and plain Dialog gives Dialog and 0. Text not in this
        // form gives an empty name, which TypeNamed rejects.
        var m = Regex.Match(text, @"^(\w+)(?:\[(\d+)\])?$");
        return (m.Groups[1].Value, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0);
    }

    static Type TypeNamed(string name) =>
        assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && t.IsPublic) ?? throw new ArgumentException("no type " + name);

    static object Instance(Type type, int index) =>
        Object.FindObjectsOfType<Component>().Where(type.IsInstanceOfType).ElementAtOrDefault(index) ?? throw new ArgumentException("no active " + type.Name + "[" + index + "]");

    /// <summary>Resolves Type[N].member.member...: returns the last member and the object that holds it.</summary>
    static Accessor Member(string path, out object owner, out Type type)
    {
        var parts = path.Split('.');
        var (typeName, index) = Split(parts[0]);
        var root = TypeNamed(typeName);
        owner = null;
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        // The path counts as static when the type is a static class or the first member it names
        // is a static field or property. A path with no member part fails here because parts[1] is
        // missing.
        bool isStatic = root.IsAbstract && root.IsSealed || root.GetMember(parts[1], flags).Any(m => m is FieldInfo f ? f.IsStatic : m is PropertyInfo p && p.GetMethod.IsStatic);
        if (!isStatic) owner = Instance(root, index);
        Accessor accessor = null;
        var current = root;
        for (int i = 1; i < parts.Length; i++)
        {
            // Each later part is looked up on the runtime type of the value just read, or on the
            // declared type when that value is null. For example, Dialog.title.text reads the
            // dialog's title, a UILabel, then resolves text on it, leaving owner as that label.
            if (accessor != null) { owner = accessor.GetValue(owner); current = owner?.GetType() ?? accessor.Type; }
            var member = current.GetMember(parts[i], flags).FirstOrDefault() ?? throw new ArgumentException("no member " + parts[i]);
            accessor = new Accessor(member);
        }
        type = accessor.Type;
        return accessor;
    }

    sealed class Accessor
    {
        readonly MemberInfo member;
        public Accessor(MemberInfo member) { this.member = member; }
        public Type Type => member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
        public object GetValue(object owner) => member is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
        public void SetValue(object owner, object value)
        {
            if (member is FieldInfo f) f.SetValue(owner, value); else ((PropertyInfo)member).SetValue(owner, value);
        }
    }

    /// <summary>Converts an argument as the Inspector would take it: objects by name, enums by name, numbers.</summary>
    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(GameObject)) return Find(text, false);
        if (typeof(Component).IsAssignableFrom(type))
            return EngineHost.objects.Where(g => g.name == text).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null)
                ?? throw new ArgumentException("no " + type.Name + " named " + text);
        if (type.IsEnum) return Enum.Parse(type, text, true);
        // Other types go through IConvertible with invariant culture, e.g. 1.5 for float or true
        // for bool. A type with no such conversion throws, which in the method loop skips that
        // overload.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
