/*
 * Base for list rows. Awake records the row's scale and position, then flattens its height to zero
 * so it stays hidden until a subclass restores targetScale. The inited flag lets a subclass run
 * Awake early without repeating it.
 */
using UnityEngine;

public class BetterListItem : MonoBehaviour
{

    public float backborder = 0.01f;
    public int imgsize = 100;
    public GameObject backImage;

    protected Vector3 targetScale;
    private Vector3 imageScale;
    private Vector3 targetPosition;
    
    protected bool inited = false;

    protected virtual void Awake()
    {
        if (inited == true)
            return;
        inited = true;
        targetScale = this.transform.localScale;
        imageScale = backImage.transform.localScale;
        targetPosition = this.transform.localPosition;
        this.transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
    }


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


}
