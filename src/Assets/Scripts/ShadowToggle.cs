/*
 * Keeps a UI Toggle in step with the stored "Shadows" preference and applies it to the Shadows
 * objects in the scene. GetShadows reads the preference into the toggle, Save writes the toggle
 * back and switches each cached Shadows renderer, and DontSave rereads the preference.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShadowToggle : MonoBehaviour
{
    public Shadows[] shadows;
    public bool shadow;

    private void Start()
    {
        GetShadows();
    }

    private void Update()
    {
        
    }

    public void GetShadows()
    {
        // Only active Shadows present when this runs are cached, and Save acts on this array
        // alone.
        shadows = FindObjectsOfType(typeof(Shadows)) as Shadows[];
        
        // A missing key defaults to 1, so shadows start on.
        if (PlayerPrefs.GetInt("Shadows", 1) == 1)
        {
            GetComponent<Toggle>().isOn = true;
            shadow = true;
        } else if (PlayerPrefs.GetInt("Shadows", 1) == 0)
        {
            GetComponent<Toggle>().isOn = false;
            shadow = false;
        }
    }

    public void Save()
    {
        if (GetComponent<Toggle>().isOn)
        {
            PlayerPrefs.SetInt("Shadows", 1);
            shadow = true;
        }
        else if (!GetComponent<Toggle>().isOn)
        {
            PlayerPrefs.SetInt("Shadows", 0);
            shadow = false;
        }
        if (shadow == true)
        {
            for (int i = 0; i < shadows.Length; i++)
            {
                shadows[i].ShadowsOn();
            }
        }
        else if (shadow == false)
        {
            for (int i = 0; i < shadows.Length; i++)
            {
                shadows[i].ShadowsOff();
            }
        }
    }

    public void DontSave()
    {
        // Reverts the toggle and flag to the saved value without touching any renderer.
        GetShadows();
    }
}
