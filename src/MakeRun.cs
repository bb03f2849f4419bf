using UnityEngine;

public class MakeRun : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        gameObject.GetComponent<Animator>().SetBool("isMoving", true);
        gameObject.GetComponent<Animator>().SetInteger("dirY", -1);
    }
}
