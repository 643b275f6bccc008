/*
 * Exercises the rockets' weapons on the oval track and in the cave duel. Each test loads a scene
 * with start, drives it with scripted input strings through play, and then checks three things:
 * scene objects found by name, the player rocket's status text, and the text that play returns.
 * The static GlobalSettings.isSinglePlayerGame flag is set before start in the duel tests and
 * carries over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Weapons, the AI opponent and the single player cave duel.
public class WeaponTests : GameTest
{
    private static NetworkedAndShootingPlayerRocketBehaviour rocket()
    {
        return GameObject.FindGameObjectWithTag("Player").GetComponent<NetworkedAndShootingPlayerRocketBehaviour>();
    }

    /// <summary>
    /// Includes inactive objects, so pooled fragments waiting for reuse are counted too; live
    /// narrows this to objects active in the hierarchy.
    /// </summary>
    private static List<GameObject> all(string name) { return GameObject.scene.Where(g => g.name == name).ToList(); }

    private static int live(string name) { return all(name).Count(g => g.activeInHierarchy); }

    [Fact]
    public void raceRocketFiresCannonPhaserAndGrenadeByKeysAndTouchButtons()
    {
        start("Track_2_Oval", 0.8f);
        play("touch 0 800 400", "run 20", "key Space 3");
        Rigidbody shot = find<Rigidbody>("Laser(Clone)");
        Assert.InRange(shot.velocity.y, 22f, 28f);
        play("release 0", "run 25", "tap 984 728");
        Assert.Equal(2, live("Laser(Clone)"));
        // Two cannon shots are live at once, and the status reports the rounds left as a string.
        Assert.Equal("198", rocket().rocketStatus.getRemainingAmmunition());

        string beam = play("tap 40 728", "key Space");
        Assert.Contains("line Phaser(Clone)", beam);
        Assert.Contains("PhaserExplosion(Clone)", beam);
        // The phaser beam's line is gone from the output once 0.6 seconds have passed.
        Assert.DoesNotContain("line Phaser", play("wait 0.6"));

        play("key C", "touch 0 800 400", "run 40", "key Space", "release 0");
        Assert.Equal(1, live("Grenade(Clone)"));
        Assert.Contains("fragment x50", play("wait 3"));
        Assert.Equal(0, live("Grenade(Clone)"));
        string fallen = play("wait 3");
        Assert.Contains("Explosion(Clone) x", fallen);
        // After falling for three more seconds, some of the fifty fragments are no longer active.
        Assert.True(live("fragment") < 50);

        // Above the track the phaser's ray meets nothing: no beam to the origin, and it fires again.
        rocket().rigidbody.position = new Vector3(0, 250, 0);
        // In the race order Phaser, Grenade launcher, Cannon, two presses starting from the
        // grenade launcher go to Cannon and then to Phaser; the wait lets the phaser load before
        // it fires.
        string intoTheVoid = play("key C", "key C", "wait 0.6", "key Space");
        Assert.Contains("line Phaser(Clone)", intoTheVoid);
        Assert.DoesNotContain("-> (0.0, 0.0, 0.0)", intoTheVoid);
        Assert.DoesNotContain("line Phaser", play("wait 0.6"));
        noExceptions();
    }

    [Fact]
    public void aiFliesRoundTheCaveByItsRaysAndFiresItsBurstGunAtThePlayerAhead()
    {
        start("DuelCaveScene", 0.1f);
        Assert.Contains("AIRocket(Clone)", play("tap 550 150"));
        Transform ai = GameObject.Find("AIRocket(Clone)").transform;
        List<float> xs = new List<float>();
        for (int i = 0; i < 20; i++)
        {
            play("wait 1");
            xs.Add(ai.position.x);
        }
        // Over twenty one-second samples, the AI must reach both x < -20 and x > 20.
        Assert.True(xs.Min() < -20f && xs.Max() > 20f);

        Transform player = rocket().transform;
        float hitPoints = rocket().rocketStatus.getHealth();
        // For up to 300 frames, the player is held six units along the AI's up axis with no
        // velocity, and the loop stops as soon as any laser exists.
        for (int i = 0; i < 300 && live("Laser(Clone)") == 0; i++)
        {
            player.position = ai.position + ai.up * 6f;
            player.rigidbody.velocity = Vector3.zero;
            play("run 1");
        }
        // A single burst puts thirty lasers on screen.
        Assert.Contains("Laser(Clone) x30", EngineLoop.screen());
        play("run 10");
        // Ten frames later, the player's health has dropped by at least one point.
        Assert.True(rocket().rocketStatus.getHealth() <= hitPoints - 1f);
        noExceptions();
    }

    [Fact]
    public void singlePlayerDuelGivesTheRocketEightWeaponsAndAnAIOpponent()
    {
        GlobalSettings.isSinglePlayerGame = true;
        string duel = start("DuelCaveScene", 0.2f);
        Assert.DoesNotContain("gui button \"Single player\"", duel);
        Assert.Contains("AIRocket(Clone)", duel);
        Assert.Equal(8, rocket().weapons.Length);
        // Each of the eight weapons has its own linker component among the rocket's children.
        Assert.Equal(8, rocket().gameObject.GetComponentsInChildren<WeaponParentTransformNetworkLinker>().Length);
        Assert.Equal("Burst gun", rocket().rocketStatus.getWeaponDescription());
        Assert.Contains("Laser(Clone) x30", play("wait 3", "tap 984 728"));
        Assert.Equal("470", rocket().rocketStatus.getRemainingAmmunition());
        noExceptions();
    }

    [Fact]
    public void shotsWaitTheLoadingTimeAndStopAtZeroAmmunition()
    {
        start("Track_2_Oval", 0.6f);
        Weapon cannon = rocket().selectedWeapon;
        // Thirty presses lower the count only to 198, because presses made during the loading time
        // do not fire.
        play("key Space 30");
        Assert.Equal(198, cannon.getRemainingAmmunition());
        cannon.setRemainingAmmunition(1);
        // With one round left, sixty presses leave zero, and the count does not go below it.
        play("wait 0.6", "key Space 60");
        Assert.Equal(0, cannon.getRemainingAmmunition());
        Assert.Equal("0", rocket().rocketStatus.getRemainingAmmunition());
    }

    [Fact]
    public void grenadeFragmentsFlyOutwardAndComeBackFromOnePoolOfFifty()
    {
        string[] lobGrenade = { "touch 0 800 400", "run 40", "key Space", "release 0" };
        start("Track_2_Oval", 0.6f);
        // Starting from Cannon, two presses select Phaser and then Grenade launcher.
        play("key C", "key C");
        play(lobGrenade);
        Vector3 explodedAt = Vector3.zero;
        // The grenade's position is recorded every frame until it disappears, so explodedAt holds
        // its last known position.
        for (int i = 0; i < 200 && live("Grenade(Clone)") > 0; i++)
        {
            explodedAt = GameObject.Find("Grenade(Clone)").transform.position;
            play("run 1");
        }
        List<GameObject> pool = all("fragment");
        // Every fragment's velocity points away from the point where the grenade exploded.
        Assert.All(pool, f => Assert.True(Vector3.Dot(f.rigidbody.velocity, f.transform.position - explodedAt) > 0));
        Assert.Equal(50, pool.Count(g => g.activeSelf));
        foreach (GameObject fragment in pool) GrenadeWeapon.destroyFragment(fragment.rigidbody);
        play(lobGrenade);
        play("wait 3.1");
        // The second grenade reuses exactly the same fragment objects rather than creating new
        // ones.
        Assert.Equal(pool, all("fragment"));
        Assert.Equal(50, live("fragment"));
    }

    [Theory]
    [InlineData(true, "Phaser,Grenade launcher,Cannon")]
    [InlineData(false, "Phaser,Cannon,Cannon,Cannon,Cannon,Cannon,Grenade launcher,Burst gun")]
    public void weaponChangeGoesRoundTheRocketsWeapons(bool race, string order)
    {
        // A race is run with the single player flag off, and the cycle starts from Cannon.
        GlobalSettings.isSinglePlayerGame = !race;
        start(race ? "Track_2_Oval" : "DuelCaveScene", 0.2f);
        List<string> seen = new List<string>();
        foreach (string weapon in order.Split(','))
        {
            play("key C");
            seen.Add(rocket().rocketStatus.getWeaponDescription());
        }
        Assert.Equal(order, string.Join(",", seen));
    }
}
