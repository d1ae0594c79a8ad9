/*
 * Runs a chopping minigame in which a power bar and an accuracy bar swing between 0 and 1 until
 * their switches are cleared, and the frozen values decide where and how hard the axe strikes the
 * stump. Update watches both switches, and once both are off it swings the axe down and starts
 * Waiter step 1. After one second that step calls Felling, which shows stump, crack or split-piece
 * objects, raises the axe and starts Waiter step 2. Step 2 sets both switches and clears hit, so
 * the bars swing again and the cycle can repeat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LamberController : MonoBehaviour
{
    public EpicGame EG;

    [Header("[Bars Controller]")]

    public float powerBarPingPong;
    public bool powerSwitch;
    public float accBarPingPong;
    public bool accSwitch;
    /// <summary>
    /// Both bars compute the same PingPong of Time.time with this factor, so while both swing they
    /// show the same value.
    /// </summary>
    public float pingPongFactor;
    public Slider powerBar;
    public Scrollbar accBar;

    [Header("[Stumps Control]")]

    public GameObject stumpWhole;
    public bool wholeStumpActive = true;
    public GameObject[] stumpLeft, stumpRight, cracks;
    /// <summary>
    /// Count of completed fells. At 0 the first split pieces are shown, and later fells swap in
    /// other pieces.
    /// </summary>
    public int roundFelling;
    /// <summary>
    /// Power carried over from chops that only cracked, so weak chops can add up to a fell.
    /// </summary>
    public float roundBetweenFelling;

    /// <summary>
    /// leftOrRight false means the left side was last felled and true the right. Once the whole
    /// stump is gone, only that side's quarters can be struck.
    /// </summary>
    public bool leftOrRight, miss, hit;
    public AxeAnim AA;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        if (powerSwitch)
        {
            powerBarPingPong = Mathf.PingPong(Time.time * pingPongFactor, 1);
        }
        // Written every frame, so a frozen bar keeps showing its stopped value.
        powerBar.value = powerBarPingPong;
        if (accSwitch)
        {
            accBarPingPong = Mathf.PingPong(Time.time * pingPongFactor, 1);
        }
        accBar.value = accBarPingPong;

        // hit stays true until Waiter step 2 clears it, so the axe swing and coroutine start only
        // once per cycle rather than every frame.
        if (!accSwitch && !powerSwitch && !hit)
        {
            AA.up = false;
            AA.down = true;
            StartCoroutine(Waiter(1, 1.0f));
            hit = true;
        }
    }

    /// <summary>
    /// Accuracy picks a quarter of the stump.
    /// </summary>
    public void Felling()
    {
        bool struck = false;
        // Example: a first chop at 0.5 only cracks and leaves 0.5 here. A second chop at 0.4
        // raises it to 0.9, which is above 0.8, so that chop fells.
        roundBetweenFelling += powerBarPingPong;
        // Accuracy is split into quarters. Below 0.25 is left-left, 0.25 to 0.5 is left-middle,
        // 0.5 to 0.75 is right-middle, and 0.75 and up is right-right. For example, 0.6 lands
        // right-middle.
        if(accBarPingPong<0.25)
        {
            // Left quarters are allowed while the stump is whole or the left side was the last one
            // felled.
            if (!leftOrRight || wholeStumpActive)
            {
                if (!powerSwitch)
                {
                    // A fell needs either this chop's power or the carried total above 0.8;
                    // otherwise only a crack appears.
                    if (powerBarPingPong > 0.8f || roundBetweenFelling > 0.8f)
                    {
                        Debug.Log("Left Left Hit");
                        wholeStumpActive = false;
                        leftOrRight = false;
                        cracks[0].SetActive(false);
                        stumpWhole.SetActive(false);

                        if (roundFelling == 0)
                        {
                            stumpLeft[0].SetActive(true);
                        }
                        else
                        {
                            stumpLeft[0].SetActive(false);
                            stumpLeft[2].SetActive(true);
                        }
                    }
                    else
                    {
                        Debug.Log("Left Left Crack");

                        cracks[0].SetActive(true);
                    }
                    struck = true;
                }
            }
        }
        // The struck flag makes sure at most one quarter resolves per chop.
        if (!struck && accBarPingPong >= 0.25 && accBarPingPong < 0.5)
        {
            if (!leftOrRight || wholeStumpActive)
            {
                if (!powerSwitch)
                {
                    if (powerBarPingPong > 0.8f || roundBetweenFelling > 0.8f)
                    {
                        Debug.Log("Left middle Hit");
                        wholeStumpActive = false;
                        leftOrRight = false;
                        cracks[1].SetActive(false);
                        stumpWhole.SetActive(false);

                        if (roundFelling == 0)
                        {
                            stumpLeft[0].SetActive(true);
                        }
                        else
                        {
                            stumpLeft[0].SetActive(false);
                            stumpLeft[1].SetActive(true);
                        }
                    }
                    else
                    {
                        Debug.Log("Left middle Crack");

                        cracks[1].SetActive(true);
                    }
                    struck = true;
                }
            }

        }
        if (!struck && accBarPingPong >= 0.5 && accBarPingPong < 0.75)
        {
            // Right quarters mirror the left ones but require leftOrRight to be true, unless the
            // stump is whole.
            if (leftOrRight || wholeStumpActive)
            {
                if (!powerSwitch)
                {
                    if (powerBarPingPong > 0.8f || roundBetweenFelling > 0.8f)
                    {
                        Debug.Log("Right middle Hit");
                        wholeStumpActive = false;
                        leftOrRight = true;
                        cracks[1].SetActive(false);
                        stumpWhole.SetActive(false);

                        if (roundFelling == 0)
                        {
                            stumpRight[0].SetActive(true);
                        }
                        else
                        {
                            stumpRight[0].SetActive(false);
                            stumpRight[2].SetActive(true);
                        }
                    }
                    else
                    {
                        Debug.Log("Right middle Crack");

                        cracks[1].SetActive(true);
                    }
                    struck = true;
                }
            }
        }
        if (!struck && accBarPingPong >= 0.75)
        {
            if (leftOrRight || wholeStumpActive)
            {
                if (!powerSwitch)
                {
                    if (powerBarPingPong > 0.8f || roundBetweenFelling > 0.8f)
                    {
                        Debug.Log("Right Right Hit");
                        wholeStumpActive = false;
                        leftOrRight = true;
                        cracks[2].SetActive(false);
                        stumpWhole.SetActive(false);

                        if (roundFelling == 0)
                        {
                            stumpRight[0].SetActive(true);
                        }
                        else
                        {
                            stumpRight[0].SetActive(false);
                            stumpRight[1].SetActive(true);
                        }
                    }
                    else
                    {
                        Debug.Log("Right Right Crack");

                        cracks[2].SetActive(true);
                    }
                    struck = true;
                }
            }
        }

        // A struck flag still false here means the chosen quarter was not allowed, for example a
        // left quarter after a right-side fell.
        if (!struck)
        {
            Miss();
            Debug.Log("Miss");
        }
        miss = !struck;

        // A fell advances roundFelling and empties the carried total, so the next fell has to
        // build power again from zero.
        if ((!powerSwitch && powerBarPingPong > 0.8f) || (!powerSwitch && roundBetweenFelling > 0.8f && !miss))
        {
            roundFelling++;
            roundBetweenFelling = 0;
        }

        // Raising the axe and waiting one second leads to Waiter step 2, which restarts the bars.
        AA.down = false;
        AA.up = true;
        StartCoroutine(Waiter(2, 1.0f));

    }
    public void Miss()
    {
        AA.down = false;
        AA.up = true;
        StartCoroutine(Waiter(2, 1.0f));
    }
    /// <summary>
    /// With step equal to 1, the chop resolves after the given seconds. With step equal to 2, the
    /// bars restart and hit clears, so Update can start a new cycle.
    /// </summary>
    IEnumerator Waiter(int step, float seconds)
    {
        // Both steps wait the same delay: step 1 before the chop resolves and step 2 before the
        // bars restart.
        yield return new WaitForSeconds(seconds);
        if (step == 1)
        {
            StopCoroutine("Waiter");          
            Felling();
        }
        else if (step == 2)
        {
            StopCoroutine("Waiter");
            powerSwitch = true;
            accSwitch = true;
            hit = false;

        }
    }
}
