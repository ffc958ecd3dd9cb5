/*
 * Runs a computer-controlled brawler on a NavMesh. It picks a target among the spawned fighters,
 * chases and hits it, picks up knocked-out bodies or trash, and throws them. Endurance is the
 * central value. Update drains it for running, carrying and actions, and refills it only when
 * nothing drained it that frame. Thresholds on it trigger fleeing (below 25% while attacked),
 * stalling (below 3%) and knockout (at 0), and FixedUpdate revives the fighter above 50%.
 * FixedUpdate turns the state flags into agent destinations and speeds, checking knockout, stop,
 * moveToEdge, runAway and then chasing, in that order. Each target keeps an AtackingEnemy list
 * that mirrors TargetEnemy, and RemoveEnemy and Find keep the two in step. SetScin must run before
 * Start, because Start and Update use CurentScin and hand.
 */
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Only written by Knockout, which sets it to 0. Update drains running endurance while it
    /// exceeds MaxSpeed.
    /// </summary>
    private float curentSpeed;
    [HideInInspector]
    public float MaxEndurance = 100;
    [HideInInspector]
    public int CurentPlayerScinNumber;
    [HideInInspector]
    public GameObject CurentScin;

    //Scin
    public GameObject Scins;

    //Move and attack
    Rigidbody Body;
    /// <summary>
    /// Disabled during knockout, jumps and knockback. Every path that moves it checks enabled and
    /// isOnNavMesh first.
    /// </summary>
    NavMeshAgent agent;
    bool isStop;
    /// <summary>
    /// Walking speed. RunSpeed is derived from it in Awake, and slow-down speeds are fractions of
    /// it.
    /// </summary>
    public float MaxSpeed = 10;
    [HideInInspector]
    public bool canRun;
    /// <summary>
    /// Awake overwrites this with 2 × MaxSpeed, so the initializer only matches when MaxSpeed is
    /// 10.
    /// </summary>
    private float RunSpeed = 20;

    //Atack
    [Header("Atack")]
    public GameObject AtackPoint;
    /// <summary>
    /// Impulse given to a target by a light hit. Characteristics scales it by Strength before first
    /// use.
    /// </summary>
    public float LightAtackForce;
    public float HeavyAtackForce;
    /// <summary>
    /// Cooldown in seconds that Atack loads into atackTime after a light swing.
    /// </summary>
    public float LightAtackDelay = 0.5f;
    public float HeavyAtackDelay = 1;
    /// <summary>
    /// Atack counts this down, and only on calls where the cooldown has not yet run out, so time
    /// passes only on steps where Atack is called.
    /// </summary>
    float atackTime = 0;
    /// <summary>
    /// Chance that a swing is heavy. With 0.1, about one swing in ten uses HeavyAtackDelay and the
    /// heavy endurance cost.
    /// </summary>
    [Range(0, 1)]
    public float heavy = 0.1f;
    /// <summary>
    /// Holds a fighter, a trash object, or a temporary GameObject tagged "runAwayPosition". The tag
    /// marks the temporary ones, which FixedUpdate destroys when they are reached or abandoned.
    /// </summary>
    [HideInInspector]
    public GameObject TargetEnemy;
    /// <summary>
    /// Set by OnTriggerEnter when the target touches this trigger and cleared by OnTriggerExit or a
    /// new target. It lets FixedUpdate attack without checking distance.
    /// </summary>
    [HideInInspector]
    public bool canAtack;

    //Trash
    [HideInInspector]
    public GameObject ObjectInHand;
    /// <summary>
    /// Set by MoveToTrash. While it is true, Find stops searching, and other bots' Find calls skip
    /// this fighter.
    /// </summary>
    [HideInInspector]
    public bool isMoveToTrash;

    //Logic
    public float RunDestance = 5;
    /// <summary>
    /// Distance below which a carried object is thrown at the current target.
    /// </summary>
    public float ThrowDistance = 1;
    /// <summary>
    /// Bots currently targeting this fighter. Find refuses to add a third. Update drops entries
    /// that were destroyed or whose TargetEnemy now points elsewhere.
    /// </summary>
    [HideInInspector]
    public List<GameObject> AtackingEnemy = new List<GameObject>();

    //Throw
    [Header("Throw")]
    public GameObject ForceDirection;
    /// <summary>
    /// Throw impulse. It is scaled by Power in Characteristics and doubled in OnThrow when the
    /// carried object is a fighter.
    /// </summary>
    public float Force;
    /// <summary>
    /// Set while a Find coroutine is running, so FindEnemy never starts a second one.
    /// </summary>
    [HideInInspector]
    public bool isFinding;

    /// <summary>
    /// Set by Throw and cleared by OnThrow or a new target. It keeps the ThrowDistance check in
    /// FixedUpdate from restarting the throw animation on every step.
    /// </summary>
    bool isThrow;

    /// <summary>
    /// Taken from the active skin in SetScin. Every carry check goes through it.
    /// </summary>
    [HideInInspector]
    public Hand hand;

    //SlowDoun
    [Header("SlowDown")]
    [Range(0, 1)]
    public float SlowDownHard = 0.5f;
    /// <summary>
    /// Fraction of MaxSpeed lost after a light hit. With 0.3 and MaxSpeed 10, SlowDown sets the
    /// agent to 7.
    /// </summary>
    [Range(0, 1)]
    public float SlowDownLight = 0.3f;
    /// <summary>
    /// Seconds that SlowDown keeps the reduced speed, copied into timeSlowDown.
    /// </summary>
    public float SlowDownTime = 1;
    /// <summary>
    /// FixedUpdate decrements this on every step, so it keeps falling below zero. While it stays
    /// positive, FixedUpdate does not reset agent.speed, so the slowed speed and the effects
    /// remain.
    /// </summary>
    float timeSlowDown;
    public GameObject[] SlowDownEfects;
    /// <summary>
    /// Hidden by Knockout and shown again on revival.
    /// </summary>
    public GameObject[] Circles;

    /// <summary>
    /// BaggageEfect is the speed fraction lost while carrying. With 0.4, RunSpeed 20 becomes 12.
    /// </summary>
    [Header("Other")]
    [Range(0, 1)]
    public float BaggageEfect = 0.4f;
    /// <summary>
    /// Set in Hit when the human player strikes while more than one bot remains. It makes the chase
    /// run and hands this bot to the player at the next trigger contact.
    /// </summary>
    [HideInInspector]
    public bool isPlayerAtack;
    /// <summary>
    /// Seconds a bot chases the human player before giving up. Targets that are bots get AgroTime 0
    /// and never time out.
    /// </summary>
    public float ClearAgroTime = 3;
    /// <summary>
    /// Counts down in FixedUpdate only while chasing. When it reaches zero, the target is dropped
    /// and a new one is searched for.
    /// </summary>
    float AgroTime;
    public GameObject HitParticles;
    /// <summary>
    /// Enabled during knockout and disabled by SetScin and on revival.
    /// </summary>
    public GameObject[] knockoutParticles;

    //Jump
    [Range(0, 1)]
    public float JumpChance = 0.5f;
    /// <summary>
    /// JumpChance is the chance of jumping when touching loose trash far from the target. JumpForce
    /// sizes the jump impulse.
    /// </summary>
    [Header("Jump")]
    public float JumpForce;
    /// <summary>
    /// Refreshed in Update only while TargetEnemy is set, so it keeps its last value after the
    /// target is cleared.
    /// </summary>
    public float DistanceToTarget;
    /// <summary>
    /// True while endurance is below 3%. FixedUpdate then halts the agent.
    /// </summary>
    bool stop;
    [HideInInspector]
    public bool runAway;
    [HideInInspector]
    public bool isKnockout;
    [HideInInspector]
    public bool moveToEdge;
    [HideInInspector]
    public int Strength, Power, Stamina, Recovery;

    [HideInInspector]
    public float Endurance = 100;

    private AudioSource source;

    /// <summary>
    /// RunSpeed is derived here, before Start and the first FixedUpdate read it.
    /// </summary>
    private void Awake()
    {
        RunSpeed = 2 * MaxSpeed;
    }

    /// <summary>
    /// Activates child Number of Scins and deactivates the others. It then rebinds hand and
    /// MainJoint to that skin and hides the effects. An out-of-range number leaves CurentScin
    /// unchanged.
    /// </summary>
    public void SetScin(int Number)
    {
        CurentPlayerScinNumber = Number;
        for (int i = 0; i < Scins.transform.childCount; i++)
        {
            if (i == CurentPlayerScinNumber)
            {
                Scins.transform.GetChild(i).gameObject.SetActive(true);
                CurentScin = Scins.transform.GetChild(i).gameObject;
            }
            else
            {
                Scins.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        // Everything that carries or releases goes through this component of the active skin.
        hand = CurentScin.GetComponentInChildren<Hand>();
        foreach (GameObject efect in SlowDownEfects)
        {
            efect.SetActive(false);
        }

        foreach(GameObject efect in knockoutParticles)
        {
            efect.SetActive(false);
        }

        // The body connected to the skin's CharacterJoint. It serves as the ragdoll root: the
        // transform follows it during knockout, and OnThrow pushes it when this fighter is thrown.
        MainJoint = CurentScin.GetComponentInChildren<CharacterJoint>().connectedBody.gameObject;
    }
    // Use this for initialization
    void Start()
    {
        // Runs before the ragdoll toggle, so the fighter's own limbs never register against its
        // root or attack-point colliders.
        OffCollision();
        Body = GetComponent<Rigidbody>();
        agent = GetComponent<NavMeshAgent>();
        source = GetComponent<AudioSource>();
        // Stats must be rolled before the stopping distance and endurance are used. This also sets
        // Endurance to the scaled maximum.
        Characteristics();
        // Uses CurentScin, so SetScin must already have been called.
        OnOffRagDoll(false);
        // Stopping distance is 1.5 × the reach to AtackPoint; a point 1 unit ahead gives 1.5.
        // FixedUpdate multiplies it again: 2× for arrival, 1.5× for facing, 5× for the jump check.
        agent.stoppingDistance = Vector3.Distance(transform.position, AtackPoint.transform.position)*1.5f;
        FindEnemy();
    }

    /// <summary>
    /// Makes the root colliders and the AtackPoint colliders ignore every collider in the
    /// hierarchy, including the inactive skins, so the trigger reacts only to other objects.
    /// </summary>
    void OffCollision()
    {
        foreach (Collider coll in gameObject.GetComponents<Collider>())
        {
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

    void Characteristics()
    {
        // Splits a saved point budget across the four stats. The integer Random.Range excludes its
        // upper bound. With 12 points: Strength from [0,10) could be 7, leaving 5; Power from
        // [0,5) could be 3, leaving 2; Stamina from [0,2) could be 1; Recovery takes the remaining
        // 1. With 0 points, every stat is 0.
        int points = PlayerPrefs.GetInt("Specs", 0);

        Strength = Random.Range(0, Mathf.Clamp(points, 0, 10));
        points -= Strength;

        Power = Random.Range(0, Mathf.Clamp(points, 0, 10));
        points -= Power;

        Stamina = Random.Range(0, Mathf.Clamp(points, 0, 10));
        points -= Stamina;

        Recovery = Mathf.Clamp(points, 0, 10);

        // The inspector value is divided by the shared base to get a per-unit scale, then grown by
        // Inc per point. For LightAtackForce 10, base 5, Inc 1 and Strength 3, the result is 10 +
        // 2 × 1 × 3 = 16.
        float BaseStatValue = LightAtackForce / SpawnPlayers.Instance.strength.LightAttackBase;

        LightAtackForce += BaseStatValue * SpawnPlayers.Instance.strength.LightAttackInc * Strength;

        BaseStatValue = HeavyAtackForce / SpawnPlayers.Instance.strength.HeavyAttackBase;

        HeavyAtackForce += BaseStatValue * SpawnPlayers.Instance.strength.HeavyAttackInc * Strength;

        BaseStatValue = Force / SpawnPlayers.Instance.power.LightDistanceBase;

        Force += BaseStatValue * SpawnPlayers.Instance.power.LightDistanceInc * Power;

        BaseStatValue = MaxEndurance / SpawnPlayers.Instance.stamina.StaminaBase;

        MaxEndurance += BaseStatValue * SpawnPlayers.Instance.stamina.StaminaInc * Stamina;
        Endurance = MaxEndurance;
    }

    /// <summary>
    /// Coroutines cannot be started on an inactive object, so the request is dropped in that case.
    /// It is also dropped while a search is already running.
    /// </summary>
    public void FindEnemy()
    {
        if (!isFinding)
        {
            if (gameObject.activeInHierarchy)
            {
                isFinding = true;
                StartCoroutine(Find());
            }
        }
    }

    /// <summary>
    /// This keeps drawing random fighters, one a frame, until it finds one other than itself with
    /// fewer than two attackers that is not walking to trash, or until it is itself sent to trash. A
    /// fighter is therefore chased by at most two bots through this path.
    /// </summary>
    IEnumerator Find()
    {
        // A human player target gets ClearAgroTime of chase before giving up. A bot target gets 0,
        // which means no time limit.
        bool isDone = false;
        while (!isDone && !isMoveToTrash)
        {
            // May draw this fighter itself. That attempt is skipped and retried on the next frame.
            int enemy = Random.Range(0, SpawnPlayers.Instance.AllPlayers.Count);
            if (SpawnPlayers.Instance.AllPlayers[enemy] != gameObject)
            {
                EnemyController ec = SpawnPlayers.Instance.AllPlayers[enemy].GetComponent<EnemyController>();
                PlayerController pc = SpawnPlayers.Instance.AllPlayers[enemy].GetComponent<PlayerController>();
                List<GameObject> atackingEnemy = null;
                if (ec != null)
                {
                    atackingEnemy = ec.AtackingEnemy;
                }
                else if (pc != null)
                {
                    atackingEnemy = pc.AtackingEnemy;
                }

                bool toTrash = false;
                if (ec != null)
                {
                    toTrash = ec.isMoveToTrash;
                }

                if (atackingEnemy.Count < 2 && !toTrash)
                {
                    // Registering right away means another bot's Find on the same frame already
                    // sees the raised count, which keeps the cap at two.
                    atackingEnemy.Add(gameObject);
                    // Clears contact left over from the previous target, so the first attack needs
                    // a fresh trigger contact or closeness.
                    canAtack = false;
                    TargetEnemy = SpawnPlayers.Instance.AllPlayers[enemy];
                    isDone = true;
                    isThrow = false;
                    if (pc != null)
                    {
                        AgroTime = ClearAgroTime;
                    }
                    else
                    {
                        AgroTime = 0;
                    }
                }
            }
            yield return null;
        }

        isFinding = false;
    }

    /// <summary>
    /// Handles endurance bookkeeping each frame. isDec records whether anything drained endurance
    /// this frame, and recovery applies only if nothing did. The thresholds below then set runAway,
    /// stop and knockout.
    /// </summary>
    private void Update()
    {
        if (!UIController.Instance.start) return;

        // Walks backwards so that Remove shrinks the list without skipping the next entry.
        for (int i = AtackingEnemy.Count - 1; i >= 0; i--)
        {
            if (AtackingEnemy[i]!=null)
            {
                if (AtackingEnemy[i].GetComponent<EnemyController>().TargetEnemy != gameObject)
                {                    
                    AtackingEnemy.Remove(AtackingEnemy[i]);
                }
            }
            else
            {
                AtackingEnemy.Remove(AtackingEnemy[i]);
            }
            
        }

        if (TargetEnemy!=null)
        {
            DistanceToTarget = Vector3.Distance(transform.position, TargetEnemy.transform.position);
        }
        
        bool isDec = true;

        // curentSpeed is written only by Knockout, so this drain applies only when something else
        // raises it.
        if (curentSpeed > MaxSpeed)
        {
            Endurance -= SpawnPlayers.Instance.RateEnduranceToRun * Time.deltaTime;
            isDec = false;
        }

        if (!isKnockout)
        {
            if (hand.isHave())
            {
                // Movement counts as carrying effort only above 5% of MaxSpeed; with MaxSpeed 10,
                // that is 0.5.
                if (agent.velocity.magnitude > 0.05f * MaxSpeed)
                {
                    if (isHeavy())
                    {
                        Endurance -= SpawnPlayers.Instance.RateEnduranceSpendOnCarryingHeavy * Time.deltaTime;
                    }
                    else
                    {
                        Endurance -= SpawnPlayers.Instance.RateEnduranceSpendOnCarryingLight * Time.deltaTime;
                    }
                    isDec = false;
                    // Below 10% endurance while moving with a load, the load is thrown early.
                    if (Endurance < MaxEndurance * 0.1f)
                    {
                        Throw();
                    }
                }
            }

            // A carried fighter that is no longer knocked out is thrown immediately, so a revived
            // body does not stay in hand.
            if (hand.isHave())
            {
                if (ObjectInHand == null)
                {
                    ObjectInHand = hand.ObjectInHand();
                }

                EnemyController enemy = ObjectInHand.GetComponent<EnemyController>();
                PlayerController player = ObjectInHand.GetComponent<PlayerController>();
                if (enemy != null)
                {
                    if (!enemy.isKnockout)
                    {
                        Throw();
                    }
                }
                if (player != null)
                {
                    if (!player.isKnockout)
                    {
                        Throw();
                    }
                }
            }
        }
        else
        {
            // Knocked out while carrying: the load is released at once, with no animation, and a
            // new target is searched for.
            if (hand.isHave())
            {
                OnThrow();
                FindEnemy();
            }
        }

        if (isDec)
        {
            // Recovery is the base rate × (1 + Recovery). With rate 5 and Recovery 3, that is 20
            // per second.
            Endurance += (SpawnPlayers.Instance.EnduranceRecoveryRate+SpawnPlayers.Instance.EnduranceRecoveryRate*Recovery) * Time.deltaTime;
        }

        if (Endurance > MaxEndurance)
        {
            Endurance = MaxEndurance;
        }


        // Fleeing needs both low endurance (below 25%) and at least one attacker.
        if (Endurance < MaxEndurance * 0.25f && AtackingEnemy.Count > 0)
        {
            runAway = true;
        }
        else
        {
            runAway = false;
        }

        // RandomMove runs only on the frame stop turns on, not on every frame stop stays true.
        if (Endurance < MaxEndurance * 0.03f)
        {
            if (stop==false)
            {
                RandomMove();
            }            
            stop = true;
        }
        else
        {           
            stop = false;
        }


        // Clamped at zero. Knockout guards against repeats, so this is safe to reach on every
        // frame.
        if (Endurance <= 0)
        {
            Endurance = 0;
            Knockout();
        }
    }

    /// <summary>
    /// Area mask -1 includes every NavMesh area. Vector3.zero is returned when no edge is found.
    /// </summary>
    public Vector3 FindEdge()
    {
        NavMeshHit hit=new NavMeshHit();
        int areaMask = -1;
       
        if (NavMesh.FindClosestEdge(transform.position, out hit, areaMask))
        {
            return hit.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Hands the body to physics. The agent is disabled, the root body goes kinematic and the
    /// ragdoll takes over. The Trash component is enabled and isUse cleared, so others can pick
    /// this body up. FixedUpdate undoes all of this above half endurance.
    /// </summary>
    void Knockout()
    {
        if (!isKnockout)
        {
            curentSpeed = 0;
            OnThrow();
            isKnockout = true;
            foreach (GameObject efect in knockoutParticles)
            {
                efect.SetActive(true);
            }
            agent.enabled = false;
            Body.isKinematic = true;
            Body.useGravity = false;
            OnOffRagDoll(true);
            GetComponentInChildren<Trash>().enabled = true;
            GetComponentInChildren<Trash>().isUse = false;

            foreach (GameObject circle in Circles)
            {
                circle.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Acts only 10% of the time. Random.Range(1, 4) then picks 1, 2 or 3 with equal chance. Update
    /// recomputes runAway and stop on every frame, so the third choice lasts only until the next
    /// Update.
    /// </summary>
    void RandomMove()
    {
        if (Random.value<0.1f)
        {
            int a = Random.Range(1, 4);
            if (a == 1)
            {
                Jump();
            }
            else if (a == 2)
            {
                Atack();
            }
            else if (a == 3)
            {
                runAway = true;
                stop = false;
            }
        }
    }

    /// <summary>
    /// When on is true: the animator, root colliders and root gravity are off, and the skin's
    /// rigidbodies and colliders become physical. When false, everything is reversed.
    /// </summary>
    public void OnOffRagDoll(bool on)
    {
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

        GetComponent<Rigidbody>().isKinematic = on;
        GetComponent<Rigidbody>().useGravity = !on;

        foreach (Collider coll in CurentScin.GetComponentsInChildren<Collider>())
        {
            coll.enabled = on;
        }
    }

    /// <summary>
    /// Heavy means carrying something with a Trash component and a mass of at least half of
    /// SpawnObject's MaxWeight; with MaxWeight 40, mass 20 counts. As a side effect, it refreshes
    /// ObjectInHand.
    /// </summary>
    public bool isHeavy()
    {
        bool heavy = false;
        if (hand.isHave())
        {
            ObjectInHand = hand.ObjectInHand();
            Trash trash= ObjectInHand.GetComponentInChildren<Trash>(); 
            if (trash != null && ObjectInHand.GetComponent<Rigidbody>().mass >= SpawnObject.Instance.MaxWeight / 2)
            {
                heavy = true;
            }
        }
        return heavy;
    }   

    [HideInInspector]
    public GameObject MainJoint;
    /// <summary>
    /// Targets a new "runAwayPosition" marker at the nearest NavMesh edge. FixedUpdate destroys it
    /// when it is reached or abandoned, and throws the load on arrival.
    /// </summary>
    public void MoveToEdge()
    {
        if (agent.isActiveAndEnabled)
        {
            moveToEdge = true;
            TargetEnemy = new GameObject("runAwayPosition");
            TargetEnemy.transform.position = FindEdge();
            TargetEnemy.tag = "runAwayPosition";
            agent.SetDestination(TargetEnemy.transform.position);
            agent.speed = MaxSpeed;
        }
    }

    /// <summary>
    /// Same as MoveToEdge, but the marker is placed at a point from SpawnObject, and moveToEdge
    /// still drives the arrival throw.
    /// </summary>
    public void MoveToRandom()
    {
        if (agent.isActiveAndEnabled)
        {
            moveToEdge = true;
            TargetEnemy = new GameObject("runAwayPosition");
            TargetEnemy.transform.position = SpawnObject.Instance.PointInLocation();
            TargetEnemy.tag = "runAwayPosition";
            agent.SetDestination(TargetEnemy.transform.position);
            agent.speed = MaxSpeed;
        }
    }

    /// <summary>
    /// Each branch that returns early skips all lower-priority movement for that step, so the order
    /// of the checks is the behaviour's priority.
    /// </summary>
    private void FixedUpdate()
    {
        if (!UIController.Instance.start) return;
        timeSlowDown -= Time.fixedDeltaTime;

        // While knocked out, the root follows the ragdoll. Writing pos back to MainJoint undoes
        // the shift that moving its parent causes.
        if (isKnockout)
        {
            Vector3 pos = MainJoint.transform.position;
            transform.position = pos;
            MainJoint.transform.position = pos;

            foreach (Collider coll in GetComponents<Collider>())
            {
                coll.enabled = false;
            }

            // Revives above 50% endurance and restores the agent, ragdoll state, trash flags and
            // circles that Knockout changed.
            if (Endurance > MaxEndurance * 0.5f)
            {
                isKnockout = false;
                agent.enabled = true;
                foreach (GameObject efect in knockoutParticles)
                {
                    efect.SetActive(false);
                }
                Body.isKinematic = true;
                Body.useGravity = false;
                OnOffRagDoll(false);
                GetComponentInChildren<Trash>().enabled = false;
                GetComponentInChildren<Trash>().isUse = true;
                foreach (GameObject circle in Circles)
                {
                    circle.SetActive(true);
                }

                foreach (Collider coll in GetComponents<Collider>())
                {
                    coll.enabled = true;
                }
            }

            agent.enabled = !isKnockout;
            // Runs after the revival block, so the root body ends this step with gravity on even
            // after being revived.
            Body.useGravity = true;
            CurentScin.GetComponent<Animator>().SetFloat("speed", 0);
            return;
        }     
        else
        {
            if (agent.enabled)
            {
                if (agent.isOnNavMesh)
                {
                    // Exhausted: the agent halts, but the animator still gets the residual speed.
                    if (stop)
                    {
                        agent.isStopped = true;
                        CurentScin.GetComponent<Animator>().SetFloat("speed", Mathf.Abs(agent.velocity.magnitude / RunSpeed));
                        return;
                    }
                    else
                    {
                        if (agent.isStopped)
                            agent.isStopped = false;
                    }
                } 
            }        
        }  
        

        // Arrival is within 2 × the stopping distance of the marker. DistanceToTarget was measured
        // from it in Update.
        if (moveToEdge && agent.enabled && agent.isOnNavMesh)
        {
            if (DistanceToTarget <= agent.stoppingDistance*2)
            {
                moveToEdge = false;
                if (TargetEnemy != null)
                {
                    if (TargetEnemy.tag == "runAwayPosition")
                    {
                        Destroy(TargetEnemy);
                    }
                }
                Throw();
            }           
        } 

        // Fleeing replaces any real target with markers. A new marker is made when there is none
        // or the current one is reached.
        if (runAway)
        {
            if (agent.enabled)
            {
                if (agent.isOnNavMesh)
                {
                    float speedEfect = 1;
                    if (hand.isHave())
                    {
                        speedEfect = 1 - BaggageEfect;
                    }
                    agent.speed = RunSpeed * speedEfect;
                    if (TargetEnemy != null)
                    {
                        if (TargetEnemy.tag != "runAwayPosition")
                        {
                            TargetEnemy = null;
                        }
                    }
                    if (TargetEnemy == null || DistanceToTarget < agent.stoppingDistance*2)
                    {
                        if (TargetEnemy != null)
                        {
                            if (TargetEnemy.tag == "runAwayPosition")
                            {
                                Destroy(TargetEnemy);
                            }
                        }
                        TargetEnemy = new GameObject("runAwayPosition");
                        TargetEnemy.transform.position = SpawnObject.Instance.PointInLocation();
                        TargetEnemy.tag = "runAwayPosition";
                    }

                    agent.SetDestination(TargetEnemy.transform.position);
                }                    
            }
            CurentScin.GetComponent<Animator>().SetFloat("speed", Mathf.Abs(agent.velocity.magnitude / RunSpeed));
            return;
        }

        // Outside fleeing, a leftover marker is destroyed so that chasing resumes with a real
        // target.
        if (TargetEnemy != null)
        {
            if (TargetEnemy.tag == "runAwayPosition")
            {
                Destroy(TargetEnemy);
            }
        }        

        if (TargetEnemy == null)
        {
            isMoveToTrash = false;                                                          
        }
        else
        {
            if (isMoveToTrash)
            {
                // Gives up the walk when someone else has already taken this trash.
                Trash trash = TargetEnemy.GetComponent<Trash>();
                if (trash != null)
                {
                    if (trash.isUse)
                    {
                        TargetEnemy = null;
                        isMoveToTrash = false;
                        FindEnemy();
                    }
                }
                else
                {
                    isMoveToTrash = false;
                }
            }            
        }

        bool isAtacking = false;
        // Attacks on trigger contact or within the stopping distance, but only when empty-handed
        // and not heading for trash.
        if (canAtack || DistanceToTarget < agent.stoppingDistance)
        {
            if ((!isMoveToTrash && !hand.isHave()))
            {
                if (TargetEnemy!=null)
                {
                    Atack();
                }
                // Set even with no target, so movement is skipped for this step and FindEnemy
                // below runs instead.
                isAtacking = true;
            }
        }

        if (!isAtacking)
        {
            if (agent.enabled)
            {
                if (TargetEnemy != null)
                {
                    if (agent.isOnNavMesh)
                    {
                        agent.SetDestination(TargetEnemy.transform.position);

                        // AgroTime counts down only while chasing, not while attacking, so time
                        // spent in close contact is not counted.
                        if (AgroTime>0)
                        {
                            AgroTime -= Time.fixedDeltaTime;
                            if (AgroTime <= 0)
                            {
                                RemoveEnemy();
                                TargetEnemy = null;
                                FindEnemy();
                            }
                        }

                        // Speed is reset only after a slow-down expires. That means SlowDown's
                        // reduced speed holds for SlowDownTime.
                        if (timeSlowDown <= 0)
                        {
                            foreach (GameObject efect in SlowDownEfects)
                            {
                                efect.SetActive(false);
                            }
                            float speedEfect = 1;
                            if (hand.isHave())
                            {
                                speedEfect = 1 - BaggageEfect;
                            }
                            // Runs when far or when marked by the player. With RunDestance 5, a
                            // distance of 8 and a load: 20 × 0.6 = 12.
                            if (DistanceToTarget > RunDestance || isPlayerAtack)
                            {
                                agent.speed = RunSpeed * speedEfect;
                            }
                            else
                            {

                                agent.speed = MaxSpeed * speedEfect;
                            }                                                    
                        }

                        ObjectInHand = hand.ObjectInHand();
                        if (ObjectInHand != null && TargetEnemy != null)
                        {
                            if (ObjectInHand!= TargetEnemy)
                            {
                                // While carrying something other than the target, turns to face a
                                // target that is close and still moving on its own agent.
                                if (DistanceToTarget < agent.stoppingDistance*1.5F)
                                {
                                    if (TargetEnemy.GetComponent<NavMeshAgent>() != null)
                                    {
                                        if (TargetEnemy.GetComponent<NavMeshAgent>().enabled)
                                        {
                                            Vector3 rotationDir = (TargetEnemy.transform.position - transform.position);
                                            rotationDir.y = transform.position.y;
                                            transform.rotation = Quaternion.LookRotation(rotationDir);
                                        }
                                    }
                                }
                                    
                            }                                
                        }
                        // isThrow prevents this from restarting the throw before OnThrow has run.
                        if (hand.isHave() && DistanceToTarget < ThrowDistance && !isThrow)
                        {
                            Throw();
                        }
                    }                                       
                }
                // Animator speed is normalised to RunSpeed: 10 out of 20 gives 0.5.
                CurentScin.GetComponent<Animator>().SetFloat("speed", Mathf.Abs(agent.velocity.magnitude / RunSpeed));
            }
        }

        // Any step that ends without a target starts a search. FindEnemy ignores repeats while one
        // is running.
        if (TargetEnemy == null)
        {
            FindEnemy();
        }
    }

    /// <summary>
    /// The endurance cost is paid even if the agent is already off and no jump happens. The impulse
    /// is up × JumpForce plus forward × 0.3 × JumpForce; with 10, that is 10 up and 3 forward.
    /// </summary>
    public void Jump()
    {
        if (!isHeavy())
        {
            Endurance -= SpawnPlayers.Instance.EnduranceToJump;
            if (!agent.enabled)
            {
                return;
            }
            CurentScin.GetComponent<Animator>().Play("Jump");
            agent.enabled = false;
            Body.isKinematic = false;
            Body.useGravity = true;
            Body.AddForce(transform.up * JumpForce+transform.forward*JumpForce*0.3f, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Applied when struck by a thrown object. Enemy is the thrower and is ignored if it is what
    /// this fighter holds. Endurance loss is base plus thrower Power × Inc, so heavy 20 with Inc 2
    /// and Power 3 costs 26. With a null thrower, only the slow-down applies.
    /// </summary>
    public void SlowDown(bool heavy, GameObject Enemy)
    {
        if (Enemy != null)
        {
            if (Enemy != hand.ObjectInHand())
            {
                EnemyController enemy = Enemy.GetComponent<EnemyController>();
                PlayerController player = Enemy.GetComponent<PlayerController>();
                float enemyPower=0;
                if (enemy != null)
                {
                    enemyPower = enemy.Power;
                }
                else
                {
                    enemyPower = player.Power;
                }

                if (heavy)
                {
                    Endurance -= SpawnPlayers.Instance.EnemyThrowHeavy+enemyPower*SpawnPlayers.Instance.EnemyThrowHeavyInc;
                }
                else
                {
                    Endurance -= SpawnPlayers.Instance.EnemyThrowLight+ enemyPower * SpawnPlayers.Instance.EnemyThrowLightInc;
                }


                foreach (GameObject efect in SlowDownEfects)
                {
                    efect.SetActive(true);
                }
                // With MaxSpeed 10, light gives 10 × 0.7 = 7 and heavy gives 10 × 0.5 = 5.
                float newSpeed = MaxSpeed * (1 - SlowDownLight);
                if (heavy)
                {
                    newSpeed = MaxSpeed * (1 - SlowDownHard);
                }

                timeSlowDown = SlowDownTime;
                agent.speed = newSpeed;
            }
        }
        else
        {
            foreach (GameObject efect in SlowDownEfects)
            {
                efect.SetActive(true);
            }
            float newSpeed = MaxSpeed * (1 - SlowDownLight);

            if (heavy)
            {
                newSpeed = MaxSpeed * (1 - SlowDownHard);
            }

            timeSlowDown = SlowDownTime;
            agent.speed = newSpeed;
        }       
    }

    /// <summary>
    /// Only aims and starts the throw animation. The load stays in hand until OnThrow releases it.
    /// </summary>
    public void Throw()
    {
        isThrow = true;
        if (TargetEnemy != null)
        {
            Vector3 rotationDir = (TargetEnemy.transform.position - transform.position);
            rotationDir.y = transform.position.y;
            transform.rotation = Quaternion.LookRotation(rotationDir);
        }

        ObjectInHand = hand.ObjectInHand();
        if (ObjectInHand!=null)
        {
            // Objects of weight InHand use the light throw clip. Every other weight uses the heavy
            // one.
            if (ObjectInHand.GetComponentInChildren<Trash>().weight == Trash.Weight.InHand)
            {
                CurentScin.GetComponent<Animator>().Play("Throw");
            }
            else
            {
                CurentScin.GetComponent<Animator>().Play("ThrowHeavy");
            }
        }       
    }

    /// <summary>
    /// Releases the load. It pays endurance, aims, unparents the object, restores its physics,
    /// pushes it with Force and restores collisions with the player. It then drops the current
    /// target and starts a new search.
    /// </summary>
    public void OnThrow()
    {
        isThrow = false;
        ObjectInHand = hand.ObjectInHand();
        if (ObjectInHand != null)
        {

            if (isHeavy())
            {
                Endurance -= SpawnPlayers.Instance.EnduranceThrowHeavy;
            }
            else
            {
                Endurance -= SpawnPlayers.Instance.EnduranceThrowLight;
            }

            if (TargetEnemy != null)
            {
                Vector3 rotationDir = (TargetEnemy.transform.position - transform.position);
                rotationDir.y = transform.position.y;
                transform.rotation = Quaternion.LookRotation(rotationDir);
            }

            // Moving the object out of the hand hierarchy lets physics move it freely.
            ObjectInHand.transform.SetParent(SpawnPlayers.Instance.transform.parent);
            foreach (Rigidbody rb in ObjectInHand.GetComponentsInChildren<Rigidbody>())
            {
                rb.isKinematic = false;
                rb.useGravity = true;
                rb.GetComponent<Collider>().enabled = true;
            }

            PlayerController player = ObjectInHand.GetComponent<PlayerController>();
            EnemyController enemy = ObjectInHand.GetComponent<EnemyController>();
            float Efect = 1;
            GameObject rb1 = ObjectInHand;
            // Carried fighters keep their root kinematic, and the push goes to their ragdoll root
            // at double force; Force 15 gives 30. isUse marks them as no longer free to pick up.
            if (player != null || enemy!=null)
            {
                ObjectInHand.GetComponent<Rigidbody>().isKinematic = true;
                ObjectInHand.GetComponent<Rigidbody>().useGravity = false;
                if (player != null)
                {
                    rb1 = player.MainJoint;
                }
                else
                {
                    rb1 = enemy.MainJoint;
                }
                Efect = 2;

                ObjectInHand.GetComponentInChildren<Trash>().isUse = true;
            }

            rb1.GetComponent<Rigidbody>().AddForce(ForceDirection.transform.forward * Force* Efect, ForceMode.Impulse);
            // Light objects collide with the player again at once. Heavier ones wait one physics
            // step in nextFrame.
            if (ObjectInHand.GetComponentInChildren<Trash>().weight == Trash.Weight.InHand)
            {
                foreach (Collider coll in PlayerController.Instance.gameObject.GetComponentsInChildren<Collider>(true))
                {
                    foreach (Collider coll1 in ObjectInHand.GetComponentsInChildren<Collider>())
                    {
                        Physics.IgnoreCollision(coll, coll1, false);
                    }
                }
            }
            else
            {
                StartCoroutine(nextFrame(ObjectInHand));
            }
            CurentScin.GetComponent<Animator>().SetBool("take", false);
        }
        else
        {
            CurentScin.GetComponent<Animator>().SetBool("take", false);
        }
        ObjectInHand = hand.ObjectInHand();
        RemoveEnemy();
        FindEnemy();
    }

    /// <summary>
    /// Swings when the cooldown is done, otherwise spends one fixed step of cooldown. Each swing
    /// costs endurance and turns toward the target first.
    /// </summary>
    void Atack()
    {
        if (atackTime<=0)
        {
            Vector3 rotationDir = (TargetEnemy.transform.position - transform.position);
            rotationDir.y = transform.position.y;
            transform.rotation = Quaternion.LookRotation(rotationDir);
            if (Random.Range(0f, 1f) < heavy)
            {
                Endurance -= SpawnPlayers.Instance.EnduranceHeavyAttack;
                CurentScin.GetComponent<Animator>().Play("AttackHeavy");
                atackTime = HeavyAtackDelay;
            }
            else
            {
                Endurance -= SpawnPlayers.Instance.EnduranceLightAttack;
                CurentScin.GetComponent<Animator>().Play("Attack-Light");
                atackTime = LightAtackDelay;
            }
        }
        else
        {
            atackTime -= Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Applies a swing's effect. The target must have a NavMeshAgent and be within 1.5 × the
    /// stopping distance. Its agent is disabled and it is pushed away along the line between the
    /// two fighters. A target that is already knocked out is dropped for a new one instead of being
    /// hit.
    /// </summary>
    public void OnMyAtack(bool heavy)
    {
        float force = LightAtackForce;
        if (heavy)
        {
            force = HeavyAtackForce;
        }
        if (TargetEnemy != null)
        {
            if (TargetEnemy.GetComponent<NavMeshAgent>() != null)
            {
                if (agent.stoppingDistance*1.5f > DistanceToTarget)
                {
                    Vector3 rotationDir = (TargetEnemy.transform.position - transform.position);
                    rotationDir.y = transform.position.y;
                    transform.rotation = Quaternion.LookRotation(rotationDir);

                    // For bot targets, the OnHit coroutine started by Hit turns the agent back on
                    // once the push has settled.
                    TargetEnemy.GetComponent<NavMeshAgent>().enabled = false;
                    TargetEnemy.GetComponent<Rigidbody>().isKinematic = false;
                    TargetEnemy.GetComponent<Rigidbody>().useGravity = true;
                    TargetEnemy.GetComponent<Rigidbody>().AddForce((TargetEnemy.transform.position - transform.position).normalized * force, ForceMode.Impulse);

                    PlayerController player = TargetEnemy.GetComponentInParent<PlayerController>();
                    EnemyController enemy = TargetEnemy.GetComponentInParent<EnemyController>();
                    if (player != null)
                    {
                        if (player.isKnockout)
                        {
                            RemoveEnemy();
                            TargetEnemy = null;
                            FindEnemy();
                        }
                        else
                        {
                            player.Hit(heavy, gameObject);
                        }
                    }
                    else if (enemy != null)
                    {
                        if (enemy.isKnockout)
                        {
                            RemoveEnemy();
                            TargetEnemy = null;
                            FindEnemy();
                        }
                        else
                        {
                            enemy.Hit(gameObject, heavy);
                        }
                    }
                }               
            }
        }
    }

    /// <summary>
    /// Takes a hit from Enemy. Loss is base plus attacker Power × Inc, so light 10 with Inc 1 and
    /// Power 4 costs 14. The knockout itself happens in the next Update, when endurance is checked.
    /// </summary>
    public void Hit(GameObject Enemy, bool heavy)
    {
        if (isKnockout)
        {
            return;
        }
        EnemyController enemy = Enemy.GetComponent<EnemyController>();
        PlayerController player = Enemy.GetComponent<PlayerController>();
        float enemyPower = 0;
        if (enemy != null)
        {
            enemyPower = enemy.Power;
        }
        else
        {
            enemyPower = player.Power;
        }

        if (heavy)
        {
            Endurance -= SpawnPlayers.Instance.EnemyHeavyAttack + enemyPower * SpawnPlayers.Instance.EnemyHeavyAttackInc;
        }
        else
        {
            Endurance -= SpawnPlayers.Instance.EnemyLightAttack + enemyPower * SpawnPlayers.Instance.EnemyLightAttackInc;
        }

        if (Endurance <= 0)
        {
            if (enemy != null)
            {
                // Spawns the effect at the attacker's hand positions, since it is called on the
                // attacker's component.
                enemy.KnockoutParticles(heavy);
            }
            else if (player != null)
            {
                player.KnockoutParticles(heavy);
            }
        }

        // Unless fleeing, the bot retaliates. A bot attacker always becomes the new target. The
        // human player becomes the target unless several bots remain, in which case isPlayerAtack
        // is set instead.
        if (!runAway)
        {
            if (TargetEnemy != null)
            {
                PlayerController pc = Enemy.GetComponent<PlayerController>();
                if (pc == null)
                {
                    RemoveEnemy();
                    TargetEnemy = Enemy;
                    EnemyController ec = TargetEnemy.GetComponent<EnemyController>();
                    PlayerController plc = TargetEnemy.GetComponent<PlayerController>();
                    if (ec != null)
                    {
                        ec.AtackingEnemy.Add(gameObject);
                        AgroTime = 0;
                    }
                    else if (plc != null)
                    {
                        plc.AtackingEnemy.Add(gameObject);
                        AgroTime = ClearAgroTime;
                    }
                }
                else if (SpawnPlayers.Instance.EnemyPlayers.Count > 1 && TargetEnemy != PlayerController.Instance)
                {
                    // Keeps the current target. isPlayerAtack makes the chase run and switches to
                    // the player on the next contact.
                    isPlayerAtack = true;
                }
                else
                {
                    RemoveEnemy();
                    TargetEnemy = Enemy;
                    EnemyController ec = TargetEnemy.GetComponent<EnemyController>();
                    PlayerController plc = TargetEnemy.GetComponent<PlayerController>();
                    if (ec != null)
                    {
                        ec.AtackingEnemy.Add(gameObject);
                        AgroTime = 0;
                    }
                    else if (plc != null)
                    {
                        plc.AtackingEnemy.Add(gameObject);
                        AgroTime = ClearAgroTime;
                    }
                }
            }
            else
            {
                // With no current target, the attacker is adopted directly, with the same agro
                // rules as in Find.
                TargetEnemy = Enemy;
                EnemyController ec = TargetEnemy.GetComponent<EnemyController>();
                PlayerController plc = TargetEnemy.GetComponent<PlayerController>();
                if (ec != null)
                {
                    ec.AtackingEnemy.Add(gameObject);
                    AgroTime = 0;
                }
                else if (plc != null)
                {
                    plc.AtackingEnemy.Add(gameObject);
                    AgroTime = ClearAgroTime;
                }
            }
        }

        StartCoroutine(OnHit());
    }

    /// <summary>
    /// Waits for the knockback to start moving the body, then for it to stop. Only after that do
    /// the kinematic body and agent return. The wait continues for as long as the velocity stays
    /// zero.
    /// </summary>
    IEnumerator OnHit()
    {
        while (Body.velocity.magnitude == 0)
        {
            yield return null;
        }
        while (Body.velocity.magnitude >0)
        {
            yield return null;
        }
        Body.isKinematic = true;
        agent.enabled = true;
    }

    /// <summary>
    /// Resolves any touched part to its Trash owner and that owner's MainObject. That way, touching
    /// any limb of a body counts as touching the body.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(isKnockout)
        {
            return;
        }
        Trash trash = other.gameObject.GetComponent<Trash>();
        Trash.Child child = other.gameObject.GetComponent<Trash.Child>();
        if (child != null)
        {
            trash = child.parent;
        }
        GameObject goTrash = other.gameObject;
        if (trash != null)
        {
            if (trash.MainObject != null)
            {
                goTrash = trash.MainObject;
            }
        }
        if (goTrash==TargetEnemy)
        {
            // Free trash is taken. Trash already in use starts a new search, which then replaces
            // the target.
            if (trash != null && trash.enabled)
            {
                if (!trash.isUse)
                {
                    Take(trash);
                    // After picking up, a bot marked by the player makes the player its next
                    // target.
                    if (isPlayerAtack)
                    {
                        TargetEnemy = PlayerController.Instance.gameObject;
                        PlayerController.Instance.AtackingEnemy.Add(gameObject);
                        isPlayerAtack = false;
                    }
                }
                else
                {
                    FindEnemy();
                }
            }
            else if (isPlayerAtack)
            {
                // Touching a bot target while marked sends both bots after the human player and
                // updates both attacker lists.
                EnemyController ec = TargetEnemy.GetComponent<EnemyController>();
                if (ec != null)
                {
                    ec.RemoveEnemy();
                    ec.TargetEnemy = PlayerController.Instance.gameObject;
                    PlayerController.Instance.AtackingEnemy.Add(ec.gameObject);
                    RemoveEnemy();
                    TargetEnemy = PlayerController.Instance.gameObject;
                    PlayerController.Instance.AtackingEnemy.Add(gameObject);
                    isPlayerAtack = false;
                }
            }
            else
            {
                canAtack = true;
            }
        }
        else
        {
            // On touching loose trash that is not held, it may jump over it when far from the
            // target; a stopping distance of 1.5 requires more than 7.5.
            ObjectInHand = hand.ObjectInHand();
            if (other.gameObject.GetComponent<Trash>()!=null)
            {
                if (other.gameObject.GetComponent<Trash>().isActiveAndEnabled)
                {
                    if (other.gameObject != ObjectInHand)
                    {
                        if (Random.value < JumpChance && DistanceToTarget > agent.stoppingDistance*5 && !isHeavy())
                        {
                            Jump();
                        }
                    }
                }
                                
            }                   
        }       
    }

    /// <summary>
    /// Claims the object. It records Master, stops the object colliding with the player, freezes
    /// all its bodies and disables their colliders. It is then parented at zero offset to the light
    /// or heavy hand anchor, and the target is cleared.
    /// </summary>
    void Take(Trash trash)
    {
        GameObject other = trash.gameObject;
        if (trash.MainObject != null)
        {
            other = trash.MainObject;
        }
        trash.ClearColl();
        trash.Master = gameObject;
        foreach (Collider coll in PlayerController.Instance.gameObject.GetComponentsInChildren<Collider>(true))
        {
            foreach (Collider coll1 in other.GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(coll, coll1, true);
            }
        }

        foreach (Rigidbody rb in other.GetComponentsInChildren<Rigidbody>())
        {
            rb.isKinematic = true;
            rb.useGravity = false;
            rb.GetComponent<Collider>().enabled = false;
        }

        
        if (trash.weight == Trash.Weight.InHand)
        {
            other.transform.SetParent(hand.Light.transform);
            CurentScin.GetComponent<Animator>().Play("PickUpLight");
        }
        else
        {
            other.transform.SetParent(hand.Heavy.transform);
            CurentScin.GetComponent<Animator>().Play("PickUpHeavy");
            CurentScin.GetComponent<Animator>().SetBool("take", true);
        }

        other.GetComponent<Rigidbody>().isKinematic = true;
        other.GetComponent<Rigidbody>().useGravity = false;

        other.transform.localPosition = Vector3.zero;
        other.transform.eulerAngles = Vector3.zero;

        ObjectInHand = hand.ObjectInHand();
        isMoveToTrash = false;
        RemoveEnemy();
        TargetEnemy = null;

        // A body is carried off: 85% to a random point, 10% to a NavMesh edge, 5% straight to a
        // new search. Plain trash always leads to a new search.
        if (trash.MainObject != null)
        {
            float a = Random.value;
            if (a < 0.85f)
            {
                MoveToRandom();
            }
            else if (a < 0.9f)
            {
                FindEnemy();
            }
            else
            {
                MoveToEdge();
            }           
        }
        else
        {
            FindEnemy();
        }
    }

    /// <summary>
    /// Clears contact when the target, or a part whose Trash owner's MainObject is the target,
    /// leaves the trigger.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject == TargetEnemy)
        {
            canAtack = false;
        }
        Trash trash = other.gameObject.GetComponent<Trash>();
        if (trash != null)
        {
            if (trash.MainObject == TargetEnemy)
            {
                canAtack = false;
            }
        }
    }

    /// <summary>
    /// Waits one physics step, then lets the player's active colliders hit the thrown object again.
    /// </summary>
    IEnumerator nextFrame(GameObject other)
    {
        yield return new WaitForFixedUpdate();
        foreach (Collider coll in PlayerController.Instance.gameObject.GetComponentsInChildren<Collider>())
        {
            foreach (Collider coll1 in other.GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(coll, coll1, false);
            }
        }
    }

    /// <summary>
    /// Called to cancel a walk to trash. It clears the target and starts a new search.
    /// </summary>
    public void StopMoveToTrash()
    {
        isMoveToTrash = false;
        TargetEnemy = null;
        FindEnemy();
    }

    /// <summary>
    /// Makes this bot head for trash. Every attacker is released to search again, the list is
    /// emptied, and the trash becomes the target. Find skips this bot while isMoveToTrash is set.
    /// </summary>
    public void MoveToTrash(GameObject trash)
    {
        isMoveToTrash = true;
        canAtack = false;
        RemoveEnemy();
        foreach (GameObject go in AtackingEnemy)
        {
            if (go!=null)
            {
                go.GetComponent<EnemyController>().TargetEnemy = null;
                go.GetComponent<EnemyController>().FindEnemy();
            }           
        }
        AtackingEnemy.Clear();
        TargetEnemy = trash;
    }

    /// <summary>
    /// Releases any load, leaves the current target's list and removes itself from the shared
    /// registries before destroying the object. Otherwise, later Find calls could draw it.
    /// </summary>
    public void Death()
    {
        OnThrow();
        RemoveEnemy();
        PlayerController.Instance.EnemyObjects.Remove(gameObject);
        SpawnPlayers.Instance.EnemyPlayers.Remove(gameObject);
        SpawnPlayers.Instance.AllPlayers.Remove(gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Only unregisters from the target's attacker list. TargetEnemy itself is left as it is, so
    /// callers clear or replace it.
    /// </summary>
    public void RemoveEnemy()
    {
        if (TargetEnemy!=null)
        {
            EnemyController ec = TargetEnemy.GetComponent<EnemyController>();
            PlayerController pc = TargetEnemy.GetComponent<PlayerController>();
            if (ec != null)
            {
                ec.AtackingEnemy.Remove(gameObject);
            }
            else if (pc != null)
            {
                pc.AtackingEnemy.Remove(gameObject);
            }
        }       
    }

    public void PlayLaugh()
    {
        SoundManager.Instance.Laugh(source);
    }

    /// <summary>
    /// Spawns the hit effect at the light or heavy hand position, and destroys it after the
    /// particle system's main duration.
    /// </summary>
    public void KnockoutParticles(bool heavy)
    {
        Vector3 pos = hand.LightPosition.transform.position;
        if (heavy)
        {
            pos = hand.HeavyPosition.transform.position;
        }
        Destroy(Instantiate(HitParticles, pos, HitParticles.transform.rotation), HitParticles.GetComponent<ParticleSystem>().main.duration);
    }

    /// <summary>
    /// Stops Find, OnHit and nextFrame so that none of them keeps running for a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
