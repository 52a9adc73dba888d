/*
 * Bus that lets sound from one audio zone bleed into another through a gate volume. On Start it
 * joins the level bus and registers with its owner zone, and also with the target zone when it
 * bleeds both ways. Each LateUpdate, while activated, it pans toward the nearest point of its
 * bounds. It also maps the auditor's squared distance to a 0–1 scale that drives volume and the
 * lowpass and highpass sweeps. The distance is cached per frame, and volume and filters are
 * recomputed only when that scale or BleedingAmount changes.
 */
using UnityEngine;
using System;

public class AudioGate : LA_AudioBus
{
	public string ID;
	public AudioZone ownerAudioZone;
	public AudioZone bleedsIntoAudioZone;
	[Tooltip("NYI! Should make it possible to have multiple bleeding targets.")]
	public AudioZone[] bleedsIntoAudioZones;

	[Range(0, 1)]
	public float panAmount = 0.0f;

	/// <summary>
	/// When positive it overrides realBleedingDistance and is compared directly with a squared
	/// distance, so it is in squared units.
	/// </summary>
	[HideInInspector]
	public float bleedingDistance = -1;

	[Range(0, 50)]
	public float realBleedingDistance = 3.5f;

	public bool bleedsBothWays = true;

	[Tooltip("The volume closest to the gate")]
	[Range(0, 1)]
	public float startVolume = 1;
	[Tooltip("The volume at max distance")]
	[Range(0, 1)]
	public float endVolume;

	public TransitionCurve lowpassFilterCurve = TransitionCurve.EqPwr;
	[Tooltip("The lowapss closest to the gate")]
	[Range(20, 22000)]
	public float lowpassStartCutoffHz = 22000;
	[Tooltip("The lowpass at max distance")]
	[Range(20, 22000)]
	public float lowpassEndCutoffHz = 22000;

	public TransitionCurve highpassFilterCurve = TransitionCurve.EqPwr;
	[Tooltip("The highpass closest to the gate")]
	[Range(20, 22000)]
	public float highpassStartCutoffHz = 20;
	[Tooltip("The highpass at max distance")]
	[Range(20, 22000)]
	public float highpassEndCutoffHz = 20;

	public float BleedingAmount { get; set; }

	/// <summary>
	/// Returns a squared threshold to match DistanceToAuditor: the default 3.5 gives 12.25.
	/// </summary>
	private float BleedingDistance
	{
		get
		{
			if (bleedingDistance > 0)
			{
				return bleedingDistance;
			}

			return realBleedingDistance * realBleedingDistance;
		}
	}

	public ReverbZoneDef reverb;

	[Range(0, 1)]
	public float loudnessThreshold;

	private void Awake()
	{
		// Set in Awake, before Start registers with the zones, so the gate can activate at full
		// bleed until something lowers it.
		BleedingAmount = 1;
	}

	private void Start()
	{
		// Requires ownerAudioZone, and bleedsIntoAudioZone whenever bleedsBothWays is set;
		// IsActivated reads bleedsIntoAudioZone in every case.
		Reverb = reverb;

		AddToLevelBus();

		ownerAudioZone.AddBleedingGate(this);

		if (bleedsBothWays)
		{
			bleedsIntoAudioZone.AddBleedingGate(this);
		}
	}

	private void LateUpdate()
	{
		// Cleared first so the next DistanceToAuditor read recomputes; reads earlier in a frame
		// see the value from the previous LateUpdate.
		_distanceToAuditorCalculated = false;

		if (!IsActivated)
		{
			Volume = 0;
			// Scale is always within 0 to 1, so -1 can never match and the full recompute runs on
			// reactivation.
			_lastScale = -1;
			return;
		}

		Pan2D = ComputePanFromTransforms(ClosestPointOnBoundsFromAuditor, AudioManager.ActiveAuditor.AudioListener.transform, panAmount);

		// The value is a ratio of squares. With 3.5, an auditor 2 units away gives 4 / 12.25 ≈
		// 0.33, and 5 units away clamps to 1. Half the bleeding distance gives a scale of 0.25.
		var scale = (BleedingDistance <= 0) ? 1 : Mathf.Clamp01(DistanceToAuditor / BleedingDistance);

		// Volume and filters only change when the scale or the bleeding amount changes; the pan
		// above is updated every frame.
		if (scale == _lastScale && BleedingAmount == _lastBleedingAmount)
		{
			return;
		}

		_lastScale = scale;
		_lastBleedingAmount = BleedingAmount;

		// We can do this calculation only when the distance has changed
		Volume = Lerp01(startVolume, endVolume, _lastScale) * BleedingAmount;

		// We can stop updating filters if the volume is muted
		if (Volume <= 0)
		{
			// Filters keep their previous cutoffs while the gate is silent.
			return;
		}

		// EqPwr interpolates in log10 space. Sweeping 22000 to 2200 Hz at scale 0.5 gives 10^3.84
		// ≈ 6957 Hz, where a linear sweep would give 12100 Hz.
		LowpassCutoff = FilterSweep(lowpassStartCutoffHz, lowpassEndCutoffHz, _lastScale, lowpassFilterCurve);
		HighpassCutoff = FilterSweep(highpassStartCutoffHz, highpassEndCutoffHz, _lastScale, highpassFilterCurve);
	}

	public bool IsActivated
	{
		get
		{
			if (!_isEnabled)
			{
				return false;
			}

			if (BleedingAmount <= 0)
			{
				return false;
			}

			// One-way gates sound only while the target zone is current; two-way gates also sound
			// from the owner zone.
			if (bleedsBothWays)
			{
				return bleedsIntoAudioZone.IsCurrent || ownerAudioZone.IsCurrent;
			}

			return bleedsIntoAudioZone.IsCurrent;
		}
	}

	#region Public Enabling / Disabling
	private bool _isEnabled = true;

	public bool IsEnabled { get { return _isEnabled; } }

	public void Enable()
	{
		_isEnabled = true;
	}

	public void Disable()
	{
		_isEnabled = false;
	}
	#endregion

	#region Properties
	public float DistanceToAuditor
	{
		get
		{
			if (!_distanceToAuditorCalculated)
			{
				// Bounds.SqrDistance is 0 while the auditor is inside the box, which gives a scale
				// of 0 and the start values.
				_distanceToAuditor = GateBounds.SqrDistance(AudioManager.ActiveAuditor.Transform.position);
				_distanceToAuditorCalculated = true;
			}

			return _distanceToAuditor;
		}
	}
	#endregion

	#region Utility
	private float _lastScale;
	private float _lastBleedingAmount;
	#endregion

	#region Bounds getting / calculation
	private bool _distanceToAuditorCalculated;
	private float _distanceToAuditor;
	private Bounds _gateBounds;
	private bool _boundsAssigned;

	public Bounds GateBounds
	{
		get
		{
			// Bounds are read once, from the collider or else the renderer, and never refreshed.
			// One of them must exist, and a gate that later moves keeps its old bounds.
			if (!_boundsAssigned)
			{
				if (collider != null)
				{
					_gateBounds = collider.bounds;
				}
				else
				{
					_gateBounds = renderer.bounds;
				}

				_boundsAssigned = true;
			}

			return _gateBounds;
		}
	}

	private Collider _collider;

	public Vector3 ClosestPointOnBounds(Vector3 position)
	{
		if (_collider == null)
		{
			_collider = collider;
		}

		if (_collider == null)
		{
			// Clamping each axis into the box gives the nearest point on the axis-aligned bounds.
			return Vector3.Max(GateBounds.min, Vector3.Min(GateBounds.max, position));
		}

		return _collider.ClosestPointOnBounds(position);
	}

	public Vector3 ClosestPointOnBoundsFromAuditor
	{
		get
		{
			return ClosestPointOnBounds(AudioManager.ActiveAuditor.Transform.position);
		}
	}
	#endregion

	#region AudioZone Getters
	/// <summary>
	/// Returns the current zone, preferring the owner. Otherwise it picks the bleeding zone nearest
	/// this gate's position, with ties going to the owner because the comparison is strict. It then
	/// returns that zone's closest bleeding gate, or null when neither zone is current or bleeding.
	/// </summary>
	public LA_AudioBus GetCurrentSFXZone()
	{
		AudioZone closestAudioZone = null;

		if (ownerAudioZone.IsCurrent)
		{
			closestAudioZone = ownerAudioZone;
		}
		else if (bleedsIntoAudioZone.IsCurrent)
		{
			closestAudioZone = bleedsIntoAudioZone;
		}

		if (closestAudioZone != null)
		{
			return closestAudioZone;
		}

		var minDistance = float.MaxValue;
		if (ownerAudioZone.IsBleeding)
		{
			minDistance = ownerAudioZone.GetBleedingDistanceToPosition(transform.position);
			closestAudioZone = ownerAudioZone;

		}
		if (bleedsIntoAudioZone.IsBleeding && (minDistance > bleedsIntoAudioZone.GetBleedingDistanceToPosition(transform.position)))
		{
			closestAudioZone = bleedsIntoAudioZone;
		}

		if (closestAudioZone == null)
		{
			return null;
		}

		return closestAudioZone.GetClosestBleedingGateToPosition(transform.position);
	}
	#endregion

	#region Utility
	/// <summary>
	/// The parameter is clamped, so for example start 1, end 0, t 0.25 gives 0.75, and t 1.4 gives
	/// 0.
	/// </summary>
	private static float Lerp01(float start, float end, float zeroToOne)
	{
		return (end - start) * Mathf.Clamp01(zeroToOne) + start;
	}

	private static float FilterSweep(float start, float end, float zeroToOne, TransitionCurve transitionFilterCurve)
	{
		if (transitionFilterCurve == TransitionCurve.EqPwr)
		{
			return Mathf.Pow(10, Lerp01(Mathf.Log10(start), Mathf.Log10(end), zeroToOne));
		}

		return Lerp01(start, end, zeroToOne);
	}
	#endregion

	#region Pan Calculation

	private static float ComputePanFromTransforms(Vector3 soundSourcePosition, Transform listener, float amt)
	{
		// Avoids normalizing a zero vector.
		if (soundSourcePosition == listener.position)
		{
			return 0;
		}

		var v = (listener.position - soundSourcePosition).normalized;
		var right = listener.right;
		var left = right * -1;

		// Both dots are negated, so a source to the listener's right gives rightDot 1 and leftDot
		// 0. Clamping leaves at most one side nonzero, and pan runs from -1 on the left to 1 on
		// the right before scaling by amt.
		var rightDot = Vector3.Dot(right, v) * -1;
		var leftDot = Vector3.Dot(left, v) * -1;

		// Normalized
		rightDot = Mathf.Clamp01(rightDot);
		leftDot = Mathf.Clamp01(leftDot);

		var pan = (rightDot - leftDot);

		return pan * amt;
	}
	#endregion
}
