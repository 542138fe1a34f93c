/// <summary>
/// What a Stat's per-level values set on a placement.
/// </summary>
public enum StatType
{
    Damage,
    Frequency,
    Range,
    ProjectileSpeed,
    ExplosionRadius,
    BulletPen,
    CollectibleValue,
    BonusComplexity
}
