/*
 * Scrolls a fixed set of row views over a longer list. Drag offsets move this transform
 * vertically, and each whole cell height crossed shifts a first-visible index, which is clamped
 * and then sent to UpdateItemsTarget as an UpdateItems message.
 */
using UnityEngine;


public class BetterList : MonoBehaviour {

    public int count = 100;
    public int rowsCount =5;
	
    public int index;
    public Vector2 cellSize;

    public Vector2 uiScale = Vector2.one;
    public GameObject UpdateItemsTarget;
    
    public void DoFilling(int totalItems)
    {
        count = totalItems;
        this.Drag(Vector2.zero);
    }

    public void Drag(Vector2 delta)
    {
        Vector2 deltaScaled = Vector2.Scale(delta, uiScale);


        float y = this.transform.localPosition.y + deltaScaled.y;
        if ((count > rowsCount))
        {
            // Converts whole cells into index steps. For example, cellSize.y 50 and y 120 gives
            // index +2 and leaves y at 20.
            while (Mathf.Abs(y) > cellSize.y)
            {
                index += y > 0f ? +1 : -1;
                y = Mathf.MoveTowards(y, 0f, cellSize.y);
                
            }
            // The clamp keeps the last page full: count 100 and rowsCount 5 allow indexes 0 to 95.
            index = Mathf.Clamp(index, 0, count - rowsCount);
            if (index == 0)
            {
                y = Mathf.Max(y, 0f);
            }
            if (index >= (count - rowsCount))
            {
                y = Mathf.Min(y, 0f);
            }
        }
        else
        {
            index = 0;
            y = 0f;
        }
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, y, this.transform.localPosition.z);
        UpdateItemsTarget.SendMessage("UpdateItems", index, SendMessageOptions.RequireReceiver);
    }

    public void Scroll(float delta)
    {

    }
}
