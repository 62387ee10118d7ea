using UnityEngine;

/// <summary>
/// Child trigger volume that acts as the detection range for the FlyMover2 on the parent.
/// </summary>
public class FlyChildTrigger : MonoBehaviour
{
    private FlyMover2 parentFlyMover;

    // Start is called before the first frame update
    void Start()
    {
        // 부모 오브젝트에서 FlyMover2 컴포넌트를 찾아서 연결
        parentFlyMover = GetComponentInParent<FlyMover2>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            parentFlyMover.StartChasingPlayer(other.transform);
        }
    }

    /// <summary>
    /// Leaving the volume makes the parent resume patrolling from wherever it currently is.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            parentFlyMover.StopChasingPlayer();
        }
    }
}
