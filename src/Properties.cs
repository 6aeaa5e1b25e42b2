/*
 * Holds a per-object fragility value, default 1.0, and has no behaviour.
 */
using UnityEngine;

public class Properties : MonoBehaviour
{
    public float fragility = 1.0f;

    void Start()
    {
    }

    void Update()
    {
    }
}
