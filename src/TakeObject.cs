/*
 * Lets the player pick up and throw Trash objects. Trigger enter and exit keep trashList filled
 * with nearby Trash that is not in use, resolving Trash.Child colliders to their parent. After
 * each change, TakeButton is enabled only while the list has entries and nothing is held. Take
 * grabs the first entry, parents it to a hand anchor, freezes its bodies and stops it colliding
 * with the player. Throw only starts the throw animation; OnThrow does the release: it charges
 * endurance, restores physics, applies the impulse and turns collisions back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TakeObject : MonoBehaviour {
    private Button TakeButton;
    private Button ThrowButton;
    [HideInInspector]
    public GameObject ObjectInHand;
    public GameObject ForceDirection;
    public float Force;
    [HideInInspector]
	public Hand hand;

    /// <summary>
    /// Candidates within trigger range; an entry whose isUse becomes true is stale and gets pruned
    /// in Update and Take.
    /// </summary>
    private List<Trash> trashList = new List<Trash>();

	void Start () {
        TakeButton = UIController.Instance.TakeButton;
        ThrowButton = UIController.Instance.ThrowButton;
        hand = PlayerController.Instance.CurentScin.GetComponentInChildren<Hand> ();
        TakeButton.interactable = false;
	}
	
	void Update () {		
        if (ObjectInHand != null){
            ThrowButton.gameObject.SetActive(true);
        }else{
            ThrowButton.gameObject.SetActive(false);
        }
        // A held enemy whose isKnockout is false is thrown at once rather than carried.
        if (hand.isHave())
        {
            var enemyController = ObjectInHand.GetComponent<EnemyController>();

            if (enemyController != null && !enemyController.isKnockout)
            {
                Throw();
            }
        }

        // Entries now in use are dropped every frame, so the button state below reflects only
        // usable candidates.
        for (int i = 0; i < trashList.Count; i++){
            if(trashList[i].isUse){
                trashList.Remove(trashList[i]);
            }
        }
        if (trashList.Count > 0 && (ObjectInHand == null)){
            TakeButton.interactable = true;
        }else{
            TakeButton.interactable = false;
        }
	}

    void OnTriggerEnter(Collider other){
        var trash = other.gameObject.GetComponent<Trash>();

        var child = other.gameObject.GetComponent<Trash.Child>();
        if(child != null){
            trash = child.parent;
        }
            
        // The player's own object, used or disabled Trash, and entries already listed are not
        // added.
        if (trash != null && !trash.isUse && trash.enabled
            && trash.MainObject != PlayerController.Instance.gameObject && !trashList.Contains(trash))
        {
            trashList.Add(trash);
            if(trashList.Count > 0 && (ObjectInHand == null)){
                TakeButton.interactable = true;
            }else{
                TakeButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Heavy means the held root has a Trash and a mass of at least half of SpawnObject.MaxWeight,
    /// so with MaxWeight 10 a mass of 5 is heavy and 4.9 is not; it is false while the hand is
    /// empty.
    /// </summary>
    public bool isHeavy(){
        bool temp = false;
        if(hand.isHave () && ObjectInHand != null){
            var t = ObjectInHand.GetComponent<Trash> ();
            if(t != null && ObjectInHand.GetComponent<Rigidbody>().mass >= SpawnObject.Instance.MaxWeight / 2){
                temp = true;
            }
        }
        return temp;
    }
    void OnTriggerExit(Collider other){
        var trash = other.gameObject.GetComponent<Trash>();

        var child = other.gameObject.GetComponent<Trash.Child>();
        if (child != null)
        {
            trash = child.parent;
        }

        // Trash already in use is left alone here, since Update and Take prune it anyway.
        if (trash != null && !trash.isUse){
            trashList.Remove (trash);
            if(trashList.Count > 0 && (ObjectInHand == null)){
                TakeButton.interactable = true;
            }else{
                TakeButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Waits until the next physics step before restoring collisions between the player and a
    /// thrown non-InHand object. Player colliders include inactive ones, but only the object's
    /// active colliders are restored.
    /// </summary>
    IEnumerator nextFrame(GameObject other){
        yield return new WaitForFixedUpdate();
        foreach (Collider p in PlayerController.Instance.gameObject.GetComponentsInChildren<Collider>(true)){
            foreach (Collider t in other.GetComponentsInChildren<Collider>()){
                Physics.IgnoreCollision(p, t, false);
            }
        }
    }

    public void RemoveTrashList(Trash trash){
        trashList.Remove (trash);
        if (trashList.Count > 0 && (ObjectInHand == null)){
            TakeButton.interactable = true;
        } else {
            TakeButton.interactable = false;
        }
    }

    /// <summary>
    /// Looks the hand up lazily, so this works even when Start has not run yet.
    /// </summary>
    public bool isHas(){
        if (hand == null)
        {
            hand = PlayerController.Instance.CurentScin.GetComponentInChildren<Hand>();
        }
        return hand.isHave();
    }
    /// <summary>
    /// Needs at least one unused entry after the purge, which the button rule guarantees when Take
    /// is called from TakeButton. If the Trash has a MainObject, that whole object is taken instead
    /// of the Trash's own object.
    /// </summary>
    public void Take(){
        PlayerController.Instance.Stop(true);
        trashList.RemoveAll(item => item.isUse);

        var temp = trashList[0].gameObject;
        if (trashList[0].MainObject != null)
            temp = trashList[0].MainObject;      
        trashList[0].ClearColl ();       

        trashList[0].Master = PlayerController.Instance.gameObject;

        // An InHand item is held in the Light anchor; anything else goes in the Heavy
        // anchor and holds the "take" animator flag on.
        if (trashList[0].weight == Trash.Weight.InHand){
            temp.transform.SetParent(hand.Light.transform);
            PlayerController.Instance.CurentScin.GetComponent<Animator> ().Play ("PickUpLight");
        }else{
            temp.transform.SetParent(hand.Heavy.transform);
            PlayerController.Instance.CurentScin.GetComponent<Animator> ().Play ("PickUpHeavy");
            PlayerController.Instance.CurentScin.GetComponent<Animator>().SetBool ("take", true);            
        }
        // Every player collider, inactive ones included, ignores the carried object's colliders,
        // so it cannot collide with its carrier.
        foreach (Collider p in PlayerController.Instance.gameObject.GetComponentsInChildren<Collider>(true)){
            foreach (Collider t in temp.GetComponentsInChildren<Collider>()){                
                 Physics.IgnoreCollision(p, t, true);
            }
        }
        // Each child body is frozen and its collider disabled; this assumes every such body has a
        // Collider.
        foreach(Rigidbody childRb in temp.GetComponentsInChildren<Rigidbody>()){            
            childRb.isKinematic = true;            
            childRb.useGravity = false;
            childRb.GetComponent<Collider>().enabled = false;
        }             

        temp.GetComponent<Rigidbody>().isKinematic = true;
        temp.GetComponent<Rigidbody>().useGravity = false;
        // Position is zeroed relative to the anchor, while the rotation is set in world space.
        temp.transform.localPosition = Vector3.zero;
        temp.transform.eulerAngles = Vector3.zero;

        ObjectInHand = temp;
        SoundManager.Instance.Take();
        // ObjectInHand is already set, so this also disables TakeButton.
        RemoveTrashList (trashList[0]);
    }

    /// <summary>
    /// The release itself happens in OnThrow; the animation here is chosen by the weight of the
    /// first Trash found in the held object's children.
    /// </summary>
    public void Throw(){
        if (hand.isHave()){
            PlayerController.Instance.Stop(true);

            if (ObjectInHand.GetComponentInChildren<Trash>().weight == Trash.Weight.InHand)
            {
                PlayerController.Instance.CurentScin.GetComponent<Animator> ().Play ("Throw");
            }else{
                PlayerController.Instance.CurentScin.GetComponent<Animator> ().Play ("ThrowHeavy");
            }
        }else{
            ObjectInHand = null;
        }
    }

    /// <summary>
    /// Stamina is charged by mass, not by the Trash weight class, so an OverHead item below half of
    /// MaxWeight still costs the light amount.
    /// </summary>
    public void OnThrow(){
        if(hand.isHave()){
            // Same test as isHeavy.
            bool temp = false;
            if(hand.isHave () && ObjectInHand != null){
                var t = ObjectInHand.GetComponent<Trash> ();
                if(t != null && ObjectInHand.GetComponent<Rigidbody>().mass >= SpawnObject.Instance.MaxWeight/2){
                    temp = true;
                }
            }
            Debug.Log("Throw");
            if(temp){
                PlayerController.Instance.Endurance -= SpawnPlayers.Instance.EnduranceThrowHeavy;
                SoundManager.Instance.ThrowHeavy();
            }else{
                PlayerController.Instance.Endurance -= SpawnPlayers.Instance.EnduranceThrowLight;
                SoundManager.Instance.ThrowLight();
            }
            // Moving it to the player's parent detaches it from the hand so it stops following the
            // anchor.
            ObjectInHand.transform.SetParent(PlayerController.Instance.transform.parent);
            foreach (Rigidbody childRb in ObjectInHand.GetComponentsInChildren<Rigidbody>())
            {
                childRb.isKinematic = false;
                childRb.useGravity = true;
                childRb.GetComponent<Collider>().enabled = true;
            }
            var objectPlayCont = ObjectInHand.GetComponent<PlayerController>();
            var objectEnemyCont = ObjectInHand.GetComponent<EnemyController>();

            float PowerUpFactor = 1;


            Debug.Log(ObjectInHand.name);
            GameObject TargetRb = ObjectInHand;
            // For a carried character, the root body stays kinematic and the impulse goes to its
            // MainJoint body at five times the force, e.g. Force 10 gives an impulse of 50 along
            // ForceDirection's forward.
            if (objectPlayCont != null || objectEnemyCont != null){
                ObjectInHand.GetComponent<Rigidbody>().isKinematic = true;
                ObjectInHand.GetComponent<Rigidbody>().useGravity = false;

                if (objectPlayCont != null)
                {
                    TargetRb = objectPlayCont.MainJoint;
                }
                else
                {
                    TargetRb = objectEnemyCont.MainJoint;
                }

                PowerUpFactor = 5f;
            }

            TargetRb.GetComponent<Rigidbody>().AddForce(ForceDirection.transform.forward * Force * PowerUpFactor, ForceMode.Impulse);
            // InHand items collide with the player again immediately; heavier ones wait one fixed
            // step through nextFrame.
            if (ObjectInHand.GetComponentInChildren<Trash> ().weight == Trash.Weight.InHand)
            {
                foreach (Collider p in PlayerController.Instance.gameObject.GetComponentsInChildren<Collider>(true))
                {
                    foreach (Collider t in ObjectInHand.GetComponentsInChildren<Collider>())
                    {
                        Physics.IgnoreCollision(p, t, false);
                    }
                }
            }else{
                StartCoroutine (nextFrame (ObjectInHand));
            }
            PlayerController.Instance.CurentScin.GetComponent<Animator> ().SetBool ("take", false);           
            ObjectInHand = null;
        }else{
            PlayerController.Instance.CurentScin.GetComponent<Animator> ().SetBool ("take", false);
            ObjectInHand = null;
        }
    }
    void OnDestroy(){
        // Stops a pending nextFrame so it cannot run after this component is gone.
        StopAllCoroutines ();
    }
}
