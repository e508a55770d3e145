/*
 * Simulates a chain of transforms as a Verlet rope that is pushed upward, with its first point
 * pinned to _rootPoint. Each fixed step moves every segment by its last motion plus a constant
 * upward push. It then enforces the segment length _constraintRuns times and copies the resulting
 * positions back onto the transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class AntennaVerlet : MonoBehaviour
{
	public struct Segment
	{
		public Vector3 CurrentPos;
		public Vector3 OldPos;

		public Segment(Vector3 pos)
		{
			CurrentPos = pos;
			OldPos = pos;
		}
	}

	[SerializeField] Vector3 _upForce = new(0f, 100f, 0f);
	[SerializeField] float _dampingFactor = 1f;
	[SerializeField] List<Transform> _points;
	List<Segment> _segments = new();
	int _numberOfSegments;
	[SerializeField] float _segmentLength;
	[SerializeField] int _constraintRuns = 25;
	[SerializeField]
	Transform _rootPoint;

	private void Awake()
	{
		_numberOfSegments = _points.Count;
		// The rest length is the Y gap between the first two points, so at least two points are
		// needed or this index throws.
		_segmentLength = _points[1].position.y - _points[0].position.y;

		for (int i = 0; i < _numberOfSegments; i++)
		{
			_segments.Add(new(_points[i].position));
		}
	}

	private void FixedUpdate()
	{
		Simulate();

		for (int i = 0; i < _constraintRuns; i++)
		{
			ApplyConstraints();
		}

		for (int i = 0; i < _numberOfSegments; i++)
		{
			_points[i].position = _segments[i].CurrentPos;
		}
	}

	void Simulate()
	{
		for (int i = 0; i < _segments.Count; i++)
		{
			Segment t = _segments[i];
			// The last motion scaled by _dampingFactor is the velocity; at the default of 1
			// nothing is lost per step.
			var vel = (t.CurrentPos - t.OldPos) * _dampingFactor;
			t.OldPos = t.CurrentPos;
			t.CurrentPos += vel;
			t.CurrentPos += _upForce * Time.fixedDeltaTime;
			_segments[i] = t;
		}
	}

	void ApplyConstraints()
	{
		var firstSeg = _segments[0];
		firstSeg.CurrentPos = _rootPoint.position;
		_segments[0] = firstSeg;

		for (int i = 0; i < _numberOfSegments - 1; i++)
		{
			Segment s0 = _segments[i];
			Segment s1 = _segments[i + 1];

			float dist = (s0.CurrentPos - s1.CurrentPos).magnitude - _segmentLength;
			var dir = (s0.CurrentPos - s1.CurrentPos).normalized * dist;

			// The first segment is pinned to the root, so its neighbour takes the whole
			// correction; every other pair splits it half and half.
			if (i != 0)
			{
				s0.CurrentPos -= dir * 0.5f;
				s1.CurrentPos += dir * 0.5f;
			}
			else
			{
				s1.CurrentPos += dir;
			}
			


			_segments[i] = s0;
			_segments[i + 1] = s1;


		}

	}
}
