/*
 * Removes its GameObject two seconds after it starts; Update does nothing.
 */
using UnityEngine;

public class mobkillzone : MonoBehaviour
{
    void Start()
    {
        Destroy(this.gameObject, 2f);
    }

    void Update()
    {
        
    }
}
