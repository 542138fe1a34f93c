/*
 * Tracks an object's health between 0 and its starting value, flashing its materials, playing a
 * damage sound, and updating an optional floating health bar. When health reaches 0 a death
 * coroutine runs once: it switches the layer to Untargetable, may spawn an object and shrink the
 * visuals, updates kill count and complexity, and destroys the object unless persist is set. Die
 * is virtual, so subclasses can add steps around it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HealthHandler : MonoBehaviour
{
    [Header("Health Main")]
    public int health;
    [SerializeField] float deathAnimSpeed = 1f;
    const float damageFlashDuration = 0.05f;
    const float healFlashDuration = 0.1f;
    [HideInInspector] public int maxHealth;
    public bool dead = false;
    [SerializeField] AnimationCurve deathScaleCurve;
    [SerializeField] Material damageFlashMaterial;
    [SerializeField] Material healFlashMaterial;
    [SerializeField] Transform visuals;
    [SerializeField] bool shrinkDeathAnimation;
    [SerializeField] public TextMeshProUGUI isGeraldDead;

    Renderer[] rends;
    Coroutine flashInstance;

    public bool influenceKillCount;
    public bool influenceComplexity;

    [SerializeField] GameObject instantiateOnDeath;
    [SerializeField] float instanceScale;

    [SerializeField] bool persist;

    [Header("Health Bar")]
    public bool hasHealthBar;
    [SerializeField] GameObject healthBar;
    [SerializeField] float healthBarOffset;
    HealthBar hb;

    [Header("Audio")]
    public string damageSoundName;

    AudioManager audioManager;
    WaveManager waveManager;

    void Start()
    {
        rends = visuals.GetComponentsInChildren<Renderer>();
        // maxHealth is fixed from the inspector health value at Start, so healing can only restore
        // up to that value.
        maxHealth = health;
        audioManager = FindObjectOfType<AudioManager>();
        waveManager = FindObjectOfType<WaveManager>();

        if (hasHealthBar)
        {
            GameObject hbInstance = Instantiate(healthBar, transform.position, Quaternion.identity);
            hb = hbInstance.GetComponent<HealthBar>();
            hb.target = transform;
            hb.offset = healthBarOffset;
            // The bar starts hidden and shows only while the object is damaged but alive.
            hb.gameObject.SetActive(false);
        }
    }

    public virtual void AddHealth(int amount)
    {
        if (!dead)
        {
            // Zero counts as damage and plays the flash and sound; healing flashes only below max.
            // Only one flash runs at a time, so a change during a flash starts no new one.
            if (amount <= 0 & health > 0)
            {
                if (flashInstance == null)
                {
                    flashInstance = StartCoroutine(DoFlash(damageFlashMaterial, damageFlashDuration));
                }
                audioManager.QueueSound(damageSoundName);
            }
            else if (amount > 0 & health < maxHealth)
            {
                if (flashInstance == null)
                {
                    flashInstance = StartCoroutine(DoFlash(healFlashMaterial, healFlashDuration));
                }
            }

            health += amount;
            // Clamping keeps health in 0..maxHealth: 3 health taking 10 damage ends at 0, and
            // overhealing stops at max.
            health = Mathf.Clamp(health, 0, maxHealth);
            CheckIfDead();

            if (hasHealthBar)
            {
                hb.gameObject.SetActive(health < maxHealth & health > 0);
                hb.UpdateSlider((float)health / maxHealth);
            }
        }
    }

    /// <summary>
    /// Same health and bar update as AddHealth, without flash or sound.
    /// </summary>
    public virtual void AddHealthNoFX(int amount)
    {
        if (!dead)
        {
            health += amount;
            health = Mathf.Clamp(health, 0, maxHealth);
            CheckIfDead();

            if (hasHealthBar)
            {
                hb.gameObject.SetActive(health < maxHealth & health > 0);
                hb.UpdateSlider((float)health / maxHealth);
            }
        }
    }

    IEnumerator DoFlash(Material mat, float duration)
    {
        // Materials are stored by renderer index so each renderer gets its own material back.
        Material[] originalMats = new Material[rends.Length];
        int i = 0;

        foreach (Renderer renderer in rends)
        {
            originalMats[i] = renderer.material;
            renderer.material = mat;
            i++;
        }

        yield return new WaitForSeconds(duration);

        i = 0;
        foreach (Renderer renderer in rends)
        {
            renderer.material = originalMats[i];
            i++;
        }

        flashInstance = null;
    }

    void CheckIfDead()
    {
        // dead is set before Die starts, and AddHealth ignores dead objects, so death runs only
        // once.
        if (health <= 0 & !dead)
        {
            dead = true;
            StartCoroutine(Die());

            // For the object with this exact name, the isGeraldDead text is set to "1".
            if(gameObject.name == "gerald")
            {
                isGeraldDead.text = "1";
            }
        }
    }

    public virtual IEnumerator Die()
    {
        // The layer changes first, so the object is already untargetable during the death
        // animation.
        gameObject.layer = LayerMask.NameToLayer("Untargetable");
        TryInstantiate();

        if (shrinkDeathAnimation)
        {
            float count = 0f;
            Vector3 initialScale = visuals.localScale;
            // count rises by deathAnimSpeed per second, so at speed 2 the shrink lasts half a
            // second; the curve value multiplies the starting scale.
            while (count < 1)
            {
                count += Time.deltaTime * deathAnimSpeed;
                visuals.localScale = deathScaleCurve.Evaluate(count) * initialScale;
                yield return null;
            }
        }

        if (influenceKillCount)
        {
            ReduceKillCount();
        }

        if (influenceComplexity)
        {
            CraftingDronePlacement placement = FindObjectOfType<CraftingDronePlacement>();
            PlacementData data = GetComponent<PlacementData>();
            // The destroyed placement's complexity is subtracted from the drone placement's
            // running total.
            placement.complexity -= data.complexity;
        }

        if (hasHealthBar)
        {
            Destroy(hb.gameObject);
        }

        if (!persist)
        {
            Destroy(gameObject);
        }
    }

    public void TryInstantiate()
    {
        if (instantiateOnDeath != null)
        {
            GameObject instance = Instantiate(instantiateOnDeath, transform.position, Quaternion.identity);
            instance.transform.localScale = Vector3.one * instanceScale;
        }
    }

    public void ReduceKillCount()
    {
        waveManager.UpdateKillCount();
    }
}
