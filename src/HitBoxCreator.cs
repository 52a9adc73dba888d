/*
 * Turns an animated character skeleton into hit volumes. It finds bones by name, gives eleven of
 * them a tagged collider on the "HitBox" layer and a kinematic Rigidbody, then chains ten of those
 * bodies with CharacterJoints rooted at the skin_jt_m_spine01 bone. Every lookup after the first
 * reads one name-to-Transform dictionary built from the hierarchy under that spine bone, so the
 * named bones must be present there and their names unique. The joints must be added after the
 * Rigidbodies, because each joint reads its connected body back from another bone. A second method
 * adds a separate box volume tagged "Helmet" as a new child of skin_jt_m_spine06, the bone the rig
 * method tags "Head".
 */
using UnityEngine;

/// <summary>
/// Has no fields and both methods are static, so callers need no instance of this component; all
/// state lives in the Transforms passed in.
/// </summary>
public class HitBoxCreator : MonoBehaviour
{
    /// <summary>
    /// Changes the rig in place and returns nothing. Each named bone is fetched with the dictionary
    /// indexer, so a missing bone throws KeyNotFoundException partway through and leaves the
    /// earlier bones already changed. Calling it twice on one rig adds a second collider to each
    /// bone.
    /// </summary>
    public static void GenerateHitBoxesForRig(Transform transformRoot, bool helmet = false)
    {
        // Every later lookup searches only beneath this bone, so the legs, arms and head must all
        // be its descendants, and it must be found for the loop below to run.
        Transform bodyWithArmor = MiscUtils.SearchHierarchyForBone(transformRoot, "skin_jt_m_spine01");
        Transform t;
        System.Collections.Generic.Dictionary<string, Transform> childrenOfRig =
            new System.Collections.Generic.Dictionary<string, Transform>();
        {
            // GetComponentsInChildren includes the bone itself, which is why the spine01 lookup
            // below succeeds. With no argument it skips inactive objects, so a bone on an inactive
            // object is absent from the dictionary.
            foreach (var child in bodyWithArmor.GetComponentsInChildren<Transform>())
            {
                // Dictionary.Add throws ArgumentException on a repeated key, so two Transforms
                // with the same name anywhere under the spine bone stop the method before any
                // collider is added.
                childrenOfRig.Add(child.name, child);
            }

            // Each bone block below follows one pattern: put the bone on the HitBox layer, tag it
            // with a body-part name, add one collider in the bone's local space, then add a
            // kinematic Rigidbody that the joints later connect to.
            t = childrenOfRig["skin_jt_m_spine01"];
            {
                // NameToLayer returns -1 when no layer has this name, and Unity rejects -1 as a
                // layer index, so the project must define "HitBox". Likewise each tag assigned
                // here must exist in the project's tag list, or the assignment throws.
                t.gameObject.layer = LayerMask.NameToLayer("HitBox");
                t.tag = "Torso";

                BoxCollider boxCollider = t.gameObject.AddComponent<BoxCollider>();
                // A box spans center ± size/2 on each local axis: on X this is -0.07 ± 0.15, so
                // -0.22 to 0.08, which puts most of the lower torso box on the negative-X side of
                // the bone origin.
                boxCollider.center = new Vector3(-0.07f, 0.025f, 0);
                boxCollider.size = new Vector3(0.3f, 0.25f, 0.3f);

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                // Kinematic bodies are not moved by the physics solver; they follow whatever moves
                // the bone's Transform. With detectCollisions off, the body takes no part in
                // collision detection.
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                // Masses differ by part: 3.125 for both torso boxes, 1.875 for the leg parts, 1.25
                // for the arms and head. Forces do not move a kinematic body, so these values do
                // not change its own motion.
                rigidBody.mass = 3.125f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }

            t = childrenOfRig["skin_jt_l_thigh01"];
            {
                t.gameObject.layer = LayerMask.NameToLayer("HitBox");
                t.tag = "Leg";

                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                // Direction 0 lays the capsule along local X. With center x -0.2 and height 0.5,
                // the capsule spans X from -0.45 to 0.05, so it extends along negative X from just
                // past the bone origin, with radius 0.1 at its rounded ends.
                capsuleCollider.center = new Vector3(-0.2f, 0, 0);
                capsuleCollider.radius = 0.1f;
                capsuleCollider.height = 0.5f;
                capsuleCollider.direction = 0;

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.875f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }
            t = childrenOfRig["skin_jt_l_knee_a01"];
            {
                t.gameObject.layer = LayerMask.NameToLayer("HitBox");

                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                t.tag = "Leg";
                // The knee uses the thigh's layout with smaller numbers: center -0.225 and height
                // 0.45 give an X span of -0.45 to 0, so the volume ends exactly at the bone
                // origin.
                capsuleCollider.center = new Vector3(-0.225f, 0, 0);
                capsuleCollider.radius = 0.075f;
                capsuleCollider.height = 0.450f;
                capsuleCollider.direction = 0;

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.875f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }


            t = childrenOfRig["skin_jt_m_spine03"];
            t.tag = "Torso";
            t.gameObject.layer = LayerMask.NameToLayer("HitBox");
            {
                BoxCollider boxCollider = t.gameObject.AddComponent<BoxCollider>();
                // Center x 0.14 with size 0.28 spans X from 0 to 0.28, so this upper torso box
                // starts at its bone origin and extends along positive X, while the lower torso
                // box lies mostly on negative X.
                boxCollider.center = new Vector3(0.14f, 0.05f, 0);
                boxCollider.size = new Vector3(0.28f, 0.225f, 0.33f);

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 3.125f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }


            t = childrenOfRig["skin_jt_l_shoulder01"];
            t.tag = "Arm";
            t.gameObject.layer = LayerMask.NameToLayer("HitBox");
            {
                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                capsuleCollider.center = new Vector3(0, 0, -0.15f);
                capsuleCollider.radius = 0.075f;
                capsuleCollider.height = 0.3f;
                // Direction 2 lays this capsule along local Z. Center z -0.15 with height 0.3
                // spans Z from -0.3 to 0, so the volume ends at the bone origin.
                capsuleCollider.direction = 2;

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.25f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }
            t = childrenOfRig["skin_jt_l_elbow01"];
            t.tag = "Arm";
            t.gameObject.layer = LayerMask.NameToLayer("HitBox");
            {
                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                // Center -0.15 with height 0.3 spans X from -0.3 to 0 along this bone.
                capsuleCollider.center = new Vector3(-0.15f, 0.0f, 0);
                capsuleCollider.radius = 0.05f;
                capsuleCollider.height = 0.3f;
                capsuleCollider.direction = 0;

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.25f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }

            t = childrenOfRig["skin_jt_m_spine06"];
            t.tag = "Head";
            t.gameObject.layer = LayerMask.NameToLayer("HitBox");
            {
                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                capsuleCollider.center = new Vector3(-0.02f, -0.005f, 0);
                capsuleCollider.radius = 0.08f;
                // Capsule height includes both rounded caps, so with radius 0.08 the straight
                // middle section is 0.22 - 2 × 0.08 = 0.06 long.
                capsuleCollider.height = 0.22f;
                capsuleCollider.direction = 0;
                

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.25f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }

            t = childrenOfRig["skin_jt_r_shoulder01"];
            t.tag = "Arm";
            t.gameObject.layer = LayerMask.NameToLayer("HitBox");
            {
                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                // Unlike the left shoulder capsule, which lies along Z, this one lies along local
                // X (direction 0). The same -0.15 offset with height 0.3 spans X from -0.3 to 0.
                capsuleCollider.center = new Vector3(-0.15f, 0, 0.0f);
                capsuleCollider.radius = 0.075f;
                capsuleCollider.height = 0.3f;
                capsuleCollider.direction = 0;

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.25f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }
            t = childrenOfRig["skin_jt_r_elbow01"];
            t.tag = "Arm";
            t.gameObject.layer = LayerMask.NameToLayer("HitBox");
            {
                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                // The positive offset spans X from 0 to 0.3, the opposite side of the bone origin
                // from the left elbow's -0.3 to 0.
                capsuleCollider.center = new Vector3(0.15f, 0.0f, 0);
                capsuleCollider.radius = 0.05f;
                capsuleCollider.height = 0.3f;
                capsuleCollider.direction = 0;

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.25f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }


            t = childrenOfRig["skin_jt_r_thigh01"];
            {
                t.gameObject.layer = LayerMask.NameToLayer("HitBox");
                t.tag = "Leg";

                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                // Mirrors the left thigh: center +0.2 with height 0.5 spans X from -0.05 to 0.45.
                capsuleCollider.center = new Vector3(0.2f, 0, 0);
                capsuleCollider.radius = 0.1f;
                capsuleCollider.height = 0.5f;
                capsuleCollider.direction = 0;

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.875f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }
            t = childrenOfRig["skin_jt_r_knee_a01"];
            {
                t.gameObject.layer = LayerMask.NameToLayer("HitBox");
                CapsuleCollider capsuleCollider = t.gameObject.AddComponent<CapsuleCollider>();
                t.tag = "Leg";
                // Center 0.225 with height 0.45 spans X from 0 to 0.45, the mirror of the left
                // knee.
                capsuleCollider.center = new Vector3(0.225f, 0, 0);
                capsuleCollider.radius = 0.075f;
                capsuleCollider.height = 0.450f;
                capsuleCollider.direction = 0;

                Rigidbody rigidBody = t.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
                rigidBody.detectCollisions = false;
                rigidBody.detectCollisions = false;
                rigidBody.mass = 1.875f;
                rigidBody.drag = 0;
                rigidBody.angularDrag = 0.05f;
                rigidBody.interpolation = RigidbodyInterpolation.None;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }
        }

        // Now add CharacterJoints

        t = childrenOfRig["skin_jt_l_thigh01"];
        {
            t.tag = "Leg";
            // A joint needs a Rigidbody on its own object, which the block above already added.
            // Its connectedBody is read from another bone's Rigidbody; a null body there would
            // attach the joint to the world instead.
            CharacterJoint charJoint = t.gameObject.AddComponent<CharacterJoint>();
            // Joint tree: both thighs and spine03 hang off spine01; each knee hangs off its thigh;
            // both shoulders and spine06 hang off spine03; each elbow hangs off its shoulder.
            // Spine01 gets no joint, so it is the root.
            charJoint.connectedBody = childrenOfRig["skin_jt_m_spine01"].rigidbody;
            // A zero anchor puts the pivot at this bone's own origin, in its local space.
            charJoint.anchor = Vector3.zero;
            // The axis is the twist axis and swingAxis the swing1 axis, both in the bone's local
            // space; here twist is about local Z and swing1 is about local Y.
            charJoint.axis = new Vector3(0, 0, 1);
            charJoint.swingAxis = new Vector3(0, 1, 0);

            // Limits are in degrees. Twist ranges from lowTwistLimit to highTwistLimit about the
            // axis: -20 to 70 here, a 90-degree range. Swing1 allows ±30 about swingAxis.
            // Bounciness, damper and spring are zero on every limit in this method.
            SoftJointLimit r17 = new SoftJointLimit();
            r17.bounciness = 0;
            r17.damper = 0;
            r17.limit = -20;
            r17.spring = 0;
            charJoint.lowTwistLimit = r17;

            SoftJointLimit r18 = new SoftJointLimit();
            r18.bounciness = 0;
            r18.damper = 0;
            r18.limit = 70;
            r18.spring = 0;
            charJoint.highTwistLimit = r18;

            SoftJointLimit r19 = new SoftJointLimit();
            r19.bounciness = 0;
            r19.damper = 0;
            r19.limit = 30;
            r19.spring = 0;
            charJoint.swing1Limit = r19;

            SoftJointLimit r20 = new SoftJointLimit();
            r20.bounciness = 0;
            r20.damper = 0;
            // Every joint in this method sets swing2Limit to 0. Swing2 is about the axis
            // perpendicular to both axis and swingAxis.
            r20.limit = 0;
            r20.spring = 0;
            charJoint.swing2Limit = r20;
            // Infinite break force and torque mean the physics engine never removes this joint,
            // however large the load.
            charJoint.breakForce = Mathf.Infinity;
            charJoint.breakTorque = Mathf.Infinity;
        }

        t = childrenOfRig["skin_jt_l_knee_a01"];
        CharacterJoint charJoint2 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint2.connectedBody = childrenOfRig["skin_jt_l_thigh01"].rigidbody;
        charJoint2.anchor = Vector3.zero;
        charJoint2.axis = new Vector3(0, 0, 1);
        charJoint2.swingAxis = new Vector3(0, 1, 0);

        SoftJointLimit r49 = new SoftJointLimit();
        r49.bounciness = 0;
        r49.damper = 0;
        // The knee twist range of -80 to 0, with swing1 at 0, lets it turn one way only, up to 80
        // degrees, about its twist axis.
        r49.limit = -80;
        r49.spring = 0;
        charJoint2.lowTwistLimit = r49;

        SoftJointLimit r50 = new SoftJointLimit();
        r50.bounciness = 0;
        r50.damper = 0;
        r50.limit = 0;
        r50.spring = 0;
        charJoint2.highTwistLimit = r50;

        SoftJointLimit r51 = new SoftJointLimit();
        r51.bounciness = 0;
        r51.damper = 0;
        r51.limit = 0;
        r51.spring = 0;
        charJoint2.swing1Limit = r51;

        SoftJointLimit r52 = new SoftJointLimit();
        r52.bounciness = 0;
        r52.damper = 0;
        r52.limit = 0;
        r52.spring = 0;
        charJoint2.swing2Limit = r52;
        charJoint2.breakForce = Mathf.Infinity;
        charJoint2.breakTorque = Mathf.Infinity;

        t = childrenOfRig["skin_jt_m_spine03"];
        CharacterJoint charJoint3 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint3.connectedBody = childrenOfRig["skin_jt_m_spine01"].rigidbody;
        charJoint3.anchor = Vector3.zero;
        charJoint3.axis = new Vector3(0, 0, 1);
        charJoint3.swingAxis = new Vector3(0, 1, 0);

        SoftJointLimit r53 = new SoftJointLimit();
        r53.bounciness = 0;
        r53.damper = 0;
        // Twist -20 to 20 and swing1 10 make this the narrowest spine joint; it links the upper
        // torso box to the lower one.
        r53.limit = -20;
        r53.spring = 0;
        charJoint3.lowTwistLimit = r53;

        SoftJointLimit r54 = new SoftJointLimit();
        r54.bounciness = 0;
        r54.damper = 0;
        r54.limit = 20;
        r54.spring = 0;
        charJoint3.highTwistLimit = r54;

        SoftJointLimit r55 = new SoftJointLimit();
        r55.bounciness = 0;
        r55.damper = 0;
        r55.limit = 10;
        r55.spring = 0;
        charJoint3.swing1Limit = r55;

        SoftJointLimit r56 = new SoftJointLimit();
        r56.bounciness = 0;
        r56.damper = 0;
        r56.limit = 0;
        r56.spring = 0;
        charJoint3.swing2Limit = r56;
        charJoint3.breakForce = Mathf.Infinity;
        charJoint3.breakTorque = Mathf.Infinity;

        t = childrenOfRig["skin_jt_l_shoulder01"];
        CharacterJoint charJoint4 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint4.connectedBody = childrenOfRig["skin_jt_m_spine03"].rigidbody;
        charJoint4.anchor = Vector3.zero;
        // The left shoulder twists about local -Y and swings about -Z, with twist -70 to 10 and
        // swing1 50.
        charJoint4.axis = new Vector3(0, -1, 0);
        charJoint4.swingAxis = new Vector3(
            0,
            0,
            -1);

        SoftJointLimit r81 = new SoftJointLimit();
        r81.bounciness = 0;
        r81.damper = 0;
        r81.limit = -70;
        r81.spring = 0;
        charJoint4.lowTwistLimit = r81;
        SoftJointLimit r82 = new SoftJointLimit();
        r82.bounciness = 0;
        r82.damper = 0;
        r82.limit = 10;
        r82.spring = 0;
        charJoint4.highTwistLimit = r82;

        SoftJointLimit r83 = new SoftJointLimit();
        r83.bounciness = 0;
        r83.damper = 0;
        r83.limit = 50;
        r83.spring = 0;
        charJoint4.swing1Limit = r83;

        SoftJointLimit r84 = new SoftJointLimit();
        r84.bounciness = 0;
        r84.damper = 0;
        r84.limit = 0;
        r84.spring = 0;
        charJoint4.swing2Limit = r84;
        charJoint4.breakForce = Mathf.Infinity;
        charJoint4.breakTorque = Mathf.Infinity;

        t = childrenOfRig["skin_jt_l_elbow01"];
        CharacterJoint charJoint5 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint5.connectedBody = childrenOfRig["skin_jt_l_shoulder01"].rigidbody;
        charJoint5.anchor = Vector3.zero;
        charJoint5.axis = new Vector3(0, 0, -1);
        charJoint5.swingAxis = new Vector3(
            0,
            -1,
            0);

        SoftJointLimit r113 = new SoftJointLimit();
        r113.bounciness = 0;
        r113.damper = 0;
        // The elbow twists -90 to 0 about local -Z, and both swing limits are zero, the same
        // pattern the knees use.
        r113.limit = -90;
        r113.spring = 0;
        charJoint5.lowTwistLimit = r113;
        SoftJointLimit r114 = new SoftJointLimit();
        r114.bounciness = 0;
        r114.damper = 0;
        r114.limit = 0;
        r114.spring = 0;
        charJoint5.highTwistLimit = r114;

        SoftJointLimit r115 = new SoftJointLimit();
        r115.bounciness = 0;
        r115.damper = 0;
        r115.limit = 0;
        r115.spring = 0;
        charJoint5.swing1Limit = r115;

        SoftJointLimit r116 = new SoftJointLimit();
        r116.bounciness = 0;
        r116.damper = 0;
        r116.limit = 0;
        r116.spring = 0;
        charJoint5.swing2Limit = r116;
        charJoint5.breakForce = Mathf.Infinity;
        charJoint5.breakTorque = Mathf.Infinity;

        // The head joint twists -40 to 25 about local Z and swings 25 about -Y, connecting to
        // spine03 like the shoulders.
        t = childrenOfRig["skin_jt_m_spine06"];
        CharacterJoint charJoint6 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint6.connectedBody = childrenOfRig["skin_jt_m_spine03"].rigidbody;
        charJoint6.anchor = Vector3.zero;
        charJoint6.axis = new Vector3(0, 0, 1);
        charJoint6.swingAxis = new Vector3(0, -1, 0);
        SoftJointLimit r117 = new SoftJointLimit();
        r117.bounciness = 0;
        r117.damper = 0;
        r117.limit = -40;
        r117.spring = 0;
        charJoint6.lowTwistLimit = r117;
        SoftJointLimit r118 = new SoftJointLimit();
        r118.bounciness = 0;
        r118.damper = 0;
        r118.limit = 25;
        r118.spring = 0;
        charJoint6.highTwistLimit = r118;

        SoftJointLimit r119 = new SoftJointLimit();
        r119.bounciness = 0;
        r119.damper = 0;
        r119.limit = 25;
        r119.spring = 0;
        charJoint6.swing1Limit = r119;

        SoftJointLimit r120 = new SoftJointLimit();
        r120.bounciness = 0;
        r120.damper = 0;
        r120.limit = 0;
        r120.spring = 0;
        charJoint6.swing2Limit = r120;
        charJoint6.breakForce = Mathf.Infinity;
        charJoint6.breakTorque = Mathf.Infinity;

        t = childrenOfRig["skin_jt_r_shoulder01"];
        CharacterJoint charJoint7 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint7.connectedBody = childrenOfRig["skin_jt_m_spine03"].rigidbody;
        charJoint7.anchor = Vector3.zero;
        // Uses +Y and +Z where the left shoulder uses -Y and -Z, with identical limit numbers.
        charJoint7.axis = new Vector3(0, 1, 0);
        charJoint7.swingAxis = new Vector3(0, 0, 1);
        SoftJointLimit r121 = new SoftJointLimit();
        r121.bounciness = 0;
        r121.damper = 0;
        r121.limit = -70;
        r121.spring = 0;
        charJoint7.lowTwistLimit = r121;
        SoftJointLimit r122 = new SoftJointLimit();
        r122.bounciness = 0;
        r122.damper = 0;
        r122.limit = 10;
        r122.spring = 0;
        charJoint7.highTwistLimit = r122;

        SoftJointLimit r123 = new SoftJointLimit();
        r123.bounciness = 0;
        r123.damper = 0;
        r123.limit = 50;
        r123.spring = 0;
        charJoint7.swing1Limit = r123;

        SoftJointLimit r124 = new SoftJointLimit();
        r124.bounciness = 0;
        r124.damper = 0;
        r124.limit = 0;
        r124.spring = 0;
        charJoint7.swing2Limit = r124;
        charJoint7.breakForce = Mathf.Infinity;
        charJoint7.breakTorque = Mathf.Infinity;

        t = childrenOfRig["skin_jt_r_elbow01"];
        CharacterJoint charJoint8 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint8.connectedBody = childrenOfRig["skin_jt_r_shoulder01"].rigidbody;
        charJoint8.anchor = Vector3.zero;
        // Uses +Z and +Y where the left elbow uses -Z and -Y, with the same -90 to 0 twist.
        charJoint8.axis = new Vector3(0, 0, 1);
        charJoint8.swingAxis = new Vector3(
            0,
            1,
            0);

        SoftJointLimit r129 = new SoftJointLimit();
        r129.bounciness = 0;
        r129.damper = 0;
        r129.limit = -90;
        r129.spring = 0;
        charJoint8.lowTwistLimit = r129;
        SoftJointLimit r130 = new SoftJointLimit();
        r130.bounciness = 0;
        r130.damper = 0;
        r130.limit = 0;
        r130.spring = 0;
        charJoint8.highTwistLimit = r130;

        SoftJointLimit r131 = new SoftJointLimit();
        r131.bounciness = 0;
        r131.damper = 0;
        r131.limit = 0;
        r131.spring = 0;
        charJoint8.swing1Limit = r131;

        SoftJointLimit r132 = new SoftJointLimit();
        r132.bounciness = 0;
        r132.damper = 0;
        r132.limit = 0;
        r132.spring = 0;
        charJoint8.swing2Limit = r132;
        charJoint8.breakForce = Mathf.Infinity;
        charJoint8.breakTorque = Mathf.Infinity;

        t = childrenOfRig["skin_jt_r_thigh01"];
        CharacterJoint charJoint9 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint9.connectedBody = childrenOfRig["skin_jt_m_spine01"].rigidbody;
        charJoint9.anchor = Vector3.zero;
        // Same twist axis and limits as the left thigh, but swing1 is about -Y instead of +Y.
        charJoint9.axis = new Vector3(0, 0, 1);
        charJoint9.swingAxis = new Vector3(
            0,
            -1,
            0);

        SoftJointLimit r133 = new SoftJointLimit();
        r133.bounciness = 0;
        r133.damper = 0;
        r133.limit = -20;
        r133.spring = 0;
        charJoint9.lowTwistLimit = r133;

        SoftJointLimit r134 = new SoftJointLimit();
        r134.bounciness = 0;
        r134.damper = 0;
        r134.limit = 70;
        r134.spring = 0;
        charJoint9.highTwistLimit = r134;

        SoftJointLimit r135 = new SoftJointLimit();
        r135.bounciness = 0;
        r135.damper = 0;
        r135.limit = 30;
        r135.spring = 0;
        charJoint9.swing1Limit = r135;

        SoftJointLimit r136 = new SoftJointLimit();
        r136.bounciness = 0;
        r136.damper = 0;
        r136.limit = 0;
        r136.spring = 0;
        charJoint9.swing2Limit = r136;
        charJoint9.breakForce = Mathf.Infinity;
        charJoint9.breakTorque = Mathf.Infinity;

        t = childrenOfRig["skin_jt_r_knee_a01"];
        CharacterJoint charJoint10 = t.gameObject.AddComponent<CharacterJoint>();
        charJoint10.connectedBody = childrenOfRig["skin_jt_r_thigh01"].rigidbody;
        charJoint10.anchor = Vector3.zero;
        // The swing axis is -Y where the left knee's is +Y; the limits match.
        charJoint10.axis = new Vector3(0, 0, 1);
        charJoint10.swingAxis = new Vector3(
            0,
            -1,
            0);

        SoftJointLimit r137 = new SoftJointLimit();
        r137.bounciness = 0;
        r137.damper = 0;
        r137.limit = -80;
        r137.spring = 0;
        charJoint10.lowTwistLimit = r137;

        SoftJointLimit r138 = new SoftJointLimit();
        r138.bounciness = 0;
        r138.damper = 0;
        r138.limit = 0;
        r138.spring = 0;
        charJoint10.highTwistLimit = r138;

        SoftJointLimit r139 = new SoftJointLimit();
        r139.bounciness = 0;
        r139.damper = 0;
        r139.limit = 0;
        r139.spring = 0;
        charJoint10.swing1Limit = r139;

        SoftJointLimit r140 = new SoftJointLimit();
        r140.bounciness = 0;
        r140.damper = 0;
        r140.limit = 0;
        r140.spring = 0;
        charJoint10.swing2Limit = r140;
        charJoint10.breakForce = Mathf.Infinity;
        charJoint10.breakTorque = Mathf.Infinity;
    }

    /// <summary>
    /// Puts the helmet volume on its own new child object, so it carries its own tag and collider
    /// beside the head bone's capsule. Each call adds another HelmetHitBox object.
    /// </summary>
    public static void GenerateHelmetHitbox(Transform transform)
    {
        Transform head = MiscUtils.GetFirstInHierarchy(transform.gameObject, "skin_jt_m_spine06").transform;
        // A new GameObject starts at the scene root; setting parent keeps its world pose, which is
        // why the local position and rotation are reset explicitly below.
        Transform helmetHitBoxRoot = new GameObject("HelmetHitBox").transform;
        helmetHitBoxRoot.gameObject.layer = LayerMask.NameToLayer("HitBox");
        helmetHitBoxRoot.gameObject.tag = "Helmet";
        helmetHitBoxRoot.parent = head;
        helmetHitBoxRoot.transform.localPosition = Vector3.zero;
        // This tilts the child -25 degrees about local Z relative to the head bone. The box center
        // x -0.075 with size 0.13 spans X from -0.14 to -0.01 in that tilted frame.
        helmetHitBoxRoot.localRotation = Quaternion.Euler(0, 0, -25);
        BoxCollider boxCollider = helmetHitBoxRoot.gameObject.AddComponent<BoxCollider>();
        boxCollider.center = new Vector3(-0.075f, -0.02f, 0);
        boxCollider.size = new Vector3(0.13f, 0.22f, 0.19f);
        // Kinematic and without collision detection, like the bone bodies; no joint is added, so
        // it moves only as the head bone's child.
        Rigidbody rigidBody = helmetHitBoxRoot.gameObject.AddComponent<Rigidbody>();
        rigidBody.isKinematic = true;
        rigidBody.detectCollisions = false;
    }
}
