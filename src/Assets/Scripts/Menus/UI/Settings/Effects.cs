/*
 * Keeps a settings toggle in step with the Effects preference in PlayerPrefs, which defaults to on
 * (1) when nothing is stored. Start caches the scene's GameManage, if there is one, and then loads
 * the stored value. Save writes the toggle state back and mirrors it to GameManage, while DontSave
 * drops unsaved edits by reloading the stored value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effects : MonoBehaviour
{
    private GameManage gameMan;

    public bool effects;

    // Start is called before the first frame update
    void Start()
    {
        if (GameObject.FindGameObjectWithTag("GameController") != null)
        {
            gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
        }
        GetEffects();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GetEffects()
    {
        // A stored value other than 0 or 1 matches neither branch, so the toggle and the effects
        // field keep their current state.
        if (PlayerPrefs.GetInt("Effects", 1) == 1)
        {
            GetComponent<Toggle>().isOn = true;
            effects = true;
        }
        else if (PlayerPrefs.GetInt("Effects", 1) == 0)
        {
            GetComponent<Toggle>().isOn = false;
            effects = false;
        }
    }

    public void Save()
    {
        if (GetComponent<Toggle>().isOn)
        {
            PlayerPrefs.SetInt("Effects", 1);
            effects = true;
        }
        else if (!GetComponent<Toggle>().isOn)
        {
            PlayerPrefs.SetInt("Effects", 0);
            effects = false;
        }

        if (effects && gameMan != null)
        {
            gameMan.effects = true;
        }
        else if (!effects && gameMan != null)
        {
            gameMan.effects = false;
        }
    }

    public void DontSave()
    {
        GetEffects();
    }
}
