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

    public static T Get<T>(string name) => Engine.All.First(g => g.name == name).GetComponent<T>();

    public static ScrollText Box => GameObject.FindGameObjectWithTag("Dialog")?.GetComponent<ScrollText>();

    // Waits (at most 20 s) for the dialog box's text to be written out; returns it, or null where none came.
    public string Written()
    {
        for (int i = 0; i < 1200; i++)
        {
            ScrollText box = Box;
            if (box != null && !box.IsWriting && box.GetComponent<TextMeshProUGUI>().text != "") return box.GetComponent<TextMeshProUGUI>().text;
            Frames(1);
        }
        return null;
    }
}
