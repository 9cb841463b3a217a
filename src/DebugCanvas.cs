/*
 * A MonoBehaviour whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class DebugCanvas : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
