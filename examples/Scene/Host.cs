/*
 * Turns one typed command line into simulated input or a read of the scene. Run splits the line
 * and sends it to Click, Type, Drag, Release, Screen or List, and after an acting command it runs
 * one frame with Engine.Step. Find maps a name to a scene object outside the prefab root. A Drag
 * keeps its pointer event in the static held field until the next Release or Drag sends pointer-up
 * and end-drag, so one drag can span several commands. Problems come back as strings, and success
 * comes back as null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Typed commands of the host: each acts as a player or the engine would, then a frame runs.
/// </summary>
public static class Host
{
    /// <summary>
    /// Pointer event of a drag still in progress, or null when none. Drag sets it and Release
    /// clears it.
    /// </summary>
    private static PointerEventData held;

    public static string Run(string line)
    {
        // RemoveEmptyEntries collapses runs of spaces, so "click  Play" gives ["click", "Play"],
        // and a blank line gives no parts and returns null.
        string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return null;
        }
        string result;
        switch (parts[0])
        {
            case "click": result = Click(Arg(parts, 1)); break;
            // Words after the name are rejoined with single spaces, so "type NameField Big   Bob"
            // sets "Big Bob".
            case "type": result = Type(Arg(parts, 1), string.Join(" ", parts.Skip(2))); break;
            case "drag": result = Drag(Arg(parts, 1), Number(parts, 2), Number(parts, 3)); break;
            case "release": result = Release(); break;
            // wait runs its own frames and returns without the extra Step, as do the read-only
            // screen and list commands.
            case "wait": Engine.Run(Number(parts, 1)); return null;
            case "pause": Engine.Pause(true); result = null; break;
            case "resume": Engine.Pause(false); result = null; break;
            case "screen": return Screen();
            case "list": return List(Arg(parts, 1));
            default: return "unknown command: " + parts[0];
        }
        Engine.Step();
        return result;
    }

    public static string Click(string name)
    {
        GameObject target = Find(name, out string problem);
        if (target == null)
        {
            return problem;
        }
        Button button = target.GetComponent<Button>();
        if (button == null)
        {
            return name + " is not a button";
        }
        // IsInteractable also reflects any enclosing CanvasGroup, so a button blocked there is
        // reported and not invoked.
        if (!button.IsInteractable())
        {
            return name + " does not take input now";
        }
        // Calls the listeners directly, and no pointer events are sent.
        button.onClick.Invoke();
        return null;
    }

    public static string Type(string name, string text)
    {
        GameObject target = Find(name, out string problem);
        if (target == null)
        {
            return problem;
        }
        InputField field = target.GetComponent<InputField>();
        if (field == null)
        {
            return name + " is not an input field";
        }
        field.text = text;
        return null;
    }

    public static string Drag(string name, float dx, float dy)
    {
        GameObject target = Find(name, out string problem);
        if (target == null)
        {
            return problem;
        }
        // Any earlier drag gets its pointer-up and end-drag before the new press.
        Release();
        // The press starts at the horizontal centre, a quarter of the height up. At 1080x1920 that
        // is (540, 480).
        Vector2 start = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 4f);
        held = new PointerEventData(EventSystem.current) { position = start, pressPosition = start };
        Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(held));
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(held));
        held.pointerPress = target;
        held.delta = new Vector2(dx, dy);
        // The whole move is one step: "drag X 100 -50" ends at (640, 430).
        held.position = start + held.delta;
        // pointerDrag is set only if an enter or down handler assigned it. Otherwise the pressed
        // object takes the drag.
        GameObject dragTarget = held.pointerDrag ?? target;
        Send<IBeginDragHandler>(dragTarget, h => h.OnBeginDrag(held));
        Send<IDragHandler>(dragTarget, h => h.OnDrag(held));
        // If begin-drag moved pointerDrag to another object, that object also gets the drag call.
        if (held.pointerDrag != null && held.pointerDrag != dragTarget)
        {
            Send<IDragHandler>(held.pointerDrag, h => h.OnDrag(held));
        }
        return null;
    }

    public static string Release()
    {
        if (held == null)
        {
            return null;
        }
        PointerEventData data = held;
        // held is cleared before any handler runs, so a nested Release finds nothing and returns.
        held = null;
        // Up and end-drag go to the dragged object, or to the pressed one if none.
        GameObject target = data.pointerDrag ?? data.pointerPress;
        Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
        Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
        return null;
    }

    public static string Screen()
    {
        StringBuilder text = new StringBuilder();
        UIScreenController controller = UIScreenController.Instance;
        // The first screen wins while its object is active. Otherwise the controller's current
        // screen type is shown.
        text.Append("screen: ").Append(controller.firstScreen.gameObject.activeSelf ? "First" : controller.CurrentScreenType.ToString());
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            string value = c is Text t ? t.text : c is TMP_Text m ? m.text : c is InputField f ? f.text : null;
            // A legacy Text inside an InputField is skipped, because the field's own text is
            // listed instead.
            if (value != null && (!(c is Text) || c.GetComponentInParent<InputField>() == null))
            {
                text.Append('\n').Append(c.name).Append(": ").Append(value);
            }
        }
        return text.ToString();
    }

    public static string List(string name)
    {
        // List accepts hidden objects as well.
        GameObject target = Find(name, out string problem, false);
        if (target == null)
        {
            return problem;
        }
        StringBuilder text = new StringBuilder(name + ": " + target.transform.childCount + " children");
        foreach (Transform child in target.transform)
        {
            Vector3 p = child.position;
            text.Append('\n').Append(child.name).Append(child.gameObject.activeSelf ? " active " : " inactive ")
                .Append(string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y));
        }
        return text.ToString();
    }

    /// <summary>
    /// The scene's object of that name, preferring a shown one; prefabs are not part of the scene.
    /// </summary>
    public static GameObject Find(string name, out string problem, bool mustBeShown = true)
    {
        // FindObjectsOfTypeAll also returns inactive objects. Anything under PrefabRoot is
        // dropped.
        List<GameObject> found = Resources.FindObjectsOfTypeAll<GameObject>()
            .Where(g => g.name == name && !g.transform.IsChildOf(Engine.PrefabRoot.transform)).ToList();
        GameObject shown = found.FirstOrDefault(g => g.activeInHierarchy);
        // No match gives "no object named X". Only inactive matches when shown ones are required
        // give "X is hidden". Otherwise the first active match is returned, or else the first
        // match.
        problem = found.Count == 0 ? "no object named " + name : shown == null && mustBeShown ? name + " is hidden" : null;
        return problem == null ? shown ?? found[0] : null;
    }

    private static void Send<T>(GameObject target, Action<T> call) where T : class
    {
        // The handlers are copied into a list first, so a handler that adds or removes components
        // does not change which ones are called.
        foreach (T handler in target.GetComponents<Component>().OfType<T>().ToList())
        {
            call(handler);
        }
    }

    private static string Arg(string[] parts, int index)
    {
        // A missing argument becomes an empty string, so Find reports "no object named ".
        return index < parts.Length ? parts[index] : string.Empty;
    }

    private static float Number(string[] parts, int index)
    {
        // A missing or unreadable number leaves value at 0. Invariant culture reads "1.5" in any
        // locale.
        float.TryParse(Arg(parts, index), NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
        return value;
    }
}
