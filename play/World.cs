using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static Scenes;

// Scene 2: the overworld.
public static class World
{
    public static void Build()
    {
        GameObject prefabs = Prefabs();
        GameObject canvas = Make("Canvas");

        GameObject pause = Make("UIManager", "Pause", canvas, typeof(UIManager));
        GameObject menu = Make("PauseMenu", null, canvas, typeof(Image));
        menu.SetActive(false);
        pause.Set<UIManager>(u => u.menu = menu);
        Frames(canvas);

        GameObject controller = Make("GameController", "GameController", null, typeof(GameManage), typeof(PartyManager), typeof(InventoryManager));
        controller.Set<GameManage>(g =>
        {
            g.UIman = pause.GetComponent<UIManager>();
            g.menu = menu;
        });
        controller.Set<InventoryManager>(i =>
        {
            i.weapons = new GameObject[0];
            i.armour = new GameObject[0];
            i.spells = new GameObject[0];
            i.items = new GameObject[0];
        });

        GameObject player = Make("Brendan", "Player", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CircleCollider2D),
            typeof(SpriteRenderer), typeof(Animator), typeof(MemberStats), typeof(Member), typeof(Movement));
        player.Set<SpriteRenderer>(s => s.sprite = Art("Brendan"));
        player.Set<Movement>(m => m.port = Art("Brendan"));
        player.Set<MemberStats>(s =>
        {
            s.healthBase = 60; s.manaBase = 20; s.atkBase = 14; s.defBase = 10; s.spdBase = 12;
            s.avoBase = 8; s.accBase = 10; s.dexBase = 6; s.magBase = 4; s.resBase = 6; s.mveBase = 2;
        });

        var volume = Make("MainCamera", "MainCamera", null, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
        volume.profile.AddSettings<DepthOfField>();
        volume.profile.AddSettings<ChromaticAberration>();
        volume.profile.AddSettings<Vignette>();
        volume.profile.AddSettings<Bloom>();
        Make("Blizzard", "Blizzard", null, typeof(ParticleSystem));
        Make("Inventory", "Inventory");
    }
}
