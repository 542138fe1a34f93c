/*
 * Checks single game rules in isolation by placing towers with the number keys, or by building
 * objects from the PlacementManager templates, then setting their fields directly. Each test
 * starts from a fresh MainScene, where materials are 200. Each assert pins a value that can be
 * traced by hand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the game rests on: budgets, stats, timers, strides, the sound queue, projectiles and
/// collectibles.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void ShotLifespanComesFromTheBarrelThatFired()
    {
        // Each Fire spawns a shell from a different barrel. The first uses offset (0.3, 0.8),
        // magnitude about 0.854, so (8 - 0.854) / 12 ≈ 0.5955. The second uses (-0.3, 1.4),
        // magnitude about 1.432, so its lifespan is about 0.5473.
        ProjectileTurret cannon = Place(1, 1, "Cannon").GetComponent<ProjectileTurret>();
        cannon.targetDir = Vector3.forward;
        BaseProjectile first = cannon.Fire().GetComponent<BaseProjectile>();
        BaseProjectile second = cannon.Fire().GetComponent<BaseProjectile>();
        Assert.Equal((8 - new Vector2(0.3f, 0.8f).magnitude) / 12, first.lifespan, 4);
        Assert.Equal((8 - new Vector2(-0.3f, 1.4f).magnitude) / 12, second.lifespan, 4);
    }

    [Fact]
    public void SellPressOnSomethingThatCannotBeSoldKeepsTheComplexity()
    {
        GameObject cannon = Place(1, 1, "Cannon");
        // The mask now also covers the Untargetable layer, so the drone can still see the cannon
        // after it moves there. Two Ctrl taps then leave the cannon in place, complexity at 3 and
        // materials at 140, which is 200 minus the cannon's cost of 60.
        Scenes.Set(Drone, "placeablesLayers", (LayerMask)LayerMask.GetMask("Placeables", "Untargetable"));
        cannon.layer = LayerMask.NameToLayer("Untargetable");
        Play("tap <Keyboard>/leftCtrl", "tap <Keyboard>/leftCtrl");
        Assert.Equal(3, Drone.complexity);
        Assert.Equal(140, Materials);
        Assert.NotNull(Named("Cannon(Clone)"));
    }

    [Fact]
    public void ComplexityBudgetAllowsExactlyFullAndRefusesOneOver()
    {
        // The cannon adds 3. From 8 it would reach 11 and is refused: no clone appears, a glyph is
        // shown and all 200 materials remain. From 7 it reaches exactly 10 and is placed.
        Drone.complexity = 8;
        Play("tap <Keyboard>/1", "tap <Keyboard>/1", "tap <Keyboard>/space");
        Assert.Null(Named("Cannon(Clone)"));
        Assert.NotNull(Named("TooComplexGlyph"));
        Assert.Equal(200, Materials);
        Drone.complexity = 7;
        Play("tap <Keyboard>/space");
        Assert.NotNull(Named("Cannon(Clone)"));
        Assert.Equal(10, Drone.complexity);
    }

    [Fact]
    public void ShortOrMissingStatListsGiveZerosAtEveryLevel()
    {
        ProjectileTurret template = Find<PlacementManager>().projectileChoices[0].GetComponent<ProjectileTurret>();
        // The template loses its ExplosionRadius entry, and its first stat is cut to two values
        // for three levels. Both cases yield zeros at every level, while the untouched fire rate
        // still reads 1, 1.5 and 2.
        template.stats = template.stats.Where(s => s.type != StatType.ExplosionRadius).ToArray();
        template.stats[0].values = new float[] { 4, 6 };
        ProjectileTurret cannon = Place(1, 1, "Cannon").GetComponent<ProjectileTurret>();
        Assert.Equal(new[] { 0, 0, 0 }, cannon.damage);
        Assert.Equal(new float[] { 0, 0, 0 }, cannon.explosionRadius);
        Assert.Equal(new[] { 1, 1.5f, 2 }, cannon.fireRate);
    }

    [Fact]
    public void StatSlidersSkipHiddenStatsAndHideTheSlotsLeftOver()
    {
        Place(3, 1, "Farm");
        Assert.Equal(new[] { "Frequency", "Range", "CollectibleValue", "BonusComplexity" }, Enumerable.Range(1, 4).Select(i => Text("StatName" + i)));
        // The third slider shows CollectibleValue, 10 against a maximum of 15, so the expected
        // value is 10 / 15 ≈ 0.667.
        Assert.Equal(10 / 15f, Named("StatSlider3").GetComponent<Slider>().value, 3);

        // The drone is moved so the Collector is placed elsewhere. The Collector shows only two
        // stats, so slots 3 and 4 are hidden.
        Named("Drone").transform.position = new Vector3(5, 3, -8);
        Place(3, 2, "Collector");
        Assert.Equal("Collector", Text("selectionText"));
        Assert.NotNull(Named("StatSlider2"));
        Assert.Null(Named("StatSlider3"));
        Assert.Null(Named("StatSlider4"));
    }

    [Fact]
    public void FireTimerKeepsItsLeftover()
    {
        ProjectileTurret cannon = Place(1, 1, "Cannon").GetComponent<ProjectileTurret>();
        cannon.canShoot = false;
        // The tick crosses the threshold. The expected 0.01 shows the overshoot is kept rather
        // than the timer being reset to zero.
        cannon.fireTimer = 0.99f;
        cannon.DoFireTimer();
        Assert.True(cannon.canShoot);
        Assert.Equal(0.01f, cannon.fireTimer, 4);
    }

    [Fact]
    public void EnemyStrideTurnsBackWithPingPongAndWrapsWithout()
    {
        Animator pingPong = Named("Enemy").GetComponent<Animator>();
        Animator wrapping = Named("gerald").GetComponent<Animator>();
        Scenes.Set(wrapping.GetComponent<SimpleEnemyMovement>(), "pingPong", false);
        List<float> turning = new List<float>();
        List<float> wrapped = new List<float>();
        // Forty frames of 0.02 s each cover 0.8 s. The sample right after each animator's peak
        // shows whether WalkSpeed eases back down (3.3 to 3.6) or drops sharply (1.2 to 1.4).
        for (int i = 0; i < 40; i++)
        {
            Play("wait 0.02");
            turning.Add(pingPong.GetFloat("WalkSpeed"));
            wrapped.Add(wrapping.GetFloat("WalkSpeed"));
        }
        Assert.InRange(turning[turning.IndexOf(turning.Max()) + 1], 3.3f, 3.6f);
        Assert.InRange(wrapped[wrapped.IndexOf(wrapped.Max()) + 1], 1.2f, 1.4f);
        Assert.True(turning.Last() < turning[turning.Count - 2]);
    }

    [Fact]
    public void SoundQueueSkipsUnknownNamesHoldsAtMostSixteenAndPlaysOnePerTick()
    {
        AudioManager audio = Find<AudioManager>();
        // The unknown name adds nothing, and 20 Shoot requests stop at 16. Waiting 0.1 s runs 5
        // frames of 0.02 s, and one sound plays per frame, which leaves 11.
        audio.QueueSound("NoSuchSound");
        for (int i = 0; i < 20; i++)
        {
            audio.QueueSound("Shoot");
        }
        Assert.Equal(16, audio.queue.Count);
        Play("wait 0.1");
        Assert.Equal(11, audio.queue.Count);
        // With playing off, a new request is dropped, so the count stays at 11.
        audio.playing = false;
        audio.QueueSound("Shoot");
        Assert.Equal(11, audio.queue.Count);
    }

    [Fact]
    public void PenCountsHitsOncePerTargetAndAnExplosionCostsOneMore()
    {
        GameObject[] turrets = Find<PlacementManager>().projectileChoices;
        HealthHandler a = Dummy("Enemy", 5, 5);
        HealthHandler b = Dummy("gerald", -5, 5);
        BaseProjectile shell = Object.Instantiate(turrets[0].GetComponent<ProjectileTurret>().projectile, Vector3.zero, Quaternion.identity).GetComponent<BaseProjectile>();
        // Both enemies start with 20 health. The shell, with pen 1, dies on its first hit, leaving
        // 15, because its explosion uses up the remaining pen.
        shell.pen = 1;
        shell.damage = 5;
        shell.DoDeath(a.transform);
        Assert.True(shell.dead);
        Assert.Equal(15, a.health);

        BaseProjectile bolt = Object.Instantiate(turrets[1].GetComponent<ProjectileTurret>().projectile, Vector3.zero, Quaternion.identity).GetComponent<BaseProjectile>();
        bolt.pen = 1;
        bolt.damage = 5;
        // The second hit on the same target counts neither damage nor pen, so health is 10 and the
        // bolt lives. A new target costs the last pen.
        bolt.DoDeath(a.transform);
        bolt.DoDeath(a.transform);
        Assert.False(bolt.dead);
        Assert.Equal(10, a.health);
        bolt.DoDeath(b.transform);
        Assert.True(bolt.dead);
        Assert.Equal(15, b.health);
    }

    [Fact]
    public void CollectiblePaysWhenTouchedAndNothingWhenItTimesOut()
    {
        GameObject template = Find<PlacementManager>().structureChoices[0].GetComponent<Farm>().projectile;
        // The far collectible times out after 0.1 s and pays nothing. The one spawned on the drone
        // is touched and pays 7, so 200 + 7 = 207.
        FarmingCollectible timedOut = Object.Instantiate(template, new Vector3(10, 0, 10), Quaternion.identity).GetComponent<FarmingCollectible>();
        timedOut.value = 10;
        timedOut.lifespan = 0.1f;
        FarmingCollectible touched = Object.Instantiate(template, Named("Drone").transform.position, Quaternion.identity).GetComponent<FarmingCollectible>();
        touched.value = 7;
        touched.lifespan = 5;
        Play("wait 0.3");
        Assert.True(timedOut == null);
        Assert.True(touched == null);
        Assert.Equal(207, Materials);
    }
}
