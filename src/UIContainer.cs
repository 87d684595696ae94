using UnityEngine;

/// <summary>
/// A panel that also keeps whether it was last faded in or out.
/// </summary>
public class UIContainer : MenuGroup {

	[System.NonSerialized]
	public bool on;

	public override void FadeIn(bool instant) {
		base.FadeIn(instant);
		on = true;
	}

	public override void FadeOut(bool instant) {
		base.FadeOut(instant);
		on = false;
	}
}
