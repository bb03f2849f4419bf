using UnityEngine;

public class AudioLevel : MonoBehaviour
{
    GameManage gameMan;
    AudioSource audioSource;
    float vol;

    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
        audioSource = GetComponent<AudioSource>();
        // The starting volume is kept as a baseline so that halving is not repeated every frame.
        vol = audioSource.volume;
    }

    // Update is called once per frame
    void Update()
    {
        if (gameMan.mute)
        {
            // Mute halves the volume instead of silencing it.
            audioSource.volume = vol / 2;
            return;
        }
        if (!gameMan.mute)
        {
            audioSource.volume = vol;
        }
    }
}
