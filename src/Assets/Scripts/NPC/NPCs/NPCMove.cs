using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NPCMove : MonoBehaviour
{
    //reference to game manager
    private GameManage gameManager;

    //reference to components
    Rigidbody2D body;
    Animator anim;


    //npc variables
    public float delay;
    public float x;
    public float y;
    public float speed;
    public bool move;


    //movement suite
    //direction 1
    public float x1;
    public float y1;
    public bool move1;
    public float for1;
    public float wait1;
    //direction 2
    public float x2;
    public float y2;
    public bool move2;
    public float for2;
    public float wait2;
    //direction 3
    public float x3;
    public float y3;
    public bool move3;
    public float for3;
    public float wait3;
    //direction 4
    public float x4;
    public float y4;
    public bool move4;
    public float for4;
    public float wait4;
    // Start is called before the first frame update
    void Start()
    {
        //assign scripts to gameManager
        body = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        GameObject gameMan = GameObject.FindGameObjectWithTag("GameController");
        gameManager = gameMan.GetComponent<GameManage>();
        //begin movement
        StartCoroutine(Move());
    }

    // Update is called once per frame
    void Update()
    {

        //animation
        anim.SetInteger("dirX", (int)x);
        anim.SetInteger("dirY", (int)y);

        //update velocity
        body.velocity = new Vector2(x * speed, y * speed);

        //moving
        if (x*speed != 0 || y*speed != 0 || move == true)
        {
            anim.SetBool("isMoving", true);
        }
        else if (x*speed == 0 || y*speed == 0)
        {
            if (move == false)
            {
                anim.SetBool("isMoving", false);
            }
        } 
    }
    //waits for the delay before starting the movement loop
    public IEnumerator Move()
    {
        yield return new WaitForSeconds(delay);
        StartCoroutine(MoveScript());
    }
    //the movement loop
    public IEnumerator MoveScript()
    {
        //go in a direction
        x = x1;
        y = y1;
        if (move1 == true)
        {
            speed = 25;
        }
        else
        {
            speed = 0;
        }
        yield return new WaitForSeconds(for1);
        
        //stop
        speed = 0;
        yield return new WaitForSeconds(wait1);
        

        //go in another direction
        x = x2;
        y = y2;
        if (move2 == true)
        {
            speed = 25;
        }
        else
        {
            speed = 0;
        }

        yield return new WaitForSeconds(for2);

        //stop
        speed = 0;
        yield return new WaitForSeconds(wait2);

        //go in another direction
        x = x3;
        y = y3;
        if (move3 == true)
        {
            speed = 25;
        }
        else
        {
            speed = 0;
        }
        yield return new WaitForSeconds(for3);

        //stop
        speed = 0;
        yield return new WaitForSeconds(wait3);

        //go in another direction
        x = x4;
        y = y4;
        if (move4 == true)
        {
            speed = 25;
        }
        else
        {
            speed = 0;
        }
        yield return new WaitForSeconds(for4);

        //stop
        speed = 0;
        yield return new WaitForSeconds(wait4);

        StartCoroutine(MoveScript());
    }
}
