/*
 * Lets an item slot button be clicked only while its Image shows a sprite, which is checked every
 * frame. On hover, it passes that sprite's name as the item to the UIManager on the Pause-tagged
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetItemHover : MonoBehaviour
{
    public string item;

    private UIManager UIman;

    private Button button;
    private Image image;

    // Start is called before the first frame update
    void Start()
    {
        UIman = GameObject.FindGameObjectWithTag("Pause").GetComponent<UIManager>();

        button = GetComponent<Button>();
        image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if (image.sprite == null)
        {
            button.interactable = false;
        } else if (image.sprite != null)
        {
            button.interactable = true;
        }
    }

    public void Hover()
    {
        if (gameObject.GetComponent<Image>().sprite != null)
        {
            // The sprite's asset name serves as the item identifier.
            item = gameObject.GetComponent<Image>().sprite.name;
            UIman.item = item;
        }
    }
}
