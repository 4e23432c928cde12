using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class CharacterMovement : MonoBehaviour {

    public float moveSpeed = 4.0f;
    public float jumpHeight = 4.0f;
    public float gravity = -35.0f;

    private CharacterController controller;
	// Use this for initialization
	void Awake () {
        controller = GetComponent<CharacterController>();
	}

    private void FixedUpdate()
    {
        float deltaX = Input.GetAxis("Horizontal");
        float deltaZ = Input.GetAxis("Vertical");
        Vector3 movement = controller.velocity;
        movement.x = 0.0f;
        movement.z = 0.0f;

        // The axes are turned a quarter for the camera: horizontal input drives z and vertical
        // input drives -x.
        if (deltaX > 0.0f)
        {
            movement.z = moveSpeed;
        }
        else if (deltaX < 0.0f)
        {
            movement.z = -moveSpeed;
        }

        if (deltaZ > 0.0f)
        {
            movement.x = -moveSpeed;
        }
        else if (deltaZ < 0.0f)
        {
            movement.x = moveSpeed;
        }

        if (Input.GetAxis("Jump") > 0.0f)
        {
            if (controller.isGrounded)
            {
                //Calculate upwards speed needed to
                //reach desired maximum height
                movement.y = Mathf.Sqrt(2*jumpHeight*-gravity);
            }
        }

        //Apply gravity (which is currently negative) to
        //'y' component of the player's velocity
        movement.y += gravity * Time.deltaTime;

        //Use the final movement vector to move
        //the player
        controller.Move(movement * Time.deltaTime);
    }
}
