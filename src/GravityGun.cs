/*
 * Drives the player's gravity gun: a charged push, a pull that drags, grabs or anchors to objects,
 * and a chronosphere placed at the cursor. Update reads input and charges the push, then on
 * release stores the charge in pushForceFinal. The next FixedUpdate spends that charge as impulses
 * on bodies in a cone toward the mouse and as recoil on the player. While pull is held,
 * FixedUpdate casts a line to the mouse and may create a spring joint holding a light object or a
 * fixate joint tying the player to a surface. Update tears these joints down on release and starts
 * the pull cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

public class GravityGun : MonoBehaviour {
    [Range(0.0f, 1.0f)]
    public float soundsVolume = 1.0f;

    public GameObject pushChargingEffect;
    public GameObject pushFullyChargedEffect;
    public GameObject pushFireEffect;
    public GameObject pushFireFullyChargedEffect;
    public GameObject pullFireEffect;
    public RippleEffectRenderer rippleEffectRenderer;
    public GameObject chronosphere;

    public AudioClip pushChargingSound;
    public AudioClip pushFullyChargedSound;
    public AudioClip pushFireSound;
    public AudioClip pushFireFullyChargedSound;
    public AudioClip pullStartSound;
    public AudioClip pullFireSound;
    public AudioClip chronosphereStartSound;
    public AudioClip chronosphereActiveSound;

    public LayerMask physicalObjectsLayerMask;

    public float pushMaxDistance = 3000.0f;
    public float pushForceMin = 1.0f;
    public float pushForceMax = 1000.0f;
    public float pushChargeTime = 5.0f;
    public float pushRecoilFactor = 0.1f;
    /// <summary>
    /// Full width of the push cone in degrees; FixedUpdate accepts objects up to half of it on
    /// either side of the aim, so 60 means ±30°.
    /// </summary>
    public float pushSectorAngle = 60.0f;

    public float pullForce = 1000.0f;
    public float pullStaticObjectMass = 500.0f;
    public float pullReverseForceFactor = 0.001f;
    /// <summary>
    /// Distance threshold shared by the pull: hits closer than this can fixate and are not dragged,
    /// and light objects whose centre of mass is this close to the hold point get grabbed.
    /// </summary>
    public float pullMinMagnitude = 20.0f;
    public float pullHoldMaxMass = 100.0f;
    public float pullMinMassToFixate = 200.0f;
    public float pullHoldMass = 5.0f;
    public float pullHoldLinearDrag = 100.0f;
    public float pullHoldJointFrequency = 10.0f;
    public float pullHoldJointBreakForce = 100000.0f;
    public float pullCooldown = 1.0f;
    public float pullFixateJointFrequency = 10.0f;
    public float pullFixateJointForce = 100000.0f;
    public float pullFixateGunAngle = 80.0f;
    public float pullMaxResultantForce = 1000000.0f;

    public float chronoSphereLifetime = 10.0f;

    protected Transform player;
    protected Rigidbody2D playerRigidBody;
    protected PixelArtCamera pixelArtCamera;
    protected AliceHandsOnGun aliceHandsOnGun;
    protected Transform muzzleEnding;
    protected Transform pullHold;
    protected MultipleAudioSources multipleAudioSources;

    protected List<GameObject> playingEffects;
    protected List<GameObject> effectsToRemove;

    protected GameObject curPushChargingEffect;
    protected GameObject curPushFullyChargedEffect;
    protected GameObject curPullFireEffect;
    /// <summary>
    /// Zero while the push is idle; a positive value marks a charge in progress, which is what lets
    /// the release branch in Update fire.
    /// </summary>
    protected float pushForceCharged;
    /// <summary>
    /// Charge handed from Update to FixedUpdate; FixedUpdate applies it in one step and resets it
    /// to zero.
    /// </summary>
    protected float pushForceFinal;
    protected float pushChargeCurTime;
    protected SpringJoint2D pulledObjectJoint;
    protected Joint2D pullFixateJoint;
    protected Vector2 pulledObjectAnchor;
    /// <summary>
    /// Seconds until pull may be used again; it is clamped to exactly zero because both pull checks
    /// compare it with 0.0f.
    /// </summary>
    protected float pullCooldownTime;
    protected GameObject activeChronosphere;
    protected float curChronosphereTime;

    /// <summary>
    /// Caches the player body from the parent chain and the MuzzleEnding child with its PullHold
    /// child; the effect lists must exist before Update first runs.
    /// </summary>
    protected void Start() {
        playerRigidBody = GetComponentInParent<Rigidbody2D>();
        player = playerRigidBody.transform;
        pixelArtCamera = Camera.main.GetComponent<PixelArtCamera>();
        aliceHandsOnGun = GetComponentInParent<AliceHandsOnGun>();
        muzzleEnding = transform.Find("MuzzleEnding");
        pullHold = muzzleEnding.transform.Find("PullHold");
        multipleAudioSources = GetComponent<MultipleAudioSources>();

        playingEffects = new List<GameObject>();
        effectsToRemove = new List<GameObject>();
    }

    protected void Update() {
        // Charging continues only while push is held and the player is not fixated; any other
        // frame with a positive charge falls to the release branch.
        if (!IsPullFixateActive() && Input.GetButton("GravityPush")) {
            // First frame of a new charge: seeding it with the minimum makes it positive, so even
            // a one-frame tap fires a push on release.
            if (pushForceCharged == 0) {
                pushForceCharged = pushForceMin;
                if (curPushChargingEffect != null) {
                    Destroy(curPushChargingEffect);
                    curPushChargingEffect = null;
                }
                if (pushChargingEffect != null) {
                    curPushChargingEffect = Instantiate(pushChargingEffect, muzzleEnding, false);
                    multipleAudioSources.Play(pushChargingSound, soundsVolume);
                }
            }
            // Lerp clamps its fraction, so the charge ramps linearly and then stays at the
            // maximum; with min 1, max 1000 and 5 s, it is 500.5 after 2.5 s. The time is read
            // before it advances, so the first frame gives exactly the minimum.
            pushForceCharged = Mathf.Lerp(pushForceMin, pushForceMax, pushChargeCurTime / pushChargeTime);
            pushChargeCurTime += Time.deltaTime;

            // A charge within 0.001 of the maximum counts as full; the null check starts the
            // full-charge effect and looping sound only once.
            if (Mathf.Abs(pushForceCharged - pushForceMax) < 0.001f) {
                if (curPushFullyChargedEffect == null && pushFullyChargedEffect != null) {
                    curPushFullyChargedEffect = Instantiate(pushFullyChargedEffect, muzzleEnding, false);
                    multipleAudioSources.Play(pushFullyChargedSound, soundsVolume, true);
                }
            }
        } else if (pushForceCharged > 0.0f) {
            // Release: the charge moves into pushForceFinal for FixedUpdate, and the charge state
            // is reset for the next press.
            pushForceFinal = pushForceCharged;
            pushForceCharged = 0.0f;
            pushChargeCurTime = 0.0f;
            if (curPushChargingEffect != null) {
                Destroy(curPushChargingEffect);
                curPushChargingEffect = null;
                multipleAudioSources.Stop(pushChargingSound);
            }
            if (curPushFullyChargedEffect != null) {
                Destroy(curPushFullyChargedEffect);
                curPushFullyChargedEffect = null;
                multipleAudioSources.Stop(pushFullyChargedSound);
            }

            // A full charge uses the stronger effect and sound; either kind adds a ripple wave at
            // the muzzle along the hands' angle.
            if (Mathf.Abs(pushForceFinal - pushForceMax) < 0.001f) {
                if (pushFireFullyChargedEffect != null) {
                    GameObject fireEffect = Instantiate(pushFireFullyChargedEffect, muzzleEnding, false);
                    playingEffects.Add(fireEffect);
                    multipleAudioSources.Play(pushFireFullyChargedSound, soundsVolume);

                    // A mirrored player (negative x scale) mirrors the hands' angle: it is negated
                    // and turned half a turn. Adding or subtracting 180 gives the same direction.
                    float rippleAngle = aliceHandsOnGun.GetHandsAngle() * player.transform.localScale.x +
                        (player.transform.localScale.x < 0 ? 180.0f : 0);
                    rippleEffectRenderer.MakeWave(muzzleEnding.transform.position, rippleAngle);
                }
            } else if (pushFireEffect != null) {
                GameObject fireEffect = Instantiate(pushFireEffect, muzzleEnding, false);
                playingEffects.Add(fireEffect);
                multipleAudioSources.Play(pushFireSound, soundsVolume);

                float rippleAngle = aliceHandsOnGun.GetHandsAngle() * player.transform.localScale.x -
                    (player.transform.localScale.x < 0 ? 180.0f : 0);
                rippleEffectRenderer.MakeWave(muzzleEnding.transform.position, rippleAngle);
            }
        }

        // A fire effect stays while any of its child particle systems still plays; once none does,
        // it is destroyed and queued for removal.
        foreach (GameObject effectObject in playingEffects) {
            bool isPlaying = false;
            foreach (ParticleSystem particleSystem in effectObject.GetComponentsInChildren<ParticleSystem>()) {
                if (particleSystem.isPlaying) {
                    isPlaying = true;
                    break;
                }
            }
            if (!isPlaying) {
                Destroy(effectObject);
                effectsToRemove.Add(effectObject);
            }
        }

        // Removal happens after the scan because a list cannot be changed while a foreach walks
        // it.
        foreach (GameObject effectObject in effectsToRemove) {
            playingEffects.Remove(effectObject);
        }

        // Pull held and off cooldown: the beam effect and sounds start once, and an existing hold
        // joint is maintained here, while FixedUpdate creates new joints.
        if (pullCooldownTime == 0.0f && Input.GetButton("GravityPull")) {
            if (curPullFireEffect == null) {
                curPullFireEffect = Instantiate(pullFireEffect, muzzleEnding, false);
                multipleAudioSources.Play(pullStartSound, soundsVolume);
                multipleAudioSources.Play(pullFireSound, soundsVolume, true);
            }
            if (pulledObjectJoint) {
                // A hold joint whose body is gone is released: the body's parameters are restored
                // and the cooldown starts before the joint is destroyed.
                if (!pulledObjectJoint.connectedBody) {
                    OnHoldBreak();
                    Destroy(pulledObjectJoint);
                    pulledObjectJoint = null;
                } else {
                    // The hold point moves with the aim, so the anchor is recomputed every frame;
                    // the anchor is in the player's local frame, and multiplying x by the x scale
                    // mirrors the world offset for a flipped player.
                    pulledObjectAnchor = pullHold.transform.position - player.position;
                    pulledObjectAnchor.x *= player.localScale.x;
                    pulledObjectJoint.anchor = pulledObjectAnchor;
                }
            }
        } else {
            // Pull released or on cooldown: stop the beam, drop any held object and detach any
            // fixate joint, each of which starts the cooldown.
            if (curPullFireEffect) {
                Destroy(curPullFireEffect);
                curPullFireEffect = null;
                multipleAudioSources.Stop(pullFireSound);
            }
            if (pulledObjectJoint) {
                OnHoldBreak();
                Destroy(pulledObjectJoint);
                pulledObjectJoint = null;
            }
            if (pullFixateJoint) {
                Destroy(pullFixateJoint);
                pullFixateJoint = null;
                pullCooldownTime = pullCooldown;
            }
        }

        // The cooldown counts down and is clamped at zero.
        pullCooldownTime -= Time.deltaTime;
        if (pullCooldownTime < 0.0f) {
            pullCooldownTime = 0.0f;
        }

        // When the lifetime runs out, the chronosphere and its looping sound are removed and the
        // timer is clamped at zero.
        curChronosphereTime -= Time.deltaTime;
        if (curChronosphereTime <= 0.0f) {
            if (activeChronosphere) {
                Destroy(activeChronosphere);
                activeChronosphere = null;
                multipleAudioSources.Stop(chronosphereActiveSound);
            }
            curChronosphereTime = 0.0f;
        }

        Vector2 mousePositionOnScene = pixelArtCamera.ScreenToWorldPoint(Input.mousePosition);

        // Pressing again replaces the current chronosphere at the cursor and restarts its full
        // lifetime.
        if (Input.GetButtonDown("Chronosphere")) {
            if (activeChronosphere) {
                Destroy(activeChronosphere);
            }
            activeChronosphere = Instantiate(chronosphere, mousePositionOnScene, Quaternion.identity);
            curChronosphereTime = chronoSphereLifetime;
            multipleAudioSources.Play(chronosphereStartSound, soundsVolume);
            multipleAudioSources.Play(chronosphereActiveSound, soundsVolume, true);
        }
    }

    protected void FixedUpdate() {
        Vector2 ourPosition = transform.position;
        Vector2 mousePositionOnScene = pixelArtCamera.ScreenToWorldPoint(Input.mousePosition);

        Vector2 mouseDirection = mousePositionOnScene - ourPosition;

        // A stored push is spent in one step; a held object is released first, so it is flung with
        // the rest instead of staying on the spring.
        if (!IsPullFixateActive() && pushForceFinal > 0.0f) {
            if (pulledObjectJoint) {
                OnHoldBreak();
                Destroy(pulledObjectJoint);
                pulledObjectJoint = null;
            }

            // A circle cast with zero direction and distance returns every collider on the masked
            // layers within pushMaxDistance of the gun.
            RaycastHit2D[] hitResults = Physics2D.CircleCastAll(ourPosition,
                pushMaxDistance, Vector2.zero, 0.0f, physicalObjectsLayerMask);

            foreach (RaycastHit2D hitResult in hitResults) {
                Rigidbody2D rigidBody = hitResult.rigidbody;
                Collider2D collider = hitResult.collider;

                if (rigidBody == null) {
                    continue;
                }

                Vector2 objectPosition = rigidBody.worldCenterOfMass;
                Vector2 objectDirection = objectPosition - ourPosition;

                // Objects outside the cone around the aim are skipped; with the default 60°
                // sector, an object 40° off the aim is ignored.
                if (Mathf.Abs(Vector2.Angle(mouseDirection, objectDirection)) > pushSectorAngle / 2.0f) {
                    continue;
                }

                // The impulse points away from the gun and falls off with 1/distance: a charge of
                // 1000 on an object 50 units away gives an impulse of 20.
                Vector2 force = objectDirection.normalized * (1.0f / objectDirection.magnitude) * pushForceFinal;

                // The impulse lands at a random point around the centre of mass, within a radius
                // of the collider's smaller bounds side, so pushed objects also spin.
                Vector2 forcePoint = objectPosition + Random.insideUnitCircle *
                    Mathf.Min(collider.bounds.size.x, collider.bounds.size.y);

                rigidBody.AddForceAtPosition(force, forcePoint, ForceMode2D.Impulse);
            }

            // Recoil pushes the player opposite the aim: a charge of 1000 with factor 0.1 gives an
            // impulse of 100.
            Vector2 recoilForce = -mouseDirection.normalized * pushForceFinal * pushRecoilFactor;
            playerRigidBody.AddForce(recoilForce, ForceMode2D.Impulse);

            pushForceFinal = 0.0f;
        }

        Vector2 playerPosition = player.position;
        Vector2 muzzleEndingPosition = muzzleEnding.transform.position;
        Vector2 pullHoldPosition = pullHold.transform.position;

        // New pull work happens only with no fixate joint, no held object, zero cooldown and the
        // button held; each hit on the line from the gun to the cursor is handled in turn.
        if (!IsPullFixateActive() && pulledObjectJoint == null &&
            pullCooldownTime == 0.0f && Input.GetButton("GravityPull")) {
            RaycastHit2D[] hitResults = Physics2D.LinecastAll(ourPosition, mousePositionOnScene, physicalObjectsLayerMask);

            Vector2 reverseForce = Vector2.zero;

            float distance;
            float minDistance = float.PositiveInfinity;
            foreach (RaycastHit2D hitResult in hitResults) {
                Vector2 direction = ourPosition - hitResult.point;
                distance = direction.magnitude;
                if (distance < minDistance) {
                    minDistance = distance;
                }

                Rigidbody2D rigidBody = hitResult.rigidbody;
                if (rigidBody == null) {
                    // A static hit counts as a body of pullStaticObjectMass: at 50 units with
                    // force 1000 and mass 500 it adds 10000 before the factor below.
                    reverseForce += direction.normalized * (1.0f / distance) * pullForce * pullStaticObjectMass;

                    // Only a close hit above the gun anchors the player; the hands turn to the
                    // fixate angle first, and the muzzle position is read again because turning
                    // the hands moves it.
                    if (distance <= pullMinMagnitude) {
                        if (hitResult.point.y > transform.position.y) {
                            aliceHandsOnGun.SetHandsAngle(pullFixateGunAngle);
                            muzzleEndingPosition = muzzleEnding.transform.position;

                            // A target joint drags the player's muzzle point to the hit point with
                            // critical damping; returning here skips the reaction force for this
                            // step.
                            TargetJoint2D newFixateJoint = playerRigidBody.gameObject.AddComponent<TargetJoint2D>();
                            newFixateJoint.autoConfigureTarget = false;
                            // The anchor is local to the player, so a mirrored player mirrors it.
                            newFixateJoint.anchor = player.InverseTransformPoint(muzzleEndingPosition);
                            newFixateJoint.target = hitResult.point;
                            newFixateJoint.maxForce = pullFixateJointForce;
                            newFixateJoint.dampingRatio = 1.0f;
                            newFixateJoint.frequency = pullFixateJointFrequency;

                            pullFixateJoint = newFixateJoint;
                            return;
                        }
                    }
                } else if (rigidBody != null && rigidBody.mass >= pullMinMassToFixate) {
                    reverseForce += direction.normalized * (1.0f / distance) * pullForce * rigidBody.mass;

                    if (distance <= pullMinMagnitude) {
                        if (hitResult.point.y > transform.position.y) {
                            aliceHandsOnGun.SetHandsAngle(pullFixateGunAngle);
                            muzzleEndingPosition = muzzleEnding.transform.position;

                            // A zero-length distance joint ties the muzzle to the hit point on the
                            // body, so the player hangs from it and follows it; the joint breaks
                            // above pullFixateJointForce.
                            DistanceJoint2D newFixateJoint = playerRigidBody.gameObject.AddComponent<DistanceJoint2D>();
                            newFixateJoint.connectedBody = rigidBody;
                            newFixateJoint.anchor = player.InverseTransformPoint(muzzleEndingPosition);
                            newFixateJoint.connectedAnchor = rigidBody.transform.InverseTransformPoint(hitResult.point);
                            newFixateJoint.autoConfigureDistance = false;
                            newFixateJoint.distance = 0.0f;
                            newFixateJoint.breakForce = pullFixateJointForce;

                            pullFixateJoint = newFixateJoint;
                            return;
                        }
                    }
                } else if (!IsPullFixateActive()) {
                    // A light body already near the hold point is grabbed only if it has
                    // RigidbodyOriginalParams, since OnHoldBreak restores its mass, gravity and
                    // drag from that component.
                    if (rigidBody.mass < pullHoldMaxMass && (rigidBody.worldCenterOfMass - pullHoldPosition).magnitude < pullMinMagnitude) {
                        if (rigidBody.transform.GetComponent<RigidbodyOriginalParams>() != null) {
                            // The body is snapped to the hold point at rest, made light and
                            // heavily damped with gravity off, then sprung to the player with zero
                            // rest length.
                            rigidBody.velocity = Vector2.zero;
                            rigidBody.angularVelocity = 0.0f;
                            rigidBody.position = pullHoldPosition;

                            rigidBody.mass = pullHoldMass;
                            rigidBody.drag = pullHoldLinearDrag;
                            rigidBody.gravityScale = 0.0f;
                            pulledObjectJoint = playerRigidBody.gameObject.AddComponent<SpringJoint2D>();
                            pulledObjectJoint.connectedBody = rigidBody;
                            pulledObjectAnchor = pullHoldPosition - playerPosition;
                            pulledObjectAnchor.x *= player.localScale.x;
                            pulledObjectJoint.anchor = pulledObjectAnchor;
                            pulledObjectJoint.connectedAnchor = rigidBody.centerOfMass;
                            pulledObjectJoint.autoConfigureDistance = false;
                            pulledObjectJoint.distance = 0.0f;
                            pulledObjectJoint.dampingRatio = 1.0f;
                            pulledObjectJoint.frequency = pullHoldJointFrequency;
                            pulledObjectJoint.breakForce = pullHoldJointBreakForce;
                        }
                        continue;
                    }

                    // Farther bodies are pulled toward the gun at the hit point with 1/distance
                    // falloff, so pullForce 1000 at 100 units gives 10; the reaction adds that
                    // force times the body's mass.
                    if (distance >= pullMinMagnitude) {
                        Vector2 force = direction.normalized * (1.0f / distance) * pullForce;
                        rigidBody.AddForceAtPosition(force, hitResult.point);
                        reverseForce += force * rigidBody.mass;
                    }
                }
            }

            // The summed reaction is scaled, capped in magnitude and applied negated, pulling the
            // player toward what it pulls on; the wall example becomes 10000 × 0.001 = 10.
            if (reverseForce != Vector2.zero) {
                reverseForce *= pullReverseForceFactor;
                if (reverseForce.magnitude > pullMaxResultantForce) {
                    reverseForce = reverseForce.normalized * pullMaxResultantForce;
                }
                playerRigidBody.AddForce(-reverseForce);
            }
        }
    }

    /// <summary>
    /// A fixate joint blocks push charging, the push impulse and new pull casts.
    /// </summary>
    public bool IsPullFixateActive() {
        return pullFixateJoint != null;
    }

    /// <summary>
    /// Restores a held body's original parameters and starts the pull cooldown; it does not destroy
    /// the joint, which callers do after it.
    /// </summary>
    public void OnHoldBreak() {
        if (!pulledObjectJoint) {
            return;
        }
        Rigidbody2D rigidBody = pulledObjectJoint.connectedBody;
        if (rigidBody) {
            // Only bodies with RigidbodyOriginalParams are grabbed, so the lookup finds one for a
            // held body.
            RigidbodyOriginalParams.Params originalParams = rigidBody.transform.GetComponent<RigidbodyOriginalParams>().GetOriginalParams();
            rigidBody.mass = originalParams.mass;
            rigidBody.gravityScale = originalParams.gravityScale;
            rigidBody.drag = originalParams.linearDrag;
            rigidBody.angularDrag = originalParams.angularDrag;
        }
        pullCooldownTime = pullCooldown;
    }
}
