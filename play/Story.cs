/*
 * Adds the late story to the overworld. Matilda is a talker who starts Cutscene2. Terrian waits at
 * the tower, whose door runs Cutscene3. The bloody leaves give a hint, and the cliff runs
 * Cutscene5. Cutscene4, the fade and the GameClear screen sit under prefabs. Build looks up Chase
 * and Courtney by name, so World.People must run first. Terrian and Matilda are then handed to the
 * later cutscenes as characters.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using static Scenes;

// The rest of the story: Matilda by the temple, Terrian at the tower, the tower's and the cliff's
// cutscenes, the hint, the cutscene after the boss and the GameClear screen.
public static class Story
{
    public static void Build(GameObject prefabs, GameObject controller, GameObject player, GameObject dialog, GameObject none)
    {
        // First throws if no object is named Chase, so this depends on World.People having made
        // him.
        GameObject chase = Engine.All.First(g => g.name == "Chase");
        GameObject courtney = Engine.All.First(g => g.name == "Courtney");
        // The join popup gets its own AudioSource and an AudioPause with the party and item
        // jingles.
        GameObject popup = DialogBox("JoinPopup", prefabs);
        popup.AddComponent<AudioSource>();
        popup.AddComponent<AudioPause>().Also(a => { a.party = Clip("Party Jingle"); a.item = Clip("Item Jingle"); });

        // Matilda lies hurt near the temple; talking to her starts Cutscene2.
        GameObject matilda = World.Talker("Matilda", "Party", 4000f, 300f, dialog, none, typeof(Matilda), typeof(MemberStats), typeof(Cutscene2));
        // Rotated 90 degrees about z, so she lies on her side.
        matilda.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        // The blood sprite becomes her first child, ahead of the bubble that Talker made.
        Scenes.Make("Matilda Hurt", null, matilda, typeof(SpriteRenderer)).Set<SpriteRenderer>(r => r.sprite = Art("Blood")).transform.SetAsFirstSibling();
        matilda.Set<Matilda>(m => m.port = Art("Matilda"));
        // Stats in order: health 38, mana 50, atk 8, def 6, spd 11, avo 10, acc 12, dex 9, mag 18,
        // res 14.
        matilda.Set<MemberStats>(s => World.Stats(s, 38, 50, 8, 6, 11, 10, 12, 9, 18, 14));
        matilda.Set<Cutscene2>(c => (c.chars, c.dialog, c.popup, c.audioClip) = (new[] { chase, courtney }, dialog, popup, Clip("Party Jingle")));

        GameObject terrian = Scenes.Make("Terrian", "Terrian", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer),
            typeof(Animator), typeof(AudioSource), typeof(Terrian));
        // At x 5000, the same x as the Tundras Tower area in World.Areas; the tower door stands
        // below him at y 200.
        terrian.transform.position = new Vector3(5000f, 400f, 0f);
        // Frozen in place, with a trigger collider, so walking into him touches rather than
        // pushes.
        terrian.Set<Rigidbody2D>(r => r.constraints = RigidbodyConstraints2D.FreezeAll);
        terrian.Set<CircleCollider2D>(c => c.isTrigger = true);
        terrian.Set<SpriteRenderer>(r => r.sprite = Art("Terrian"));
        terrian.Set<AudioSource>(a => a.clip = Clip("Splash"));
        terrian.Set<Terrian>(t => t.port = Art("Terrian"));

        GameObject tower = Scenes.Make("Tower Door", null, null, typeof(BoxCollider2D), typeof(AudioSource), typeof(Cutscene3));
        tower.transform.position = new Vector3(5000f, 200f, 0f);
        tower.Set<BoxCollider2D>(b => b.isTrigger = true);
        tower.Set<AudioSource>(a => a.clip = Clip("Tower Theme"));
        tower.Set<Cutscene3>(c => (c.chars, c.dialog, c.popup) = (new[] { chase, courtney, matilda, terrian }, dialog, popup));

        GameObject after = Scenes.Make("Cutscene4", null, prefabs, typeof(Cutscene4));
        // Cutscene4 starts with three empty character slots and is stored on GameManage.
        after.Set<Cutscene4>(c => (c.chars, c.dialog) = (new GameObject[3], dialog));
        controller.Set<GameManage>(g => g.Cutscene4 = after);

        GameObject hint = Scenes.Make("Bloody Leaves", null, null, typeof(BoxCollider2D), typeof(Hint));
        hint.transform.position = new Vector3(5200f, 0f, 0f);
        hint.Set<BoxCollider2D>(b => b.isTrigger = true);
        // The hint, at x 5200, speaks as Matilda through the shared dialog box.
        hint.Set<Hint>(h => (h.dialog, h.speaker) = (dialog, matilda));

        GameObject fade = Scenes.Make("FadeToBlack", null, prefabs, typeof(RectTransform));
        Scenes.Make("Fade", null, fade, typeof(UnityEngine.UI.Image), typeof(Animator));
        GameObject clear = Scenes.Make("GameClear", null, prefabs, typeof(RectTransform), typeof(AudioSource), typeof(Complete));
        Scenes.Make("Game Clear Text", null, clear, typeof(TextMeshProUGUI)).Set<TextMeshProUGUI>(t => t.text = "<size=200%>Game Clear!<br><size=100%>Press space");
        clear.Set<AudioSource>(a => { a.clip = Clip("Ending Theme"); a.Play(); });
        clear.Set<Complete>(c => c.dialog = dialog);
        // The cliff trigger lies further east at x 5400, and the house it uses is far off at
        // (7450, 490).
        GameObject cliff = Scenes.Make("Cliff", null, null, typeof(BoxCollider2D), typeof(AudioSource), typeof(Cutscene5));
        cliff.transform.position = new Vector3(5400f, 0f, 0f);
        cliff.Set<BoxCollider2D>(b => b.isTrigger = true);
        cliff.Set<AudioSource>(a => a.clip = Clip("Cliff Theme"));
        GameObject house = Scenes.Make("House", null, null, typeof(SpriteRenderer));
        house.transform.position = new Vector3(7450f, 490f, 0f);
        cliff.Set<Cutscene5>(c =>
        {
            (c.chars, c.dialog, c.FadeToBlack, c.house, c.GameClear) = (new[] { chase, courtney, matilda, terrian }, dialog, fade, house, clear);
            (c.audioClip1, c.audioClip2) = (Clip("Fall"), Clip("House Theme"));
        });
    }
}
