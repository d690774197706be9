/*
 * Switches effect components on as mutually exclusive filters and keeps the scene's EffectsItem
 * highlights in step. Picking an item calls the id-based EnableFilter, which resets the filters
 * first, then enables one; lastId remembers it between calls.
 */
using UnityEngine;

public class EffectsManager : MonoBehaviour
{
    private static EffectsManager _instance;
    public MonoBehaviour[] fects;

    /// <summary>
    /// Index of the filter enabled last, or -1 when none is.
    /// </summary>
    private int lastId = -1;

    public void Reset() 
    {
        // Skips indices 3, 8 and 9, leaving their state as it is; ResetAll disables every filter.
        for (int i = 0; i < fects.Length; i++) 
        {
            if (i == 3 || i == 8 || i == 9) continue;

            fects[i].enabled = false;
        }

        EffectsItem[] items = FindObjectsOfType(typeof(EffectsItem)) as EffectsItem[];

        for (int i = 0; i < items.Length; i++)
            items[i].Select(false);
    }

    public void ResetAll()
    {
        for (int i = 0; i < fects.Length; i++)
        {
            fects[i].enabled = false;
        }

        EffectsItem[] items = FindObjectsOfType(typeof(EffectsItem)) as EffectsItem[];

        for (int i = 0; i < items.Length; i++)
            items[i].Select(false);
    }

    public bool EnableFilter(int id)
    {
        Reset();

        // A repeated id works as a toggle: EnableFilter(2) returns true, and a second
        // EnableFilter(2) leaves it off and returns false.
        if (id == lastId)
        {
            lastId = -1;
            return false;
        }

        if (id >= 0 && id < fects.Length)
        {
            fects[id].enabled = true;
            lastId = id;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets one filter without updating lastId or item selection.
    /// </summary>
    public void ToggleFilter(int id, bool state)
    {
        fects[id].enabled = state;
    }

    public void EnableFilter(EffectsItem eItem)
    {
        EffectsItem[] items = FindObjectsOfType(typeof(EffectsItem)) as EffectsItem[];

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] == eItem) 
            {
                // Marks the item selected only if its filter was switched on.
                items[i].Select(EnableFilter(items[i].id));
            }
            else 
            {
                items[i].Select(false);
            }
        }
    }

    public static EffectsManager instance
    {
        get
        {
            // Finds the scene's manager once and caches it.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<EffectsManager>();
            }

            return _instance;
        }
    }
}
