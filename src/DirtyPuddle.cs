/*
 * Sinks a puddle as units draw energy from it. Each call lowers the object by a share of its total
 * sink distance, and the object is hidden once its energy, which starts at 1, is used up.
 */
using UnityEngine;

public class DirtyPuddle : MonoBehaviour {
    public float currentEnergy;
    float baseEnergy = 1;

    float basePositionY;
    public float endPositionY;

    float differentPositionY;
	void Awake () {
        currentEnergy = baseEnergy;
        basePositionY = transform.position.y;
        // This is the total sink distance. For example, from y 2 to endPositionY 0 it is 2, so a
        // call with value 0.25 lowers the puddle by 0.5.
        differentPositionY = basePositionY - endPositionY;
	}
	
    public void ResizePuddle(float value)
    {
        currentEnergy -= value;
        if (currentEnergy <= 0)
        {
            gameObject.SetActive(false);
        }
        else
            transform.position = new Vector3(transform.position.x, transform.position.y - (differentPositionY * value), transform.position.z);
    }
}
