/*
 * Handles the player's scanning. A left click, unless movement is disabled, starts a coroutine
 * that casts a grid of rays from the camera row by row. Each hit leaves a dot coloured by the
 * surface tag and adds to PointMetaData. At Start it spawns three packages at random
 * "PackagePoint" spots. It also counts ray hits per 10-second window, which EnemyAI treats as
 * noise. Other scripts share its public state: isOver for hover labels, hasPackage for carrying,
 * and scanning, timeSinceLastScan and the grid settings, which EnemyAI overrides on a kill.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Mechanics : MonoBehaviour
{
    public float XDots = 20;
    public float YDots = 20;
    public float XScale = 0.5f;
    public float YScale = 0.5f;
    public Camera attachedCamera;
    public GameObject pointDot;
    public bool scanning;
    public AudioSource beep1;
    public AudioSource beep2;
    public Material greenGlow;
    public Material yellowGlow;
    public Material redGlow;
    public Material blueGlow;
    public string isOver;
    /// <summary>
    /// Hit count from the last completed 10-second window, read by EnemyAI; pingsTemp accumulates
    /// the window in progress.
    /// </summary>
    public int pingsInLast10Seoncds;
    public float pingsTimer;
    public int pingsTemp;
    public float timeSinceLastScan;
    public GameObject targetPackage;
    PlayerMovement playerMovement;
    public bool hasPackage;

    // Start is called before the first frame update
    void Start()
    {
        playerMovement = GetComponent<PlayerMovement>();

        // Needs at least three tagged points. Each chosen point is removed, so no two packages
        // share one; with 5 points the picks come from 5, then 4, then 3.
        List<GameObject> possiblePackageSpawns = GameObject.FindGameObjectsWithTag("PackagePoint").ToList();

        List<Transform> packageSpawns = new List<Transform>();

        // 3 Packages
        for (int i = 0; i < 3; i++)
        {
            int newPossiblePackageLocation = Random.Range(0, possiblePackageSpawns.Count);
            Instantiate(targetPackage, possiblePackageSpawns[newPossiblePackageLocation].transform.position, possiblePackageSpawns[newPossiblePackageLocation].transform.rotation);
            possiblePackageSpawns.RemoveAt(newPossiblePackageLocation);
        }
        Application.targetFrameRate = 60;
    }

    // Update is called once per frame
    void Update()
    {
        pingsTimer += Time.deltaTime;

        // The count is published only when a window closes. For example, 800 hits during the first
        // 10 s stay visible until the 20 s mark.
        if (pingsTimer >= 10)
        {
            pingsInLast10Seoncds = pingsTemp;
            pingsTemp = 0;
            pingsTimer = 0;
        }


        if (Input.GetKeyDown(KeyCode.Mouse0) && !playerMovement.disableMovement)
        {
            Scan();
        }

        timeSinceLastScan += Time.deltaTime;
    }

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


        Vector3 direction = attachedCamera.transform.forward + (attachedCamera.transform.TransformDirection(new Vector3(offset.x, offset.y, 0)));

        // Do the ray-cast
        if (Physics.Raycast(attachedCamera.transform.position, direction, out hit, 100))
        {
            // Only rays that hit something add to the count, so scanning open space makes less
            // noise.
            pingsTemp++;
            Debug.DrawRay(attachedCamera.transform.position, direction, Color.red, 5);
            GameObject dot = Instantiate(pointDot, hit.point + (hit.normal / 50), Quaternion.identity);
            dot.transform.LookAt(attachedCamera.transform.position);
            PointMetaData pointMetaData;
            if (hit.transform.TryGetComponent<PointMetaData>(out pointMetaData))
            {
                pointMetaData.pointsReceived += 1;
            }
            // Each tag is tested separately. An "Enemy" hit gets the red material, and its dot is
            // removed after 1 s while other dots stay.
            if (hit.transform.tag == "Green Surface")
            {
                dot.GetComponentInChildren<Renderer>().material = greenGlow;
            }
            if (hit.transform.tag == "Yellow Surface")
            {
                dot.GetComponentInChildren<Renderer>().material = yellowGlow;
            }
            if (hit.transform.tag == "Red Surface" || hit.transform.tag == "Enemy")
            {
                dot.GetComponentInChildren<Renderer>().material = redGlow;
            }
            if (hit.transform.tag == "Blue Surface")
            {
                dot.GetComponentInChildren<Renderer>().material = blueGlow;
            }
            if (hit.transform.tag == "Enemy")
            {
                Destroy(dot, 1);
            }
            dot.transform.parent = hit.transform;
        }
    }

    IEnumerator SpawnDotCoroutine()
    {
        // Saves the earlier state, so a scan started while movement was already disabled, as in
        // EnemyAI's death sequence, doesn't re-enable movement when it ends.
        bool movementWasAlreadyDisabled = GetComponent<PlayerMovement>().disableMovement;
        GetComponent<PlayerMovement>().disableMovement = true;
        scanning = true;

        for (int y = 0; y < YDots; y++)
        {

            yield return new WaitForSeconds(0.05f);

            // The grid math matches EnemyAI's. With the defaults, vertical offsets run from 0.25
            // to -0.225 over 20 rows at 0.05 s each.
            float vecY = (YDots / 2 - y) / YDots * YScale;

            beep2.Play();

            for (int x = 0; x < XDots; x++)
            {
                float vecX = (XDots / 2 - x) / XDots * XScale;
                SingleRay(new Vector2(vecX, vecY));

            }



        }

        scanning = false;
        if (!movementWasAlreadyDisabled)
        {
        GetComponent<PlayerMovement>().disableMovement = false;
        }
        // The timer resets when the scan ends, not when it starts, so EnemyAI's 0.2 s check
        // measures time since the last scan finished.
        timeSinceLastScan = 0;

    }
}
