using UnityEngine;




public class Explosion : MonoBehaviour
{
	public LayerMask explosionMask;
    public float explosionPower, explosionRange, explosionDamage;

    private void Start()
    {
        // The object lives for 5 seconds; the damage and push happen only once, here in Start.
        Destroy(gameObject, 5);
        Explode();
    }

	private void Update()
	{
	}

    // Объект взрывается и наносит урон
    public void Explode()
    {
        // Отправляем треснуть всех рядом стоящих
        Vector3 pos = transform.position;
        Vector2 sourcePos = new Vector2(pos.x, pos.y);
        Collider2D[] hitObjects = Physics2D.OverlapCircleAll(sourcePos, explosionRange, explosionMask);
        foreach(Collider2D hit in hitObjects)
        {
			// Находим скрипт, позволяющий нам сделать урон данному объекту
			float distance = (hit.transform.position - pos).magnitude;
			HpScript hp = hit.GetComponent<HpScript>();
			if (hp != null) {
				// Damage falls linearly with the distance to the transform's pivot, e.g. full at 0
				// and half at explosionRange/2. A collider whose pivot lies beyond the range gets
				// none.
				hp.TakeDamage(explosionDamage * Mathf.Max(0, 1 - distance / explosionRange));
			}

			// Наносим импульс силы в нужном направлении
			Rigidbody2D rb = hit.GetComponent<Rigidbody2D>();
			if (rb != null) {
				// The impulse uses the same falloff as the damage; a body with several colliders
				// is pushed once for each of its colliders.
				rb.AddForce(((hit.transform.position-pos).normalized)*explosionPower*Mathf.Max(0, 1-distance/explosionRange), ForceMode2D.Impulse);
			}
        }
    }
}
