/*
 * An empty component that adds no behaviour when attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoPlay : MonoBehaviour {
}
