/*
 * Runs a shared blizzard particle system while the player is inside this trigger area, if
 * GameManage.effects is true, and stops and clears it on exit. Start finds its references by tag,
 * so the tagged objects must exist then.
 */
using UnityEngine;

public class Snow : MonoBehaviour
{
    private GameManage gameMan;
    private GameObject blizzard;
    /// <summary>
    /// EmissionModule is a handle onto the live particle system, so setting its enabled flag below
    /// changes the system itself.
    /// </summary>
    private ParticleSystem.EmissionModule emission;

    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
        blizzard = GameObject.FindGameObjectWithTag("Blizzard");
        emission = blizzard.GetComponent<ParticleSystem>().emission;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (gameMan.effects == true)
            {
                emission.enabled = true;
                blizzard.GetComponent<ParticleSystem>().Play();
            }
            else if (gameMan.effects == false)
            {
                emission.enabled = false;
                blizzard.GetComponent<ParticleSystem>().Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            emission.enabled = false;
            blizzard.GetComponent<ParticleSystem>().Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }
}
