/*
 * Lets the player pick a UI colour from a dropdown, preview it, and keep or discard it. Start
 * finds the UIManager on the Menu or Pause object and loads the saved choice. OnValueChanged maps
 * the dropdown index to a colour and pushes it to that manager. Save writes the choice to
 * PlayerPrefs, and DontSave restores the saved colour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ColourChange : MonoBehaviour
{
    GameObject border;
    GameObject dialog;
    GameObject carat;
    GameObject UIcomp;

    Dropdown colourSelect;

    public Color colour;
    public int colourID;

    public UIManager UIman;

    // Start is called before the first frame update
    void Start()
    {
        if(GameObject.FindGameObjectWithTag("Menu") != null){
            UIman = GameObject.FindGameObjectWithTag("Menu").GetComponent<UIManager>();
        }
        else if(GameObject.FindGameObjectWithTag("Pause") != null)
        {
            UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();
        }
        GetColour();
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
    public void GetColour()
    {
        colourSelect = GetComponent<Dropdown>();
        // The colour is stored as hex with no leading '#', so one is added before parsing;
        // ColourID defaults to 0 when it was never saved.
        ColorUtility.TryParseHtmlString("#"+PlayerPrefs.GetString("Colour"), out colour);
        colourSelect.value = colourID = PlayerPrefs.GetInt("ColourID",0);
    }
    //detects changes in the colour dropdown
    public void OnValueChanged(Dropdown change)
    {
        // Reads the dropdown itself rather than the passed argument; index 0, or anything outside
        // 1 to 6, falls back to white with ID 0.
        switch (colourSelect.value)
        {
            default:
                colour = Color.white;
                colourID = 0;
                break;
            case 1:
                colour = Color.red;
                colourID = 1;
                break;
            case 2:
                colour = Color.blue;
                colourID = 2;
                break;
            case 3:
                colour = Color.green;
                colourID = 3;
                break;
            case 4:
                colour = Color.yellow;
                colourID = 4;
                break;
            case 5:
                colour = Color.magenta;
                colourID = 5;
                break;
            case 6:
                colour = Color.cyan;
                colourID = 6;
                break;
        }
        UIman.colour = colour;
        UIman.Colour();
    }
    // when the save button is clicked
    public void Save()
    {
        // ToHtmlStringRGB gives RRGGBB with no '#' and no alpha, so red becomes FF0000.
        PlayerPrefs.SetString("Colour", ColorUtility.ToHtmlStringRGB(colour));
        PlayerPrefs.SetInt("ColourID", colourID);
    }
    // when the back button is clicked
    public void DontSave()
    {
        // Only the manager's colour is reverted; the dropdown and colourID keep the unsaved pick.
        ColorUtility.TryParseHtmlString("#" + PlayerPrefs.GetString("Colour"), out colour);
        UIman.colour = colour;
        UIman.Colour();
    }
}
