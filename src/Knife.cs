/*
 * Drives the knife's visuals: it shows or hides the mesh, plays the inverted and reverted
 * animations, and plays blood effects. Slash moves the throat-bleed emitter onto the victim's
 * neck, and Update returns it under the knife once it stops playing.
 */
using UnityEngine;

public class Knife : MonoBehaviour {
  public ParticleSystem bloodParticleSlash;
  public ParticleSystem bloodParticleThroatBleed;
  public ParticleSystem bloodParticleStab;
  private SkinnedMeshRenderer skinnedMeshRenderer;
  private bool waitingForBleed = false;
  private BloodSplatterDecalManager bloodSplatterManager;

  public Transform joint { get; private set; }

  protected void Awake() {
    // Throws NullReferenceException if no object carries the "DecalManager" tag.
    var go = GameObject.FindGameObjectWithTag("DecalManager");
    bloodSplatterManager = go.GetComponent<BloodSplatterDecalManager>();
    joint = MiscUtils.SearchHierarchyForBone(transform, "jt_Lhand");
    skinnedMeshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
  }

  protected void Update() {
    // waitingForBleed is never cleared, so this check runs every frame after the first slash.
    if (waitingForBleed && !bloodParticleThroatBleed.isPlaying) {
      bloodParticleThroatBleed.transform.parent = this.transform;
    }
  }

  public void Appear() {
    this.skinnedMeshRenderer.enabled = true;
  }

  public void Disappear() {
    this.skinnedMeshRenderer.enabled = false;
  }

  public void Invert() {
    animation.Play("DaggerInverted");
  }

  public void Revert() {
    animation.Play("DaggerReverted");
  }

  public void Slash(Joints joints) {
    bloodParticleSlash.Play();

    bloodParticleThroatBleed.transform.parent = joints.neck;
    // Aims the bleed emitter along the neck's negative up axis.
    bloodParticleThroatBleed.transform.forward = -joints.neck.up;
    bloodParticleThroatBleed.transform.position = joints.neck.position;
    bloodParticleThroatBleed.Play();
      waitingForBleed = true;
  }

  public void Stab() {
    bloodParticleStab.Play();
  }
}
