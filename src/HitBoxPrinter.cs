/*
 * Writes out, as C# source text, code that rebuilds the hit-box colliders, rigidbodies and
 * character joints found under the "skin_jt_m_spine01" child, then logs the whole text as one
 * error entry so it can be copied from the console. Ticking printNow in the inspector starts it
 * from OnDrawGizmos, which clears the flag first. PrintNow makes two passes over the same collider
 * array. The first emits the layer, collider and rigidbody setup for each collider. The second
 * emits the joints, so every rigidbody the first pass adds already exists when a joint's
 * connectedBody is looked up. The emitted code expects a currentTarget variable and an
 * allTransforms lookup keyed by object name wherever it is pasted.
 */
using UnityEngine;
using System.Text;

public class HitBoxPrinter : MonoBehaviour {

    /// <summary>
    /// Inspector toggle that works as a one-shot button: set it to true and the next gizmo draw
    /// prints once.
    /// </summary>
    public bool printNow;

    /// <summary>
    /// Unity calls OnDrawGizmos when gizmos are drawn, in edit mode as well, so the print works
    /// without entering play mode.
    /// </summary>
    void OnDrawGizmos()
    {
        if (printNow)
        {
            // The flag is cleared before printing, so the next redraw does not print again, even
            // if PrintNow throws.
            printNow = false;
            PrintNow();
        }
    }

    void PrintNow()
    {
        // FindChild searches only direct children; if the spine object is missing it returns null
        // and this line throws. GetComponentsInChildren includes the spine object itself and skips
        // inactive descendants.
        Collider[] skeletonColliders = transform.FindChild("skin_jt_m_spine01").GetComponentsInChildren<Collider>();
        StringBuilder sb = new StringBuilder();
        // Every local used by the emitted blocks is declared once here, so each block below only
        // assigns to it.
        sb.Append("BoxCollider bc = null;");
        sb.Append(System.Environment.NewLine);
        sb.Append("CapsuleCollider cc = null;");
        sb.Append(System.Environment.NewLine);
        sb.Append("SphereCollider sc = null;");
        sb.Append(System.Environment.NewLine);
        sb.Append("Rigidbody r = null;");
        sb.Append(System.Environment.NewLine);
        sb.Append("CharacterJoint cj = null;");
        sb.Append(System.Environment.NewLine);
        sb.Append("SoftJointLimit sjlLow = new SoftJointLimit();");
        sb.Append(System.Environment.NewLine);
        sb.Append("SoftJointLimit sjlHigh = new SoftJointLimit();");
        sb.Append(System.Environment.NewLine);
        sb.Append("SoftJointLimit sjlOne = new SoftJointLimit();");
        sb.Append(System.Environment.NewLine);
        sb.Append("SoftJointLimit sjlTwo = new SoftJointLimit();");
        sb.Append(System.Environment.NewLine);
        // First pass: for each collider, emit the target lookup, the layer, the collider shape
        // and, if the object has one, its rigidbody.
        for (int i = 0; i < skeletonColliders.Length; ++i)
        {
            Collider collider = skeletonColliders[i];
            // The GameObject name is embedded as a string literal, so the generated lookup works
            // only if allTransforms is keyed by these same names.
            sb.Append("currentTarget = allTransforms[\"" + collider.name + "\"];");
            sb.Append(System.Environment.NewLine);
            // Every collider's object is moved to the "HitBox" layer, including objects whose
            // collider type is reported as unknown below.
            sb.Append("currentTarget.gameObject.layer = LayerMask.NameToLayer(\"HitBox\");");
            sb.Append(System.Environment.NewLine);
            Debug.Log(collider.GetType().Name);
            // The type is compared exactly, so subclasses and other collider kinds, such as
            // MeshCollider, fall through to the error branch.
            if (collider.GetType() == typeof(BoxCollider))
            {
                BoxCollider bc = collider.GetComponent<BoxCollider>();
                sb.Append("bc = currentTarget.gameObject.AddComponent<BoxCollider>();");
                sb.Append(System.Environment.NewLine);
                // Each component goes through FToStr; for example, a center of (0, 0.5, 0) becomes
                // "bc.center = new Vector3(0.00000000f, 0.50000000f, 0.00000000f);".
                sb.Append("bc.center = new Vector3("+FToStr(bc.center.x)+", "+FToStr(bc.center.y)+", "+FToStr(bc.center.z)+");");
                sb.Append(System.Environment.NewLine);
                sb.Append("bc.size = new Vector3(" + FToStr(bc.size.x) + ", " + FToStr(bc.size.y) + ", " + FToStr(bc.size.z) + ");");
                sb.Append(System.Environment.NewLine);
            }
            else if (collider.GetType() == typeof(CapsuleCollider))
            {
                CapsuleCollider cc = (collider.GetComponent<CapsuleCollider>());
                sb.Append("cc = currentTarget.gameObject.AddComponent<CapsuleCollider>();");
                sb.Append(System.Environment.NewLine);
                sb.Append("cc.center = new Vector3(" + FToStr(cc.center.x) + ", " + FToStr(cc.center.y) + ", " + FToStr(cc.center.z) + ");");
                sb.Append(System.Environment.NewLine);
                sb.Append("cc.radius = " + FToStr(cc.radius) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("cc.height = " + FToStr(cc.height) + ";");
                sb.Append(System.Environment.NewLine);
                // direction is an integer axis index, so it is emitted as a bare number, for
                // example "cc.direction = 1;".
                sb.Append("cc.direction = " + cc.direction.ToString() + ";");
                sb.Append(System.Environment.NewLine);
            }
            else if (collider.GetType() == typeof(SphereCollider))
            {
                SphereCollider sc = collider.GetComponent<SphereCollider>();
                sb.Append("sc = currentTarget.gameObject.AddComponent<SphereCollider>();");
                sb.Append(System.Environment.NewLine);
                sb.Append("sc.center = new Vector3(" + FToStr(sc.center.x) + ", " + FToStr(sc.center.y) + ", " + FToStr(sc.center.z) + ");");
                sb.Append(System.Environment.NewLine);
                sb.Append("sc.radius = " + FToStr(sc.radius) + ";");
                sb.Append(System.Environment.NewLine);
            }
            else
            {
                // For an unsupported type, only the lookup and the layer line are emitted for this
                // object.
                Debug.LogError("UnknownType " + collider.GetType().FullName);
            }
            // The rigidbody block runs once per collider iteration, so an object with two
            // colliders gets this block emitted twice.
            if (collider.GetComponent<Rigidbody>() != null)
            {
                Rigidbody r = collider.GetComponent<Rigidbody>();
                sb.Append("r = currentTarget.gameObject.AddComponent<Rigidbody>();");
                sb.Append(System.Environment.NewLine);
                // The generated body is always kinematic with collision detection off, whatever
                // the source says. Only mass, drag, angularDrag, interpolation and
                // collisionDetectionMode are copied.
                sb.Append("r.isKinematic = true;");
                sb.Append(System.Environment.NewLine);
                sb.Append("r.detectCollisions = false;");
                sb.Append(System.Environment.NewLine);
                sb.Append("r.detectCollisions = false;");
                sb.Append(System.Environment.NewLine);
                sb.Append("r.mass = " + FToStr(r.mass) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("r.drag = " + FToStr(r.drag) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("r.angularDrag = " + FToStr(r.angularDrag) + ";");
                sb.Append(System.Environment.NewLine);
                // Emitted as TypeName.Value, for example "RigidbodyInterpolation.None", which
                // compiles as an enum expression.
                sb.Append("r.interpolation = " + r.interpolation.GetType().Name + "." + r.interpolation + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("r.collisionDetectionMode = " + r.collisionDetectionMode.GetType().Name + "." + r.collisionDetectionMode + ";");
                sb.Append(System.Environment.NewLine);
                // Constraints are never written out; a non-default value is only reported in the
                // log.
                if (r.constraints != RigidbodyConstraints.None)
                {
                    Debug.LogError("Constraints have been set - not supported. Can be looked into if we really need it");
                }
            }
        }
        // Second pass: joints, emitted only after every collider and rigidbody from the first
        // pass.
        for (int i = 0; i < skeletonColliders.Length; ++i)
        {
            Collider collider = skeletonColliders[i];
            if (collider.GetComponent<CharacterJoint>() != null)
            {
                // currentTarget is reassigned because the first pass left it pointing at the last
                // collider's object.
                sb.Append("currentTarget = allTransforms[\"" + collider.name + "\"];");
                sb.Append(System.Environment.NewLine);
                CharacterJoint j = collider.GetComponent<CharacterJoint>();
                sb.Append("cj = currentTarget.gameObject.AddComponent<CharacterJoint>();");
                sb.Append(System.Environment.NewLine);
                // The connected body is resolved by name through allTransforms. With no connected
                // body, the line is left out.
                if (j.connectedBody != null)
                {
                    sb.Append("cj.connectedBody = allTransforms[\"" + j.connectedBody.name + "\"].rigidbody;");
                    sb.Append(System.Environment.NewLine);
                }
                sb.Append("cj.anchor = new Vector3(" + FToStr(j.anchor.x) + ", " + FToStr(j.anchor.y) + ", " + FToStr(j.anchor.z) + ");");
                sb.Append(System.Environment.NewLine);
                sb.Append("cj.axis = new Vector3(" + FToStr(j.axis.x) + ", " + FToStr(j.axis.y) + ", " + FToStr(j.axis.z) + ");");
                sb.Append(System.Environment.NewLine);
                sb.Append("cj.swingAxis = new Vector3(" + FToStr(j.swingAxis.x) + ", " + FToStr(j.swingAxis.y) + ", " + FToStr(j.swingAxis.z) + ");");
                sb.Append(System.Environment.NewLine);

                // Each of the four limits is rebuilt in a fresh SoftJointLimit. Its bounciness,
                // damper, limit and spring are copied, then the struct is assigned to the joint as
                // a whole.
                sb.Append("sjlLow = new SoftJointLimit();");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlLow.bounciness = " + FToStr(j.lowTwistLimit.bounciness) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlLow.damper = " + FToStr(j.lowTwistLimit.damper) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlLow.limit = " + FToStr(j.lowTwistLimit.limit) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlLow.spring = " + FToStr(j.lowTwistLimit.spring) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("cj.lowTwistLimit = sjlLow;");
                sb.Append(System.Environment.NewLine);

                sb.Append("sjlHigh = new SoftJointLimit();");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlHigh.bounciness = " + FToStr(j.highTwistLimit.bounciness) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlHigh.damper = " + FToStr(j.highTwistLimit.damper) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlHigh.limit = " + FToStr(j.highTwistLimit.limit) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlHigh.spring = " + FToStr(j.highTwistLimit.spring) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("cj.highTwistLimit = sjlHigh;");
                sb.Append(System.Environment.NewLine);

                sb.Append("sjlOne = new SoftJointLimit();");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlOne.bounciness = " + FToStr(j.swing1Limit.bounciness) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlOne.damper = " + FToStr(j.swing1Limit.damper) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlOne.limit = " + FToStr(j.swing1Limit.limit) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlOne.spring = " + FToStr(j.swing1Limit.spring) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("cj.swing1Limit = sjlOne;");
                sb.Append(System.Environment.NewLine);

                sb.Append("sjlTwo = new SoftJointLimit();");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlTwo.bounciness = " + FToStr(j.swing2Limit.bounciness) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlTwo.damper = " + FToStr(j.swing2Limit.damper) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlTwo.limit = " + FToStr(j.swing2Limit.limit) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("sjlTwo.spring = " + FToStr(j.swing2Limit.spring) + ";");
                sb.Append(System.Environment.NewLine);
                sb.Append("cj.swing2Limit = sjlTwo;");
                sb.Append(System.Environment.NewLine);


                // Break force and torque are always emitted as infinite rather than read from the
                // source joint.
                sb.Append("cj.breakForce = Mathf.Infinity;");
                sb.Append(System.Environment.NewLine);
                sb.Append("cj.breakTorque = Mathf.Infinity;");
                sb.Append(System.Environment.NewLine);
            }
        }

        // The complete script goes out as a single console entry.
        Debug.LogError(sb.ToString());
    }


    /// <summary>
    /// Eight decimals plus an "f" suffix give a float literal that compiles, e.g. 0.5 becomes
    /// "0.50000000f". The invariant culture is used for formatting, so the decimal separator
    /// is always a dot.
    /// </summary>
    string FToStr(float fValue)
    {
        // Values beyond eight decimals are rounded, for example 0.123456789 gives "0.12345679f",
        // and negatives keep their sign, for example "-1.25000000f".
        return fValue.ToString("F8", System.Globalization.CultureInfo.InvariantCulture)+"f";
    }

}
