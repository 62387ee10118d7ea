using UnityEngine;

public class Rock : MonoBehaviour
{
    public GameObject destructionParticlePrefab;

    void Start()
    {
        Destroy(gameObject, 8f);
    }

    /// <summary>
    /// Every destruction spawns the particle, including the 8-second timeout.
    /// </summary>
    void OnDestroy()
    {
        if (destructionParticlePrefab != null)
        {
            Instantiate(destructionParticlePrefab, transform.position, Quaternion.identity);
        }
    }
}
