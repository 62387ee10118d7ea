/*
 * Removes its own GameObject one second after it starts.
 */
using UnityEngine;

public class FireZone : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 1f);
    }
}
