using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

public class FightTests : Play
{
    /// <summary>
    /// Reads each bot's EnemyController in spawn-list order. The list is rebuilt on every use, so
    /// bots removed from EnemyPlayers drop out of later checks.
    /// </summary>
    static List<EnemyController> Bots => SpawnPlayers.Instance.EnemyPlayers.Select(b => b.GetComponent<EnemyController>()).ToList();

    /// <summary>
    /// Builds the name the Do commands use for a bot from its one-based position in EnemyPlayers,
    /// so the first bot is "Bot(Clone)#1".
    /// </summary>
    static string Name(EnemyController bot) => "Bot(Clone)#" + (SpawnPlayers.Instance.EnemyPlayers.IndexOf(bot.gameObject) + 1);

    /// <summary>
    /// True when layer 0 of the animator on the bot's current skin is in the named state.
    /// </summary>
    static bool Plays(EnemyController bot, string state) => bot.CurentScin.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    [Fact]
    public void LocationLoadsAndTheLoadingScreenHides()
    {
        Menu();
        Do("call Menu NextLocation", "call Menu StartGame", "wait 0.02");
        // One 0.02 s wait after StartGame shows the loading text, but the location is not built
        // yet, so Host.Find throws for its name. The next wait finishes the load.
        Assert.Equal("Loading...", Shown("LoadingText"));
        Assert.False(LocationsManager.Instance.LoactionIsLoad);
        Assert.Throws<System.ArgumentException>(() => Host.Find("Location"));
        Do("wait 0.02");
        Assert.Null(Shown("LoadingText"));
        Assert.True(LocationsManager.Instance.LoactionIsLoad);
        // After one NextLocation the location number is 1 and the active scene is build index 3.
        Assert.Equal(1, LocationsManager.Instance.LocationNumber);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Location", Host.Find("Location").tag);
    }

    [Fact]
    public void CountdownThenControlsAndEnduranceBars()
    {
        Menu();
        Do("call Menu StartGame", "wait 0.5");
        // The bot's spawn spot, used to prove it has not moved by the time GO! shows.
        var bot = SpawnPlayers.Instance.EnemyPlayers[0].transform.position;
        // The waits add up as follows: 0.5 s shows 3, 1.5 s shows 2, 2.5 s shows 1, and 3.8 s
        // shows GO! with controls and the endurance bar still hidden. By 3.96 s the fight has
        // started.
        Assert.Equal("3", Shown("CountdownText"));
        Do("wait 1");
        Assert.Equal("2", Shown("CountdownText"));
        Do("wait 1");
        Assert.Equal("1", Shown("CountdownText"));
        Do("wait 1.3");
        Assert.Equal("GO!", Shown("CountdownText"));
        Assert.Null(Shown("LightAttackButton"));
        Assert.Null(Shown("Endurance"));
        Assert.Equal(bot, SpawnPlayers.Instance.EnemyPlayers[0].transform.position);
        Do("wait 0.16");
        Assert.True(UIController.Instance.start);
        Assert.Null(Shown("CountdownText"));
        Assert.Equal("on", Shown("LightAttackButton"));
        // Setting endurance to 50 shows "0.55" on the bar after one 0.02 s frame.
        PlayerController.Instance.Endurance = 50;
        Do("wait 0.02");
        Assert.Equal("0.55", Shown("Endurance"));
    }

    [Fact]
    public void BotsPickOtherFightersAtMostTwoOnEach()
    {
        Fight();
        // 120 checks, 0.1 s apart, cover 12 s of fighting. No bot targets itself, and no fighter,
        // the player included, has more than two bots on it.
        for (int i = 0; i < 120; i++)
        {
            Do("wait 0.1");
            Assert.All(Bots, b => Assert.NotSame(b.gameObject, b.TargetEnemy));
            Assert.All(SpawnPlayers.Instance.AllPlayers, p => Assert.True(Bots.Count(b => b.TargetEnemy == p) <= 2));
        }
    }

    [Fact]
    public void BotsChaseTheirTarget()
    {
        Fight();
        // Two bots that target each other walk to meet.
        var bot = Get<EnemyController>("Bot(Clone)#1");
        // The first bot and its target target each other, so both walk toward one another.
        Assert.Same(bot.gameObject, bot.TargetEnemy.GetComponent<EnemyController>().TargetEnemy);
        float d = bot.DistanceToTarget;
        Do("wait 0.1");
        // After 0.1 s their gap has shrunk by 1, to three decimals.
        Assert.Equal(d - 1f, bot.DistanceToTarget, 3);
    }

    [Fact]
    public void BotsInReachAttackAndTheirClipEventHitsTheTarget()
    {
        Menu();
        // 3.9 s is just after GO!. Up to 100 frames (2 s) then pass until some bot's endurance
        // falls below 100, and that bot is expected to be playing its light attack.
        Do("call Menu StartGame", "wait 3.9");
        EnemyController a = null;
        for (int i = 0; i < 100 && a == null; i++)
        {
            Do("wait 0.02");
            a = Bots.FirstOrDefault(b => b.Endurance < 100);
        }
        Assert.True(Plays(a, "Attack-Light"));
        // The attacker's endurance is then 97.1.
        Assert.Equal(97.1f, a.Endurance, 3);
        var target = a.TargetEnemy.GetComponent<EnemyController>();
        float e = target.Endurance;
        // Firing the clip event by hand costs the target 10 endurance, disables its NavMeshAgent
        // and turns it onto the attacker.
        Do("call " + Name(a) + " OnMyAtack false");
        Assert.Equal(e - 10, target.Endurance, 3);
        Assert.False(target.GetComponent<NavMeshAgent>().enabled);
        Assert.Same(a.gameObject, target.TargetEnemy);
    }

    [Fact]
    public void AnUnusedObjectSendsOneBotToFetchIt()
    {
        Fight();
        var box = Host.Find("Box(Clone)");
        // Touching the Location makes the box an unused object: it is not in use, and exactly one
        // bot sets out for it, closing more than 1 unit in 0.2 s.
        Do("touch Box(Clone) Location");
        Assert.False(box.GetComponent<Trash>().isUse);
        var bot = Assert.Single(Bots, b => b.isMoveToTrash);
        Assert.Same(box, bot.TargetEnemy);
        float d = Vector3.Distance(bot.transform.position, box.transform.position);
        Do("wait 0.2");
        Assert.True(Vector3.Distance(bot.transform.position, box.transform.position) < d - 1);

        // With every bot sent off, a second landing restarts the search; once two bots are free
        // again, one of them comes.
        Do("touch Box(Clone)#2 Location", "wait 0.1", "touch Barrel(Clone) Location", "wait 0.1", "touch Barrel(Clone)#2 Location", "wait 0.1");
        // After the second box and two barrels land, every bot is heading for an object.
        Assert.All(Bots, b => Assert.True(b.isMoveToTrash));
        var last = Host.Find("Barrel(Clone)#3");
        Do("touch Barrel(Clone)#3 Location", "wait 0.1", "touch Barrel(Clone)#3 Location", "wait 0.1");
        // The third barrel lands twice while no bot is free. Once both boxes stop touching the
        // Location, 0.2 s later exactly one bot targets that barrel.
        Do("part Box(Clone) Location", "part Box(Clone)#2 Location", "wait 0.2");
        Assert.Single(Bots, b => b.TargetEnemy == last);
    }

    [Fact]
    public void BotsCarryTheirObjectAndThrowItAtTheirTarget()
    {
        Fight();
        var box = Host.Find("Box(Clone)");
        Do("touch Box(Clone) Location");
        var bot = Assert.Single(Bots, b => b.isMoveToTrash);
        float e = bot.Endurance;
        // The bot reaching the box picks it up at no endurance cost, plays PickUpLight, marks the
        // box in use and stops heading for objects.
        Do("touch " + Name(bot) + " Box(Clone)");
        float lostOnTaking = e - bot.Endurance;
        Assert.Same(box, bot.hand.ObjectInHand());
        Assert.True(Plays(bot, "PickUpLight"));
        Assert.True(box.GetComponent<Trash>().isUse);
        Assert.False(bot.isMoveToTrash);
        Do("wait 0.1");
        // 0.1 s later it is within throwing distance of its target and plays Throw.
        Assert.True(bot.DistanceToTarget < bot.ThrowDistance);
        Assert.True(Plays(bot, "Throw"));
        e = bot.Endurance;
        // The throw clip event costs 5 endurance, empties the hand, makes the bot the box's Master
        // and sends the box off faster than 9.
        Do("call " + Name(bot) + " OnThrow");
        Assert.Null(bot.hand.ObjectInHand());
        Assert.Equal(e - 5, bot.Endurance);
        Assert.Same(bot.gameObject, box.GetComponent<Trash>().Master);
        Assert.True(box.GetComponent<Rigidbody>().velocity.magnitude > 9);
        Assert.Equal(0, lostOnTaking);
    }

    [Fact]
    public void BotsFleeWhenTiredAndAttacked()
    {
        Fight();
        var hunted = Get<EnemyController>("Bot(Clone)#1");
        var free = hunted.TargetEnemy.GetComponent<EnemyController>();
        // The first bot's target is attacked only by that bot.
        Assert.Same(hunted.gameObject, Assert.Single(free.AtackingEnemy));
        // At endurance 20 the attacked bot flees toward a point named runAwayPosition at agent
        // speed 10.
        hunted.Endurance = 20;
        Do("wait 0.1");
        Assert.True(hunted.runAway);
        Assert.Equal("runAwayPosition", hunted.TargetEnemy.name);
        Assert.Equal(10, hunted.GetComponent<NavMeshAgent>().speed);
        // Its target is left unattacked, so tired it stands.
        free.Endurance = 20;
        // The tired but unattacked bot does not flee. The fleeing one stops fleeing after 1.1 s
        // more.
        Do("wait 0.02");
        Assert.False(free.runAway);
        Do("wait 1.1");
        Assert.False(hunted.runAway);
    }

    [Fact]
    public void KnockedOutBotsAreFetchedAndWakeAboveHalf()
    {
        Fight();
        var bot = Get<EnemyController>("Bot(Clone)#1");
        var body = bot.CurentScin.GetComponentInChildren<Trash>();
        // With the player touching bot #1, five heavy attacks knock it out. Its animator stops,
        // its body becomes an unused object, and one bot is sent to fetch it.
        Do("touch Player(Clone) Bot(Clone)#1");
        for (int i = 0; i < 5; i++)
        {
            Do("call Player(Clone) OnMyAtack true");
        }
        Do("wait 0.02");
        Assert.True(bot.isKnockout);
        Assert.False(bot.CurentScin.GetComponent<Animator>().enabled);
        Assert.True(body.enabled && !body.isUse);
        Assert.Same(bot.gameObject, Assert.Single(Bots, b => b.isMoveToTrash).TargetEnemy);
        // Endurance reads 5 about 1 s after the attacks. The bot is still out at 9.82 s and up by
        // 10.12 s, with agent and animator back, the body's Trash disabled and no bot fetching.
        Do("wait 1");
        Assert.Equal(5, bot.Endurance, 1);
        Do("wait 8.8");
        Assert.True(bot.isKnockout);
        Do("wait 0.3");
        Assert.False(bot.isKnockout);
        Assert.True(bot.GetComponent<NavMeshAgent>().enabled);
        Assert.True(bot.CurentScin.GetComponent<Animator>().enabled);
        Assert.False(body.enabled);
        Assert.DoesNotContain(Bots, b => b.isMoveToTrash);
    }

    [Fact]
    public void ThrownObjectsSlowAndTireWhomTheyHit()
    {
        // Stat_1 is set to 2 before the fight is built.
        PlayerPrefs.SetInt("Stat_1", 2);
        Fight();
        var bot = Get<EnemyController>("Bot(Clone)#2");
        // The second box keeps its rank among the boxes once thrown.
        Do("touch Box(Clone)#2 Location", "touch Player(Clone) Box(Clone)#2", "call UI Take", "call Player(Clone) OnThrow");
        // The player picks up the second box and throws it, and the box then hits bot #2. The bot
        // loses 19 endurance, its agent slows to 3.5 and its first slow-down effect is shown.
        float e = bot.Endurance;
        Do("touch Box(Clone)#2 Bot(Clone)#2");
        Assert.Equal(e - 19, bot.Endurance);
        Assert.Equal(3.5f, bot.GetComponent<NavMeshAgent>().speed);
        Assert.True(bot.SlowDownEfects[0].activeSelf);
    }

    [Fact]
    public void BotsFallingOffTheEdgeDieAndCountWhenNearThePlayer()
    {
        Fight();
        var bot = SpawnPlayers.Instance.EnemyPlayers[0];
        Do("touch Bot(Clone) Edge", "wait 0.5");
        // Uses the engine's ==, under which a destroyed object counts as null; Assert.Null would
        // still see the live reference.
        Assert.True(bot == null);
        // A fall near the player counts one victim and plays a laugh, leaving 3 bots and 4
        // fighters in all.
        Assert.Equal(1, Death.Instance.MyVictims);
        Assert.Equal(3, SpawnPlayers.Instance.EnemyPlayers.Count);
        Assert.Equal(4, SpawnPlayers.Instance.AllPlayers.Count);
        Assert.StartsWith("Laugh", PlayerController.Instance.GetComponent<AudioSource>().lastPlayed.name);
        // With Distance 0, the next bot's fall no longer counts as the player's victim.
        Death.Instance.Distance = 0;
        Do("touch Bot(Clone) Edge");
        Assert.Equal(1, Death.Instance.MyVictims);
        Assert.Equal(2, SpawnPlayers.Instance.EnemyPlayers.Count);
    }

    [Fact]
    public void APlayerWhoFallsIsOfferedRevivalOnceThenLoses()
    {
        Fight();
        Do("touch Bot(Clone) Edge", "touch Player(Clone) Edge");
        // The player's first fall sets timeScale to 0 and offers revival. After reviving, a second
        // fall is a loss that pays 10 money and logs the winlose ad.
        Assert.Equal("Revive?", Shown("RevivalText"));
        Assert.Null(Shown("LooseMoneyText"));
        Assert.Equal(0, Time.timeScale);
        Do("call UI Revival", "wait 0.1", "touch Player(Clone) Edge");
        Assert.Null(Shown("RevivalText"));
        Assert.Equal("10", Shown("LooseMoneyText"));
        Assert.Equal(10, PlayerPrefs.GetInt("Money"));
        Assert.Contains("Ad: winlose", Log.ToString());
    }

    [Fact]
    public void WithoutAdsAFallIsALossAtOnce()
    {
        Admanager.Instance.SetAdsEnabled(false);
        Fight();
        Do("touch Player(Clone) Edge");
        // With ads off there is no revival offer, and the loss pays 0.
        Assert.Null(Shown("RevivalText"));
        Assert.Equal("0", Shown("LooseMoneyText"));
    }

    [Fact]
    public void PauseStopsEverythingUntilResumed()
    {
        Fight();
        var bot = SpawnPlayers.Instance.EnemyPlayers[0].transform;
        var at = bot.position;
        // Pausing sets timeScale to 0 and logs a pause ad. The bot stays put for a whole second
        // and moves again within 0.1 s of resuming.
        Do("call UI PauseOn", "wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("Ad: pause", Log.ToString());
        Assert.Equal(at, bot.position);
        Do("call UI pauseOff", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.NotEqual(at, bot.position);
    }

    [Fact]
    public void RestartReloadsTheFightFresh()
    {
        Fight();
        var player = PlayerController.Instance.gameObject;
        // Restart destroys the old player. The reloaded fight has no victims, four bots again, and
        // the countdown back at 3.
        Do("touch Bot(Clone) Edge", "call UI Restart", "wait 0.1");
        Assert.True(player == null);
        Assert.Equal(0, Death.Instance.MyVictims);
        Assert.Equal(4, SpawnPlayers.Instance.EnemyPlayers.Count);
        Assert.Equal("3", Shown("CountdownText"));
    }

    [Fact]
    public void ShopAndMenuButtonsOpenTheirMenuScreen()
    {
        Fight();
        // InShop opens the shop screen, while StartGame followed by InMenu opens the main menu
        // screen instead.
        Do("call UI InShop", "wait 0.1");
        Assert.NotNull(Shown("ShopMoneyText"));
        Assert.Null(Shown("MainMoneyText"));
        Do("call Menu StartGame", "wait 0.1", "call UI InMenu", "wait 0.1");
        Assert.NotNull(Shown("MainMoneyText"));
        Assert.Null(Shown("ShopMoneyText"));
    }

    [Fact]
    public void CameraFollowsThePlayer()
    {
        Fight();
        // After moving and then stopping, the camera sits exactly on the player's position.
        Do("move 1 0", "wait 0.5", "move 0 0", "wait 0.1");
        Assert.Equal(PlayerController.Instance.transform.position, Host.Find("Camera").transform.position);
    }

    [Fact]
    public void RagdollKeeperSnapsTornBonesBack()
    {
        Fight();
        var spine = PlayerController.Instance.CurentScin.GetComponentInChildren<CharacterJoint>().transform;
        // A spine at local height 0.9 is left alone, while one at 1.1 is put back to 0.5.
        spine.localPosition = new Vector3(0, 0.9f, 0);
        Do("wait 0.02");
        Assert.Equal(new Vector3(0, 0.9f, 0), spine.localPosition);
        spine.localPosition = new Vector3(0, 1.1f, 0);
        Do("wait 0.02");
        Assert.Equal(new Vector3(0, 0.5f, 0), spine.localPosition);
    }

    [Fact]
    public void OffTheLocationThePlayerFallsAndGetsItsAgentBackOnceStill()
    {
        Fight();
        var player = PlayerController.Instance.transform;
        // Raised 2 units and parted from the Location, the player loses its agent and falls. At
        // 1.9 s the agent is still off, and by 2.1 s it is back, with a kinematic body resting at
        // y = 0.
        player.position += Vector3.up * 2;
        Do("part Player(Clone) Location", "wait 0.5");
        Assert.False(player.GetComponent<NavMeshAgent>().enabled);
        Assert.True(player.position.y < 2);
        Do("wait 1.4");
        Assert.False(player.GetComponent<NavMeshAgent>().enabled);
        Do("wait 0.2");
        Assert.True(player.GetComponent<NavMeshAgent>().enabled);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(0, player.position.y);
    }
}
