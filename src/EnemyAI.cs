/*
 * Runs an enemy whose sight comes from its own ray scans. A coroutine fires a grid of rays from
 * eyeLine and leaves red dots that last one second. A ray landing on a "Player"-tagged object sets
 * canSeePlayer. Update runs sight, movement, audio, animation and contact handling in that order,
 * and these share timers such as timeSinceSeenPlayer and timeLookingAtPlayer. Chasing starts after
 * more than 4 s of sight, goes on for up to 4 s after sight is lost, and can also follow the
 * player's hit rate reported by Mechanics. On contact it freezes both sides, forces a dense player
 * scan, then reloads the level or loads "Menu".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyAI : MonoBehaviour
{
    /// <summary>
    /// Grid size of a scan (XDots by YDots rays), with XScale and YScale setting the angular
    /// spread. They are floats, so the half-width math in the coroutine stays fractional.
    /// </summary>
    public float XDots = 20;
    public float YDots = 20;
    public float XScale = 0.5f;
    public float YScale = 0.5f;
    public Animator attatchedAnimator;
    public AudioSource summoningAudio;
    public AudioSource scanLineAudio;
    public AudioSource huntAudio;
    public AudioSource killNoise;
    public bool canSeePlayer;
    public Transform eyeLine;
    public GameObject pointDot;
    bool scanning;
    public Material redGlow;
    public LayerMask layerMask;
    float timeSinceSeenPlayer;
    float timeSinceLastScan;
    float timeLookingAtPlayer;
    Mechanics player;
    NavMeshAgent navMeshAgent;
    int timesPlayerSpotted;
    bool chasing;
    float heardNoiseChaseTimer;
    float heardNoiseChaseTimerStart;
    /// <summary>
    /// A value of -1 means no kill has happened yet; otherwise it holds the level time of the kill.
    /// </summary>
    float killTime = -1;
    /// <summary>
    /// When set, the enemy chases every frame, and the death sequence loads "Menu" instead of
    /// reloading the level.
    /// </summary>
    public bool constantCanSeePlayer;
    TextMenuManager textMenuManager;
    float origionalSpeed;


    // Start is called before the first frame update
    void Start()
    {
        player = FindObjectOfType<Mechanics>();
        navMeshAgent = GetComponent<NavMeshAgent>();
        textMenuManager = FindObjectOfType<TextMenuManager>();
        origionalSpeed = navMeshAgent.speed;
    }

    // Update is called once per frame
    void Update()
    {
        EyeSight();
        Movement();
        Audio();
        SelfAnimation();
        Interactions();
    }

    void Interactions()
    {
        // Six seconds after a kill, the scene changes even if the forced player scan hasn't ended.
        if (Time.timeSinceLevelLoad - killTime > 6 && killTime != -1)
        {
            if (!constantCanSeePlayer)
            {
                Application.LoadLevel(Application.loadedLevelName);
            }
            else
            {
                Application.LoadLevel("Menu");
            }
        }

        // A speed of 0 acts as a latch. Once contact has zeroed the speed, this branch runs every
        // later frame even if the two move apart. The inner speed > 0 test makes the push-back,
        // kill sound and killTime happen only on the first contact frame.
        if (Vector3.Distance(transform.position, player.transform.position) < 2 || navMeshAgent.speed == 0)
        {
            if (navMeshAgent.speed > 0)
            {
                // Pushes the player half a unit backward along the player's own facing.
                player.transform.position = player.transform.position - player.transform.forward / 2;
                killNoise.Play();
                killTime = Time.timeSinceLevelLoad;
            }

            summoningAudio.gameObject.SetActive(false);
            huntAudio.gameObject.SetActive(false);
            scanLineAudio.gameObject.SetActive(false);

            player.GetComponent<PlayerMovement>().disableMovement = true;
            player.attachedCamera.transform.LookAt(eyeLine);
            navMeshAgent.destination = transform.position;
            navMeshAgent.speed = 0;
            attatchedAnimator.enabled = false;
            eyeLine.transform.LookAt(player.attachedCamera.transform.position);
            FindObjectOfType<TextMenuManager>().PlayerDied();

            // Overrides the player's scan grid to a 40×40 pattern with scale 2, giving a much
            // wider and denser scan during the death sequence.
            player.YDots = 40;
            player.XDots = 40;
            player.XScale = 2;
            player.YScale = 2;
            // Mechanics zeroes timeSinceLastScan when a scan ends, so this restarts a player scan
            // just over 0.2 s after the previous one finishes. Mechanics.Scan ignores calls made
            // mid-scan.
            if (player.timeSinceLastScan > 0.2f + Time.deltaTime)
            {
                player.Scan();
                player.scanning = true;
            }
            // Usually this runs on the first frame after the forced scan ends, because that frame
            // lands before the next scan starts. A 40-row scan at 0.05 s per row takes about 2 s.
            if (!player.scanning)
            {
                if (!constantCanSeePlayer)
                {
                    Application.LoadLevel(Application.loadedLevelName);
                }
                else
                {
                    Application.LoadLevel("Menu");
                }
            }
        }
        else
        {
            // Speed rises by 0.2 for each recovered package; for example, a base of 3 with 2
            // packages gives 3.4.
            navMeshAgent.speed = origionalSpeed + textMenuManager.packagesRecovered * 0.2f;
        }
    }

    void SelfAnimation()
    {
        // Movement sets the destination to the enemy's own position to stop it, so any other
        // destination counts as walking.
        if (navMeshAgent.destination != transform.position)
        {
            attatchedAnimator.SetBool("walking", true);
        }
        else
        {
            attatchedAnimator.SetBool("walking", false);
        }
    }

    void Audio()
    {
        // The summoning sound turns off while the player has been in sight for under 4 s. It turns
        // on again only after 10 s out of sight, and in between it keeps its previous state.
        if (canSeePlayer && timeLookingAtPlayer < 4)
        {
            summoningAudio.enabled = false;
        }

        if (!canSeePlayer && timeSinceSeenPlayer > 10)
        {
            summoningAudio.enabled = true;
        }

        if (chasing)
        {
            huntAudio.enabled = true;
        }
        else
        {
            huntAudio.enabled = false;
        }
    }

    void Movement()
    {
        // Chases when the player has been in sight for more than 4 s, or was seen before and lost
        // under 4 s ago, or when constantCanSeePlayer forces it.
        if ((canSeePlayer && timeLookingAtPlayer > 4) || (timeSinceSeenPlayer < 4 && !canSeePlayer && (timesPlayerSpotted > 0)) || (constantCanSeePlayer))
        {
            navMeshAgent.destination = player.transform.position;
            chasing = true;
        }
        else
        {
            // The enemy heads for the player without setting chasing while the noise timer is
            // above 0.1 s and the player is out of sight. This also needs the player to have been
            // spotted before, or the level to have run past 120 s.
            if (heardNoiseChaseTimer > 0.1f && ((timesPlayerSpotted > 0 || (Time.timeSinceLevelLoad > 120)) && !canSeePlayer))
            {
                navMeshAgent.destination = player.transform.position;
            }
            else
            {
                navMeshAgent.destination = transform.position;
            }


            chasing = false;
        }

        // The timer is recomputed only when Mechanics publishes a new 10-second hit count. The
        // formula equals hits × max(√time × packages, 1) / 1000. Example: 400 hits at 100 s with 2
        // packages gives 400 × 20 / 1000 = 8 s of pursuit; with 0 packages the factor clamps to 1,
        // giving 0.4 s.
        if (heardNoiseChaseTimerStart != player.pingsInLast10Seoncds)
        {
            heardNoiseChaseTimerStart = player.pingsInLast10Seoncds;
            heardNoiseChaseTimer = heardNoiseChaseTimerStart / (1000f / Mathf.Clamp(Mathf.Sqrt(Time.timeSinceLevelLoad) * textMenuManager.packagesRecovered, 1, Mathf.Infinity));
        }

        if (!canSeePlayer && (timeSinceSeenPlayer > 4) && timesPlayerSpotted > 0)
        {
            attatchedAnimator.SetBool("scanning", true);
        }
        else
        {
            attatchedAnimator.SetBool("scanning", false);
        }

        // Counts down every frame; only whether it is above 0.1 matters, so going negative is
        // harmless.
        heardNoiseChaseTimer -= Time.deltaTime;

    }

    void EyeSight()
    {
        timeSinceSeenPlayer += Time.deltaTime;
        timeSinceLastScan += Time.deltaTime;

        // Once the player has been unseen for at least 5 s, the enemy rescans about every 4 s.
        // canSeePlayer is cleared first, so only a fresh hit sets it again.
        if (timeSinceSeenPlayer >= 5)
        {
            if (timeSinceLastScan > 4)
            {
                timeSinceLastScan = 0;

                canSeePlayer = false;
                Scan();
            }
        }

        // Because this branch zeroes timeSinceSeenPlayer, a seen player stays seen until the
        // direct line-of-sight ray below is blocked by something outside the player's hierarchy.
        if (canSeePlayer)
        {
            timeSinceSeenPlayer = 0;
            timeLookingAtPlayer += Time.deltaTime;

            RaycastHit hit;

            Vector3 direction = player.transform.position - eyeLine.transform.position;

            // Do the ray-cast
            if (Physics.Raycast(eyeLine.transform.position, direction, out hit, Vector3.Distance(eyeLine.transform.position, player.transform.position), layerMask))
            {
                if (hit.transform.root != player.transform.root)
                {
                    Debug.DrawRay(eyeLine.transform.position, direction, Color.cyan);
                    canSeePlayer = false;
                    navMeshAgent.destination = transform.position;
                }
            }
        }
        else
        {
            timeLookingAtPlayer = 0;
        }
    }

    /// <summary>
    /// Calls made while a scan coroutine is running are ignored, so scans never overlap.
    /// </summary>
    public void Scan()
    {
        if (scanning)
        {
            return;
        }
        StartCoroutine(SpawnDotCoroutine());
    }

    void SingleRay(Vector2 offset)
    {
        RaycastHit hit;


        // The direction is eyeLine's forward plus an offset in its local x/y and is not
        // normalised. An offset of 0.25 tilts the ray about 14° from forward.
        Vector3 direction = eyeLine.transform.forward + (eyeLine.transform.TransformDirection(new Vector3(offset.x, offset.y, 0)));

        // Do the ray-cast
        if (Physics.Raycast(eyeLine.transform.position, direction, out hit, 100, layerMask))
        {
            Debug.DrawRay(eyeLine.transform.position, direction, Color.red);
            // The dot is placed 1/50 unit off the surface along its normal, so it sits just above
            // the face it marks.
            GameObject dot = Instantiate(pointDot, hit.point + (hit.normal / 50), Quaternion.identity);
            dot.transform.LookAt(eyeLine.transform.position);
            dot.transform.localScale *= 1.5f;
            PointMetaData pointMetaData;
            if (hit.transform.TryGetComponent<PointMetaData>(out pointMetaData))
            {
                pointMetaData.pointsReceived += 1;
            }
            if (hit.transform.tag == "Player")
            {
                canSeePlayer = true;
                timesPlayerSpotted++;
                timeSinceSeenPlayer = 0;
            }
            AnimationTriger animationTriger;
            if (hit.transform.TryGetComponent<AnimationTriger>(out animationTriger))
            {
                // A doorway is triggered only while it is still at index 0 and within 6 units; the
                // agent's velocity is then halved.
                if (animationTriger.objectName.Contains("Doorway"))
                {
                    if (animationTriger.animationIndex == 0 && (Vector3.Distance(transform.position, hit.transform.position) < 6))
                    {
                        animationTriger.PerformAnim();
                        navMeshAgent.velocity /= 2;
                    }
                }
            }

            dot.GetComponentInChildren<Renderer>().material = redGlow;

            // Parenting makes the dot move with the object it hit until it is destroyed one second
            // later.
            dot.transform.parent = hit.transform;
            Destroy(dot, 1);
        }
    }

    IEnumerator SpawnDotCoroutine()
    {
        scanning = true;

        // Each row waits 0.05 s, so a 20-row scan takes about 1 s and plays the scan-line sound
        // once per row.
        for (int y = 0; y < YDots; y++)
        {

            yield return new WaitForSeconds(0.05f);

            // With YDots 20 and YScale 0.5, the offset runs from 0.25 at y=0 down to -0.225 at
            // y=19, sweeping top to bottom; vecX sweeps the same way horizontally.
            float vecY = (YDots / 2 - y) / YDots * YScale;

            scanLineAudio.Play();

            for (int x = 0; x < XDots; x++)
            {
                float vecX = (XDots / 2 - x) / XDots * XScale;
                SingleRay(new Vector2(vecX, vecY));

            }



        }

        scanning = false;
    }

    void OnDrawGizmos()
    {
        // navMeshAgent is assigned only in Start, so outside play mode the gizmo is skipped.
        if (!navMeshAgent)
        {
            return;
        }

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(navMeshAgent.destination, 1);
    }
}
