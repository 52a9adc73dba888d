/*
 * Abstract networked health base. Subclasses supply the damage handlers, while this class stores
 * health and consciousness, spawns blood effects and switches the character between animated and
 * ragdoll physics. Ragdoll and health changes go out as Photon RPCs with OthersBuffered, so
 * players who join later also receive them. Awake must run before the ragdoll methods, because
 * they rely on the Joints component it caches.
 */
using UnityEngine;

public abstract class HealthBase : Photon.MonoBehaviour
{

    protected Joints joints;
    public float FullHealth { get; private set; }
    public float health = 100f;
    protected bool isConscious = true;
    public bool IsRagdoll { get { return isRagdoll; } }
    public GameObject bloodParticle;
    public GameObject bloodParticleNonlethal;
    protected bool isRagdoll = false;

    /// <summary>
    /// FullHealth records the inspector's starting health, e.g. 100, before any damage lowers
    /// health.
    /// </summary>
    protected virtual void Awake()
    {
        joints = GetComponent<Joints>();
        FullHealth = health;
    }

    protected virtual void Start()
    {
    }

    public abstract void BulletDamage(WeaponType weaponType, AmmunitionType ammoType, Vector3 direction, Transform hitBox, Vector3 impactPoint, GameObject shooter);

    public abstract void SteamPipeDamage(Vector3 direction);

    public abstract void TransformerDamage(Vector3 direction);

    /// <summary>
    /// Sends the zeroed health to the other clients through the SetHealth RPC.
    /// </summary>
    public virtual void Kill(IncapacitationType incapacitationType)
    {
        health = 0f;
		photonView.RPC( "SetHealth", PhotonTargets.OthersBuffered, health );
    }
    
    /// <summary>
    /// The non-lethal prefab is also used when blood effects are turned off in the gameplay
    /// options; the particle faces along the impact direction.
    /// </summary>
    public void SpawnBlood(Vector3 impactPoint, Vector3 impactDirection, bool nonLethal = false) {
        GameObject particle;
        if (nonLethal || !GameOptions.instance.GameplayOptions.BloodEffects.Value)
        {
            particle = Instantiate(bloodParticleNonlethal, impactPoint, Quaternion.LookRotation(impactDirection)) as GameObject;
        }
        else
        {
            particle = Instantiate(bloodParticle, impactPoint, Quaternion.LookRotation(impactDirection)) as GameObject;
        }

        MiscUtils.ParentToTrash(particle);
    }

    public bool IsConscious()
    {
        return isConscious;
    }

    public virtual void SetConsciousness(bool newIsConscious)
    {
        isConscious = newIsConscious;
    }

    public void ActivateRagdollFromLoad()
    {
        ActivateRagdoll(joints.head.gameObject.name, Vector3.zero);
    }

    [RPC]
    public void ActivateRagdoll(string hitBox, Vector3 force)
    {

        isRagdoll = true;

        // A hit reported on the camera controller's object is redirected to the hip bone before
        // the force is applied.
        if(hitBox == AgentCameraController.instance.gameObject.name)
        {
            hitBox = joints.hip.name;
        }
        ProdLog.Log("ActivateRagdoll: " + hitBox);
        // Turns off the controller, navigation and animation so that physics alone drives the
        // body; only rigidbodies on the HitBox layer become non-kinematic and collide.
        GetComponent<CharacterController>().enabled = false;
        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        if (agent != null)
        {
            agent.enabled = false;
        }
        GetComponentInChildren<Animator>().enabled = false;

        Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();

        for (int i = 0; i < rigidbodies.Length; i++)
        {
            if (rigidbodies[i].gameObject.layer == LayerMask.NameToLayer("HitBox"))
            {
                rigidbodies[i].isKinematic = false;
                rigidbodies[i].detectCollisions = true;
            }
        }

        Transform bone = MiscUtils.SearchHierarchyForBone(transform, hitBox);
        if (bone.rigidbody != null)
        {
            bone.rigidbody.AddForce(force);
        }

        // Only the owning client in a multiplayer game forwards the call, so the copies the RPC
        // runs on other clients do not broadcast again.
        if (photonView.isMine && GameInfo.IsMulti())
        {
            photonView.RPC("ActivateRagdoll", PhotonTargets.OthersBuffered, hitBox, force);
        }
    }

    public void ActivateRagdoll()
    {
        ActivateRagdoll(joints.head.gameObject.name, Vector3.zero);
    }

    /// <summary>
    /// Sends the takedown ragdoll to the other clients only; the state on this client does not
    /// change.
    /// </summary>
    public void ActivateRagdollinMC()
    {
        photonView.RPC("ActivateRagdollTakeDown", PhotonTargets.OthersBuffered);
    }

    /// <summary>
    /// Same physics switch as ActivateRagdoll, but no force is applied and nothing is forwarded.
    /// </summary>
    [RPC]
    protected void ActivateRagdollTakeDown()
    {
        isRagdoll = true;
        GetComponent<CharacterController>().enabled = false;
        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        if (agent != null)
        {
            agent.enabled = false;
        }
        GetComponentInChildren<Animator>().enabled = false;

        Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();

        for (int i = 0; i < rigidbodies.Length; i++)
        {
            if (rigidbodies[i].gameObject.layer == LayerMask.NameToLayer("HitBox"))
            {
                rigidbodies[i].isKinematic = false;
                rigidbodies[i].detectCollisions = true;
            }
        }
    }

    /// <summary>
    /// Reverses the ragdoll: re-enables the controller, agent and animator and makes HitBox
    /// rigidbodies kinematic with collisions off.
    /// </summary>
    [RPC]
    public void DeactivateRagdoll()
    {
        isRagdoll = false;
        GetComponent<CharacterController>().enabled = true;
        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        if (agent != null)
        {
            agent.enabled = true;
        }
        GetComponentInChildren<Animator>().enabled = true;

        Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();

        for (int i = 0; i < rigidbodies.Length; i++)
        {
            if (rigidbodies[i].gameObject.layer == LayerMask.NameToLayer("HitBox"))
            {
                rigidbodies[i].isKinematic = true;
                rigidbodies[i].detectCollisions = false;
            }
        }
    }
}
