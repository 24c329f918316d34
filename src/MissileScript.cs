/*
 * A homing 2D missile: each frame it turns a fixed angle toward the target, and each physics step
 * pushes its rigidbody along the facing saved by the last Update. On its first collision it pushes
 * nearby rigidbodies outward, spawns an effect and destroys itself.
 */
using UnityEngine;

public class MissileScript : MonoBehaviour
{
    private Vector3 orientation = default;

    public GameObject target;

    public float rotationSpeed = default;
    public float flyingForce = default;
    public float explosionPower = default;
    public float explosionRange = default;


    public LayerMask physicalObjectsMask;
    public LayerMask playerMask;
    public GameObject explosionPrefab;


    private Rigidbody2D rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        SeekTarget();
    }

    private void SeekTarget()
    {
        orientation = gameObject.transform.up;
        Vector3 directionToTarget = (target.transform.position - gameObject.transform.position).normalized;

        // 2D cross product of target direction and facing; e.g. facing up (0,1) with the target to
        // the right (1,0) gives 1, so the missile turns clockwise toward it.
        float sign = directionToTarget.x * orientation.y - directionToTarget.y * orientation.x;

        gameObject.transform.RotateAround(transform.position, Vector3.back,rotationSpeed * Mathf.Sign(sign));
    }

    private void FixedUpdate()
    {
        // Before the first Update this is zero, and normalizing zero gives zero, so there is no
        // thrust.
        Vector2 forceDirection = new Vector2(orientation.x, orientation.y);
        rb.AddForce(forceDirection.normalized * flyingForce);
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        Explode(transform.position, explosionPower, explosionRange);
        Destroy(gameObject);
    }

    public void Explode(Vector3 position, float power, float range)
    {
        Vector2 center = new Vector2(position.x, position.y);
        Debug.Log(range);
        Collider2D[] cols = Physics2D.OverlapCircleAll(center, range, physicalObjectsMask + playerMask);

        foreach (Collider2D c in cols)
        {
            Rigidbody2D rb = c.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                float distance = (c.transform.position - position).magnitude;
                // The impulse falls linearly with distance: range 4 and distance 1 give 0.75 of
                // power, and it is zero at or beyond range.
                rb.AddForce((c.transform.position - position).normalized * power * Mathf.Max(0f, 1f - distance / range), ForceMode2D.Impulse);

            }

        }
        GameObject breakEffect = Instantiate(explosionPrefab, position, Quaternion.Euler(0f, 90f, 0f));
        // The effect is removed after 10 seconds.
        Destroy(breakEffect, 10f);
    }

}
