/*
 * Records each NavGate-tagged object that enters its trigger. When destroyed, it sends
 * ResetPosition to each one that still exists, returning the gates to their start positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowKey : MonoBehaviour
{
    List<GameObject> navGates;

    void Awake()
    {
        navGates = new List<GameObject>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "NavGate")
        {
            navGates.Add(other.gameObject);
        }
    }

    void OnDestroy()
    {
        foreach (GameObject navGate in navGates)
        {
            // Destroyed gates compare equal to null in Unity, so they are skipped.
            if (navGate != null)
            {
                navGate.SendMessage("ResetPosition");
            }
        }
    }
}
