/*
 * Places a left and a right child CoverPoint around this corner, decides whether each side counts
 * as high cover, checks each side with physics and layout tests, and writes the corner and
 * switch-connection results onto the two cover points. UpdateCoverPoints does the placement and
 * copying and runs on Awake, also in edit mode. ValidateCoverPoint combines the obstruction,
 * grounding, tilt, quad-count and proximity tests, and both UpdateCoverPoints and the editor
 * visibility and gizmo code rely on it. The switch-connection setters keep two corners linked as a
 * pair, the left link of one matching the right link of the other.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CoverCorner : MonoBehaviour {

	public bool enableLeft = true;
	public float angleLeft = 90;
	public CoverType coverTypeLeft = CoverType.Auto;

    /// <summary>
    /// Public backing field; assigning it directly skips the pairing done in the setter.
    /// </summary>
    public CoverCorner _leftSwitchConnection = null;
    public CoverCorner leftSwitchConnection {
        get {
            return _leftSwitchConnection;
        }
        // Assigning this corner to itself is ignored. Assigning another corner sets that corner's
        // right link back to this one, so A.leftSwitchConnection = B also gives B a right link to
        // A; assigning null first clears the old partner's right link.
        set {
            if (value == this) {
                return;
            }
            if (value == null && _leftSwitchConnection != null && _leftSwitchConnection._rightSwitchConnection != null) {
                _leftSwitchConnection._rightSwitchConnection = null;
            }
            _leftSwitchConnection = value;
            if (value != null && value._rightSwitchConnection != this) {
                value._rightSwitchConnection = this;
            }
        }
    }

	public bool enableRight = true;
	public float angleRight;
	public CoverType coverTypeRight = CoverType.Auto;

    public CoverCorner _rightSwitchConnection = null;
    public CoverCorner rightSwitchConnection {
        get {
            return _rightSwitchConnection;
        }
        // Mirror of the left setter: the partner's left link is set to or cleared from this
        // corner.
        set {
            if (value == this) {
                return;
            }
            if (value == null && _rightSwitchConnection != null && _rightSwitchConnection._leftSwitchConnection != null) {
                _rightSwitchConnection._leftSwitchConnection = null;
            }
            _rightSwitchConnection = value;
            if (value != null && value._leftSwitchConnection != this) {
                value._leftSwitchConnection = this;
            }
        }
    }

	/// <summary>
	/// Set only by CheckPromity and false until that runs; while true, ValidateCoverPoint fails for
	/// both sides.
	/// </summary>
	bool proximityIssue = false;

	CoverPoint _lcp;
	public CoverPoint leftCoverPoint {
		get {
			// Looks up the named child once and caches it for later calls.
			return _lcp ?? (_lcp = transform.FindChild("LeftCoverPoint").GetComponent<CoverPoint>());
		}
	}
	CoverPoint _rcp;
	public CoverPoint rightCoverPoint {
		get {
			return _rcp ?? (_rcp = transform.FindChild("RightCoverPoint").GetComponent<CoverPoint>());
		}
	}
	int layerMask;

	/// <summary>
	/// Every Capsule built here gets cr and ch, and cr also sets how far UpdateCoverPoints moves
	/// each cover point out from the corner.
	/// </summary>
	const float cr = 0.4f;		// Using high cover cr for vertical consistency.
	const float ch = 1.8f;

	Vector3 vLeft {
		get {
			// Corner forward turned about world up by angleLeft degrees; with the default 90 this
			// is the corner's right direction.
			return Quaternion.AngleAxis(angleLeft, Vector3.up) * transform.forward;
		}
	}

	Vector3 vRight {
		get {
			// angleRight has no initializer, so by default it is 0 and vRight equals the corner's
			// forward.
			return Quaternion.AngleAxis(angleRight, Vector3.up) * transform.forward;
		}
	}

    public enum CoverType {
        Auto,
        High,
        Low
    }

	void Awake() {
		UpdateCoverPoints();
	}

	void OnDrawGizmos() {
        if (CoverManager.instance == null) {
            return;
        }

		// With exactly three children, the third one's active state follows IsVisible, and
		// SetActive is called only when the two differ.
		if (transform.childCount == 3) {
			GameObject cover = transform.GetChild(2).gameObject;
			if (IsVisible() != cover.activeSelf) {
				cover.SetActive(IsVisible());
			}
		}

        // In All mode gizmos draw for every corner; Selected mode is handled in
        // OnDrawGizmosSelected.
        if (CoverManager.instance.coverCornerGizmos == CoverCornerGizmos.All) {
            DrawGizmos();
        }
	}

    void OnDrawGizmosSelected() {
        // If the prefab is in here, skip. It'll throw an OnDrawGizmos error with the removal of the child object.
        if (CoverManager.instance == null) {
            return;
        }

        if (CoverManager.instance.coverCornerGizmos == CoverCornerGizmos.Selected) {
            DrawGizmos();
        }
    }

	void DrawGizmos() {
		if (!IsVisible()) return;

		if (enableLeft) {
			PrintLabel(LeftRight.Left);
			CheckCapsuleObstruction(LeftRight.Left, true);
			CheckOffsetCapsuleObstruction(LeftRight.Left, true);
			if (leftSwitchConnection != null) {
				Vector3 start = leftCoverPoint.transform.position;
				Vector3 end = leftSwitchConnection.rightCoverPoint.transform.position;
				DrawSwitchConnectionGizmo(start, end);
			}
		}

		if (enableRight) {
			CheckCapsuleObstruction(LeftRight.Right, true);
			CheckOffsetCapsuleObstruction(LeftRight.Right, true);
			PrintLabel(LeftRight.Right);
			if (rightSwitchConnection != null) {
				Vector3 start = rightCoverPoint.transform.position;
				Vector3 end = rightSwitchConnection.leftCoverPoint.transform.position;
				DrawSwitchConnectionGizmo(start, end);
			}
		}
	}

	static void DrawSwitchConnectionGizmo(Vector3 start, Vector3 end) {
		// Draws a yellow line with an arrowhead at its midpoint pointing back toward start: each
		// ray mixes the reversed line direction with a side vector, giving two 0.5-unit strokes at
		// 45 degrees.
		Vector3 connectionDiff = end - start;
		Vector3 midPoint = start + connectionDiff / 2;
		Vector3 dirLeft = -Vector3.Cross(connectionDiff, Vector3.up).normalized;

		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(start, end);
		Gizmos.DrawRay(midPoint, (-connectionDiff.normalized + dirLeft).normalized * 0.5f);
		Gizmos.DrawRay(midPoint, (-connectionDiff.normalized - dirLeft).normalized * 0.5f);
	}

	void PrintLabel(LeftRight lr) {

        if (lr == LeftRight.Left && !enableLeft) {
            return;
        }
        if (lr == LeftRight.Right && !enableRight) {
            return;
        }

		// Collects a newline-separated list of every failing check, in a fixed order.
		string hasInconsistency = string.Empty;
		if (!CheckCapsuleObstruction(lr) || !CheckOffsetCapsuleObstruction(lr)) {
			hasInconsistency += "Obstruction";
		}
		if (!IsCoverPointGrounded(lr)) {
			if (hasInconsistency.Length > 0) hasInconsistency += "\n";
			hasInconsistency += "Not Grounded";
		}
		if (IsTilted()) {
			if (hasInconsistency.Length > 0) hasInconsistency += "\n";
			hasInconsistency += "Tilted";
		}
		if (!CheckQuads(lr)) {
			if (hasInconsistency.Length > 0) hasInconsistency += "\n";
			hasInconsistency += "Missing Quads";
		}
		if (proximityIssue) {
			if (hasInconsistency.Length > 0) hasInconsistency += "\n";
			hasInconsistency += "Proximity Issue";
		}
		Vector3 labelPos = (((lr == LeftRight.Left ? leftCoverPoint.transform.position : rightCoverPoint.transform.position)) + Vector3.up);
	}

	bool IsVisible() {
		switch (CoverManager.instance.coverCornerShow) {
		case CoverCornerShow.All:
			return true;
		case CoverCornerShow.OnlyInvalid:
			// A corner with both sides disabled is shown by neither the invalid nor the valid
			// filter.
			return (enableLeft && !ValidateCoverPoint(LeftRight.Left)) || (enableRight && !ValidateCoverPoint(LeftRight.Right));
		case CoverCornerShow.OnlyValid:
			return (enableLeft && ValidateCoverPoint(LeftRight.Left)) || (enableRight && ValidateCoverPoint(LeftRight.Right));
		default:
			return false;
		}
	}

	public bool ValidateCoverPoint(LeftRight lr) {
		// A side is valid only if every test passes, and the tilt and proximity tests apply to the
		// corner as a whole.
		return CheckCapsuleObstruction(lr) && CheckOffsetCapsuleObstruction(lr) && IsCoverPointGrounded(lr) && !IsTilted() && CheckQuads(lr) && !proximityIssue;
	}

	// Collision checked on cover corner rotation. Should offset this.
	bool CheckCapsuleObstruction(LeftRight lr, bool drawGizmo = false) {
		CoverPoint cp = lr == LeftRight.Left ? leftCoverPoint : rightCoverPoint;
		Capsule capsule = new Capsule(cp.transform.position, cr, ch);
		// Valid when the capsule at the cover point touches nothing on CoverCornerLayerMask;
		// gizmos are green or red at half alpha.
		bool valid = !capsule.Check(GameLayer.CoverCornerLayerMask);

		if (drawGizmo) {
			Color color = valid ? Color.green : Color.red;
            color.a = 0.5f;
            Gizmos.color = color;
			Gizmos.DrawWireSphere(capsule.start, capsule.radius);
			Gizmos.DrawWireSphere(capsule.end, capsule.radius);
		}

		return valid;
	}

	bool CheckOffsetCapsuleObstruction(LeftRight lr, bool drawGizmo = false) {
		CoverPoint cp = lr == LeftRight.Left ? leftCoverPoint : rightCoverPoint;

		// A second capsule shifted 0.85 units along the cover point's right axis, negative for
		// left and positive for right, tests the space beside the point.
		Capsule offset = (lr == LeftRight.Left ? 
			new Capsule(cp.transform.position - cp.transform.right * 0.85f, cr, ch) :
			new Capsule(cp.transform.position + cp.transform.right * 0.85f, cr, ch)
		);
		bool valid = !offset.Check(GameLayer.CoverCornerLayerMask);
		if (drawGizmo) {
			Color color = valid ? Color.cyan : Color.magenta;
            color.a = 0.5f;
            Gizmos.color = color;
			Gizmos.DrawWireSphere(offset.start, offset.radius);
			Gizmos.DrawWireSphere(offset.end, offset.radius);

		}

		return valid;
	}

	public void CheckPromity() {
		proximityIssue = false;
		// Scans every CoverCorner in the scene; any other corner within 0.1 units flags only this
		// corner, not the other.
		CoverCorner[] all = FindObjectsOfType<CoverCorner>();
		foreach (CoverCorner other in all) {
			if (other == this) {
				continue;
			}
			if (MiscUtils.WithinDistance(transform.position, other.transform.position, 0.1f)) {
				proximityIssue = true;
			}
		}
	}

	bool IsTilted() {
		// More than 1 degree between local up and world up counts as tilted.
		return Vector3.Angle(transform.up, Vector3.up) > 1f;
	}

	bool IsCoverPointGrounded(LeftRight lr) {
		CoverPoint cp = lr == LeftRight.Left ? leftCoverPoint : rightCoverPoint;
		// Cover points sit 0.01 above the corner, so this 0.1-unit downward ray finds ground only
		// if it lies at most 0.09 below the corner's origin.
		return Physics.Raycast(cp.transform.position, -Vector3.up, 0.1f, GameLayer.CoverCornerLayerMask);
	}

	bool CheckQuads(LeftRight lr) {

		// The side's cover point must have exactly two children.
		return (lr == LeftRight.Left ? 
			leftCoverPoint.transform.childCount == 2 :
			rightCoverPoint.transform.childCount == 2
		);
	}

	public void UpdateCoverPoints() {
		// Example with no rotation and angleLeft 90: vLeft is (1,0,0), normLeft is (0,0,-1), so
		// the left point lands at (0.4, 0.01, -0.41) from the corner and faces +z.
		Vector3 normLeft = Quaternion.AngleAxis(90, Vector3.up) * vLeft;
		Vector3 normRight =  Quaternion.AngleAxis(-90, Vector3.up) * vRight;

		Vector3 left = transform.position + (vLeft * cr) + normLeft * (0.01f + cr) + Vector3.up * 0.01f;
		Vector3 right = transform.position + (vRight * cr) + normRight * (0.01f + cr) + Vector3.up * 0.01f;

		leftCoverPoint.transform.position = left;
		rightCoverPoint.transform.position = right;
		leftCoverPoint.transform.rotation = Quaternion.LookRotation(-normLeft);
		rightCoverPoint.transform.rotation = Quaternion.LookRotation(-normRight);

		if (enableLeft) {
			// Auto asks CoverManager.IsHighCover along the point's forward; a disabled side keeps
			// whatever highCover it had before.
			switch (coverTypeLeft) {
				case CoverType.Auto:
					leftCoverPoint.highCover = CoverManager.IsHighCover(leftCoverPoint.transform.position, leftCoverPoint.transform.forward, GameLayer.CoverCornerLayerMask);
					break;
				case CoverType.High:
					leftCoverPoint.highCover = true;
					break;
				default:
					leftCoverPoint.highCover = false;
					break;
			}
			for (int i = 0; i < leftCoverPoint.transform.childCount; i++) {
				Transform child = leftCoverPoint.transform.GetChild(i);
				// HighQuad children are shown only when the side is high cover.
				if (child.name == "HighQuad") {
					child.gameObject.SetActive(leftCoverPoint.highCover);
				}
			}
		}

		if (enableRight) {
			switch (coverTypeRight) {
				case CoverType.Auto:
					rightCoverPoint.highCover = CoverManager.IsHighCover(rightCoverPoint.transform.position, rightCoverPoint.transform.forward, GameLayer.CoverCornerLayerMask);
					break;
				case CoverType.High:
					rightCoverPoint.highCover = true;
					break;
				default:
					rightCoverPoint.highCover = false;
					break;
			}
			for (int i = 0; i < rightCoverPoint.transform.childCount; i++) {
				Transform child = rightCoverPoint.transform.GetChild(i);
				if (child.name == "HighQuad") {
					child.gameObject.SetActive(rightCoverPoint.highCover);
				}
			}
		}

		// Both points get the same flag, true only when both sides are enabled and valid.
		bool isCorner = enableLeft && enableRight && ValidateCoverPoint(LeftRight.Right) && ValidateCoverPoint(LeftRight.Left);
		leftCoverPoint.isCorner = isCorner;
		rightCoverPoint.isCorner = isCorner;

		// Links to the partner corner's opposite cover point, and only when that side of the
		// partner validates; otherwise null.
		leftCoverPoint.switchConnection = leftSwitchConnection != null && leftSwitchConnection.ValidateCoverPoint(LeftRight.Right) ? leftSwitchConnection.rightCoverPoint : null;
		rightCoverPoint.switchConnection = rightSwitchConnection != null && rightSwitchConnection.ValidateCoverPoint(LeftRight.Left) ? rightSwitchConnection.leftCoverPoint : null;

		// Disabled sides have their cover point object turned off after all values are written.
		leftCoverPoint.gameObject.SetActive(enableLeft);
		rightCoverPoint.gameObject.SetActive(enableRight);
	}

}
