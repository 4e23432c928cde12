/*
 * Raises this object 10 units when a Shadow-tagged collider enters its trigger. ResetPosition,
 * sent by name from ShadowKey, returns it to its start.
 */
using UnityEngine;

public class NavGate : MonoBehaviour
{
    Vector3 originalPosition;
    Vector3 movedPosition;

    void Awake()
    {
        originalPosition = transform.position;
        movedPosition = originalPosition + Vector3.up * 10f;
    }

    void ResetPosition()
    {
        transform.position = originalPosition;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Shadow")
        {
            transform.position = movedPosition;
        }
    }
}
