/*
 * Tracks an object's hit points: they regenerate each frame up to the maximum and drop on
 * TakeDamage calls and collisions. On reaching zero the object may spawn an explosion, may be
 * destroyed, and switches off a LittleTurret on it.
 */
using UnityEngine;

public class HpScript : MonoBehaviour
{
    public float maxHP;
    private float currentHP;
    public float regenHP;
    public bool showHPInterface;
    public Texture HpEmpty;
    public Texture HpFull;

    public bool explodeOnDeath;
    public GameObject explosionPrefab;
    public LayerMask structuralObjectsMask;
    private Vector2 lastVelocity;
    public bool destroyOnDeath;
    public float damageOnImpactK;
    public float velocityTreshold;
    private Rigidbody2D rigidbodyComponent;

    public void TakeDamage(float dmg)
    {
        // Death comes once, when the HP first reaches zero.
        bool wasAlive = currentHP > 0;
        currentHP -= dmg;
        if (wasAlive && currentHP <= 0)
        {
            Death();
        }
    }

    void Start()
    {
        if (damageOnImpactK > 0)
        {
            rigidbodyComponent = GetComponent<Rigidbody2D>();
        }
        currentHP = maxHP;
    }

    void Update()
    {
        
        // Regeneration is capped at maxHP.
        currentHP = Mathf.Min(currentHP + Time.deltaTime * regenHP, maxHP);
    }

    private void Explode(Vector3 position)
    {
        Instantiate(explosionPrefab, position, Quaternion.Euler(0, 90, 0));
    }

    private void Death()
    {

        if (explodeOnDeath)
        {
            Explode(transform.position);
        }

        if (destroyOnDeath)
        {
            Destroy(gameObject);
        }

        // Destroy takes effect at the end of the frame, so the turret can still be found here.
        LittleTurret turret = GetComponent<LittleTurret>();
        if (turret!=null)
        {
            turret.Boom();
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // Damage grows with the square of impact speed: a relative speed of 100 with
        // damageOnImpactK 10 gives 10000 × 10 / 100000 = 1.
        float damage = Mathf.Pow(coll.relativeVelocity.magnitude,2)*damageOnImpactK/100000;
        TakeDamage(damage);
    }

    void OnGUI()
    {
        if (showHPInterface)
        {
            GUI.DrawTexture(new Rect(Screen.width - 120, Screen.height - 60, 100, 40), HpEmpty);
            // The full bar is drawn over the empty one, with its width scaled by HP: 25 of 100 HP
            // gives 25 pixels.
            GUI.DrawTexture(new Rect(Screen.width - 120, Screen.height - 60, 100 * currentHP / maxHP, 40), HpFull);
        }
    }
}
