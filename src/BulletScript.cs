/*
 * Fades this object's sprite from opaque to fully transparent over 0.2 seconds, then destroys the
 * object.
 */
using UnityEngine;




public class BulletScript : MonoBehaviour
{
    private float lifetime;
    private SpriteRenderer sr;
    private float BaseLifetime = 0.2f;

    private void Start()
    {
        lifetime = BaseLifetime;
        sr = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        lifetime -= Time.deltaTime;
        // Alpha is the remaining fraction of the lifetime; for example, 0.1 s left gives 0.5.
        sr.color = new Color(1, 1, 1, lifetime / BaseLifetime);
        if (lifetime < 0)
            Destroy(gameObject);
    }
}
