/*
 * Times front, rear and side wheelies from the car's wheel ground contacts and reports each
 * finished one to GameData. Update adds frame time to one shared counter while speed exceeds 1 and
 * a wheelie pattern holds. On the first frame without one it reports and banks the current times
 * into the totals. getFinalScore sums all totals, including a wheelie still running; tracking
 * stops once the game is over.
 */
using UnityEngine;

public class WheelieTime : MonoBehaviour 
{
    private CarControl carControl;
    private RelayGUIInput rlInput;
    public float currentFrontWheelieTime = 0f;
    public float totalFrontWheelieTime = 0f;
    public float currentRearWheelieTime = 0f ;
    public float totalRearWheelieTime = 0f ;
    public float currentSideWheelieTime = 0f ;
    public float totalSideWheelieTime = 0f;

    /// <summary>
    /// After a wheelie ends the counter restarts at minus this value, so the next wheelie must last
    /// over 0.5 seconds before any time is recorded.
    /// </summary>
    public float timeOffset = .5f;
	public float rigidVelocity = 0f;
    // Use this for initialization
    void Start() 
    {
        carControl = gameObject.GetComponent<CarControl>();
        if (rlInput == null)
            rlInput = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
    }
    private float tempElapsed = 0f;
    
    // Update is called once per frame
    void Update() 
    {
        if (rlInput != null)
            if (rlInput.isGameOver)
                return;

        if(carControl == null)
            return;

		rigidVelocity = rigidbody.velocity.magnitude;

        // front wheelie
		if(rigidVelocity > 1.0f && !carControl.wheelFlOnGround && !carControl.wheelFrOnGround && carControl.wheelRlOnGround && carControl.wheelRrOnGround)
        {
            // tempElapsed is shared by all three kinds, so switching from one pattern to another
            // without a break carries the time over.
            tempElapsed += Time.deltaTime;
            if (tempElapsed > 0f)
                currentFrontWheelieTime = tempElapsed;
        }
        // rear wheelie
		else if (rigidVelocity > 1.0f && carControl.wheelFlOnGround && carControl.wheelFrOnGround && !carControl.wheelRlOnGround && !carControl.wheelRrOnGround)
        {
            tempElapsed += Time.deltaTime;
            if (tempElapsed > 0f)
                currentRearWheelieTime = tempElapsed;
        }
        // side wheelie
		else if(rigidVelocity > 1.0f && ((carControl.wheelFlOnGround && !carControl.wheelFrOnGround && carControl.wheelRlOnGround && !carControl.wheelRrOnGround) || (!carControl.wheelFlOnGround && carControl.wheelFrOnGround && !carControl.wheelRlOnGround && carControl.wheelRrOnGround)))
        {
            // Side wheelie: both left wheels down and both right up, or the reverse.
            tempElapsed += Time.deltaTime;
            if (tempElapsed > 0f)
                currentSideWheelieTime = tempElapsed;
        }
        else
        {
            // With timeOffset 0.5, a 0.8-second wheelie takes the counter from -0.5 to 0.3 and 0.3
            // is reported; a 0.4-second one ends at -0.1, reports nothing and only resets. The
            // counter then sits at -timeOffset, so this runs once per ending.
            if (tempElapsed > -timeOffset)
            {
                Debug.Log("One time call");
                if(currentRearWheelieTime > 0f) { Debug.Log("currentRearWheelieTime: " + currentRearWheelieTime);GameData.Wheelie_Rear(currentRearWheelieTime); }
                if(currentFrontWheelieTime > 0f) { Debug.Log("currentFrontWheelieTime: " + currentFrontWheelieTime); GameData.Wheelie_Front(currentFrontWheelieTime); }
                if (currentSideWheelieTime > 0f) { Debug.Log("currentSideWheelieTime: " + currentSideWheelieTime); GameData.Wheelie_Side(currentSideWheelieTime); }

                tempElapsed = -timeOffset;
            }

            // Banks the current times into the totals and zeroes them, so each wheelie is added
            // once.
            if (currentFrontWheelieTime > 0f)
            {
                totalFrontWheelieTime += currentFrontWheelieTime;
                currentFrontWheelieTime = 0f;
            }

            if (currentRearWheelieTime > 0f)
            {
                totalRearWheelieTime += currentRearWheelieTime;
                currentRearWheelieTime = 0f;
            }

            if (currentSideWheelieTime > 0f)
            {
                totalSideWheelieTime += currentSideWheelieTime;
                currentSideWheelieTime = 0f;
            }
        }
    }

    /// <summary>
    /// Adds any wheelie still in progress to the totals before summing; the current times are not
    /// cleared here.
    /// </summary>
    public float getFinalScore()
    {
        if (currentFrontWheelieTime > 0f)
        {
            totalFrontWheelieTime += currentFrontWheelieTime;
        }

        if (currentRearWheelieTime > 0f)
        {
            totalRearWheelieTime += currentRearWheelieTime;
        }

        if (currentSideWheelieTime > 0f)
        {
            totalSideWheelieTime += currentSideWheelieTime;
        }

        return totalFrontWheelieTime + totalRearWheelieTime + totalSideWheelieTime;
    }
}
