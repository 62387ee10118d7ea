using UnityEngine;

public class Rock : MonoBehaviour
{
    public GameObject destructionParticlePrefab;

    void Start()
    {
        Destroy(gameObject, 8f);
    }

    /// <summary>
    /// Every destruction spawns the particle, including the 8-second timeout, but not the
    /// teardown when its scene unloads or the application quits.
    /// </summary>
    void OnDestroy()
    {
        if (destructionParticlePrefab != null && gameObject.scene.isLoaded)
        {
            Instantiate(destructionParticlePrefab, transform.position, Quaternion.identity);
        }
    }
}
