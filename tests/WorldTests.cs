/*
 * Plays whole encounters in MainScene by placing towers, pinning enemies in place with Dummy,
 * moving objects and waiting in game time. It then checks health, scene objects, UI text,
 * complexity and audio state. Enemies start with 20 health and the base with 100.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The towers, the enemies, health, losing and audio.
/// </summary>
public class WorldTests : GameTest
{
    [Fact]
    public void ProjectileTurretTurnsToTheNearestEnemyAndFiresExplosiveShells()
    {
        GameObject cannon = Place(1, 1, "Cannon");
        // The near enemy is at x = 5, the far one at x = -7. After 1.1 s the cannon must face
        // almost along +x, toward the nearer one.
        HealthHandler near = Dummy("Enemy", 5, -6.5f);
        HealthHandler far = Dummy("gerald", -7, -6.5f);
        Play("wait 1.1");
        Assert.True(cannon.transform.forward.x > 0.98f);
        Play("wait 0.5");
        Assert.Equal(20, far.health);
        // The shell's hit and its explosion's pulse.
        Assert.Equal(12, near.health);
    }

    [Fact]
    public void PulseTurretDamagesEverythingInItsRadius()
    {
        Place(2, 1, "Pulse Turret");
        // Enemies 2 and 3 units away take 3 damage from the pulse within 2.1 s. The one at x = 6
        // is out of the radius and keeps all 20.
        HealthHandler a = Dummy("Enemy", 2, -6.5f);
        HealthHandler b = Dummy("gerald", -3, -6.5f);
        HealthHandler outside = Dummy("Bomber", 6, -6.5f);
        Play("wait 2.1");
        Assert.Equal(17, a.health);
        Assert.Equal(17, b.health);
        Assert.Equal(20, outside.health);
        Assert.NotNull(Named("PulseFX(Clone)"));
    }

    [Fact]
    public void FarmGrowsCollectiblesThatACollectorPullsInAndRaisesTheBudget()
    {
        Place(3, 1, "Farm");
        Play("wait 0.02");
        // Placing the farm raises the budget to 12, and within 2.5 s it grows a collectible worth
        // 10.
        Assert.Equal(12, Drone.maxComplexity);
        Play("wait 2.5");
        FarmingCollectible collectible = Find<FarmingCollectible>();
        Assert.Equal(10, collectible.value);

        // The drone moves so the Collector lands elsewhere. Within 2.2 s the collectible is gone
        // and a green +10 popup appears.
        Named("Drone").transform.position = new Vector3(3, 3, -8);
        Place(3, 2, "Collector");
        Play("wait 2.2");
        Assert.True(collectible == null);
        Assert.Contains(Object.FindObjectsOfType<TMPro.TextMeshProUGUI>(), t => t.text == "<#00FF00>+10");
    }

    [Fact]
    public void EnemiesWalkToTheBaseAndAttackOnTheirCooldownAndBombersHitOnce()
    {
        GameObject enemy = Named("Enemy");
        // Starting at z = 3.6, the enemy reaches the base within 0.6 s and attacks once for 2
        // (98). One second later it attacks again (96).
        enemy.transform.position = new Vector3(0, 0, 3.6f);
        HealthHandler baseHealth = Named("Base").GetComponent<HealthHandler>();
        Play("wait 0.6");
        Assert.InRange(enemy.transform.position.z, 2, 3);
        Assert.Equal(98, baseHealth.health);
        Play("wait 1");
        Assert.Equal(96, baseHealth.health);

        // The bomber deals 10 in a single hit (86), removes itself and counts as one kill.
        Named("Bomber").transform.position = new Vector3(-3, 0, 0);
        Play("wait 0.5");
        Assert.Equal(86, baseHealth.health);
        Assert.Null(Named("Bomber"));
        Assert.Equal("1", Text("Kills"));

        // Another attackable thing passing by does not end the attack on the base.
        GameObject farm = Place(3, 1, "Farm");
        // The farm is put next to the enemy for 0.1 s and then moved away. Two more attacks of 2
        // take the base from 86 to 82.
        farm.transform.position = enemy.transform.position + Vector3.right;
        Play("wait 0.1");
        farm.transform.position = new Vector3(0, 0, -6.5f);
        Play("wait 1.5");
        Assert.Equal(82, baseHealth.health);
    }

    [Fact]
    public void DecoyLuresEnemiesAndReleasesThemAndDeflectorPushesThemAside()
    {
        // The enemy at x = 0.5 is pushed past x = 1.5 with a non-kinematic body, and it is
        // kinematic again by 0.6 s.
        Place(4, 2, "Deflector");
        GameObject pushed = Named("gerald");
        pushed.transform.position = new Vector3(0.5f, 0, -8.5f);
        Play("wait 0.3");
        Assert.True(pushed.transform.position.x > 1.5f);
        Assert.False(pushed.GetComponent<Rigidbody>().isKinematic);
        Play("wait 0.3");
        Assert.True(pushed.GetComponent<Rigidbody>().isKinematic);

        // The drone is moved before placing the decoy. An enemy 4 units from the decoy takes it as
        // target, and far away it drops the target.
        Named("Drone").transform.position = new Vector3(-10, 3, -8);
        GameObject decoy = Place(4, 1, "Decoy");
        SimpleEnemyMovement lured = Named("Enemy").GetComponent<SimpleEnemyMovement>();
        lured.transform.position = decoy.transform.position + new Vector3(4, 0, 0);
        Play("wait 0.1");
        Assert.Equal(decoy.transform, lured.target);
        lured.transform.position = new Vector3(20, 0, 20);
        Play("wait 0.1");
        Assert.Null(lured.target);
    }

    [Fact]
    public void DamageFlashesShowsTheBarAndDeathShrinksCountsAndNamesGerald()
    {
        GameObject gerald = Named("gerald");
        HealthHandler health = gerald.GetComponent<HealthHandler>();
        // Losing 5 of 20 leaves 15, which the bar shows as 0.75. The flash material returns to
        // Plain within 0.1 s, and a heal of 2 flashes and gives 17.
        DamageHandler.Damage(gerald, 5);
        Assert.Equal("DamageFlash", gerald.GetComponentsInChildren<Renderer>()[0].material.name);
        Assert.Equal(0.75f, Find<HealthBar>().GetComponentsInChildren<UnityEngine.UI.Slider>()[0].value);
        Play("wait 0.1");
        Assert.Equal("Plain", gerald.GetComponentsInChildren<Renderer>()[0].material.name);
        DamageHandler.Damage(gerald, -2);
        Assert.Equal("HealFlash", gerald.GetComponentsInChildren<Renderer>()[0].material.name);
        Assert.Equal(17, health.health);

        // The killing blow updates the Gerald counter and moves gerald to Untargetable at once. It
        // shrinks over the next 0.2 s and is destroyed by 0.6 s, taking its health bar with it.
        DamageHandler.Damage(gerald, 50);
        Assert.Equal("1", Text("GeraldText"));
        Assert.Equal(LayerMask.NameToLayer("Untargetable"), gerald.layer);
        Play("wait 0.2");
        Assert.InRange(gerald.transform.localScale.x, 0.1f, 0.9f);
        Play("wait 0.4");
        Assert.True(gerald == null);
        Assert.Null(Find<HealthBar>());
        Assert.Equal("1", Text("Kills"));
    }

    [Fact]
    public void DecoyHealthRunsDownAndATowerThatDiesGivesItsComplexityBack()
    {
        HealthHandler decoy = Place(4, 1, "Decoy").GetComponent<HealthHandler>();
        // After 2.05 s the decoy's health reads 28. The decoy's complexity of 1 is returned once
        // it dies.
        Play("wait 2.05");
        Assert.Equal(28, decoy.health);
        Assert.Equal(1, Drone.complexity);
        DamageHandler.Damage(decoy.gameObject, 100);
        Play("wait 0.6");
        Assert.Equal(0, Drone.complexity);
    }

    [Fact]
    public void TheBaseDyingEndsTheGame()
    {
        // The base at 0 health ends the game and shows the lose screen, but the Base object stays
        // in the scene.
        DamageHandler.Damage(Named("Base"), 100);
        Play("wait 0.02");
        Assert.True(Find<UIManager>().isGameConcluded);
        Assert.NotNull(Named("LoseScreen"));
        Assert.Equal("0", Text("BaseHealth"));
        Assert.NotNull(Named("Base"));
    }

    [Fact]
    public void SoundsQueueWithPitchJitterMusicHandsOverAndVolumeFollowsInput()
    {
        AudioManager audio = Find<AudioManager>();
        Sound hit = audio.sounds.First(s => s.name == "Hit");
        audio.QueueSound("Hit");
        // One queued Hit plays within 0.04 s at pitch 1 and empties the queue.
        Play("wait 0.04");
        Assert.True(hit.source.isPlaying);
        Assert.Equal(1, hit.source.pitch);
        Assert.Empty(audio.queue);

        AudioSource first = Named("MusicS").GetComponent<AudioSource>();
        AudioSource second = Named("MusicL").GetComponent<AudioSource>();
        Assert.True(first.isPlaying && !second.isPlaying);
        // After 8 s the second music source plays and the first is disabled.
        Play("wait 8");
        Assert.True(second.isPlaying && !first.enabled);

        // One tap moves both volumes to 0.41. Holding for 1.5 s lands between 0.55 and 0.65, on a
        // value with two decimals.
        Play("tap <Keyboard>/equals", "wait 0.1");
        Assert.Equal(0.41f, second.volume, 3);
        Assert.Equal(0.41f, first.volume, 3);
        Play("hold <Keyboard>/equals", "wait 1.5", "release <Keyboard>/equals", "wait 0.1");
        Assert.InRange(second.volume, 0.55f, 0.65f);
        Assert.Equal(System.Math.Round(second.volume, 2), second.volume, 4);
    }
}
