/*
 * Switches between rear-wheel and four-wheel drive states by deactivating one object set and
 * activating the other. It then swaps which icon children show on the GUI axle button. Each
 * handler turns the other set off before turning its own on, so an object listed in both arrays
 * ends up active. The button icons change only when RelayGUIInput.instance exists.
 */
using UnityEngine;

public class AxleSupport : MonoBehaviour {

    public GameObject[] ActivateOnRearWheel, ActivateOnFourWheel;

    public void OnRearWheel()
    {
        Debug.Log("ActivateOnRearWheel");
        //让这些对象不激活,让四驱的不激活
        foreach (GameObject f in ActivateOnFourWheel)
        {
            f.SetActive(false);
        }

        //让这些对象激活,让后驱的激活
        foreach (GameObject r in ActivateOnRearWheel)
        {
            r.SetActive(true);
        }

        // Rear-wheel mode shows the "icon_d" children and hides the "icon" ones. OnFourWheel does
        // the reverse.
        if (RelayGUIInput.instance != null)
            utiles.enableChildrenByName(RelayGUIInput.instance.axleButton.transform, true, "icon_d");

        if (RelayGUIInput.instance != null)
            utiles.enableChildrenByName(RelayGUIInput.instance.axleButton.transform, false, "icon");
    }

    public void OnFourWheel()
    {
        Debug.Log("ActivateOnFourWheel");

        //turn OnRearWheel items off
        foreach (GameObject g in ActivateOnRearWheel)
        {
            g.SetActive(false);
        }

        //turn OnFourWheel items on
        foreach (GameObject g in ActivateOnFourWheel)
        {
            g.SetActive(true);
        }

        if (RelayGUIInput.instance != null)
            utiles.enableChildrenByName(RelayGUIInput.instance.axleButton.transform, true, "icon");

        if (RelayGUIInput.instance != null)
            utiles.enableChildrenByName(RelayGUIInput.instance.axleButton.transform, false, "icon_d");
    }
}
