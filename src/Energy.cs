/*
 * Adds no behavior; both Unity callbacks are empty.
 */
using UnityEngine;

public class Energy : MonoBehaviour {
    void Start() { }

    void Update() { }
}
