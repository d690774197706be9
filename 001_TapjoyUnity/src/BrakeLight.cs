using UnityEngine;

/// <summary>
/// Swaps one body material slot between brake off (element 0) and brake on (element 1).
/// </summary>
[AddComponentMenu("Car/ BrakeLight")]
public class BrakeLight : MonoBehaviour
{
    public GameObject carBody;

    public Material[] brakeMaterials;
    public int brakeMaterialIndex = 0;
    private CarControl car;

    protected void Start()
    {
        // A CarControl on the same object is required, because Update reads its inputs.
        this.car = (CarControl)this.GetComponent("CarControl");
    }
    
    void Update()
    {
        if (carBody == null)
            return;

        if (this.car.brakeInput > 0 || this.car.handbrakeInput > 0) {
            // Renderer.sharedMaterials returns a copy, so the array has to be assigned back for the
            // change to show; the shared ones are swapped so no material is instanced each frame.
            var mtrs = carBody.renderer.sharedMaterials;
            mtrs[brakeMaterialIndex] = brakeMaterials[1];
            carBody.renderer.sharedMaterials = mtrs;
        } else {
            var mtrs = this.carBody.renderer.sharedMaterials;
            mtrs[brakeMaterialIndex] = brakeMaterials[0];
            this.carBody.renderer.sharedMaterials = mtrs;
        }
    }
}
