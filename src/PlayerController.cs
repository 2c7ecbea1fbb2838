/*
 * Moves a CharacterController from camera-relative input, applying gravity, coyote-time jumps and
 * turning to face movement, then passes speed, air state and idle fidgets to an optional animator.
 * Horizontal velocity is rebuilt from input every frame while vertical velocity carries over. The
 * camera is looked up among the parent's children at Start, so the player needs a parent that
 * holds it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public float speed = 12f;
    public float runSpeedMulti = 1.5f;
    public float gravity = -9.81f;
    public float jumpHeight = 3f;
    public float coyoteTime = 0.2f;
    public float walkStepRate = 0.5f;
    public float runStepRate = 0.2f;
    public float fidgetTime = 7f;
    public bool isGrounded;
    private bool isRunning;
    private bool isAirborn;

    private Vector3 velocity;
    CharacterController controller;

    public Vector3 horizontalVelocity
    {
        get
        {
            return new Vector3(velocity.x, 0, velocity.z);
        }
        set
        {
            velocity.x = value.x;
            velocity.z = value.z;
        }
    }

    private float lastGroundedTime = -1f;
    public Camera cam;
    public float stepCoolDown;

    public List<AudioClip> walkFootStep;
    public List<AudioClip> runFootStep;
    public AnimationCurve itemBounce;

    public AudioClip jumpSound;
    public AudioClip footstepSounds;
    public AudioClip assembleSound;
    public AudioClip breakSound;

    [HideInInspector]
    public Animator animator;

    AudioSource audioSrc;
    Camera camera;

    MultiSounds sounds;

    float timeLastMoved;

    // Start is called before the first frame update
    void Start()
    {
        controller = GetComponent<CharacterController>();
        audioSrc = GetComponentInChildren<AudioSource>();
        animator = GetComponentInChildren<Animator>();
        camera = transform.parent.GetComponentInChildren<Camera>();
        sounds = GetComponent<MultiSounds>();
    }

    // Update is called once per frame
    void Update()
    {
        // Moves the player
        isGrounded = controller.isGrounded;

        // Downward speed is cleared on the ground so gravity doesn't build up while standing.
        if (controller.isGrounded && velocity.y < 0)
        {
            velocity.y = 0;
        }

        if (controller.isGrounded == false)
        {
            // Recently took off
            if (isAirborn == false)
            {
                isAirborn = true;
            }
        }
        else
        {
            // Recently landed
            if (isAirborn == true)
            {
                // Landing sets the child audio source's pitch to 1.4; a jump sets it to 0.5.
                audioSrc.pitch = 1.4f;
                isAirborn = false;
            }

            // Refreshed on every grounded frame; a jump is allowed until coyoteTime seconds after
            // the last one.
            lastGroundedTime = Time.time;
        }

        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        Vector3 movement = camera.transform.right * x + camera.transform.forward * z;
        float mag = movement.magnitude;  // direction * strength
        // Camera axes include pitch, so after dropping y the vector is rescaled to its original
        // length and capped at 1; looking steeply down still walks at full speed.
        movement.y = 0;
        if (mag > 0f && movement.magnitude > 0)
        {
            movement = movement * mag / movement.magnitude;
            movement = Vector3.ClampMagnitude(movement, 1.0f);
        }
        
        // Input replaces horizontal speed outright, so there is no horizontal momentum, while
        // vertical speed is kept.
        float playerY = velocity.y;
        velocity = movement * speed;
        velocity.y = playerY;

        // Jumping
        if (Input.GetButtonDown("Jump"))
        {
            if (Time.time - lastGroundedTime < coyoteTime)
            {
                // v = sqrt(-2 g h) reaches jumpHeight: with 3 and -9.81 that is about 7.67 units
                // per second. Resetting lastGroundedTime stops a second jump inside the coyote
                // window.
                velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
                lastGroundedTime = -1f;
                audioSrc.pitch = .5f;
                if (animator) animator.SetTrigger("isJumping");
            }
        }

         // Gravity is applied after the jump, so the launch frame already loses g times deltaTime.
         velocity.y += gravity * Time.deltaTime;
        
        controller.Move(velocity * Time.deltaTime);

        if (controller.isGrounded == true)
        {
            // After touching ground upward speed is kept but downward speed is removed.
            velocity.y = Mathf.Max(velocity.y, 0);
        }

        // Orients the player to face the direction they walk in
        if (horizontalVelocity.magnitude > 0.2f) {
            Quaternion newRotation = Quaternion.LookRotation(horizontalVelocity, Vector3.up);
            // Turns at most 360 degrees per second; below 0.2 speed the facing holds so tiny input
            // doesn't spin the player.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, newRotation, 360 * Time.deltaTime);
        }

        // Updates the animator parameters, if applicable (i.e. level dependent)
        UpdateAnimator();

    } // Update
    void UpdateAnimator(){
        if (horizontalVelocity.magnitude > 0.5f) {
            // Any speed above 0.5 resets the idle timer; after fidgetTime seconds still, the
            // fidget trigger fires once and the timer restarts.
            timeLastMoved = Time.time;
        }
        if (animator) {
            animator.SetFloat("moveSpeed", horizontalVelocity.magnitude);
            animator.SetBool("isInAir", !controller.isGrounded);
        }

        // Fidgeting
        if (animator && Time.time - timeLastMoved > fidgetTime) {
            animator.SetTrigger("isFidgeting");
            timeLastMoved = Time.time;
        }
    }

    public void PlayAssembleSound()
    {
        Debug.Log("ASSEMBLE");
        sounds.Play(assembleSound, -1, -1);
    }
}
