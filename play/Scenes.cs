using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The scenes the scripts load, built in code: only the objects the scripts look up, with the values
// an inspector would give them. Sprites and clips are blank placeholders with names.
public static partial class Scenes
{
    // An object with a name, a tag, a parent and components.
    public static GameObject Make(string name, string tag = null, GameObject parent = null, params Type[] components)
    {
        var g = new GameObject(name, components);
        if (tag != null) g.tag = tag;
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g;
    }

    public static T Set<T>(this GameObject g, Action<T> set) where T : Component
    {
        T c = g.GetComponent<T>();
        set(c);
        return c;
    }

    // A button; where a target is given, its OnClick calls that method of it.
    public static GameObject Button(string name, GameObject parent, UnityEngine.Object target = null, string method = null, params object[] args)
    {
        GameObject b = Make(name, null, parent, typeof(Image), typeof(Button));
        if (target != null) b.GetComponent<Button>().onClick.AddPersistentListener(target, method, args);
        return b;
    }

    // A bar (Slider) with its background, its fill and its text as child 2.
    public static Text Bar(string name, GameObject parent, string textName)
    {
        GameObject bar = Make(name, null, parent, typeof(Slider));
        Make("Background", null, bar, typeof(Image));
        Make("Fill", null, bar, typeof(Image));
        return Make(textName, null, bar, typeof(Text)).GetComponent<Text>();
    }

    public static Sprite Art(string name) => new Sprite { name = name };
    public static AudioClip Clip(string name) => new AudioClip { name = name };

    // Prefabs are assets: kept under an inactive parent, never found, updated or awoken.
    public static GameObject Prefabs() => Make("Prefabs").Also(p => p.SetActive(false));
    public static T Also<T>(this T o, Action<T> act) { act(o); return o; }

    // The dialog box: root tagged Menu > Box > the text tagged Dialog (ScrollText) and its Carat.
    public static GameObject DialogBox(string name, GameObject parent, string text = "")
    {
        GameObject root = Make(name, "Menu", parent, typeof(RectTransform));
        GameObject box = Make("Box", null, root, typeof(Image));
        Make("DialogText", "Dialog", box, typeof(TextMeshProUGUI), typeof(AudioSource), typeof(ScrollText)).Set<TextMeshProUGUI>(t => t.text = text);
        box.transform.GetChild(0).GetComponent<AudioSource>().clip = Clip("Blip");
        Make("Carat", "Carat", box, typeof(Animator), typeof(AudioSource));
        return root;
    }

    // The speaker's frames that ScrollText finds: the border, the name plate and the portrait.
    public static void Frames(GameObject parent)
    {
        Make("Border", "Border", parent, typeof(Image), typeof(Animator));
        Make("NameText", "Name", Make("Name", "Border", parent, typeof(Image), typeof(Animator)), typeof(TextMeshProUGUI));
        Make("PortraitImage", "Portrait", Make("Portrait", "Border", parent, typeof(Image), typeof(Animator)), typeof(Image));
    }

    // Scene 0: the title's UIManager and its dialog box.
    public static void Title()
    {
        Make("UIManager", "Menu", null, typeof(UIManager)).Set<UIManager>(u => u.menuMain = true);
        DialogBox("TitleBox", null, "<size=200%>ElneDor</size><br><br>Press space to begin...").transform.GetChild(0).GetChild(0).gameObject.AddComponent<DialogText>();
    }

    // Scene 1: the intro's talk between Brendan, Angus and Chase.
    public static void Intro()
    {
        GameObject prefabs = Prefabs();
        GameObject controller = Make("GameController", "GameController", null, typeof(AudioSource), typeof(global::Intro));
        controller.GetComponent<AudioSource>().clip = Clip("Footsteps");
        controller.Set<global::Intro>(i =>
        {
            i.dialogBox = DialogBox("DialogBox", prefabs);
            i.port1 = Art("Brendan");
            i.port2 = Art("Angus");
            i.port3 = Art("Chase");
        });
        Make("BG", "BG", null, typeof(Animator), typeof(AudioSource)).Set<AudioSource>(a => a.clip = Clip("Town"));
        Make("UIManager", "Pause", null, typeof(UIManager));
        Frames(Make("Canvas"));
    }
}
