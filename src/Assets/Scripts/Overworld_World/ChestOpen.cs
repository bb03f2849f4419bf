using UnityEngine;

public class ChestOpen : MonoBehaviour
{
    public Sprite opened;
    public bool open;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(open == true)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = opened;
        }
    }
}
