/*
 * Keeps the last woken instance in Instance and shows the end-game panel on request.
 */
using UnityEngine;

public class EpicSelect : MonoBehaviour {
    public static EpicSelect Instance;
    public GameObject endGamePanel;

    void Awake()
    {
        Instance = this;
    }

    public void ShowEndGame()
    {
        endGamePanel.SetActive(true);
    }
}
