/*
 * Drives the game through scripted input with Play and checks the drone's flight, aiming and
 * firing, the tower menu, placing, upgrading, selling, repairing and the material timer against
 * exact numbers. Objects are looked up by name and script state is read through the GameTest
 * helpers, so renaming a scene object or changing a cost, speed or colour breaks these checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The drone's flight, firing, tower menu, placing, upgrading, selling, repairing and the
/// crafting materials.
/// </summary>
public class DroneTests : GameTest
{
    [Fact]
    public void MovementAcceleratesTurnsEasedAndCoastsToAStop()
    {
        Transform drone = Named("Drone").transform;
        Play("hold <Keyboard>/d", "wait 0.2");
        // Reaching speed 8 evenly over 0.2 s would cover 8 × 0.2 / 2 = 0.8, the upper bound, so
        // the check shows the drone speeds up rather than starting at top speed.
        Assert.InRange(drone.position.x, 0.01f, 8 * 0.2f / 2);
        Play("wait 1");
        float x = drone.position.x;
        Play("wait 0.1");
        // After more than a second of holding, the speed is steady: 0.1 s at 8 units per second
        // gives 0.8, compared to two decimal places.
        Assert.Equal(0.8f, drone.position.x - x, 2);

        Vector3 before = drone.position;
        Play("release <Keyboard>/d", "hold <Keyboard>/w", "wait 0.02");
        Vector3 step = drone.position - before;
        // The heading turns gradually, so in the first 0.02 s after switching to w the drone still
        // moves mostly along x.
        Assert.True(step.x > step.z && step.z > 0);

        Play("release <Keyboard>/w", "wait 0.1");
        before = drone.position;
        Play("wait 0.02");
        // The drone coasts: 0.1 s after the key is let go it still moves more than 0.01 in one
        // frame.
        Assert.True((drone.position - before).magnitude > 0.01f);
        Play("wait 0.5");
        before = drone.position;
        Play("wait 0.1");
        // The comparison is exact, so the drone must have stopped completely and not just be
        // creeping.
        Assert.Equal(before, drone.position);
    }

    [Fact]
    public void MouseAndGamepadAimFireProjectilesThatDamageEnemies()
    {
        // After a flight, so that the aim follows the drone, not its start.
        Play("hold <Keyboard>/d", "wait 1.5", "release <Keyboard>/d", "wait 1");
        HealthHandler enemy = Dummy("Enemy", Named("Drone").transform.position.x + 5, -8);
        Play("hold <Mouse>/position 700,300", "hold <Mouse>/leftButton", "wait 0.5");
        Assert.True(Cursor.visible);
        Assert.NotNull(Named("NumbersIcon"));
        Assert.Null(Named("DPadIcon"));
        Assert.All(Object.FindObjectsOfType<BaseProjectile>(), p => Assert.True(p.transform.forward.x > 0.99f));
        // A drop below 20 shows that at least one projectile reached the enemy placed 5 units
        // along x.
        Assert.True(enemy.health < 20);

        Play("release <Mouse>/leftButton", "hold <Gamepad>/rightStick 0,1", "wait 0.3");
        Assert.False(Cursor.visible);
        Assert.NotNull(Named("DPadIcon"));
        Assert.Null(Named("NumbersIcon"));
        // Projectiles fired by the mouse may still be in flight, so only one of them has to face
        // +z, not all.
        Assert.Contains(Object.FindObjectsOfType<BaseProjectile>(), p => p.transform.forward.z > 0.99f);
    }

    [Fact]
    public void TowerMenuPicksACategoryThenATowerAndCancelResets()
    {
        RawImage note = Named("PostItNote").GetComponent<RawImage>();
        Play("tap <Keyboard>/2");
        Assert.Equal("Area Of Effect:", Text("PostItTitle"));
        // The note's green channel moves from 241/255 when idle to 198/255 once a category is
        // picked, and back again on cancel.
        Assert.Equal(198 / 255f, note.color.g, 3);
        Assert.NotNull(Named("Category2"));
        Play("tap <Keyboard>/1");
        Assert.Equal("Hurts everything\naround it", Text("Description"));
        Assert.Equal("Pulse Turret", Drone.placementChoice.name);
        Assert.Equal("Pulse Turret", Text("placementChoiceText"));
        Play("tap <Keyboard>/tab");
        Assert.Null(Drone.placementChoice);
        Assert.Equal(" ", Text("PostItTitle"));
        Assert.Equal(241 / 255f, note.color.g, 3);
        Assert.NotNull(Named("CategoryIdle"));
    }

    [Fact]
    public void PlacingShowsAPreviewChargesAndIsBlockedOnAnOccupiedSpot()
    {
        // The first tap picks a category and the second picks a tower, here the Cannon.
        Play("tap <Keyboard>/1", "tap <Keyboard>/1");
        Transform point = Find<CheckCollisions>().transform;
        Assert.Equal("Hologram", point.GetChild(0).GetComponent<Renderer>().material.name);
        Assert.NotNull(Named("Ring"));
        Assert.Equal(8, Named("RangeRing").transform.localScale.x);

        Play("tap <Keyboard>/space");
        GameObject cannon = Named("Cannon(Clone)");
        Assert.Equal(new Vector3(0, 0, -6.5f), cannon.transform.position);
        Assert.Equal(180, cannon.transform.rotation.eulerAngles.y, 1);
        // The material count starts at 200 and the Cannon costs 60, leaving 140.
        Assert.Equal(140, Materials);
        Assert.Equal(3, Drone.complexity);

        Play("tap <Keyboard>/space");
        Assert.Single(Object.FindObjectsOfType<ProjectileTurret>(), t => t.name == "Cannon(Clone)");
        Assert.NotNull(Named("NotEnoughSpaceGlyph"));
        // The refused second placement must neither add a turret nor charge anything.
        Assert.Equal(140, Materials);
    }

    [Fact]
    public void PlacingIsRefusedWithoutMaterialsAndRotationModeFacesTheDrone()
    {
        // Ten materials are fewer than the Cannon's cost of 60.
        Find<CurrencyManager>().craftingMats = 10;
        Play("tap <Keyboard>/1", "tap <Keyboard>/1", "tap <Keyboard>/space");
        Assert.Null(Named("Cannon(Clone)"));
        Assert.NotNull(Named("InsufficientFundsGlyph"));
        Assert.Equal(0, Drone.complexity);

        Find<CurrencyManager>().craftingMats = 200;
        Play("tap <Keyboard>/r", "tap <Keyboard>/space");
        // Rotation mode gives a yaw of 0 here instead of the 180 of a normal placement.
        Assert.Equal(0, Named("Cannon(Clone)").transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void UpgradingChargesTheNextCostRaisesLevelAndRangeUntilMax()
    {
        GameObject cannon = Place(1, 1, "Cannon");
        ProjectileTurret turret = cannon.GetComponent<ProjectileTurret>();
        Assert.Equal("Cannon", Text("selectionText"));
        Assert.Equal("40", Text("upgradeCostText"));
        Play("tap <Keyboard>/space");
        Assert.Equal(2, turret.level);
        // The first upgrade costs 40: 140 − 40 = 100; the second costs 60: 100 − 60 = 40.
        Assert.Equal(100, Materials);
        Assert.Equal(9, turret.rangeRing.transform.localScale.x);
        // The upgrade hides the level-1 model child and shows the next one.
        Assert.False(cannon.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(cannon.transform.GetChild(1).gameObject.activeSelf);
        Play("tap <Keyboard>/space");
        Assert.Equal(3, turret.level);
        Assert.Equal(40, Materials);
        Assert.Equal("MAX", Text("upgradeCostText"));
        Play("tap <Keyboard>/space");
        Assert.Equal(3, turret.level);
        Assert.Equal(40, Materials);
        Assert.NotNull(Named("MaxLvlReachedGlyph"));
    }

    [Fact]
    public void SellingRefundsHalfTheInvestedTotalRoundedDownAndFreesComplexity()
    {
        Place(4, 2, "Deflector");
        Assert.Equal(175, Materials);
        Assert.Equal(2, Drone.complexity);
        Play("tap <Keyboard>/leftCtrl");
        // Half of the Deflector's 25 is 12.5, rounded down to 12: 175 + 12 = 187.
        Assert.Equal(187, Materials);
        Assert.Equal(0, Drone.complexity);
        Assert.Null(Named("Deflector(Clone)"));
        Assert.Contains(Object.FindObjectsOfType<TMPro.TextMeshProUGUI>(), t => t.text == "<#00FF00>+12");

        // After an upgrade, the shown amount is what the sale then pays: half of 60 + 40.
        Place(1, 1, "Cannon");
        Play("tap <Keyboard>/space");
        Assert.Equal("50", Text("sellAmountText"));
        int before = Materials;
        Play("tap <Keyboard>/leftCtrl");
        Assert.Equal(before + 50, Materials);
    }

    [Fact]
    public void RepairingChargesTheMissingShareRoundedUpAndIsRefusedAtFullHealth()
    {
        GameObject cannon = Place(1, 1, "Cannon");
        HealthHandler health = cannon.GetComponent<HealthHandler>();
        DamageHandler.Damage(cannon, 10);
        // One frame lets the repair cost text update after the damage.
        Play("wait 0.02");
        Assert.Equal("8", Text("RepairCostText"));
        Play("tap <Keyboard>/leftShift");
        // For ten missing points of the 40 restored here the repair costs 8, so 140 − 8 leaves
        // 132.
        Assert.Equal(40, health.health);
        Assert.Equal(132, Materials);
        Play("tap <Keyboard>/leftShift");
        Assert.Equal(132, Materials);
    }

    [Fact]
    public void MaterialsComeInOnTheTimerAndGlyphsShowSpendingAndRefusal()
    {
        Play("wait 1.9");
        Assert.Equal(200, Materials);
        Play("wait 0.2");
        // The count stays at 200 through 1.9 s and gains 5 by 2.1 s, so the first payment lands in
        // between.
        Assert.Equal(205, Materials);
        Assert.Equal("205", Text("Materials"));

        CurrencyManager currency = Find<CurrencyManager>();
        Assert.True(currency.TryRemove(205, Named("Drone").transform));
        // Removing the whole 205 is allowed, after which even 1 is refused.
        Assert.False(currency.TryRemove(1, Named("Drone").transform));
        Play("wait 0.02");
        Assert.Equal("<#FF0000>-205", Text("MoneyText"));
        Assert.NotNull(Named("InsufficientFundsGlyph"));
        Play("wait 1.1");
        // The spending and refusal glyphs are gone within 1.1 s.
        Assert.Null(Named("Glyph(Clone)"));
    }
}
