/*
 * Moves a first-person player through a Rigidbody. Each frame it checks for ground with a short
 * downward ray. Then, unless disableMovement is set, as EnemyAI and Mechanics do, it builds a
 * target velocity from WASD, eases the body toward it, and turns the body and camera from the
 * mouse. Extra gravity grows with time in the air, and landing turns the fastest fall speed into a
 * forward push. Camera-holder tilt follows a sigmoid of the local velocity.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public Rigidbody attacedRigidbody;
    public Camera attachedCamera;
    public float movementMultiplier = 10;
    public float runningMultiplier = 2;
    public float jumpMultiplier = 10;
    public float cameraX;
    bool isGrounded;
    bool jumping;
    float timeInAir;
    float timeOnGround;
    float timeHoldingJumpKey;
    float maxDownwardVelocityOfFall;
    public Transform cameraHolder;
    public Animator selfBodyAnimator;
    public bool disableMovement;

    // Start is called before the first frame update
    void Start()
    {
        // Scaled once at Start, so an inspector value of 10 becomes 1000. Multiplied by deltaTime
        // at 60 fps, that is a target of about 16.7 units/s.
        movementMultiplier *= 100;
    }

    // Update is called once per frame
    void Update()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        GroundCheck();
        if (!disableMovement)
        {
            BodyMovement();

            CamreaMovement();
        }
    }

    void BodyMovement()
    {
        Vector3 newVelocity = Vector3.zero;

        // Directionals
        if (Input.GetKey(KeyCode.W))
        {
            // The clamp gives 1 on the ground and for the first second in the air, then grows to
            // 4, so steering gets stronger during long falls.
            newVelocity += transform.forward * movementMultiplier * Time.deltaTime * Mathf.Clamp(timeInAir, 1, 4);
        }

        if (Input.GetKey(KeyCode.A))
        {
            newVelocity -= transform.right * movementMultiplier * Time.deltaTime * Mathf.Clamp(timeInAir, 1, 4);
        }

        if (Input.GetKey(KeyCode.S))
        {
            newVelocity -= transform.forward * movementMultiplier * Time.deltaTime * Mathf.Clamp(timeInAir, 1, 4);
        }

        if (Input.GetKey(KeyCode.D))
        {
            newVelocity += transform.right * movementMultiplier * Time.deltaTime * Mathf.Clamp(timeInAir, 1, 4);
        }

        // Extra Movement Techniques
        if (Input.GetKey(KeyCode.LeftShift))
        {
            newVelocity *= runningMultiplier;
        }

        if ((Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S)))
        {
            if ((Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.A)))
            {
                // Dividing by 1.4, about √2, keeps diagonal speed close to straight-line speed.
                newVelocity /= 1.4f;
            }
        }

        // After more than 1 s in the air, Ctrl replaces all input with a straight downward target
        // of 100 and drops the horizontal part.
        if (Input.GetKey(KeyCode.LeftControl) && timeInAir > 1)
        {
            newVelocity = Vector3.down * 100;
        }

        // Adds the body's current vertical speed, so the Lerp below doesn't cancel falling or
        // landing motion.
        newVelocity.y += attacedRigidbody.velocity.y;

        if (jumping && isGrounded)
        {
            jumping = false;
        }

        if (Input.GetKey(KeyCode.Space))
        {
            timeHoldingJumpKey += Time.deltaTime;
        }
        else
        {
            timeHoldingJumpKey = 0;
        }

        // Gravity
        if (!isGrounded)
        {
            // The added gravity is (timeInAir/4)^1.1, capped at 20, times 140 per second. After 4
            // s in the air that is 140 units/s² on top of normal physics.
            attacedRigidbody.velocity -= transform.up * Mathf.Clamp(Mathf.Pow((timeInAir / 4), 1.1f), 0, 20) * Time.deltaTime * 140;
        }
        // Walking is judged on horizontal target speed only, ignoring the vertical part added
        // above.
        selfBodyAnimator.SetBool("walking", ((newVelocity - (Vector3.up * newVelocity.y)).magnitude > 0.1f));
	    // At 60 fps, deltaTime×6 is 0.1, so the body covers about 10% of the gap to the target
	    // each frame.
	    attacedRigidbody.velocity = Vector3.Lerp(attacedRigidbody.velocity, newVelocity, Time.deltaTime * 6);
    }

    void CamreaMovement()
    {
        // Camera Rotation
        cameraX -= Input.GetAxis("Mouse Y");
        attachedCamera.transform.localEulerAngles = new Vector3(cameraX, 0, 0);
        transform.eulerAngles += new Vector3(0, Input.GetAxis("Mouse X"), 0);

        // Camera Bobbing
        Vector2 sidewaysBobRange = new Vector2(-0.1f, 0.1f);
        Vector2 verticalBobRange = new Vector2(-0.1f, 0.1f);
        Vector2 forwardBobRange = new Vector2(-0.1f, 0.1f);

        float bobVelocityDivisor = 5;
        // Camera Zoom
        float sidewaysBob = Mathf.Clamp(-transform.InverseTransformDirection(attacedRigidbody.velocity).x / bobVelocityDivisor, sidewaysBobRange.x, sidewaysBobRange.y);
        float verticalBob = Mathf.Clamp(attacedRigidbody.velocity.y / bobVelocityDivisor, verticalBobRange.x, verticalBobRange.y);
        float forwardBob = Mathf.Clamp(-transform.InverseTransformDirection(attacedRigidbody.velocity).z / bobVelocityDivisor, forwardBobRange.x, forwardBobRange.y);

        // Camera Tilt
        float tiltVelocityDivisor = 1;

        Vector2 sidewaysTilt = new Vector2(-1f, 1f);
        Vector2 forwardTilt = new Vector2(-1f, 1f);

        // Forward tilt comes from local z velocity and sideways tilt from local x velocity. Each
        // passes through SmoothSymetricalClamp, so the result is limited to ±0.5 degrees.
        cameraHolder.localEulerAngles = new Vector3(SmoothSymetricalClamp(-transform.InverseTransformDirection(attacedRigidbody.velocity).z / tiltVelocityDivisor, forwardTilt.x, forwardTilt.y), 0, SmoothSymetricalClamp(-transform.InverseTransformDirection(attacedRigidbody.velocity).x / tiltVelocityDivisor, sidewaysTilt.x, sidewaysTilt.y));
    }

    void GroundCheck()
    {
        // Ground Checking
        RaycastHit hit;

        // The ray starts 0.01 above the pivot and is 0.2 long, so the player counts as grounded
        // when a collider lies within about 0.19 below the pivot.
        if (Physics.Raycast(transform.position + (transform.up * 0.01f), -transform.up, out hit, 0.2f))
        {
            if (!isGrounded)
            {
                // Runs only on the first grounded frame, before maxDownwardVelocityOfFall is
                // reset, so it still sees the peak fall speed.
                OnGrounded();
            }
            isGrounded = true;
            timeInAir = 0;
            timeOnGround += Time.deltaTime;
        }
        else
        {
            isGrounded = false;
            timeInAir += Time.deltaTime;
            timeOnGround = 0f;
        }
        if (!isGrounded)
        {
            if (attacedRigidbody.velocity.y < maxDownwardVelocityOfFall)
            {
                maxDownwardVelocityOfFall = attacedRigidbody.velocity.y;
            }
        }
        else
        {
            maxDownwardVelocityOfFall = 0;
        }

    }
    void OnGrounded()
    {
        // Example: landing from a fall that peaked at -12 zeroes vertical speed and adds 12
        // units/s along the body's forward.
        attacedRigidbody.velocity = new Vector3(attacedRigidbody.velocity.x, 0f, attacedRigidbody.velocity.z) + (transform.forward * Mathf.Abs(maxDownwardVelocityOfFall));
    }

    float SmoothSymetricalClamp(float value, float maxMin, float speed)
    {
        // A logistic curve scaled by maxMin and shifted by half. With maxMin -1 and speed 1, an
        // input of 0 gives 0 and an input of 2 gives -0.881 + 0.5 ≈ -0.381; large inputs approach
        // ∓0.5.
        return (1 / (1 + Mathf.Exp(-value * speed))) * maxMin - (0.5f * maxMin);
    }
}
