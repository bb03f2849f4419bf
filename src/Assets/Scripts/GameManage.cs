/*
 * Runs the per-frame game state for the scene. It freezes or resumes time from the dialog and
 * pause flags, reapplies post-processing and blizzard settings for the current area string, rolls
 * random encounters while the player moves, and toggles the pause menu on Escape. Other scripts
 * drive it through public fields such as NPC, area, chance and the cutscene flags. Encounters pass
 * through BattleChance, Battle and EndBattle, while preventBattle and the PreventBattle coroutine
 * give a five-second grace period after a battle or after closing the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class GameManage : MonoBehaviour
{
    public UIManager UIman;
    public GameObject menu;
    public GameObject player;
    public GameObject[] diag;
    public GameObject battleWindow;
    public GameObject wind;
    public GameObject Cutscene4;

    public int gold;

    public bool mute;
    public bool dialog;
    public bool pause;
    public string NPC;
    public string area;

    /// <summary>
    /// chance is the encounter threshold, compared against a roll in [0.1, 7.5); a value of 0 turns
    /// encounters off. random holds the last roll and is 0 while no roll is pending.
    /// </summary>
    public float chance;
    public float random;
    
    public bool cutscene1;
    public bool cutscene2;
    public bool cutscene3;
    public bool cutscene4;
    public bool cutscene5;
    public bool bossDown;

    public bool popup;

    public GameObject blizzard;
    private ParticleSystem.MainModule main;
    private ParticleSystem.EmissionModule emission;

    public PostProcessVolume postProcess;
    public DepthOfField depthOf;
    public ChromaticAberration aberration;
    public Vignette vignette;
    public Bloom bloom;

    public bool effects;
    public bool battle;
    public bool preventBattle;

    // Start is called before the first frame update
    void Start()
    {
        // Encounters start disabled (chance 0, preventBattle true) until chance is raised and
        // PreventBattle, started by Menu or EndBattle, clears the block.
        area = "Kraxus Hollow";
        chance = 0.0f;
        dialog = false;
        pause = false;
        preventBattle = true;
        player = GameObject.FindGameObjectWithTag("Player");
        diag = GameObject.FindGameObjectsWithTag("Dialog");
        blizzard = GameObject.FindGameObjectWithTag("Blizzard");

        // Particle system modules are handles onto the system, so changes made through main and
        // emission in Update apply to the blizzard directly.
        main = blizzard.GetComponent<ParticleSystem>().main;
        emission = blizzard.GetComponent<ParticleSystem>().emission;

        postProcess = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PostProcessVolume>();
        // The camera profile must contain all four effects. A missing one leaves its field null,
        // and Update would then throw when it sets that effect.
        postProcess.profile.TryGetSettings(out depthOf);
        postProcess.profile.TryGetSettings(out aberration);
        postProcess.profile.TryGetSettings(out vignette);
        postProcess.profile.TryGetSettings(out bloom);

        // Defaults to 1, so effects are on when no preference has been saved. Any stored value
        // other than 0 or 1 leaves effects at false.
        if (PlayerPrefs.GetInt("Effects", 1) == 1)
        {
            effects = true;
        }
        else if (PlayerPrefs.GetInt("Effects", 1) == 0)
        {
            effects = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // diag is filled only in Start. This destroys every Dialog-tagged object found then except
        // the last in the array, and repeats on the same array each frame.
        if (diag.Length > 1)
        {
            for (int i = 0; i < diag.Length - 1; i++)
            {
                Destroy(diag[i]);
            }
        }

        // Escape is ignored during dialog or a battle, or when pauseScreen is 2 or more.
        if (Input.GetKeyDown(KeyCode.Escape) && !dialog && !battle && UIman.pauseScreen < 2)
        {
            Menu();
        }

        // Cutscene and Boundary dialogs leave time running. While dialog is true for them, neither
        // branch here changes timeScale.
        if (dialog && NPC != "Cutscene" && NPC != "Boundary")
        {
            Time.timeScale = 0.0f;
        }
        if (!dialog && !pause)
        {
            Time.timeScale = 1.0f;
        }

        // Each area block reapplies its full settings every frame, and only while effects is on.
        // An area with no block keeps whatever settings were last applied.
        if (area == "Kraxus Hollow" && effects)
        {
            blizzard.GetComponent<ParticleSystem>().Stop();
            emission.enabled = false;
            depthOf.enabled.value = true;
            aberration.enabled.value = true;
            vignette.enabled.value = false;
            bloom.enabled.value = true;
            aberration.intensity.value = 0.125f;
            bloom.intensity.value = 15.0f;
            bloom.threshold.value = 1.05f;
        }

        if (area == "Plains of Rhinoxis" && effects)
        {
            blizzard.GetComponent<ParticleSystem>().Stop();
            emission.enabled = false;
            depthOf.enabled.value = false;
            aberration.enabled.value = false;
            vignette.enabled.value = false;
            bloom.enabled.value = true;
            bloom.intensity.value = 10.0f;
            bloom.threshold.value = 1.1f;
        }

        if (area == "Frostlass" && effects)
        {
            blizzard.GetComponent<ParticleSystem>().Play();
            emission.enabled = true;
            main.startSize = new ParticleSystem.MinMaxCurve(50f, 80f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(50f, 80f);

            // Steps the snow by real elapsed time each frame, so it keeps moving even when
            // timeScale is 0 during dialog or pause.
            if (Time.timeScale <= 1.0f)
            {
                blizzard.GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
            }

            depthOf.enabled.value = true;
            aberration.enabled.value = false;
            vignette.enabled.value = true;
            bloom.enabled.value = true;
            vignette.intensity.value = 0.3f;
            bloom.intensity.value = 10.0f;
            bloom.threshold.value = 1.1f;
        }

        if (area == "Tundras" && effects)
        {
            blizzard.GetComponent<ParticleSystem>().Play();
            emission.enabled = true;
            main.startSize = new ParticleSystem.MinMaxCurve(250f, 500f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(250f, 500f);

            if (Time.timeScale <= 1.0f)
            {
                blizzard.GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
            }

            depthOf.enabled.value = true;
            aberration.enabled.value = false;
            vignette.enabled.value = true;
            bloom.enabled.value = true;
            vignette.intensity.value = 0.35f;
            bloom.intensity.value = 10.0f;
            bloom.threshold.value = 1.1f;
        }

        if (area == "Icemira" && effects)
        {
            // Setting preventBattle here every frame undoes PreventBattle's reset, so no
            // encounters start in this area while effects is on. The same holds for Tundras Tower
            // and House.
            preventBattle = true;
            blizzard.GetComponent<ParticleSystem>().Play();
            emission.enabled = true;
            main.startSize = new ParticleSystem.MinMaxCurve(50f, 80f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(50f, 80f);

            if (Time.timeScale <= 1.0f)
            {
                blizzard.GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
            }

            depthOf.enabled.value = true;
            aberration.enabled.value = true;
            vignette.enabled.value = false;
            bloom.enabled.value = true;
            aberration.intensity.value = 0.125f;
            bloom.intensity.value = 5.0f;
            bloom.threshold.value = 1.2f;
        }

        if (area == "Tundras Tower" && effects)
        {
            preventBattle = true;
            blizzard.GetComponent<ParticleSystem>().Play();
            emission.enabled = true;
            main.startSize = new ParticleSystem.MinMaxCurve(500f, 800f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(500f, 800f);

            if (Time.timeScale <= 1.0f)
            {
                blizzard.GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
            }

            depthOf.enabled.value = true;
            aberration.enabled.value = true;
            vignette.enabled.value = true;
            bloom.enabled.value = true;
            aberration.intensity.value = 0.25f;
            vignette.intensity.value = 0.3f;
            bloom.intensity.value = 10.0f;
            bloom.threshold.value = 1.15f;
        }

        if (area == "House" && effects)
        {
            preventBattle = true;
            blizzard.GetComponent<ParticleSystem>().Stop();
            emission.enabled = false;
            // Deactivates the whole blizzard object, not just its emission.
            blizzard.SetActive(false);
            depthOf.enabled.value = true;
            aberration.enabled.value = true;
            vignette.enabled.value = false;
            bloom.enabled.value = true;
            aberration.intensity.value = 0.125f;
            bloom.intensity.value = 5.0f;
            bloom.threshold.value = 1.2f;
        }

        // With effects off, only the four post-processing effects are switched off; the blizzard
        // is left as it was.
        if (!effects)
        {
            depthOf.enabled.value = false;
            aberration.enabled.value = false;
            vignette.enabled.value = false;
            bloom.enabled.value = false;
        }


        // random == 0 means no roll is pending. A roll therefore starts only while the player
        // moves, nothing is paused, open or blocked, and no earlier roll is still cooling down.
        if (chance > 0.0f && !dialog && !pause && player.GetComponent<Movement>().movement && 
            player.GetComponent<Movement>().body.velocity != Vector2.zero && random == 0.0f 
            && !battle && !preventBattle)
        {
            StartCoroutine(BattleChance());
        }
        // Clears any roll value so that rolling can resume as soon as encounters are enabled
        // again.
        if (preventBattle || chance == 0)
        {
            random = 0f;
        }
    }

    /// <summary>
    /// Makes one encounter roll, then holds random nonzero for five seconds as a cooldown.
    /// </summary>
    public IEnumerator BattleChance()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        // If the player stopped during the short wait (once cutscene1 is set), no roll is made and
        // random stays 0, so Update can try again.
        if (player.GetComponent<Movement>().body.velocity == Vector2.zero && cutscene1)
        {
            yield break;
        }

        // With chance 1.5, for example, a battle starts when the roll is below 1.5, which is about
        // (1.5 − 0.1) / 7.4 ≈ 19% of rolls. A chance at or above 7.5 always triggers, and one at
        // or below 0.1 never does.
        random = Random.Range(0.1f, 7.5f);

        // A non-null wind means a battle window is already open. Without cutscene1, a roll only
        // starts the cooldown.
        if (random < chance && wind == null && cutscene1)
        {
            Battle();
            StopCoroutine(BattleChance());
        }
        
        // The roll is at least 0.1, so this cooldown always runs after a roll.
        if (random > 0.0f)
        {
            yield return new WaitForSecondsRealtime(5.0f);
            if (wind == null)
            {
                // battle is cleared only if no battle window exists.
                battle = false;
            }
            random = 0.0f;
        }
    }

    /// <summary>
    /// BattleChance checks wind, so a second window is not opened while this one exists.
    /// </summary>
    public void Battle()
    {
        wind = Instantiate(battleWindow);
        battle = true;
        mute = true;
    }

    public IEnumerator EndBattle()
    {
        // Encounters are blocked first so that no roll starts during the 0.5 s closing animation;
        // PreventBattle lifts the block five seconds later.
        preventBattle = true;
        wind.GetComponent<Animator>().SetBool("End", true);
        yield return new WaitForSecondsRealtime(0.5f);
        mute = false;
        StartCoroutine(PreventBattle());
        battle = false;
        Destroy(wind);

        if (bossDown && !battle)
        {
            // After a battle with bossDown set, the Cutscene4 prefab is spawned as a child of this
            // object.
            GameObject cutscene = Instantiate(Cutscene4);
            cutscene.transform.SetParent(gameObject.transform);
        }
        StopCoroutine(EndBattle());
    }

    public IEnumerator PreventBattle()
    {
        yield return new WaitForSecondsRealtime(5.0f);
        preventBattle = false;
        StopCoroutine(PreventBattle());
    }

    public void Menu()
    {
        // Does nothing while UIman.menuMain is set. Otherwise it closes an open menu, resuming
        // time and giving five seconds without encounters, or opens it if UIman's own menu is not
        // showing. In either case it then calls UIman's Volume and Colour.
        if (!UIman.menuMain)
        {
            if (menu.activeSelf)
            {              
                pause = false;
                UIman.pauseScreen = 0;
                menu.SetActive(false);
                Time.timeScale = 1f;
                preventBattle = true;
                StartCoroutine(PreventBattle());
            }
            else if (!UIman.menu.activeSelf)
            {                
                pause = true;
                UIman.pauseScreen = 1;
                menu.SetActive(true);
                Time.timeScale = 0f;
            }
            UIman.Volume();
            UIman.Colour();
        }
    }
}
