// Stand-in for NGUI's UILabel: not NGUI, only the text that the scripts set and the host prints.
using UnityEngine;

public class UILabel : MonoBehaviour {
    public string text = "";
}
