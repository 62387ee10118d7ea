/*
 * Passes player trigger contact from this child collider to the FadeBlock on a parent object,
 * calling TriggerFadeOut both on entry and on every physics step the player stays inside.
 */
using UnityEngine;

public class FadeBlockChild : MonoBehaviour
{
    private FadeBlock parentFadeBlock;

    void Start()
    {
        // 부모 오브젝트의 FadeBlock 스크립트 참조
        parentFadeBlock = GetComponentInParent<FadeBlock>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            parentFadeBlock.TriggerFadeOut();
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            parentFadeBlock.TriggerFadeOut();
        }
    }
}
