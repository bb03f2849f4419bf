/*
 * Shows or hides this object's SpriteRenderer; ShadowToggle calls these when the shadow setting is
 * saved.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Shadows : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public void ShadowsOn()
    {
        GetComponent<SpriteRenderer>().enabled = true;
    }

    public void ShadowsOff()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }
}
