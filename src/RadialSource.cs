using UnityEngine;

/// <summary>
/// A radial light source; floor pads switch it on and off.
/// </summary>
public class RadialSource : MonoBehaviour {

    public void ActivateLight() {
        this.gameObject.SetActive(true);
    }

    public void DeactivateLight() {
        this.gameObject.SetActive(false);
    }
}
