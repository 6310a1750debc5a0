/*
 * Adds no behavior; both Unity callbacks are empty.
 */
using UnityEngine;

public class HeadHandle : MonoBehaviour {
    void Start() { }

    void Update() { }
}
