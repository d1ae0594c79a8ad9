using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollEvent : MonoBehaviour, IPointerDownHandler {
    public LamberController LC;
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
    public void OnPointerDown(PointerEventData eventData)
    {
        // This depends on the GameObject being named exactly "Acc" or "Power". A renamed bar will
        // ignore taps.
        if(gameObject.name == "Acc")
        {
            LC.accSwitch = false;
        }
        if(gameObject.name == "Power")
        {
            LC.powerSwitch = false;
        }
    }
}
