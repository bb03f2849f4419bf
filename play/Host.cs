/*
 * Drives the game in place of the engine's own loop. Start registers the three scene builders and
 * loads scene 0. Run turns each typed line into input, a simulated touch or pointer event, or a
 * report, most often followed by one frame of Step seconds. After every frame, AnimationEvents
 * stands in for the animation clips' events by counting frames per animator in the playing
 * dictionary. Show and Look print what is on screen and an object's component state, with Fields
 * and Value formatting script fields.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Does the engine's part: registers the scenes the scripts load, runs frames, plays typed commands
// and prints the screen as text.
public class Host
{
    /// <summary>
    /// One frame at 60 frames a second. Wait divides by this, so "wait 0.5" runs 30 frames.
    /// </summary>
    public const float Step = 1f / 60f;
    readonly TextWriter output;

    public Host(TextWriter output)
    {
        this.output = output;
    }

    public void Start()
    {
        Engine.RegisterScene(0, Scenes.Title);
        Engine.RegisterScene(1, Scenes.Intro);
        Engine.RegisterScene(2, World.Build);
        // The hook is set before scene 0 loads, so the check follows every frame from the first.
        Engine.FrameEnded += AnimationEvents;
        Engine.LoadScene(0);
    }

    // Animation events, played where the animation would reach them: GameOver.Load one second into
    // the retry animation, Terrian.Splash one second into his fall.
    readonly System.Collections.Generic.Dictionary<Animator, int> playing = new System.Collections.Generic.Dictionary<Animator, int>();

    void AnimationEvents()
    {
        foreach (GameOver over in UnityEngine.Object.FindObjectsOfType(typeof(GameOver))) AnimationEvent(over, "retry", "Load");
        foreach (Terrian terrian in UnityEngine.Object.FindObjectsOfType(typeof(Terrian))) AnimationEvent(terrian, "fall", "Splash");
    }

    // Calls the event's method one second (60 frames) after the animator's flag starts its animation.
    void AnimationEvent(MonoBehaviour script, string flag, string method)
    {
        Animator anim = script.GetComponent<Animator>();
        if (!anim.GetBool(flag)) return;
        // The start frame is recorded the first frame the flag is seen true and is never cleared.
        // The method is called on the frame exactly 60 later, one second at Step.
        if (!playing.ContainsKey(anim)) playing[anim] = Engine.frameCount;
        else if (Engine.frameCount - playing[anim] == 60) Engine.Call(script, method);
    }

    // Plays one command; false once the game is to end.
    public bool Run(string line)
    {
        // Splits the line into at most two words, the command and the rest. For example, "click
        // Move Chase" gives command "click" and argument "Move Chase". Empty lines and lines
        // starting with # do nothing.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "quit": return false;
            case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
            // press runs one frame so the press is seen; hold and release change input without
            // running a frame.
            case "press": Input.Press(arg); Engine.Frame(Step); break;
            case "hold": Input.Hold(arg); break;
            case "release": Input.Release(arg); break;
            case "enter": Touch(arg, true, true); break;
            case "exit": Touch(arg, true, false); break;
            case "bump": Touch(arg, false, true); break;
            case "hover": Pointer(arg, false); break;
            case "click": Pointer(arg, true); break;
            case "toggle": Act(arg, g => g.GetComponent<Toggle>().isOn = !g.GetComponent<Toggle>().isOn); break;
            case "choose":
                string[] parts = arg.Split(' ');
                // The last word is the dropdown value and the rest is the object name, so "choose
                // Colour 2" sets Colour's value to 2.
                Act(string.Join(" ", parts.Take(parts.Length - 1)), g => g.GetComponent<Dropdown>().value = int.Parse(parts.Last()));
                break;
            case "show": Show(); break;
            case "look": Look(arg); break;
            default: output.WriteLine("unknown command: " + words[0]); break;
        }
        // Also returns false when the game quit during the command.
        return !Engine.quit;
    }

    public void Wait(float seconds)
    {
        // Stops early if the game quits partway through the wait.
        for (int i = 0, n = (int)Math.Round(seconds / Step); i < n && !Engine.quit; i++) Engine.Frame(Step);
    }

    /// <summary>
    /// Names can repeat. Active objects sort first, and among ties the earliest in Engine.All wins,
    /// since OrderBy keeps their order.
    /// </summary>
    static GameObject Find(string name) => Engine.All.Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();

    void Act(string name, Action<GameObject> act) => Act(Find(name), act, name);

    void Act(GameObject target, Action<GameObject> act, string name = null)
    {
        // An inactive target is refused the same way as a missing one. A successful action is
        // followed by one frame.
        if (target == null || !target.activeInHierarchy) { output.WriteLine("no " + (name ?? target?.name) + " here"); return; }
        act(target);
        Engine.Frame(Step);
    }

    // The player walks into or out of a trigger, or into a solid collider.
    void Touch(string name, bool trigger, bool enter)
    {
        Act(name, target =>
        {
            // If all the target's colliders are disabled, nothing is sent, but the frame still
            // runs.
            if (!target.GetComponents<Collider2D>().Any(c => c.enabled)) return;
            Collider2D player = GameObject.FindGameObjectWithTag("Player").GetComponent<Collider2D>();
            if (trigger) Engine.Trigger(target, player, enter);
            else Engine.Send(target, "OnCollisionEnter2D", new Collision2D(player));
        });
    }

    // The pointer finds the UI element of that name before a world object of the same name.
    void Pointer(string name, bool click)
    {
        // Prefers the last active object of that name with a Selectable, and falls back to Find
        // otherwise.
        GameObject ui = Engine.All.LastOrDefault(g => g.name == name && g.activeInHierarchy && g.GetComponent<Selectable>() != null);
        Act(ui != null ? ui : Find(name), target =>
        {
            Engine.Send(target, "OnMouseEnter");
            target.GetComponent<EventTrigger>()?.onPointerEnter.Invoke();
            if (!click) return;
            // The target is selected before the click, so handlers see it as the current
            // selection.
            EventSystem.current.SetSelectedGameObject(target);
            Button button = target.GetComponent<Button>();
            // A Button with interactable off swallows the click; objects without a Button get
            // OnMouseDown instead.
            if (button != null) { if (button.interactable) button.onClick.Invoke(); }
            else Engine.Send(target, "OnMouseDown");
        }, name);
    }

    // Every active text on screen, one a line, by object name.
    public void Show()
    {
        foreach (GameObject g in Engine.All.Where(g => g.activeInHierarchy))
        {
            Text text = g.GetComponent<Text>();
            if (text != null && text.enabled && text.text != "") output.WriteLine(g.name + ": " + text.text);
            TextMeshProUGUI tmp = g.GetComponent<TextMeshProUGUI>();
            // TMP text is printed only when it has characters and at least one is visible, through
            // Visible().
            if (tmp != null && tmp.enabled && tmp.textInfo.characterCount > 0 && tmp.maxVisibleCharacters > 0) output.WriteLine(g.name + ": " + tmp.Visible());
        }
    }

    public void Look(string name)
    {
        GameObject g = Find(name);
        if (g == null) { output.WriteLine("no " + name); return; }
        output.WriteLine($"{g.name} [{g.tag}] {(g.activeInHierarchy ? "active" : "inactive")} position {g.transform.position}");
        // Skip(1) drops the first component, the Transform, whose position is already printed.
        foreach (Component c in g.GetComponents<Component>().Skip(1))
        {
            // Scripts list their fields, while other components use Describe.
            string state = c is MonoBehaviour m ? Fields(m) : c.Describe();
            output.WriteLine($"  {c.GetType().Name}: {state}");
        }
    }

    // A script's public fields of plain values, as an inspector shows them.
    static string Fields(MonoBehaviour m)
    {
        var parts = m.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => f.FieldType.IsPrimitive || f.FieldType == typeof(string) || f.FieldType.IsEnum || f.FieldType == typeof(Vector3) || f.GetValue(m) is IDictionary)
            .Select(f => f.Name + "=" + Value(f.GetValue(m)));
        return string.Join(" ", parts);
    }

    /// <summary>
    /// Dictionaries print as {key:value, ...}, strings in quotes, and null as "null".
    /// </summary>
    static string Value(object v) => v is IDictionary d ? "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ":" + d[k])) + "}" : v is string s ? "\"" + s + "\"" : v?.ToString() ?? "null";
}
