using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fakes antenna sway by offsetting each segment's local position against the root's movement, each
/// segment following the previous one.
/// </summary>
public class AntennaController : MonoBehaviour
{
	[Header("Antenna Setup")]
	[SerializeField] private Transform _root;
	[SerializeField] private List<Transform> _antennas;     // Segments in order
	[SerializeField] private float _laziness = 0.2f;        // Higher = more lag
	[SerializeField] private float _bendStrength = 0.05f;   // How much the antenna bends from movement
	[SerializeField] private float _uprightBias;
	[Header("Distance Limits")]
	[SerializeField] private float _maxDistance = 0.5f;     // Max allowed distance between antennas

	private Vector3 _lastRootWorldPos;
	private Vector3 _rootLocalVelocity;
	private Vector3[] _initialOffsets;

	void Awake()
	{
		_initialOffsets = new Vector3[_antennas.Count];
		for (int i = 0; i < _antennas.Count; i++)
		{
			_initialOffsets[i] = _antennas[i].localPosition;
		}
		// Seeds the previous position so the first frame does not see a jump from the origin.
		_lastRootWorldPos = _root.position;
	}

	void LateUpdate()
	{
		UpdateRootVelocity();
		UpdateAntennaChain();
	}

	void UpdateRootVelocity()
	{
		// Velocity from position change per frame; a paused frame (zero deltaTime) keeps the last
		// one rather than divide by zero.
		if (Time.deltaTime == 0f) return;
		Vector3 worldVelocity = (_root.position - _lastRootWorldPos) / Time.deltaTime;
		// Local space makes the bend follow the car's orientation rather than world axes.
		_rootLocalVelocity = _root.InverseTransformDirection(worldVelocity);
		_lastRootWorldPos = _root.position;
	}

	void UpdateAntennaChain()
	{
		// The first segment is measured from the local origin.
		Vector3 prevPos = Vector3.zero;

		for (int i = 0; i < _antennas.Count; i++)
		{
			Transform ant = _antennas[i];
			Vector3 baseOffset = _initialOffsets[i];

			// Calculate lag target
			Vector3 targetOffset = baseOffset;

			// Bend influence (weaker for segments farther from root)
			Vector3 bendComponent = _rootLocalVelocity * _bendStrength * (1f - (float)i / (_antennas.Count - 1));
			bendComponent.y = 0f; // Remove vertical motion
			targetOffset += bendComponent;

			// --- Limit movement so it stays mostly upright ---
			Vector3 offsetFromPrev = targetOffset - prevPos;
			offsetFromPrev.y = 0f; // Force planar

			// Limit max distance from previous segment
			if (offsetFromPrev.magnitude > _maxDistance)
			{
				offsetFromPrev = offsetFromPrev.normalized * _maxDistance;
			}

			// Recalculate target while keeping Y fixed
			targetOffset.x = prevPos.x + offsetFromPrev.x;
			targetOffset.z = prevPos.z + offsetFromPrev.z;
			// Height stays at its start value so segments sway only sideways and never collapse.
			targetOffset.y = _initialOffsets[i].y; // Lock Y to initial spacing
			
			// Smooth toward target
			ant.localPosition = Vector3.Lerp(ant.localPosition, targetOffset, 1f - _laziness);

			// Store for next iteration
			prevPos = ant.localPosition;
		}
	}
}
