/*
 * Spins the rope while the game runs. Its trigger ends the game when it touches a "Man" object and
 * adds a jump when it touches an "Add" object.
 */
using UnityEngine;


public class JumpRopeCont : MonoBehaviour {
    public GameObject jumpRope;
    public float rotationSpeed;
    public EpicGame LG;
    void Start()
    {
        // The lookup at Start replaces any reference assigned in the inspector.
        LG = FindObjectOfType<EpicGame>();

    }
    public void OnTriggerEnter(Collider other)
    {
        if(other.transform.CompareTag("Man"))
        {
            LG.GameOver();
            Debug.Log(other.transform.name);
        }
        if(other.transform.CompareTag("Add"))
        {
            LG.currenJumps++;
        }
    }
    void Update()
    {
        if (LG.gameStarted == true)
        {
            // The rope turns about the x axis at rotationSpeed × 100 degrees per second.
            jumpRope.transform.rotation *= Quaternion.Euler(Vector3.right * rotationSpeed * Time.deltaTime * 100);
        }
        
    }

}
