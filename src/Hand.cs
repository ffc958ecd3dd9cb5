/*
 * Creates two root-level holder objects that follow the light and heavy anchor transforms, and
 * keeps whatever is parented under a holder at that holder's origin. Awake must run before isHave,
 * ObjectInHand or Update, because they read Light and Heavy. ObjectInHand checks the light holder
 * first. The holders are destroyed together with the hand.
 */
using UnityEngine;

public class Hand : MonoBehaviour
{
	public GameObject LightPosition;
	public GameObject HeavyPosition;
	[HideInInspector]
	public GameObject Light;
	[HideInInspector]
	public GameObject Heavy;
	public void Awake()
	{
		// The holders are not children of the hand; HandPosition copies the anchor's pose every
		// physics step.
		Light = new GameObject("HandPositionLight");
		var comp = Light.AddComponent<HandPosition>();
		comp.parent = LightPosition.transform;

		Heavy = new GameObject("HandPositionHeavy");
		comp = Heavy.AddComponent<HandPosition>();
		comp.parent = HeavyPosition.transform;
	}

	public bool isHave()
	{
		if (Light.transform.childCount > 0 || Heavy.transform.childCount > 0)
			return true;
		else
			return false;
	}

	public GameObject ObjectInHand()
	{
		if (Light.transform.childCount > 0)
			return Light.transform.GetChild(0).gameObject;
		else
		if (Heavy.transform.childCount > 0)
			return Heavy.transform.GetChild(0).gameObject;
		else
			return null;
	}

	private void Update()
	{
		// Only the first child of each holder is re-centred, every frame.
		if(Light.transform.childCount > 0)
			Light.transform.GetChild(0).localPosition = Vector3.zero;

		if (Heavy.transform.childCount > 0)
			Heavy.transform.GetChild(0).localPosition = Vector3.zero;

	}

	private void OnDestroy()
	{
		// Needed because the holders sit outside the hand's hierarchy and would otherwise outlive
		// it.
		Destroy(Light);
		Destroy(Heavy);
	}

	public class HandPosition : MonoBehaviour
	{
		[HideInInspector]
		public Transform parent;

		private void FixedUpdate()
		{
			// Only world position and rotation are copied, not scale.
			transform.position = parent.position;
			transform.rotation = parent.rotation;
		}
	}
}
