/*
 * Base behaviour for a placed tower. At Start it reads its stat table into per-level damage,
 * fire-rate and range arrays. Each physics step then advances a fire timer, picks the nearest
 * target in range and, when both are ready, calls Fire and plays the fire sound. Every per-level
 * array is indexed with level - 1, so level starts at 1, and the level is mirrored into
 * PlacementData on Start and LevelUp. Subclasses override SetStats, Fire, FindTarget and
 * ShootCheck.
 */
using UnityEngine;

public class PlacementFunctionality : MonoBehaviour
{
    [Header("Tower Base")]
    public string placementName;

    public int level;
    [HideInInspector] public int maxLevel;
    [SerializeField] private GameObject[] levelMeshes;
    public GameObject rangeRing;
    public LayerMask targetableLayers;
    public Vector3 rangeOffset;

    [NonReorderable] public Stat[] stats;
    [HideInInspector] public int[] damage;
    [HideInInspector] public float[] fireRate;
    [HideInInspector] public float[] range;
    [HideInInspector] public string uniqueStatName;

    [HideInInspector] public Rigidbody rb;

    [HideInInspector] public Collider[] potentialTargets;
    [HideInInspector] public Transform target;
    [HideInInspector] public Vector3 targetDir;

    [HideInInspector] public float fireTimer = 0;
    [HideInInspector] public bool canShoot = false;

    private PlacementData pd;

    [Header("Audio")]
    public string fireSoundName;
    [HideInInspector] public AudioManager audioManager;
    public bool playWhileFiring = false;
    [HideInInspector] public bool playingSound = false;

    public virtual void Start()
    {
        pd = GetComponent<PlacementData>();
        pd.level = level;

        rb = GetComponent<Rigidbody>();

        // One level per upgrade cost plus the starting level: three costs give maxLevel 4.
        maxLevel = pd.upgradeCosts.Length + 1;

        audioManager = FindObjectOfType<AudioManager>();

        // SetStats needs maxLevel, so it must follow the line above; the range ring then reads the
        // range array it fills.
        SetStats();
        UpdateRangeRingSize();
    }
    public virtual void SetStats()
    {
        foreach (Stat stat in stats)
        {
            switch (stat.type)
            {
                case StatType.Damage:
                    damage = FlooredFloatsToInts(stat.values);
                    break;
                case StatType.Frequency:
                    fireRate = stat.values;
                    break;
                case StatType.Range:
                    range = stat.values;
                    break;
                default:
                    break;
            }
        }

        // Ints are round-tripped through floats so damage can share the length check with the
        // float stats.
        damage = FlooredFloatsToInts(CheckAndAssignValue(IntsToFloats(damage)));
        fireRate = CheckAndAssignValue(fireRate);
        range = CheckAndAssignValue(range);
    }
    public int[] FlooredFloatsToInts(float[] arr)
    {
        int[] output = new int[arr.Length];
        for(int i = 0; i < arr.Length; i++)
        {
            // Floors rather than rounds: 2.9 becomes 2 and -0.5 becomes -1.
            output[i] = Mathf.FloorToInt(arr[i]);
        }
        return output;
    }
    public float[] IntsToFloats(int[] arr)
    {
        float[] output = new float[arr.Length];

        for (int i = 0; i < arr.Length; i++)
        {
            output[i] = arr[i];
        }
        return output;
    }
    public float[] CheckAndAssignValue(float[] values)
    {
        // A missing array, or one shorter than maxLevel, is replaced by all zeros rather than
        // padded, so one missing entry zeroes every level; longer arrays are kept as they are.
        if(values == null || values.Length < maxLevel)
        {
            float[] output = new float[maxLevel];
            for(int i = 0; i < maxLevel; i++)
            {
                output[i] = 0; 
            }
            return output;
        }
        return values;
    }
    public virtual void FixedUpdate()
    {
        DoFireTimer();
        FindTarget();
        ShootCheck();
    }
    public virtual void LevelUp()
    {
        level += 1;
        pd.level = level;
        
        if(levelMeshes.Length >= level)
        {
            // Going to level 3 hides levelMeshes[1] and shows levelMeshes[2]; the swap is skipped
            // once level exceeds the mesh count.
            levelMeshes[level - 2].SetActive(false);
            levelMeshes[level - 1].SetActive(true);
        }
        UpdateRangeRingSize();
    }

    public void DoFireTimer()
    {
        if (!canShoot)
        {
            // fireRate is shots per second: at rate 2 and a 0.02 s step the timer gains 0.04 and
            // reaches 1 after 25 steps. The remainder carries over, and the timer stops while a
            // shot is pending.
            fireTimer = fireTimer + Time.fixedDeltaTime * fireRate[level - 1];
            if (fireTimer >= 1)
            {
                fireTimer -= 1;
                canShoot = true;
            }
        }
    }
    public void UpdateRangeRingSize()
    {
        if(rangeRing != null && range.Length > (level - 1))
        {
            rangeRing.transform.localScale = new Vector3(range[level - 1], rangeRing.transform.localScale.y, range[level - 1]);
        }
    }
    public virtual void ShootCheck()
    {
        if(target != null && canShoot)
        {
            Fire();
            // With playWhileFiring the sound is queued once per firing streak; otherwise it is
            // queued for every shot.
            if(!playWhileFiring || !playingSound)
            {
                audioManager.QueueSound(fireSoundName);
                playingSound = true;
            }
            canShoot = false;
        }
        else if (target == null && playWhileFiring)
        {
            audioManager.StopSound(fireSoundName);
            playingSound = false;
        }
    }
    public virtual GameObject Fire()
    {
        Debug.Log("Shoot");

        return this.gameObject;
    }

    public virtual void FindTarget()
    {
        // The sphere is centred on the offset position, but the distances below are measured from
        // the tower's own position.
        potentialTargets = Physics.OverlapSphere((this.transform.position + rangeOffset), range[level - 1], targetableLayers);

        if(potentialTargets != null && potentialTargets.Length > 0)
        {
            // Starts above any distance so the first collider in the sphere is always taken.
            float closest = float.MaxValue;

            foreach (Collider coll in potentialTargets)
            {
                Vector3 tempTargetDir = coll.transform.position - this.transform.position;

                // Height is ignored, so targets compete on horizontal distance and targetDir stays
                // flat.
                tempTargetDir.y = 0;

                if(tempTargetDir.magnitude < closest)
                {
                    closest = tempTargetDir.magnitude;
                    targetDir = tempTargetDir;
                    target = coll.transform;
                    targetDir = targetDir.normalized;
                }
            }
        }
        else
        {
            target = null;
        }
    }
}
