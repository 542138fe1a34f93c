/*
 * Turret that pulses its aura on each fire, with the aura's health change set to minus the current
 * level's damage at Start and on each level-up.
 */
using UnityEngine;

public class HealthAugmentPulseTurret : PlacementFunctionality
{
    [Header("Health Augment Pulse Turret")]
    [SerializeField] HealthAugmentAura area;

    public virtual void Awake()
    {
        uniqueStatName = "None";
    }

    public override void Start()
    {
        base.Start();
        UpdateAreaValues();
    }

    public override void LevelUp()
    {
        base.LevelUp();
        UpdateAreaValues();
    }

    void UpdateAreaValues()
    {
        area.pulseHealthChangeAmmount = -damage[level - 1];
    }

    public override GameObject Fire()
    {
        area.DoPulse();
        return gameObject;
    }
}
