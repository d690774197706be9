/*
 * Switches among four control-scheme objects so that only the chosen one is active. Each activate
 * method turns all four off, then turns its own back on.
 */
using UnityEngine;

public class ActivateControl : MonoBehaviour
{
    public GameObject keyboard,  joypad, joystick, accelerometer;

    void disableAllControls() 
    {
        keyboard.active = false;
        joypad.active = false;
        joystick.active = false;
        accelerometer.active = false;
    }

    void activateKeyboard()
    {
        // Clearing all four first means the previous scheme never stays active alongside the new
        // one.
        disableAllControls();
        keyboard.active = true;
    }

    void activateJoypad()
    {
        disableAllControls();
        joypad.active = true;
    }

    void activateJoystick()
    {
        disableAllControls();
        joystick.active = true;
    }

    void activateAccelerometer()
    {
        disableAllControls();
        accelerometer.active = true;
    }    
}
