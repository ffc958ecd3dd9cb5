/*
 * Drives the player's fighter from the joystick axes and from UI button calls. Awake picks the
 * saved skin with its hand and hips. Start scales attack forces, throw force and endurance by the
 * bought stat levels. While UIController reports the fight started, Update moves the NavMeshAgent
 * and spends or restores endurance each frame. Endurance at zero turns the active skin into a
 * ragdoll, and FixedUpdate then keeps the root on the limp hips and wakes the fighter once
 * endurance is back above half. Attack animations raise OnMyAtack, which pushes and hits the bots
 * inside the player's triggers, and bot hits and throws lower endurance and speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The player's fighter, the twin of EnemyController: moved by the joystick and the UI buttons
/// instead of by the bot logic.
/// </summary>
public class PlayerController : MonoBehaviour
{
    private static PlayerController _instance;
    public static PlayerController Instance
    {
        get
        {
            // While no instance is cached the scene is searched again on each access; the first
            // one found is then kept.
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlayerController>();
            }
            return _instance;
        }
    }

    private float curentSpeed;
    [HideInInspector]
    public float MaxEndurance = 100;
    [HideInInspector]
    public float Endurance = 100;
    [HideInInspector]
    public GameObject CurentScin;
    [HideInInspector]
    public GameObject MainJoint;
    [HideInInspector]
    public TakeObject takeObject;

    //Scin
    public GameObject Scins;

    //Move
    Rigidbody Body;
    NavMeshAgent agent;
    bool isStop;
    public float MaxSpeed = 10;
    [HideInInspector]
    public bool canRun;
    /// <summary>
    /// Replaced in Awake by twice MaxSpeed, so a MaxSpeed of 5 gives a run speed of 10.
    /// </summary>
    private float RunSpeed = 20;

    //Atack
    [Header("Atack")]
    public GameObject AtackPoint;
    public float LightAtackForce;
    public float HeavyAtackForce;
    public float LightAtackDelay = 0.5f;
    public float HeavyAtackDelay = 1;
    float atackTime;
    [HideInInspector]
    public List<GameObject> AtackingEnemy = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> EnemyObjects = new List<GameObject>();

    Hand hand;

    //SlowDoun
    [Header("SlowDown")]
    [Range(0, 1)]
    public float SlowDownHard = 0.5f;
    [Range(0, 1)]
    public float SlowDownLight = 0.3f;
    public float SlowDownTime = 1;
    float timeSlowDown;
    public GameObject[] SlowDownEfects;

    [Header("Other")]
    [Range(0, 1)]
    public float BaggageEfect = 0.4f;
    public GameObject HitParticles;
    public GameObject[] knockoutParticles;
    public float WinDelay = 2;

    [Header("Jump")]
    public float JumpForce;

    [HideInInspector]
    public bool isKnockout;
    [HideInInspector]
    public int Power;
    int Strength, Stamina, Recovery;

    private AudioSource source;

    /// <summary>
    /// The skin is chosen here, before any Start, because TakeObject.Start reads CurentScin.
    /// </summary>
    private void Awake()
    {
        RunSpeed = 2 * MaxSpeed;
        takeObject = GetComponent<TakeObject>();

        // The saved value must be a valid child index of Scins, since GetChild is called with it
        // unchecked; the default is the first skin.
        int number = PlayerPrefs.GetInt("CurentScin", 0);
        for (int i = 0; i < Scins.transform.childCount; i++)
        {
            Scins.transform.GetChild(i).gameObject.SetActive(i == number);
        }
        CurentScin = Scins.transform.GetChild(number).gameObject;
        hand = CurentScin.GetComponentInChildren<Hand>();
        // MainJoint is the body the skin's joint connects to, the Hips in the built fighters,
        // which the root follows while knocked out.
        MainJoint = CurentScin.GetComponentInChildren<CharacterJoint>().connectedBody.gameObject;

        foreach (GameObject efect in SlowDownEfects)
        {
            efect.SetActive(false);
        }
        foreach (GameObject efect in knockoutParticles)
        {
            efect.SetActive(false);
        }
    }

    void Start()
    {
        // Body is assigned before OnOffRagDoll, which writes to it; Characteristics needs
        // takeObject from Awake.
        OffCollision();
        Body = GetComponent<Rigidbody>();
        agent = GetComponent<NavMeshAgent>();
        source = GetComponent<AudioSource>();
        Characteristics();
        OnOffRagDoll(false);
    }

    void OffCollision()
    {
        foreach (Collider coll in gameObject.GetComponents<Collider>())
        {
            // Inactive children are included, so the colliders of the unused skins are ignored as
            // well.
            foreach (Collider coll1 in gameObject.GetComponentsInChildren<Collider>(true))
            {
                Physics.IgnoreCollision(coll, coll1, true);
            }
        }

        foreach (Collider coll in AtackPoint.GetComponents<Collider>())
        {
            foreach (Collider coll1 in gameObject.GetComponentsInChildren<Collider>(true))
            {
                Physics.IgnoreCollision(coll, coll1, true);
            }
        }
    }

    /// <summary>
    /// The levels bought in the menu (Stat.statIndex 0 to 3) scale the values as
    /// EnemyController.Characteristics scales a bot's.
    /// </summary>
    void Characteristics()
    {
        Strength = PlayerPrefs.GetInt("Stat_0", 0);
        Power = PlayerPrefs.GetInt("Stat_1", 0);
        Stamina = PlayerPrefs.GetInt("Stat_2", 0);
        Recovery = PlayerPrefs.GetInt("Stat_3", 0);

        // Each value grows by its own base-relative share per level: LightAtackForce 5 with base 5
        // and increment 1 gives 5 + 1 × 1 × Strength, so Strength 2 yields 7.
        float BaseStatValue = LightAtackForce / SpawnPlayers.Instance.strength.LightAttackBase;

        LightAtackForce += BaseStatValue * SpawnPlayers.Instance.strength.LightAttackInc * Strength;

        BaseStatValue = HeavyAtackForce / SpawnPlayers.Instance.strength.HeavyAttackBase;

        HeavyAtackForce += BaseStatValue * SpawnPlayers.Instance.strength.HeavyAttackInc * Strength;

        BaseStatValue = takeObject.Force / SpawnPlayers.Instance.power.LightDistanceBase;

        takeObject.Force += BaseStatValue * SpawnPlayers.Instance.power.LightDistanceInc * Power;

        BaseStatValue = MaxEndurance / SpawnPlayers.Instance.stamina.StaminaBase;

        MaxEndurance += BaseStatValue * SpawnPlayers.Instance.stamina.StaminaInc * Stamina;
        // Endurance starts full at the scaled maximum, for example 130 with Stamina 3.
        Endurance = MaxEndurance;
    }

    private void Update()
    {
        if (!UIController.Instance.start) return;

        // Bots that no longer target the player are dropped, as EnemyController.Update does.
        AtackingEnemy.RemoveAll(enemy => enemy == null || enemy.GetComponent<EnemyController>().TargetEnemy != gameObject);

        // isDec means endurance recovers this frame; it becomes false only while moving and
        // running or carrying.
        bool isDec = true;
        curentSpeed = 0;

        if (!isKnockout)
        {
            // The slowdown speed set in SlowDown is kept until timeSlowDown runs out in
            // FixedUpdate.
            if (timeSlowDown <= 0)
            {
                foreach (GameObject efect in SlowDownEfects)
                {
                    efect.SetActive(false);
                }
                float speedEfect = 1;
                if (takeObject.isHas())
                {
                    // Carrying with BaggageEfect 0.4 scales speed by 0.6, so 5 becomes 3 when
                    // walking and 10 becomes 6 when running.
                    speedEfect = 1 - BaggageEfect;
                }
                agent.speed = (canRun ? RunSpeed : MaxSpeed) * speedEfect;
            }

            // After Stop(true) the joystick must be let go before it moves the player again.
            Vector3 direction = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            if (direction == Vector3.zero)
            {
                isStop = false;
            }
            else if (!isStop && agent.enabled)
            {
                curentSpeed = agent.speed;
                // Normalizing keeps diagonal input as fast as straight input.
                direction = direction.normalized;
                agent.Move(direction * curentSpeed * Time.deltaTime);
                transform.rotation = Quaternion.LookRotation(direction);

                if (canRun)
                {
                    Endurance -= SpawnPlayers.Instance.RateEnduranceToRun * Time.deltaTime;
                    isDec = false;
                }

                if (takeObject.isHas())
                {
                    if (takeObject.isHeavy())
                    {
                        Endurance -= SpawnPlayers.Instance.RateEnduranceSpendOnCarryingHeavy * Time.deltaTime;
                    }
                    else
                    {
                        Endurance -= SpawnPlayers.Instance.RateEnduranceSpendOnCarryingLight * Time.deltaTime;
                    }
                    isDec = false;
                }
            }
            // Walking gives 5/10 = 0.5, running 1 and standing 0.
            CurentScin.GetComponent<Animator>().SetFloat("speed", curentSpeed / RunSpeed);
        }

        if (isDec)
        {
            // Recovery multiplies the base rate: rate 5 with Recovery 2 restores 15 per second.
            // Recovery also continues while knocked out.
            Endurance += (SpawnPlayers.Instance.EnduranceRecoveryRate + SpawnPlayers.Instance.EnduranceRecoveryRate * Recovery) * Time.deltaTime;
        }

        if (Endurance > MaxEndurance)
        {
            Endurance = MaxEndurance;
        }

        if (Endurance <= 0)
        {
            Endurance = 0;
            // Knockout runs its body only once, since it checks isKnockout.
            Knockout();
        }
    }

    private void FixedUpdate()
    {
        if (!UIController.Instance.start) return;
        // Counted down in fixed steps, and read by Update to end the slowdown.
        timeSlowDown -= Time.fixedDeltaTime;

        if (isKnockout)
        {
            // The root follows the limp body.
            Vector3 pos = MainJoint.transform.position;
            transform.position = pos;
            // The hips lie below the root, so moving the root moves them too; they are put back at
            // the same point.
            MainJoint.transform.position = pos;

            agent.enabled = false;
            CurentScin.GetComponent<Animator>().SetFloat("speed", 0);

            // With MaxEndurance 100, Recovery 0 and rate 5, waking from 0 takes just over 10
            // seconds.
            if (Endurance > MaxEndurance * 0.5f)
            {
                WakeUp();
            }
        }
    }

    /// <summary>
    /// The held object is thrown, and the body's Trash is enabled with isUse false so that a bot
    /// comes to carry it.
    /// </summary>
    void Knockout()
    {
        if (!isKnockout)
        {
            // Whatever is held is thrown first.
            takeObject.OnThrow();
            isKnockout = true;
            foreach (GameObject efect in knockoutParticles)
            {
                efect.SetActive(true);
            }
            agent.enabled = false;
            OnOffRagDoll(true);
            GetComponentInChildren<Trash>().enabled = true;
            GetComponentInChildren<Trash>().isUse = false;
        }
    }

    public void WakeUp()
    {
        isKnockout = false;
        agent.enabled = true;
        foreach (GameObject efect in knockoutParticles)
        {
            efect.SetActive(false);
        }
        OnOffRagDoll(false);
        GetComponentInChildren<Trash>().enabled = false;
        GetComponentInChildren<Trash>().isUse = true;
    }

    void OnOffRagDoll(bool on)
    {
        // With the ragdoll on, the animator and root colliders go off, the skin's limbs become
        // dynamic with gravity and their colliders go on, and the root body turns kinematic; off
        // reverses every setting.
        CurentScin.GetComponent<Animator>().enabled = !on;

        foreach (Collider coll in GetComponents<Collider>())
        {
            coll.enabled = !on;
        }

        foreach (Rigidbody rb in CurentScin.GetComponentsInChildren<Rigidbody>())
        {
            rb.isKinematic = !on;
            rb.useGravity = on;
        }

        Body.isKinematic = on;
        Body.useGravity = !on;

        foreach (Collider coll in CurentScin.GetComponentsInChildren<Collider>())
        {
            coll.enabled = on;
        }
    }

    public void Stop(bool stop)
    {
        // Update clears the flag as soon as both axes read zero.
        isStop = stop;
    }

    public void AtackLight()
    {
        Atack(false);
    }

    public void AtackHeavy()
    {
        Atack(true);
    }

    void Atack(bool heavy)
    {
        // Attacks are refused while knocked out, while holding an object, or before the delay
        // ends; a light attack at time 3 allows the next one at 3.5.
        if (isKnockout || takeObject.isHas() || Time.time < atackTime)
        {
            return;
        }
        if (heavy)
        {
            // The cost is taken without a check, so endurance can drop below zero, and Update then
            // triggers the knockout.
            Endurance -= SpawnPlayers.Instance.EnduranceHeavyAttack;
            CurentScin.GetComponent<Animator>().Play("AttackHeavy");
            atackTime = Time.time + HeavyAtackDelay;
        }
        else
        {
            Endurance -= SpawnPlayers.Instance.EnduranceLightAttack;
            CurentScin.GetComponent<Animator>().Play("Attack-Light");
            atackTime = Time.time + LightAtackDelay;
        }
    }

    /// <summary>
    /// The attack clip's event: every bot in reach is pushed away and hit.
    /// </summary>
    public void OnMyAtack(bool heavy)
    {
        float force = LightAtackForce;
        if (heavy)
        {
            force = HeavyAtackForce;
        }
        // EnemyObjects holds the bots that entered the player's triggers and have not left them.
        foreach (GameObject enemy in EnemyObjects)
        {
            enemy.GetComponent<NavMeshAgent>().enabled = false;
            enemy.GetComponent<Rigidbody>().isKinematic = false;
            enemy.GetComponent<Rigidbody>().useGravity = true;
            // The impulse points from the player to the bot, so a heavy hit pushes with force 10
            // along that line.
            enemy.GetComponent<Rigidbody>().AddForce((enemy.transform.position - transform.position).normalized * force, ForceMode.Impulse);
            enemy.GetComponent<EnemyController>().Hit(gameObject, heavy);
        }
    }

    public void Jump()
    {
        MakeJump(0);
    }

    public void JumpEnergy()
    {
        MakeJump(SpawnPlayers.Instance.EnduranceToJump);
    }

    void MakeJump(float cost)
    {
        // A disabled agent means the player is mid-air, pushed or knocked out; a heavy load also
        // prevents jumping, and JumpEnergy needs at least EnduranceToJump (10).
        if (agent.enabled && !takeObject.isHeavy() && Endurance >= cost)
        {
            Endurance -= cost;
            CurentScin.GetComponent<Animator>().Play("Jump");
            agent.enabled = false;
            Body.isKinematic = false;
            Body.useGravity = true;
            // With JumpForce 5 the impulse is 5 up and 1.5 forward.
            Body.AddForce(transform.up * JumpForce + transform.forward * JumpForce * 0.3f, ForceMode.Impulse);
            StartCoroutine(OnHit());
        }
    }

    public void Hit(bool heavy, GameObject Enemy)
    {
        if (isKnockout)
        {
            return;
        }
        EnemyController enemy = Enemy.GetComponent<EnemyController>();
        if (heavy)
        {
            // A heavy hit from a bot with Power 2 costs 25 + 2 × 4 = 33.
            Endurance -= SpawnPlayers.Instance.EnemyHeavyAttack + enemy.Power * SpawnPlayers.Instance.EnemyHeavyAttackInc;
        }
        else
        {
            Endurance -= SpawnPlayers.Instance.EnemyLightAttack + enemy.Power * SpawnPlayers.Instance.EnemyLightAttackInc;
        }

        if (Endurance <= 0)
        {
            // Particles are shown through the attacking bot; the knockout itself comes in the next
            // Update.
            enemy.KnockoutParticles(heavy);
        }

        StartCoroutine(OnHit());
    }

    /// <summary>
    /// A null Enemy only slows. Hits credited to the object in the player's own hand are ignored.
    /// </summary>
    public void SlowDown(bool heavy, GameObject Enemy)
    {
        if (isKnockout)
        {
            return;
        }
        if (Enemy != null)
        {
            if (Enemy == hand.ObjectInHand())
            {
                return;
            }
            EnemyController enemy = Enemy.GetComponent<EnemyController>();
            // An Enemy without EnemyController is charged with the player's own Power.
            float enemyPower = Power;
            if (enemy != null)
            {
                enemyPower = enemy.Power;
            }

            if (heavy)
            {
                // A heavy throw from a bot with Power 2 costs 30 + 2 × 4 = 38.
                Endurance -= SpawnPlayers.Instance.EnemyThrowHeavy + enemyPower * SpawnPlayers.Instance.EnemyThrowHeavyInc;
            }
            else
            {
                Endurance -= SpawnPlayers.Instance.EnemyThrowLight + enemyPower * SpawnPlayers.Instance.EnemyThrowLightInc;
            }
        }

        foreach (GameObject efect in SlowDownEfects)
        {
            efect.SetActive(true);
        }
        // With MaxSpeed 5, a light hit slows to 3.5 and a heavy one to 2.5, for SlowDownTime
        // seconds.
        float newSpeed = MaxSpeed * (1 - SlowDownLight);
        if (heavy)
        {
            newSpeed = MaxSpeed * (1 - SlowDownHard);
        }

        timeSlowDown = SlowDownTime;
        agent.speed = newSpeed;
    }

    IEnumerator OnHit()
    {
        // First the coroutine waits for the body to start moving, then for it to stop, and only
        // then does it return control to the agent.
        while (Body.velocity.magnitude == 0)
        {
            yield return null;
        }
        while (Body.velocity.magnitude > 0)
        {
            yield return null;
        }
        Body.isKinematic = true;
        agent.enabled = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The Contains check keeps a bot from being listed twice when several of its colliders
        // enter.
        if (other.gameObject.GetComponent<EnemyController>() != null && !EnemyObjects.Contains(other.gameObject))
        {
            EnemyObjects.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Removing an object that is not in the list changes nothing.
        EnemyObjects.Remove(other.gameObject);
    }

    public void KnockoutParticles(bool heavy)
    {
        Vector3 pos = hand.LightPosition.transform.position;
        if (heavy)
        {
            pos = hand.HeavyPosition.transform.position;
        }
        // The copy is destroyed after the template system's main duration.
        Destroy(Instantiate(HitParticles, pos, HitParticles.transform.rotation), HitParticles.GetComponent<ParticleSystem>().main.duration);
    }

    public void PlayLaugh()
    {
        SoundManager.Instance.Laugh(source);
    }

    public void WinAnimation()
    {
        CurentScin.GetComponent<Animator>().Play("Win");
        StartCoroutine(Win());
    }

    /// <summary>
    /// Scaled time: the win is raised before UIController.YouWin sets timeScale to 0.
    /// </summary>
    IEnumerator Win()
    {
        yield return new WaitForSeconds(WinDelay);
        Messenger.WinLevel();
    }
}
