/*
 * Moves the Axe object's local height and turns its local z-rotation each frame while the down or
 * up flag is set, and stops each motion once it passes its min or max limit.
 */
using UnityEngine;

public class AxeAnim : MonoBehaviour {
    public float animMaxY;
    public float animMaxZ;
    public float animMinY;
    public float animMinZ;
    public GameObject Axe;
    public bool down;
    public float factorY;
    public float factorZ;
    public bool up;

    void Start () {
		
	}
	

	/// <summary>
	/// Steps are applied once per frame and are not scaled by Time.deltaTime. If both flags are
	/// set, both blocks run in the same frame.
	/// </summary>
	void Update () {
		if(down)
        {
            if(Axe.transform.localPosition.y > animMinY)    
            Axe.transform.localPosition += new Vector3(0, factorY, 0);
            // The limit is checked against the raw quaternion z component times 100, not an Euler
            // angle. For example, a 30° z-turn gives about 0.259, which is read as 25.9.
            if (Axe.transform.localRotation.z * 100 > animMinZ)
                Axe.transform.localRotation *= Quaternion.Euler(0, 0, factorZ);
        }
        if (up)
        {
            if (Axe.transform.localPosition.y < animMaxY)
                Axe.transform.localPosition -= new Vector3(0, factorY, 0);
            if (Axe.transform.localRotation.z * 100 < animMaxZ)
                Axe.transform.localRotation *= Quaternion.Euler(0, 0, -factorZ);
        }
	}

}
