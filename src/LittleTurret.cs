/*
 * Controls an enemy turret that aims at and shoots the object named Alice. Each active frame it
 * casts a ray toward her; while she is visible, it rotates toward her, updates a laser sight and
 * fires bursts of hitscan shots with reload pauses. Otherwise it drifts between wandering
 * waypoints. Activate(false) or Boom stop all of this by clearing active.
 */
using UnityEngine;

public class LittleTurret : MonoBehaviour
{
    public float rotationSpeed = 1;
    /// <summary>
    /// Reload progress gained per second; at 0.2 a full reload takes 5 seconds.
    /// </summary>
    private float reloadSpeed = 0.2f;

    public GameObject target;
    private GameObject alice;
    public GameObject[] wanderingTargets;
    public float wanderingForce;
    public float wanderingNextTargetDistance;
    private int wanderingInd;
    private bool aliceInSight = true;
    public bool active = true;

    public LayerMask physicalObjectsLayerMask;
    public LayerMask playerMask;
    public LayerMask structuralObjectsMask;

    public float shotForce;
    public float shotDamage;
    public GameObject laserSight;
    public GameObject BulletPrefab;
    public GameObject sparksPrefab;
    public GameObject firePrefab;

    private Rigidbody2D targetRigidbody;
    private Rigidbody2D aliceRigidbody;
    public GameObject[] gunpoints;
    private Vector3 orientation = new Vector3(0, -1, 0);
    private float shotCD;
    public float shotDispersion;
    private int bulletsAmount;
    private float reloadProcess;
    private SpriteRenderer laserSprite;
    private Rigidbody2D rb;


    void Start()
    {
        target = GameObject.Find("Alice");
        targetRigidbody = target.GetComponent<Rigidbody2D>();
        alice = GameObject.Find("Alice");
        aliceRigidbody = alice.GetComponent<Rigidbody2D>();
        rb = GetComponent<Rigidbody2D>();
        laserSprite = laserSight.GetComponent<SpriteRenderer>();
        wanderingInd = 0;
    }

    public void Activate(bool newState)
    {
        active = newState;
    }

    public void Boom()
    {
        Activate(false);
    }

    void Wander()
    {
        // Steers with a force toward the current waypoint; on arrival it stops and moves to the
        // next one, wrapping to the first, so with three waypoints the order is 0, 1, 2, 0.
        Vector3 wanderDir = wanderingTargets[wanderingInd].transform.position - transform.position;
        rb.AddForce(wanderDir.normalized*wanderingForce);
        if (wanderDir.magnitude <= wanderingNextTargetDistance)
        {
            rb.velocity = Vector3.zero;
            wanderingInd++;
            if (wanderingInd + 1 > wanderingTargets.Length)
            {
                wanderingInd = 0;
            }
        }
    }

    void Operate()
    {
        //Turret rotation
        SeekTarget();
        LaserSight();
        shotCD -= Time.deltaTime;
        // Checks if there is ammo then fires

        if (bulletsAmount <= 0)
        {
            reloadProcess += Time.deltaTime * reloadSpeed;
            if (reloadProcess >= 1f)
            {
                bulletsAmount = Random.Range(6, 8);
                reloadProcess = 0;
            }
        } 
        else
        if (shotCD <= 0)
        {
            Shot(orientation);
            shotCD = Random.Range(0.04f, 0.09f);
            bulletsAmount--;
        }
    }

    void Update()
    {
        if (!active)
            return;
        LookForAlice();
        // The turret fires while Alice is in sight; otherwise it patrols.
        if (aliceInSight)
        {
            Operate();
        } else
        {
            Wander();
        }
    }

    void LookForAlice()
    {
        Vector3 directionToAlice = (Vector3)(aliceRigidbody.worldCenterOfMass) - transform.position;
        directionToAlice = directionToAlice.normalized;
        // The ray starts 10 units out toward Alice and stops at the first player or structural
        // collider, so a wall in between hides her; losing sight also discards reload progress.
        RaycastHit2D raycastHit2D = Physics2D.Raycast(transform.position + directionToAlice * 10, directionToAlice * 2, 1000, playerMask + structuralObjectsMask);
        if (raycastHit2D.collider != null && raycastHit2D.collider.gameObject.name == "Alice")
        {
            aliceInSight = true;
        } 
        else
        {
            aliceInSight = false;
            reloadProcess = 0;
        }
    }

    void SeekTarget()
    {
        orientation = gameObject.transform.up;
        Vector3 diff = ((Vector3)(targetRigidbody.worldCenterOfMass) - transform.position).normalized;

        // The z component of the 2D cross product tells which side of the barrel the target lies
        // on, and the turret turns rotationSpeed degrees per frame that way; a target right of an
        // upward barrel gives +1 and a clockwise turn.
        float sign = diff.x * orientation.y - diff.y * orientation.x;
        gameObject.transform.RotateAround(transform.position, Vector3.back, rotationSpeed * Mathf.Sign(sign));
    }

    void LaserSight()
    {
        // The beam fades in as the reload progresses; reloadProcess stays below 1 here, so alpha
        // stays under (1/1.3)² ≈ 0.59.
        laserSprite.color = new Color(1, 0, 0, Mathf.Pow(reloadProcess / 1.3f, 2));
        RaycastHit2D hit = Physics2D.Linecast(transform.position + orientation * 10, transform.position + orientation * 100000, physicalObjectsLayerMask + playerMask + structuralObjectsMask);
        // A beam that hits nothing runs to the end of the line.
        var RaycastV = hit.collider != null ? new Vector3(hit.point.x, hit.point.y, 0) : transform.position + orientation * 100000;
        // The sprite is centred between the turret and the end point, with its up axis along the
        // barrel, and stretched to the length: 720 units give a y scale of 100.
        laserSight.transform.SetPositionAndRotation((RaycastV + transform.position) / 2, Quaternion.LookRotation(Vector3.forward, orientation));
        laserSight.transform.localScale = new Vector3(2, (RaycastV - transform.position).magnitude / 7.2f, 1); 
    }

    void Shot(Vector3 orient)
    {
        foreach(var gunpoint in gunpoints)
        {
            // Each gunpoint fires along the aim plus a random offset of length shotDispersion; the
            // direction is not normalized, so the impulse is shotForce times its length.
            var randv = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0).normalized * shotDispersion;
            var shotDirection = orient + randv;
            var forceV = new Vector2((shotDirection * shotForce).x, (shotDirection * shotForce).y);
            var hits = Physics2D.LinecastAll(transform.position + shotDirection * 10, transform.position + shotDirection * 1000, physicalObjectsLayerMask + playerMask + structuralObjectsMask);
            // Only the first entry of the cast is used: it receives the impulse and damage and
            // gets a stretched tracer and sparks; with no hit, nothing is spawned for that
            // gunpoint.
            if (hits.Length > 0)
            {
                var hit = hits[0];
                var targetRb = hit.rigidbody;
                if (targetRb != null)
                {
                    targetRb.AddForceAtPosition(forceV, hit.point, ForceMode2D.Impulse);
                }

                var hp = hit.collider.gameObject.GetComponent<HpScript>();
                if (hp != null)
                {
                    hp.TakeDamage(shotDamage);
                }

                var RaycastV = new Vector3(hit.point.x, hit.point.y, 0);
                var bullet = Instantiate(BulletPrefab);
                bullet.transform.SetPositionAndRotation((RaycastV + transform.position) / 2, Quaternion.LookRotation(Vector3.forward, shotDirection));
                bullet.transform.localScale = new Vector3(1, (RaycastV - transform.position).magnitude / 7.2f, 1);
                Instantiate(sparksPrefab, RaycastV, Quaternion.identity);

                var fire = Instantiate(firePrefab, gunpoint.transform.position, Quaternion.identity);
                // The muzzle flash is removed after 0.05 seconds.
                Destroy(fire, 0.05f);
            }
        }
    }
}
