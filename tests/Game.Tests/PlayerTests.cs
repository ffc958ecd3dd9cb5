/*
 * Tests of the fighter in the fight scene, reached through PlayerController.Instance, each
 * starting from wiped saves and mostly from Fight(), which presses Play and waits out the
 * countdown. Host commands push the joystick, press UI buttons, and "touch" and "part" two named
 * objects to begin or end contact between them. Waits run game time so costs, attack delays and
 * timers take effect. Asserts read endurance, positions, velocities, NavMeshAgent state and the
 * Animator of the current skin.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class PlayerTests : Play
{
    static PlayerController Player => PlayerController.Instance;

    /// <summary>
    /// The Animator sits on the active skin object, not on the player root.
    /// </summary>
    static Animator Anim => Player.CurentScin.GetComponent<Animator>();

    /// <summary>
    /// Counts Trash components whose MainObject is null; the spawn tests expect 0 right after the
    /// fight loads and 5 a tenth of a second later.
    /// </summary>
    static int Objects => Object.FindObjectsOfType<Trash>().Count(t => t.MainObject == null);

    [Fact]
    public void SkinAndStatsComeFromTheMenu()
    {
        Menu();
        // These saves are written after the menu loads but before StartGame, so the fight scene
        // reads them when it starts.
        PlayerPrefs.SetInt("CurentScin", 2);
        PlayerPrefs.SetInt("Stat_0", 1);
        PlayerPrefs.SetInt("Stat_1", 1);
        PlayerPrefs.SetInt("Stat_2", 2);
        PlayerPrefs.SetInt("Stat_3", 1);
        Do("call Menu StartGame", "wait 4.5");
        Assert.Equal("Scin2", Player.CurentScin.name);
        Assert.False(Player.Scins.transform.GetChild(0).gameObject.activeSelf);
        // With Stat_0 to Stat_3 at 1, 1, 2 and 1, the expected values are light 6, heavy 12, throw
        // force 11, power 1 and endurance 120.
        Assert.Equal(6, Player.LightAtackForce);
        Assert.Equal(12, Player.HeavyAtackForce);
        Assert.Equal(11, Player.takeObject.Force);
        Assert.Equal(1, Player.Power);
        Assert.Equal(120, Player.MaxEndurance);
        Assert.Equal(120, Player.Endurance);
        Do("call UI AtackHeavy", "wait 0.5");
        Assert.Equal(117, Player.Endurance, 2);
    }

    [Fact]
    public void JoystickMovesThePlayerAtMaxSpeed()
    {
        Fight();
        var start = Player.transform.position;
        // One second at full stick moves 5 units, so walking is 5 units a second; the animator
        // speed reads 0.5 and endurance stays at 100.
        Do("move 1 0", "wait 1");
        Assert.Equal(start.x + 5, Player.transform.position.x, 2);
        Assert.Equal(0.5f, Anim.GetFloat("speed"));
        Assert.Equal(100, Player.Endurance);
    }

    [Fact]
    public void RunningDoublesTheSpeedAndCostsEndurance()
    {
        Fight();
        var start = Player.transform.position;
        // Running gives 10 units in the second, animator speed 1, and endurance falls from 100 to
        // 90.
        Do("call UI CanRun true", "move 0 1", "wait 1");
        Assert.Equal(start.z + 10, Player.transform.position.z, 2);
        Assert.Equal(1, Anim.GetFloat("speed"));
        Assert.Equal(90, Player.Endurance, 2);
    }

    [Fact]
    public void AttacksCostEnduranceAndWaitForTheirDelay()
    {
        Fight();
        // The heavy attack pressed during the light one is not taken: the state stays Attack-Light
        // and only the light cost applies (100 to 97). After 0.6 s a heavy attack goes through and
        // costs 5 more (92).
        Do("call UI AtackLight", "call UI AtackHeavy");
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Attack-Light"));
        Assert.Equal(97, Player.Endurance);
        Do("wait 0.6", "call UI AtackHeavy");
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("AttackHeavy"));
        Assert.Equal(92, Player.Endurance, 2);
    }

    [Fact]
    public void AttackHitsAndPushesOnlyTheBotInReach()
    {
        Fight();
        var near = Get<EnemyController>("Bot(Clone)");
        var far = Get<EnemyController>("Bot(Clone)#2");
        float before = far.Endurance;
        // The far bot is touched and then parted, so only the near bot is in contact when the
        // attack fires. The near bot drops to 75, is pushed at speed 10 and loses its
        // NavMeshAgent, while the far bot keeps its endurance and agent.
        Do("touch Player(Clone) Bot(Clone)#2", "part Player(Clone) Bot(Clone)#2", "touch Player(Clone) Bot(Clone)", "call Player(Clone) OnMyAtack true");
        Assert.Equal(75, near.Endurance);
        Assert.Equal(10, near.GetComponent<Rigidbody>().velocity.magnitude, 2);
        Assert.False(near.GetComponent<NavMeshAgent>().enabled);
        Assert.Equal(before, far.Endurance);
        Assert.True(far.GetComponent<NavMeshAgent>().enabled);
    }

    [Fact]
    public void JumpLiftsTheBodyAndTheAgentComesBackOnLanding()
    {
        Fight();
        // A jump with energy costs 9 (100 to 91), lifts the body above 0.5 and turns the agent
        // off. Two seconds later the player is back at y 0 with the agent on.
        Do("call UI JumpEnergy", "wait 0.2");
        Assert.Equal(91, Player.Endurance, 2);
        Assert.True(Player.transform.position.y > 0.5f);
        Assert.False(Player.GetComponent<NavMeshAgent>().enabled);
        Do("wait 2");
        Assert.True(Player.GetComponent<NavMeshAgent>().enabled);
        Assert.Equal(0, Player.transform.position.y);
        // With only 5 endurance the energy jump is refused, but the plain Jump still lifts the
        // player at no cost.
        Player.Endurance = 5;
        Do("call UI JumpEnergy");
        Assert.Equal(5, Player.Endurance);
        Assert.True(Player.GetComponent<NavMeshAgent>().enabled);
        Do("call UI Jump");
        Assert.Equal(5, Player.Endurance);
        Assert.False(Player.GetComponent<NavMeshAgent>().enabled);
    }

    [Fact]
    public void LandedObjectIsTakenAndThrown()
    {
        Fight();
        var box = Host.Find("Box(Clone)");
        // Touching the box while it has not yet landed leaves Take off. Once the box has touched
        // Location, a new touch turns Take on.
        Do("touch Player(Clone) Box(Clone)", "wait 0.1");
        Assert.Equal("off", Shown("TakeButton"));
        Do("part Player(Clone) Box(Clone)", "touch Box(Clone) Location", "touch Player(Clone) Box(Clone)", "wait 0.1");
        Assert.Equal("on", Shown("TakeButton"));
        Do("call UI Take");
        Assert.Equal(box, Player.takeObject.ObjectInHand);
        // The throw hands the box back to the player's parent at speed 10 and costs 5 endurance.
        Do("call UI Throw", "call Player(Clone) OnThrow");
        Assert.Null(Player.takeObject.ObjectInHand);
        Assert.Equal(Player.transform.parent, box.transform.parent);
        Assert.Equal(10, box.GetComponent<Rigidbody>().velocity.magnitude, 2);
        Assert.Equal(95, Player.Endurance);
    }

    [Fact]
    public void HitsKnockThePlayerOutUntilHalfEnduranceIsBack()
    {
        Fight();
        var bot = Get<EnemyController>("Bot(Clone)");
        bot.TargetEnemy = Player.gameObject;
        // The bot targets the player from one unit to the right. Its attack takes 10 endurance and
        // pushes the player at speed 5.
        bot.transform.position = Player.transform.position + Vector3.right;
        Do("wait 0.02", "call Bot(Clone) OnMyAtack false");
        Assert.Equal(90, Player.Endurance, 1);
        Assert.Equal(5, Player.GetComponent<Rigidbody>().velocity.magnitude, 2);
        for (int i = 0; i < 4; i++)
        {
            // Four more direct hits knock the player out: the Trash child is enabled but not in
            // use, the animator is off and the red endurance bar shows.
            Player.Hit(true, bot.gameObject);
        }
        Do("wait 0.1");
        var trash = Player.GetComponentInChildren<Trash>();
        Assert.True(Player.isKnockout);
        Assert.True(trash.enabled && !trash.isUse);
        Assert.False(Anim.enabled);
        Assert.NotNull(Shown("EnduranceRed"));
        // Still out after 9.6 s in total but up by 10.6 s, with the agent back.
        Do("wait 9.5");
        Assert.True(Player.isKnockout);
        Do("wait 1");
        Assert.False(Player.isKnockout);
        Assert.True(Player.GetComponent<NavMeshAgent>().enabled);
    }

    [Fact]
    public void LastBotFallingWinsTheReward()
    {
        Fight();
        for (int i = 0; i < 4; i++)
        {
            // Each touch with Edge drops a bot; after the fourth of the four bots the player plays
            // Win. The 90-coin reward shows and is saved only two seconds later.
            Do("touch Bot(Clone) Edge", "wait 0.1");
        }
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Win"));
        Assert.Null(Shown("WinMoneyText"));
        Do("wait 2");
        Assert.Equal("90", Shown("WinMoneyText"));
        Assert.Equal(90, PlayerPrefs.GetInt("Money"));
        // Time.timeScale is static, so it is set back to 1 for the tests that follow.
        Time.timeScale = 1;
    }

    [Fact]
    public void FightersSpawnListedWithSkinsBelowSkinsNumber()
    {
        Menu();
        // SkinsNumber 1 leaves only skin 0 for enemies. AllPlayers holds the player first and then
        // the same four bots as EnemyPlayers.
        PlayerPrefs.SetInt("SkinsNumber", 1);
        Do("call Menu StartGame", "wait 0.02");
        var spawn = SpawnPlayers.Instance;
        Assert.Equal(Player.gameObject, spawn.AllPlayers[0]);
        Assert.Equal(spawn.AllPlayers.Skip(1), spawn.EnemyPlayers);
        Assert.Equal(4, spawn.EnemyPlayers.Count);
        Assert.All(spawn.EnemyPlayers, b => Assert.Equal(0, b.GetComponent<EnemyController>().CurentPlayerScinNumber));
        Assert.Equal(0, Objects);
        Do("wait 0.1");
        Assert.Equal(5, Objects);
    }

    [Fact]
    public void DespawnedObjectIsReplaced()
    {
        Fight();
        var box = Host.Find("Box(Clone)");
        // A box resting on Location still exists after 9.5 s but is gone by 10.5 s. A replacement
        // keeps the count at 5, and a barrel touching Edge is likewise removed and replaced within
        // 0.1 s.
        Do("touch Box(Clone) Location", "wait 9.5");
        Assert.True(box != null);
        Do("wait 1");
        Assert.True(box == null);
        Assert.Equal(5, Objects);
        var barrel = Host.Find("Barrel(Clone)");
        Do("touch Barrel(Clone) Edge", "wait 0.1");
        Assert.True(barrel == null);
        Assert.Equal(5, Objects);
    }

    [Fact]
    public void RevivalStandsTheFallenPlayerUp()
    {
        Fight();
        // After touching Edge and being knocked out, the player is offered Revival. It restores
        // 100 endurance and the agent, moves the player from where it fell and hides the text 0.1
        // s later.
        Do("touch Player(Clone) Edge");
        for (int i = 0; i < 4; i++)
        {
            Player.Hit(true, Host.Find("Bot(Clone)"));
        }
        Do("wait 0.1");
        Assert.True(Player.isKnockout);
        Assert.NotNull(Shown("RevivalText"));
        var fallen = Player.transform.position;
        Do("call UI Revival");
        Assert.False(Player.isKnockout);
        Assert.Equal(100, Player.Endurance);
        Assert.True(Player.GetComponent<NavMeshAgent>().enabled);
        Assert.NotEqual(fallen, Player.transform.position);
        Do("wait 0.1");
        Assert.Null(Shown("RevivalText"));
    }
}
