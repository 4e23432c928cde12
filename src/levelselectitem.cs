using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level button's pictures: images[0] while the level is locked, images[1] once it is open.
/// </summary>
public class levelselectitem : MonoBehaviour {

    public Sprite[] images;

    public void updateImage(Sprite image) {
        GetComponent<Image>().sprite = image;
    }
}
