/*
 * Arcade car driven by a separate sphere rigidbody. Update turns input into target speed and turn
 * values, and FixedUpdate applies gravity, a ground check and the drive force to the body, then
 * yaws this transform. LateUpdate places this transform on the body. Update zeroes speed and
 * rotate after easing currentSpeed and currentRotate toward them, so any turn must be set again
 * every frame.
 */
using UnityEngine;

[SelectionBase]
public class CarController : MonoBehaviour
{

	[SerializeField] private Transform _model;
	[SerializeField] private Transform _meshNormal;
	[SerializeField] private Rigidbody _rigidbody;
	[SerializeField] private Vector3 meshOffset = Vector3.zero;
	[SerializeField] private float normalSmoothing = 0.5f;
	[SerializeField] private float accel = 45f;
	[SerializeField] private float backwardsAccelMod = 0.25f;
	[SerializeField] private float steering = 90f;
	[SerializeField] float _steeringThreshold = 2;
	[SerializeField] private float gravity = 10f;
	[SerializeField] private LayerMask layerMask;

	private SphereCollider _carCollider;

	private float speed;
	private float currentSpeed;
	private float rotate, currentRotate;
	bool _hasFriction = true;
	float _carBaseFriction = 1;
	float _accelBoost;
	CarAudioManager audioManager;

	public bool AccelerateFront = true;
	public bool CanSteer = true;
	public bool HasControl = true;
	public bool Grounded;
	public int DriftDir = 1;
	int _lastBackwardsMod = 1;

	private float flatVelocity()
	{
		return Vector3.Scale(_rigidbody.linearVelocity, new Vector3(1, 0, 1)).magnitude;
	}
	public Transform MeshTransform() { return _model.transform; }

	// Start is called before the first frame update
	void Start()
	{
		_carCollider = _rigidbody.gameObject.GetComponent<SphereCollider>();
		_carBaseFriction = _rigidbody.linearDamping;
		audioManager = GetComponent<CarAudioManager>();
	}

	public void SetAccel(float newAccel)
	{
		accel = newAccel;
	}
	public void AlterAccelBoost(float alterationAmount)
	{
		_accelBoost += alterationAmount;
	}
	public void SetBackwardsMod(float newBackwardsMod)
	{
		backwardsAccelMod = newBackwardsMod;
	}
	public void SetSteering(float newSteering)
	{
		steering = newSteering;
	}
	public void SetGravity(float newGrav)
	{
		gravity = newGrav;
	}


	// Update is called once per frame
	void Update()
	{
		//Gas
		if (LevelManager.Instance.InputAllowed)
		{
			// Forward input scales the acceleration directly, while reverse input is reduced by
			// backwardsAccelMod: accel 45, input -1 and mod 0.25 give -11.25.
			speed = (accel + _accelBoost) * (Input.GetAxisRaw("Vertical") > 0 ? Input.GetAxisRaw("Vertical") : Input.GetAxisRaw("Vertical") * backwardsAccelMod);


			if (CanSteer && LevelManager.Instance.InputAllowed)
			{
				var sign = Input.GetAxis("Horizontal") > 0 ? 1 : -1;
				var strength = Mathf.Abs(Input.GetAxis("Horizontal"));
				Steer(sign, strength);
			}

		}

		currentSpeed = Mathf.SmoothStep(currentSpeed, speed, Time.deltaTime * 12f);
		speed = 0f;
		currentRotate = Mathf.Lerp(currentRotate, rotate, Time.deltaTime * 4f);
		rotate = 0f;

		audioManager.SetSpeedRTPC(flatVelocity());
	}

	void FixedUpdate()
	{

		_rigidbody.AddForce(Vector3.down * gravity, ForceMode.Acceleration);
		// The car counts as grounded when a ray from the body hits layerMask within the sphere
		// radius plus 0.2. In the air, damping is removed and no drive force is applied.
		_hasFriction = Physics.Raycast(_rigidbody.position, Vector3.down, _carCollider.radius + 0.2f, layerMask);

		Debug.DrawLine(_rigidbody.position, _rigidbody.position + Vector3.down * (_carCollider.radius + 0.2f), Color.magenta);

		Grounded = _hasFriction;
		_rigidbody.linearDamping = _hasFriction ? _carBaseFriction : 0;


		RaycastHit hit;
		if (HasControl && _hasFriction)
		{
			// When AccelerateFront is false, the push goes 70 percent of the way from forward to
			// the right vector, with its sign set by this transform's right.x and DriftDir.
			var direction = AccelerateFront ? _model.forward : Vector3.Lerp(_model.forward, _model.right * transform.right.x * DriftDir, .7f);
			_rigidbody.AddForce(direction * currentSpeed, ForceMode.Acceleration);
		}

		if (flatVelocity() > _steeringThreshold)
		{
			// Below _steeringThreshold flat speed the car does not yaw, so it cannot turn on the
			// spot.
			transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, new Vector3(0, (transform.eulerAngles.y + currentRotate), 0), Time.deltaTime * 5f);
		}

		Physics.Raycast(transform.position + transform.up * .1f, Vector3.down, out hit, 2f, layerMask);
		// If the ray misses, hit keeps its default value and its normal is the zero vector.
		_meshNormal.up = Vector3.Lerp(_meshNormal.up, hit.normal, Time.deltaTime * 20f * normalSmoothing);
		_meshNormal.Rotate(0, transform.eulerAngles.y, 0);
	}

	private void LateUpdate()
	{
		transform.position = _rigidbody.transform.position + meshOffset;
	}

	public void Steer(int direction, float amount)
	{
		float normalizingRange = 10f;

		// Steering grows linearly with flat speed and reaches full strength at 10, so a speed of 5
		// gives half.
		float powerSteer = Mathf.Clamp01(flatVelocity() / normalizingRange);
		int backWardMod = 1;

		if (Input.GetAxisRaw("Vertical") < 0)
		{
			backWardMod = -1;
		}
		// With no throttle the last direction is kept, so coasting backwards still steers
		// reversed.
		if (Input.GetAxisRaw("Vertical") == 0)
		{
			backWardMod = _lastBackwardsMod;
		}
		_lastBackwardsMod = backWardMod;


		rotate = (steering) * direction * amount * powerSteer * backWardMod;

	}
	public void DriftSteer(int direction, float driftSteering)
	{
		rotate = (driftSteering) * direction;
	}
}
