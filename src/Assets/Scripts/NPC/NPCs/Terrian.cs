using UnityEngine;
using TMPro;

public class Terrian : MonoBehaviour
{
    public bool collided;
    public Sprite port;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == ("Player"))
        {
            collided = true;
        }
    }
    public void Splash()
    {
        GetComponent<AudioSource>().Play();
    }
}
