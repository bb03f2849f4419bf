using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOver : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }
    void Update()
    {
        
    }
    public void Retry()
    {
        GetComponent<Animator>().SetBool("retry",true);
    }
    //load the given scene
    public void Load()
    {
        // Loads build index 2, so the build order must keep that scene at index 2.
        SceneManager.LoadScene(2);
    }
    //tells game to close
    public void Quit()
    {
        Application.Quit();
    }
}
