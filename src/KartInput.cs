/*
 * Base input driver. Subclasses fill the target fields and then call base.Update, which passes
 * them to the Kart. Nothing reaches the kart while it is respawning, and that includes boost and
 * item presses.
 */
using UnityEngine;

public class KartInput : MonoBehaviour {
	protected Kart theKart;

	protected float targetAccel, targetBrake, targetSteer, targetVertical;
	protected bool drifting;
	
	public virtual void Start () {
		theKart = GetComponent<Kart>();
	}
	
	public virtual void Update () {
		if(!theKart.respawning) {
			theKart.SetAccel(targetAccel);
			theKart.SetBrake(targetBrake);
			theKart.SetSteer(targetSteer);
			theKart.SetVerticalInput(targetVertical);
			theKart.SetDrift(drifting);
		}
	}

	protected void PressBoost() {
		if(!theKart.respawning) {
			theKart.PressBoost();
		}
	}

	protected void PressItem() {
		if(!theKart.respawning) {
			theKart.PressItem();
		}
	}
}
