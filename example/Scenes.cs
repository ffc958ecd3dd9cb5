/*
 * Builds each scene's objects in code when the SceneManager loads it. Register ties index 0 to the
 * menu, 1 to the fight, and both 2 and 3 to the same location builder. Small helpers create named
 * objects under a parent at a local position and add components, colliders and rigidbodies, and
 * the builders wire the created objects into the fields of the game's components. The fight scene
 * keeps its player, bot and throwable templates under an inactive holder and hands them to the
 * spawners. Fighter gives the player and the bot the same child layout, which both controllers
 * read by child index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the Unity scenes and prefabs would hold, built in code: 0 the menu, 1 the fight, 2 and 3
/// one location each.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Used only as the Id of the single KeyStore entry built in the menu scene.
    /// </summary>
    public const string OneAudienceKeyId = "Vtfr8221238tvV0089xWfXJPWEyNj";
    /// <summary>
    /// Given both to the controllers' MaxSpeed and to each fighter's NavMeshAgent speed, so walking
    /// speed agrees in both places; PlayerController runs at twice this, 10.
    /// </summary>
    public const float FighterSpeed = 5;

    public static void Register()
    {
        // Builders run when their index is loaded, so each scene's objects exist only after
        // LoadSceneAsync for that index.
        SceneManager.Register(0, BuildMenu);
        SceneManager.Register(1, BuildFight);
        SceneManager.Register(2, BuildLocation);
        SceneManager.Register(3, BuildLocation);
    }

    /// <summary>
    /// The position is set after parenting, so x, y and z are local to the parent; with a null
    /// parent the object stays a root and the values act as world coordinates.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// The new object sits at the parent's origin and the component, not the object, is returned,
    /// so callers reach the object through .gameObject.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// The same object is returned, so Hidden can wrap Make in one expression.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static Text Label(string name, GameObject parent, string text)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Collider AddCollider(GameObject go, bool trigger)
    {
        var collider = go.AddComponent<Collider>();
        collider.isTrigger = trigger;
        return collider;
    }

    /// <summary>
    /// Every body also gets a solid, non-trigger collider.
    /// </summary>
    static Rigidbody Body(GameObject go, float mass, bool kinematic)
    {
        var body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        body.isKinematic = kinematic;
        AddCollider(go, false);
        return body;
    }

    /// <summary>
    /// Analytics and settings objects built in both the menu and the fight scene.
    /// </summary>
    static void Common()
    {
        var analytics = new GameObject("Analytics");
        analytics.AddComponent<AnalyticsWizard>();
        analytics.AddComponent<AnalyticsWindow>();
        new GameObject("SettingsWindow").AddComponent<SettingsManager>();
    }

    static void BuildMenu()
    {
        var settings = new GameObject("GameSettings").AddComponent<GameSettings>();
        settings.ScinNames = new[] { "Brawler", "Boxer", "Wrestler" };
        // Five prices are given.
        settings.UpdatePrices = new[] { 0, 50, 100, 200, 400 };
        settings.Difficiltys = new[]
        {
            new DifficiltySetings { Name = "Easy", RewardForEnemy = 10, RewardForWin = 50, Specs = 0 },
            new DifficiltySetings { Name = "Normal", RewardForEnemy = 20, RewardForWin = 100, Specs = 10 },
            new DifficiltySetings { Name = "Hard", RewardForEnemy = 30, RewardForWin = 200, Specs = 20 }
        };
        // Park costs 0 and Roof 500.
        settings.Locations = new[]
        {
            new LocationSetings { Name = "Park", Image = new Sprite { name = "Park" }, Price = 0 },
            new LocationSetings { Name = "Roof", Image = new Sprite { name = "Roof" }, Price = 500 }
        };
        Common();
        var keys = new GameObject("KeyStore").AddComponent<KeyStoreManager>();
        keys.Entries = new List<KeyStoreManager.Entry> { new KeyStoreManager.Entry { Id = OneAudienceKeyId, Key = "example-app-key" } };
        new GameObject("OneAudienceStart").AddComponent<OneAudienceStart>();

        // Three character objects under one parent, whose transform is handed to the menu.
        var characters = new GameObject("Characters");
        for (int i = 0; i < 3; i++)
        {
            Make("Character" + i, characters);
        }

        var menu = new GameObject("Menu").AddComponent<MenuManager>();
        var root = menu.gameObject;
        var main = Make("MainScreen", root);
        var shop = Make("ShopScreen", root);
        var levels = Make("LevelsScreen", root);
        // The screen order main, shop, levels is also the order of the three money labels below.
        menu.Screens = new[] { main, shop, levels };
        menu.Characters = characters.transform;
        menu.MoneyText = new[] { Label("MainMoneyText", main, ""), Label("ShopMoneyText", shop, ""), Label("LevelsMoneyText", levels, "") };

        menu.ScinName = Label("ScinName", shop, "");
        menu.NextButton = Add<Button>("NextButton", shop);
        // NextButton carries an Image on itself and one on the child NextButtonIcon, plus
        // ChildInteractable.
        menu.NextButton.gameObject.AddComponent<Image>();
        Add<Image>("NextButtonIcon", menu.NextButton.gameObject);
        menu.NextButton.gameObject.AddComponent<ChildInteractable>();
        // The unlock prompt starts hidden under the shop screen.
        menu.UnlockItScreen = Hidden(Make("UnlockItScreen", shop));
        Label("UnlockItText", menu.UnlockItScreen, "Unlock this skin?");
        string[] stats = { "Strength", "Power", "Stamina", "Recovery" };
        for (int i = 0; i < stats.Length; i++)
        {
            var stat = Add<Stat>(stats[i], shop);
            var go = stat.gameObject;
            // The index follows the order Strength, Power, Stamina, Recovery, the same order in
            // which PlayerController.Characteristics reads Stat_0 to Stat_3.
            stat.statIndex = i;
            stat.groupActive = Make(stats[i] + "Levels", go).transform;
            // Each stat gets four level markers, Level1 to Level4, under its groupActive
            // transform.
            for (int k = 1; k <= 4; k++)
            {
                Make(stats[i] + "Level" + k, stat.groupActive.gameObject);
            }
            stat.UpInd = Make(stats[i] + "UpInd", go);
            stat.coin = Make(stats[i] + "Coin", go);
            stat.btnUp = Add<Button>(stats[i] + "Button", go);
            stat.txtCost = Label(stats[i] + "Cost", go, "");
            stat.maxText = Label(stats[i] + "Max", go, "MAX");
        }

        menu.DifficultyText = Label("DifficultyText", levels, "");
        menu.prewDiff = Add<Button>("PrevDiffButton", levels);
        menu.nextDiff = Add<Button>("NextDiffButton", levels);
        menu.LocationName = Label("LocationName", levels, "");
        menu.LocationImage = Add<Image>("LocationImage", levels);
        menu.prewLocation = Add<Button>("PrevLocationButton", levels);
        menu.nextLocation = Add<Button>("NextLocationButton", levels);
        menu.BuyLocationButton = Add<Button>("BuyLocationButton", levels);
        menu.LocationPrice = Label("LocationPrice", menu.BuyLocationButton.gameObject, "");
        menu.PlayButton = Add<Button>("PlayButton", levels);

        // The no-money window hangs off the menu root, outside the three screens, and starts
        // hidden.
        menu.NoMoneyWindow = Hidden(Make("NoMoneyWindow", root));
        Label("NoMoneyText", menu.NoMoneyWindow, "Not enough coins");
    }

    static void BuildFight()
    {
        Common();
        // Everything under this inactive holder serves as a template: the particles, the player,
        // the bot and the throwables.
        var prefabs = Hidden(new GameObject("Prefabs"));
        var particles = Add<ParticleSystem>("HitParticles", prefabs).gameObject;

        var player = Fighter("Player", "Player", prefabs);
        var pc = player.AddComponent<PlayerController>();
        // Children 0, 1 and 2 are the Scins, AtackPoint and ForceDirection objects that Fighter
        // creates in that order.
        pc.Scins = player.transform.GetChild(0).gameObject;
        pc.MaxSpeed = FighterSpeed;
        pc.AtackPoint = player.transform.GetChild(1).gameObject;
        // These base forces are what Characteristics scales: light 5 against LightAttackBase 5 and
        // heavy 10 against HeavyAttackBase 10, a ratio of 1 in both cases.
        pc.LightAtackForce = 5;
        pc.HeavyAtackForce = 10;
        pc.JumpForce = 5;
        pc.SlowDownEfects = new[] { Make("SlowDownEffect", player) };
        pc.HitParticles = particles;
        pc.knockoutParticles = new[] { Make("KnockoutEffect", player) };
        var take = player.AddComponent<TakeObject>();
        // The throw direction is the fighter's ForceDirection child, one unit above the root.
        take.ForceDirection = player.transform.GetChild(2).gameObject;
        // Equal to power.LightDistanceBase, so with Power 2 PlayerController raises it by 10/10 ×
        // 1 × 2 to 12.
        take.Force = 10;
        player.AddComponent<LocationEnd>();
        player.AddComponent<StuntmanGameController>();

        var bot = Fighter("Bot", "Enemy", prefabs);
        var ec = bot.AddComponent<EnemyController>();
        ec.Scins = bot.transform.GetChild(0).gameObject;
        ec.MaxSpeed = FighterSpeed;
        ec.AtackPoint = bot.transform.GetChild(1).gameObject;
        ec.LightAtackForce = 5;
        ec.HeavyAtackForce = 10;
        ec.ForceDirection = bot.transform.GetChild(2).gameObject;
        ec.Force = 10;
        ec.ThrowDistance = 3;
        ec.JumpForce = 5;
        ec.SlowDownEfects = new[] { Make("SlowDownEffect", bot) };
        ec.Circles = new[] { Make("Circle", bot) };
        ec.HitParticles = particles;
        ec.knockoutParticles = new[] { Make("KnockoutEffect", bot) };
        bot.AddComponent<LocationEnd>();
        bot.AddComponent<StuntmanGameController>();

        var ui = new GameObject("UI").AddComponent<UIController>();
        var canvas = ui.gameObject;
        ui.LoadingScreen = Make("LoadingScreen", canvas);
        Label("LoadingText", ui.LoadingScreen, "Loading...");
        ui.CountdownText = Label("CountdownText", canvas, "");
        var controls = Make("Controls", canvas);
        ui.TakeButton = Add<Button>("TakeButton", controls);
        ui.ThrowButton = Add<Button>("ThrowButton", controls);
        ui.lightAttackButton = Add<Button>("LightAttackButton", controls);
        ui.heavyAttackButton = Add<Button>("HeavyAttackButton", controls);
        ui.jumpButton = Add<Button>("JumpButton", controls);
        var bars = Make("Bars", canvas);
        ui.Endurance = Add<Slider>("Endurance", bars);
        ui.EnduranceRed = Add<Slider>("EnduranceRed", bars);
        ui.StartInvisible = new[] { controls, bars };
        ui.WinScreen = Hidden(Make("WinScreen", canvas));
        ui.WinMoneyText = Label("WinMoneyText", ui.WinScreen, "");
        ui.LooseScreen = Hidden(Make("LooseScreen", canvas));
        ui.LooseMoneyText = Label("LooseMoneyText", ui.LooseScreen, "");
        ui.RevivalScreen = Hidden(Make("RevivalScreen", canvas));
        Label("RevivalText", ui.RevivalScreen, "Revive?");
        ui.Icon = Add<Image>("Icon", canvas);

        new GameObject("LocationsManager").AddComponent<LocationsManager>().loadingScreen = ui.LoadingScreen;

        var spawnObject = Add<SpawnObject>("SpawnObject", null);
        spawnObject.Objects = new[] { Throwable("Box", prefabs, 1, Trash.Weight.InHand), Throwable("Barrel", prefabs, 8, Trash.Weight.OverHead) };
        spawnObject.Count = 5;
        spawnObject.Radius = 8;
        spawnObject.MaxWeight = 10;

        var spawn = Add<SpawnPlayers>("SpawnPlayers", null);
        // The spawner receives the inactive templates built above.
        spawn.PlayerPrefab = player;
        spawn.EnemyPrefab = bot;
        spawn.EnemiesCount = 4;
        // Per bought level, light attack rises by 1 on a base of 5, and heavy attack by 2 on a
        // base of 10.
        spawn.strength = new Strength { LightAttackBase = 5, LightAttackInc = 1, HeavyAttackBase = 10, HeavyAttackInc = 2 };
        spawn.power = new Power
        {
            LightDamageBase = 10, LightDamageInc = 2, LightDistanceBase = 10, LightDistanceInc = 1,
            HeavyDamageBase = 20, HeavyDamageInc = 4, HeavyDistanceBase = 10, HeavyDistanceInc = 1
        };
        // Endurance gains 10 per Stamina level, so Stamina 3 gives 130 against the default 100.
        spawn.stamina = new Stamina { StaminaBase = 100, StaminaInc = 10 };
        spawn.RateEnduranceToRun = 10;
        spawn.RateEnduranceSpendOnCarryingHeavy = 8;
        spawn.RateEnduranceSpendOnCarryingLight = 4;
        spawn.EnduranceRecoveryRate = 5;
        spawn.EnduranceToJump = 10;
        spawn.EnduranceLightAttack = 3;
        spawn.EnduranceHeavyAttack = 8;
        spawn.EnduranceThrowLight = 5;
        spawn.EnduranceThrowHeavy = 10;
        // A bot's hits cost the player a base amount plus the increment times the bot's Power; a
        // light hit from Power 3 costs 10 + 3 × 2 = 16.
        spawn.EnemyLightAttack = 10;
        spawn.EnemyLightAttackInc = 2;
        spawn.EnemyHeavyAttack = 25;
        spawn.EnemyHeavyAttackInc = 4;
        spawn.EnemyThrowLight = 15;
        spawn.EnemyThrowLightInc = 2;
        spawn.EnemyThrowHeavy = 30;
        spawn.EnemyThrowHeavyInc = 4;

        var sound = new GameObject("Sound").AddComponent<SoundManager>();
        sound.Source = sound.gameObject.AddComponent<AudioSource>();
        // The clips are created empty and given only a name.
        sound.DeathClip = new AudioClip { name = "Death" };
        sound.TakeClip = new AudioClip { name = "Take" };
        sound.ThrowLightClip = new AudioClip { name = "ThrowLight" };
        sound.ThrowHeavyClip = new AudioClip { name = "ThrowHeavy" };
        sound.LaughClips = new[] { new AudioClip { name = "Laugh1" }, new AudioClip { name = "Laugh2" } };

        // The edge lies 5 units below the origin and carries a trigger collider and Death with
        // Distance 50.
        var edge = Make("Edge", null, 0, -5, 0);
        edge.AddComponent<Death>().Distance = 50;
        AddCollider(edge, true);

        // The camera starts 10 up and 10 back from the origin.
        Make("Camera", null, 0, 10, -10).AddComponent<CameraFolow>();
    }

    /// <summary>
    /// The player's and the bot's shared layout: children 0 Scins, 1 AtackPoint, 2 ForceDirection.
    /// </summary>
    static GameObject Fighter(string name, string tag, GameObject holder)
    {
        // Make sets the local position to zero, so the fighter sits at the holder's origin.
        var root = Make(name, holder);
        root.tag = tag;
        // The root body starts kinematic, so the NavMeshAgent moves it; PlayerController turns it
        // dynamic only for jumps and pushes.
        root.AddComponent<Rigidbody>().isKinematic = true;
        // The trigger collider is added before the solid one; PlayerController.OffCollision makes
        // both ignore every collider below the root.
        AddCollider(root, true);
        AddCollider(root, false);
        root.AddComponent<NavMeshAgent>().speed = FighterSpeed;
        root.AddComponent<AudioSource>();
        var scins = Make("Scins", root);
        // Three skins are built, and PlayerController.Awake keeps only the saved one active.
        for (int i = 0; i < 3; i++)
        {
            var scin = Make("Scin" + i, scins);
            scin.AddComponent<Animator>();
            var hand = Add<Hand>("Hand", scin);
            // The hand is moved after Add, which places it at the skin origin.
            hand.transform.localPosition = new Vector3(0, 1, 0.5f);
            hand.LightPosition = Make("LightPosition", hand.gameObject);
            // HeavyPosition sits one unit above LightPosition, and KnockoutParticles spawns at one
            // or the other.
            hand.HeavyPosition = Make("HeavyPosition", hand.gameObject, 0, 1, 0);
            var hips = Make("Hips", scin, 0, 1, 0);
            // The hips are the ragdoll's main body, mass 8 and kinematic until OnOffRagDoll(true)
            // releases them.
            var hipsBody = Body(hips, 8, true);
            var trash = hips.AddComponent<Trash>();
            trash.weight = Trash.Weight.OverHead;
            // The Trash starts disabled and points back to the fighter root;
            // PlayerController.Knockout enables it.
            trash.MainObject = root;
            trash.enabled = false;
            var spine = Make("Spine", hips, 0, 0.5f, 0);
            Body(spine, 4, true);
            // The spine's joint links it to the hips, and PlayerController.Awake takes this
            // connectedBody as MainJoint.
            spine.AddComponent<CharacterJoint>().connectedBody = hipsBody;
        }
        // The attack point sits one unit in front of the root as a trigger.
        AddCollider(Make("AtackPoint", root, 0, 0, 1), true);
        Make("ForceDirection", root, 0, 1, 0);
        return root;
    }

    static GameObject Throwable(string name, GameObject holder, float mass, Trash.Weight weight)
    {
        var go = Make(name, holder);
        // Unlike the fighter parts, these bodies are dynamic from the start.
        Body(go, mass, false);
        go.AddComponent<Trash>().weight = weight;
        return go;
    }

    static void BuildLocation()
    {
        var location = new GameObject("Location");
        // The location is tagged and given one solid collider and one trigger collider.
        location.tag = "Location";
        AddCollider(location, false);
        AddCollider(location, true);
    }
}
