/*
 * Turns one text command into calls on the scene and returns the text to print, or an empty
 * string. Execute splits the line on spaces and picks a verb by its first word and the word count.
 * The verbs work as follows: wait advances time, call finds an object with Find and invokes a
 * method on it by reflection through Call, touch and part report the start or end of a contact,
 * move sets the two joystick axes, show lists visible UI state and prefs lists the stored
 * preferences. Lookup errors and bad numbers come back as their message instead of escaping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The command interpreter of the example: what Unity's clicks, contacts, animation events and
/// joystick would deliver, one command a line.
/// </summary>
public static class Host
{
    /// <summary>
    /// Returned for any non-blank line whose verb is unknown or whose word count does not fit the
    /// verb.
    /// </summary>
    public const string Usage = "usage: wait S | call OBJECT[#K] METHOD [ARG] | touch A B | part A B | move X Z | show | prefs";

    public static string Execute(string line)
    {
        // Runs of spaces count as one separator, so "call  Menu  Foo" still gives three words, and
        // a blank line gives zero words and an empty reply.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (w.Length == 2 && w[0] == "wait")
            {
                Time.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                return "";
            }
            if (w.Length >= 3 && w[0] == "call")
            {
                // Words after the method are joined back with single spaces into one argument, so
                // "call X SetText a b" passes "a b"; with no fourth word the argument is null and
                // a parameterless method is sought.
                return Call(Find(w[1]), w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
            }
            if (w.Length == 3 && (w[0] == "touch" || w[0] == "part"))
            {
                // Both objects are found before the call, and the verb itself selects whether a
                // contact starts (touch) or ends (part).
                Physics.Touch(Find(w[1]), Find(w[2]), w[0] == "touch");
                return "";
            }
            if (w.Length == 3 && w[0] == "move")
            {
                Input.SetAxis("Horizontal", float.Parse(w[1], CultureInfo.InvariantCulture));
                Input.SetAxis("Vertical", float.Parse(w[2], CultureInfo.InvariantCulture));
                return "";
            }
            if (w.Length == 1 && w[0] == "show")
            {
                return Show();
            }
            if (w.Length == 1 && w[0] == "prefs")
            {
                return string.Join("\n", PlayerPrefs.Entries.OrderBy(e => e.Key, StringComparer.Ordinal).Select(e => e.Key + "=" + e.Value));
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
        {
            // Find, Call and the number parsers report problems with these exception types, so
            // their message becomes the reply, for example "no object Hand#3".
            return e.Message;
        }
        return w.Length == 0 ? "" : Usage;
    }

    /// <summary>
    /// NAME#K is the K-th active object of that name in hierarchy order. With no active one, an
    /// inactive one is taken, so that `call ShopScreen SetActive true` can open a screen.
    /// </summary>
    public static GameObject Find(string name)
    {
        // k stays 1 unless a suffix follows the last '#'; a '#' at index 0 is not split off, so
        // "#1" is looked up as a whole name. "Hand#2" gives name Hand and k 2.
        int k = 1;
        int hash = name.LastIndexOf('#');
        if (hash > 0)
        {
            // A suffix that is not a number throws FormatException, which Execute returns as its
            // message.
            k = int.Parse(name.Substring(hash + 1));
            name = name.Substring(0, hash);
        }
        // Matches come in hierarchy order from All, so the K-th one is stable while the scene does
        // not change.
        var all = All().Where(go => go.name == name).ToList();
        var found = all.Where(go => go.activeInHierarchy).ToList();
        if (found.Count == 0)
        {
            // Inactive matches count only when no match is active, and then K counts among all of
            // them.
            found = all;
        }
        // The message shows "#K" only for K above 1, so a plain name that matches nothing reads
        // "no object NAME".
        if (k < 1 || k > found.Count)
        {
            throw new ArgumentException("no object " + name + (k > 1 ? "#" + k : ""));
        }
        return found[k - 1];
    }

    static IEnumerable<GameObject> All()
    {
        // Each root is kept once, because Distinct drops the repeats from transforms that share a
        // root.
        var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct().ToList();
        return roots.SelectMany(Tree);
    }

    static IEnumerable<GameObject> Tree(Transform t)
    {
        // A node is yielded before its children, and children in index order, so the walk is
        // depth-first hierarchy order and also reaches inactive children.
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
        {
            foreach (var go in Tree(t.GetChild(i)))
            {
                yield return go;
            }
        }
    }

    static string Call(GameObject go, string method, string arg)
    {
        // Only methods with exactly zero parameters (no argument) or exactly one (argument given)
        // are considered.
        int n = arg == null ? 0 : 1;
        // Components are searched in GetComponents order and the GameObject last, so a component
        // method hides a GameObject method of the same name and arity.
        var targets = go.GetComponents<Component>().Cast<object>().Append(go);
        foreach (var target in targets)
        {
            // The first method with a matching name and parameter count is used; other overloads
            // of the same arity are not tried.
            var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == n);
            if (m == null)
            {
                continue;
            }
            // The text is converted to the parameter's type with invariant culture, for example
            // "true" to a bool for SetActive or "2.5" to a float.
            object[] args = n == 0 ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            try
            {
                var result = m.Invoke(m.IsStatic ? null : target, args);
                // Void methods and null results print nothing.
                return result == null ? "" : result.ToString();
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside the invoked method is reported as its type name and
                // message instead of being rethrown.
                return e.InnerException.GetType().Name + ": " + e.InnerException.Message;
            }
        }
        // Reached only when no target has a match; Execute turns this ArgumentException into the
        // reply.
        throw new ArgumentException("no method " + method + (n == 1 ? "(ARG)" : "()") + " on " + go.name);
    }

    static string Show()
    {
        var lines = new List<string>();
        foreach (var go in All().Where(g => g.activeInHierarchy))
        {
            foreach (var text in go.GetComponents<Text>())
            {
                lines.Add("Text " + go.name + ": " + text.text);
            }
            foreach (var button in go.GetComponents<Button>())
            {
                lines.Add("Button " + go.name + ": " + (button.interactable ? "on" : "off"));
            }
            foreach (var slider in go.GetComponents<Slider>())
            {
                // The "0.##" format drops trailing zeros, so 1 prints "1", 0.5 prints "0.5" and
                // 0.333 prints "0.33".
                lines.Add("Slider " + go.name + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            }
        }
        return string.Join("\n", lines);
    }
}
