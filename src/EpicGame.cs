/*
 * Runs one round of the jump game. Open(index) resets the jump count, shows the chosen item, world
 * and canvas, and passes the item's AxeAnim to LC. JumpRopeCont raises currenJumps while
 * gameStarted is true. GameOver pays the reward through RewardedVideoController, shows the result
 * through EpicSelect and hides everything again.
 */
using UnityEngine;
using UnityEngine.UI;
public class EpicGame : MonoBehaviour {
    public static EpicGame Instance;

    public bool gameStarted = false;

    [Header("[Main]")]
    public GameObject player;
    public GameObject gameWorld;

    [Header("[Game Items]")]
    public GameObject[] gameItem;
    public GameObject activeGameItem;
    public GameObject jumpButton;
    public Unit activeUnit;
    int indexActiveItem;
    public LamberController LC;
    public GameObject generalCanvas;
    public int currenJumps;
    public float ropeRotateSpeed;
    public float ropeRotateTimer;
    public JumpRopeCont JRC;
    public UILabel ropeSpeedSprite;
    public UILabel result;
    public int jumpsSpeed=1;
    void Awake()
    {
        // Instance is set in Awake so that Unit can call GameOver without a reference.
        Instance = this;
        // Keeps the screen on during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    // Use this for initialization
    public void Start()
    {

    }


    #region  <Logical func>
    
    void Update () {
		if(gameStarted == true)
        {

        }
	}
    #endregion
     

    /// <summary>
    /// index must be valid for gameItem. The item should carry Unit and AxeAnim components;
    /// otherwise GetComponent leaves the fields null.
    /// </summary>
    public void Open(int index)
    {
        indexActiveItem = index;
        currenJumps = 0;
        activeGameItem = gameItem[index];
        activeUnit = activeGameItem.GetComponent<Unit>();
        activeGameItem.SetActive(true);
        gameWorld.SetActive(true);
        gameStarted = true;
        generalCanvas.SetActive(true);
        LC.AA =  activeGameItem.GetComponent<AxeAnim>();
    }

    public void GameOver()
    {
        generalCanvas.SetActive(false);

        // With the default multipliers, 7 jumps on item index 3 give 70, and AddCurrency
        // multiplies that by 2, which adds 140.
        int valueToAdd =10 * currenJumps;
        RewardedVideoController.Instance.AddCurrency(valueToAdd ,indexActiveItem);
        // The 0 in the custom format is replaced by the count, so 7 prints "YOU RESULT: 7".
        result.text = currenJumps.ToString("YOU RESULT: 0");
        EpicSelect.Instance.ShowEndGame();
        activeGameItem.SetActive(false);
        gameWorld.SetActive(false);
        // Clearing this flag stops the rope from rotating in JumpRopeCont.
        gameStarted = false;
    }
}
