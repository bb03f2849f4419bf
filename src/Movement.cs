/*
 * Moves the player's Rigidbody2D from raw input axes, reading input and setting animator values in
 * Update and applying velocity in FixedUpdate, and stops it when the GameManage dialog or pause
 * flag is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Movement : MonoBehaviour
{
    private GameManage gameMan;

    public float speed = 100f;
    public Rigidbody2D body;
    private Animator anim;
    public Sprite port;

    public bool movement;
    public float x;
    public float y;

    private void Start()
    {
        body = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        gameMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManage>();
    }

    private void Update()
    {
        if (gameMan.dialog || gameMan.pause)
        {
            movement = false;
            x = 0f;
            y = 0f;
            body.velocity = new Vector2(0f,0f);
        }

        // A battle flag alone does not clear movement; it only keeps it from being turned back on
        // here.
        if (!gameMan.dialog && !gameMan.pause && !gameMan.battle)
        {
            movement = true;
        }


        if (movement)
        {
            x = Input.GetAxisRaw("Horizontal");
            anim.SetInteger("dirX", (int)x);

            y = Input.GetAxisRaw("Vertical");
            anim.SetInteger("dirY", (int)y);
        }

        if (x * speed != 0f || y * speed != 0f)
        {
            anim.SetBool("isMoving", true);
        }
        else
        {
            anim.SetBool("isMoving", false);
        }

        // Holding Shift sets speed to 150, otherwise it is 100, rechecked every frame.
        if (Input.GetButton("Shift"))
        {
            speed = 150f;

        }

        if (!Input.GetButton("Shift"))
        {
            speed = 100f;
        }
    }

    private void FixedUpdate()
    {
        if (movement)
        {
            // Diagonal input is dropped entirely, so the body only moves along one axis at a time.
            if (x != 0f && y != 0f)
            {
                x = 0f;
                y = 0f;
                anim.SetInteger("dirX", 0);
                anim.SetInteger("dirY", 0);
            }

            body.velocity = new Vector2(x * speed, y * speed);
        }
    }
}
