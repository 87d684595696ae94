/*
 * Base for post-race camera setups: it detaches from its parent, targets the player kart's
 * rotator, and keeps an active flag that subclasses check.
 */
using UnityEngine;

public class PostRaceCamSetup : MonoBehaviour
{
    public float targetFov;
    [System.NonSerialized]
    public Transform target;
    protected bool active;

    private void Awake()
    {
        transform.parent = null;
    }

    private void Start()
    {
        target = GlobalControl.playerKart.rotator;
    }

    public virtual void Activate()
    {
        active = true;
    }

    public virtual void Deactivate()
    {
        active = false;
    }
}
