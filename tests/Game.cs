using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

// A fresh engine with the play host's scenes, driven by the host's own commands.
public class Game
{
    readonly StringWriter output = new StringWriter();
    public readonly Host Host;

    public Game(int scene = 0, int seed = 1)
    {
        Engine.Reset();
        Random.InitState(seed);
        Host = new Host(output);
        Host.Start();
        if (scene != 0) Engine.LoadScene(scene);
        Frames(2);
    }

    // Runs commands, one a line; returns what they printed.
    public string Do(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string c in commands) Host.Run(c);
        return output.ToString();
    }

    public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(Host.Step); }

    // The component of the object of that name, an active one before one kept as a prefab.
    public static T Get<T>(string name) => Engine.All.Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).First().GetComponent<T>();

    // Puts copies of an item's prefab under its holder (the Player, or the Inventory), as the scene places the starting ones.
    public static void Give(string item, string holderTag, int copies)
    {
        GameObject prefab = Engine.All.First(g => g.name == item && !g.activeInHierarchy);
        for (int i = 0; i < copies; i++) Items.Placed(prefab, GameObject.FindGameObjectWithTag(holderTag));
    }

    // The newest dialog box's text.
    public static ScrollText Box => GameObject.FindGameObjectsWithTag("Dialog").LastOrDefault()?.GetComponent<ScrollText>();

    // Walks up to someone or something, presses space, reads what the box says, closes it and walks away.
    public string Talk(string who)
    {
        Do("enter " + who, "press space");
        string said = Written();
        Do("press space", "wait 1", "exit " + who, "wait 1.1");
        return said;
    }

    ScrollText read;

    // Waits (at most 20 s) for a dialog box not read before to be written out; returns its text, or null where none came.
    public string Written()
    {
        for (int i = 0; i < 1200; i++)
        {
            ScrollText box = Box;
            if (box != null && box != read && !box.IsWriting && box.GetComponent<TextMeshProUGUI>().text != "")
            {
                read = box;
                return box.GetComponent<TextMeshProUGUI>().text;
            }
            Frames(1);
        }
        return null;
    }
}

public static class EngineQueries
{
    public static bool Any(this System.Collections.Generic.IEnumerable<GameObject> all, string name, System.Func<GameObject, bool> test) => all.Any(g => g.name == name && test(g));
}
