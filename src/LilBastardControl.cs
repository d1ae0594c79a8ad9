using UnityEngine;

public class LilBastardControl : MonoBehaviour {

    public Animation jumpAnim;
    public float jumpSpeed;
	// Use this for initialization
	void Start ()
    {
        // The speed is read only here, so changing jumpSpeed later has no effect.
        jumpAnim["Jump"].speed = jumpSpeed;
    }
    public void Jump()
    {
        jumpAnim.Play();
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
