/*
 * Holds pause-menu state in public fields that its small setter methods change and other code
 * reads: the open screen, the chosen item, member and target, and equip flags. Awake reads the
 * frame colour from the saved "Colour" preference and takes the member from the object tagged
 * Player, and Colour() paints that colour onto borders. Item and target choices come from whatever
 * the EventSystem has selected when the method runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Keeps which pause screen is open and what the player has chosen in the menus, and colours the UI frames.
public class UIManager : MonoBehaviour
{
    // 0 closed, 1 pause menu, 2 party, 3 items, 8 a member's gear, 12 choosing whom to use an item on
    public int pauseScreen;
    public bool menuMain;
    public GameObject menu;
    public GameObject info;

    public string item;
    public string member;
    public string giveTo;
    public string useOn = "";

    public bool equip;
    public bool equipable;
    public bool equipCheck;
    public bool multiple;

    public Color colour;

    void Awake()
    {
        // The stored value lacks the hash, so one is prepended; anything that does not parse as an
        // HTML colour falls back to white.
        if (!ColorUtility.TryParseHtmlString("#" + PlayerPrefs.GetString("Colour"), out colour))
        {
            colour = Color.white;
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            member = player.name;
        }
    }

    public void Colour()
    {
        foreach (GameObject border in GameObject.FindGameObjectsWithTag("Border"))
        {
            if (border.GetComponent<Image>() != null)
            {
                border.GetComponent<Image>().color = colour;
            }
        }
    }

    public void Volume()
    {
        // Any open screen halves the global listener volume; Use and Party change pauseScreen
        // without calling this.
        AudioListener.volume = pauseScreen > 0 ? 0.5f : 1f;
    }

    public void CheckEquip()
    {
        equipCheck = true;
    }

    public void CheckedEquip()
    {
        equipCheck = false;
    }

    public void SetEquip()
    {
        if (equipable)
        {
            equip = true;
        }
    }

    public void SetItem()
    {
        GameObject slot = EventSystem.current.currentSelectedGameObject;
        if (slot != null && slot.GetComponent<Image>() != null && slot.GetComponent<Image>().sprite != null)
        {
            // The item is known by its slot's sprite name; a selection with no Image or sprite
            // keeps the previous item.
            item = slot.GetComponent<Image>().sprite.name;
        }
    }

    public void Use()
    {
        pauseScreen = 12;
    }

    public void SetUse()
    {
        useOn = "";
    }

    public void SetUseOn()
    {
        GameObject chosen = EventSystem.current.currentSelectedGameObject;
        if (chosen != null)
        {
            useOn = chosen.name;
        }
    }

    public void ClearUse()
    {
        useOn = "";
    }

    public void Party()
    {
        pauseScreen = 2;
    }

    public void Info()
    {
        info.SetActive(true);
    }
}
