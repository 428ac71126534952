/*
 * Drives the player bird in a Unity 2D game. It covers input, horizontal patrol and flapping,
 * power-ups, death and respawn, and level completion. Start reads saved preferences for the skin,
 * mode, chapter and level, and keeps the body kinematic until Active runs the Ready coroutine,
 * which sets isActivated. From then on Update runs wall checks, acceleration and movement each
 * frame, while the collision and trigger handlers hand off to the booster, shield, death and
 * finish coroutines. Those coroutines share the isActivated, isProtected and isBoosting flags, and
 * each one checks these flags to stop early or to ignore overlapping events.
 */
using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour
{
	private Rigidbody2D rb;
	private Transform _transform;

	private Transform currentParent;

	public static PlayerController Instance { get; set; }

	private float velY;
	/// <summary>
	/// The sign of velX is the facing direction (+1 right, -1 left), and its size is scaled by
	/// 0.0165 in Move. The default 125 gives 2.0625 units per second.
	/// </summary>
	private float velX = 125;
	private Vector3 velocity = Vector3.zero;
	private float moveSensitivity = 0.5F;

	[SerializeField]
	private SpriteRenderer sr, shieldSR, boosterSR, booster2SR, shield2SR, lightSR;

	private float timer = 0.5f;

	private bool isActivated;

	private bool isProtected;
	private bool isBoosting;

	/// <summary>
	/// Set when death starts, and used by Resurect as the respawn point in modes -1, 2 and 3.
	/// </summary>
	private Vector3 lastPosBeforeDie = new Vector3();

	[SerializeField]
	private Sprite[] deadSprites, burntSprites, playerSprites, flapSprites;
	private Sprite flapSprite, normalSprite;
	private int index;

	[SerializeField]
	private ParticleSystem blowPS;

	private Camera cam;

	[SerializeField]
	private GameObject instruction;

	// SFX

	[SerializeField]
	private AudioClip flapSFX, deadSFX, deadSFX2, boostSFX, hitSFX, collectSFX, shieldSFX, stompSFX, springSFX;

	[SerializeField]
	private AudioClip deadBySlicerSFX, deadByFireSFX, deadBySpearSFX;

	private bool canStomp = true;

	/// <summary>
	/// Set in Ready for skins with index 10 or more. It absorbs one spike hit in OnCollisionEnter2D
	/// and is then cleared.
	/// </summary>
	private bool isInvinsibled = false;

	private bool canAcclerate;

	private bool isSideScroll;

	[SerializeField]
	private Transform light;
	private bool isDarkMode;

	private bool follower;

	private int mode;
	private int chapter;
	private int level;

	private BirdFollow birdFollower;

	[SerializeField]
	private ParticleSystem[] effectPS, effectPS2;

	[SerializeField]
	private PhysicsMaterial2D nonFrictionMat;
	[SerializeField]
	private PhysicsMaterial2D frictionMat;

	/// <summary>
	/// Drag-steering state for boost mode. Move fills it on press and reads it while the button is
	/// held.
	/// </summary>
	private Vector3 begin;
	private Vector3 mousePos;
	private Vector3 toPos;
	private float delta;
	private bool isHolding;

	/// <summary>
	/// Remembers the last Step or Spring that paid coins, so the same object pays again only after
	/// a different one has been stomped.
	/// </summary>
	private GameObject lastStep;

	void Start()
	{
		// Any exception during setup, such as a saved PlayerIndex beyond the sprite arrays,
		// reloads the Game scene.
		try
		{
			cam = Camera.main;
			Instance = this;

			_transform = this.transform;

			currentParent = _transform.parent;

			rb = GetComponent<Rigidbody2D>();
			// Kept kinematic so gravity does not act before Ready finishes its intro animation.
			rb.isKinematic = true;

			// active the bird looking...
			index = PlayerPrefs.GetInt("PlayerIndex", 0);
			sr.sprite = playerSprites[index];
			flapSprite = flapSprites[index];
			normalSprite = sr.sprite;

			// -1 is the default when no Mode is saved. Only in that case are chapter and level
			// read, so they stay 0 in every other mode.
			mode = PlayerPrefs.GetInt("Mode", -1);
			if (mode == -1)
			{
				chapter = PlayerPrefs.GetInt("Chapter", 1);
				level = PlayerPrefs.GetInt("Level", 1);

				//Chapter 2 is dark
				if (chapter == 2)
				{
					isDarkMode = true;
				}

				//Chapter 4 is side scroll
				if (chapter == 4)
				{
					SetSideScroll();
				}
			}

			if (mode == 1)
			{
				isDarkMode = true;
			}
		}
		catch
		{
			Debug.Log("ERROR PLAYER CONTROLLER");
			Application.LoadLevel("Game");
		}

		Debug.Log("PLAYER CONTROLLER");
	}

	public void SetSideScroll()
	{
		isSideScroll = true;
		// Side scroll starts slower, at 50, and relies on flap acceleration to reach speed. The
		// friction material and canAcclerate are set together here.
		velX = 50;
		GetComponent<BoxCollider2D>().sharedMaterial = frictionMat;
		SetAccelerate(true);
	}

	public void SetAccelerate (bool can)
	{
		canAcclerate = can;
	}

	public Vector3 GetPosition()
	{
		return _transform.position;
	}

	public void ActiveFollower(BirdFollow birdFollow)
	{
		follower = true;
		birdFollower = birdFollow;
		// The last argument is the facing sign, for example 125/125 = 1.
		birdFollower.Active(_transform.position, rb, rb.velocity, (int)(velX / Mathf.Abs(velX)));
	}

	public void Active()
	{
		StartCoroutine(Ready());
	}

	/// <summary>
	/// Shrinks the bird toward scale 1 at an increasing rate (0.005 more per frame), then applies
	/// trial bookkeeping and starts the effect particles. Only at the end does it make the body
	/// dynamic and set isActivated, which Update and both collision handlers wait for.
	/// </summary>
	IEnumerator Ready()
	{
		//Ready scale
		yield return new WaitForSeconds(0.3f);
		float vel = 0;

		if (index >= 10)
		{
			isInvinsibled = true;
			shield2SR.enabled = true;
		}

		// For invincible skins, shield2SR toggles every frame during the shrink to blink, and is
		// forced on after the loop.
		while (_transform.localScale.x > 1)
		{
			if (isInvinsibled)
			{
				if (shield2SR.enabled)
				{
					shield2SR.enabled = false;
				}
				else
				{
					shield2SR.enabled = true;
				}
			}

			_transform.localScale -= new Vector3(vel, vel);
			vel += 0.005f;
			_transform.localEulerAngles = Vector3.Lerp(_transform.localEulerAngles, Vector3.zero, 0.1f);
			yield return null;
		}

		if (isInvinsibled)
		{
			shield2SR.enabled = true;
		}

		//Check Trial Effect
		int currentEffect = PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect", -1);
		// A trial effect is used for one run only. The saved prefs are cleared here, while
		// currentEffect still holds the value read above, so the effect still plays this run.
		if (PlayerPrefs.GetInt("EFFECT_IsUsingTrial", 0) == 1)
		{
			PlayerPrefs.SetInt("EFFECT_IsUsingTrial", 0);
			PlayerPrefs.SetInt("EFFECT_CurrentBirdEffect", -1);
			PlayerPrefs.SetInt("EFFECT_BirdEffect" + currentEffect, 0);

			PlayerPrefs.SetInt("EFFECT_EffectFreeTrial" + currentEffect, -1);
		}

		if (PlayerPrefs.GetInt("EFFECT_BirdEffectTrial", 0) == 1)
		{
			PlayerPrefs.SetInt("EFFECT_BirdEffectTrial", -1);
		}

		if (currentEffect != -1)
		{
			effectPS[currentEffect].Play();
			if (effectPS2[currentEffect] != null)
			{
				effectPS2[currentEffect].Play();
			}
		}


		// Snaps the scale and rotation to exact values, because the loop can overshoot below scale
		// 1 and the Lerp never quite reaches zero.
		_transform.localScale = Vector3.one;
		_transform.localEulerAngles = Vector3.zero;

		rb.isKinematic = false;
		isActivated = true;
	}

	//USE INPUT
	void Update()
	{
		if (Time.timeScale == 0)
		{
			return;
		}

		if (!isActivated)
		{
			return;
		}

		if (isDarkMode)
		{
			LightMovement();
		}

		// Order matters: Raycast may flip velX before Accelerating and Move use it in the same
		// frame. In side scroll the wall check runs only while zoomed out.
		bool isZoomOut = GameController.Instance.isZoomOut();
		if (!isSideScroll || isZoomOut)
		{
			Raycast();
		}



		if (!isZoomOut)
		{
			Accelerating();
		}

		Move();

		if (Input.GetButtonDown("Fire1") || Input.GetKeyDown("space"))
		{
			// Flapping is ignored while boosting, because Move then drives vertical speed
			// directly.
			if (!isBoosting)
			{
				Flap();
			}
		}
	}

	private void LightMovement()
	{
		Vector3 to = _transform.position;
		// The light follows at a fixed z of -0.92 and closes 45% of the gap each frame.
		to.z = -0.92f;
		light.position = Vector3.Lerp(light.position, to, 0.45f);
	}

	private void Raycast()
	{
		// A 0.4-unit ray toward the facing direction, against the Wall layer only. A hit counts as
		// one bounce.
		if (Physics2D.Raycast(_transform.position, new Vector2(1.0f * velX, 0), 0.4f, 1 << LayerMask.NameToLayer("Wall")).collider != null)
		{
			GameController.Instance.UpdateScore();

			//Spawn random spike untill the end of block
			if (mode == 2 && canGenerateSpike)
			{
				// The argument is the negated current direction, taken before the flip below.
				BlockGenerator.Instance.GenerateSpike(-(int)(velX / Mathf.Abs(velX)));
			}

			// After any wall bounce, speed returns to 125 in the new direction. For example, 175
			// becomes -175 and then -125, which drops any built-up acceleration.
			velX = -velX;
			if (velX != 125 || velX != -125)
			{
				velX = (velX / Mathf.Abs(velX)) * 125;
			}

			// Skin 5 keeps its sprite orientation when the direction flips.
			if (index != 5)
			{
				_transform.localScale = new Vector3(-_transform.localScale.x, 1, 1);
			}
		}
	}

	private void Move()
	{
		if (!isBoosting)
		{
			velocity.x = velX * 0.0165f;

			// Horizontal speed comes only from velX. Vertical speed keeps the physics value but is
			// capped at 5 upward.
			velocity.y = Mathf.Min(rb.velocity.y, 5);
		}
		else
		{
			if (Input.GetButtonDown("Fire1"))
			{
				begin = Input.mousePosition;
				begin = Camera.main.ScreenToWorldPoint(begin);
				// Stores the horizontal offset between the touch and the bird, so dragging moves
				// the bird relative to where the finger started instead of jumping under it.
				delta = -(begin.x - _transform.position.x);

				isHolding = true;
			}
			else if (Input.GetButtonUp("Fire1"))
			{
				velocity.x = 0;
				isHolding = false;
			}

			if (isHolding)
			{
				mousePos = Input.mousePosition;
				mousePos = Camera.main.ScreenToWorldPoint(mousePos);
				mousePos.z = 10;
				mousePos.y = _transform.position.y;
				mousePos.x += delta;

				// The target is a unit direction times 250 (0.5 × 500). Lerping by 0.32 and
				// clamping to ±10 keeps the steering smooth and bounded.
				toPos = (mousePos - _transform.position).normalized * moveSensitivity * 500;

				velocity = Vector3.LerpUnclamped(velocity, toPos, 0.32f);

				if (velocity.x >= 0)
				{
					velocity.x = Mathf.Min(velocity.x, 10);
				}
				else
				{
					velocity.x = Mathf.Max(velocity.x, -10);
				}
			}
			else
			{
				velocity.x = 0;
			}

			// During boost the bird rises at a fixed 6 units per second.
			velocity.y = 6;
		}

		rb.velocity = velocity;


		if (birdFollower != null)
		{
			birdFollower.Set(_transform.position, velocity, (int)(velX / Mathf.Abs(velX)));
		}


	}

	private int accelerateSpeed;

	/// <summary>
	/// A flap sets accelerateSpeed to 140 and each frame subtracts 2. For 52 frames (138 down to
	/// 36) velX gains 10, capped at 175. For the next 18 frames it loses 5, floored at 0. Starting
	/// at 50, it reaches 175 after 13 frames and ends at 85.
	/// </summary>
	void Accelerating()
	{
		if (accelerateSpeed > 0)
		{
			accelerateSpeed -= 2;

			if (accelerateSpeed > 35)
			{
				velX += 10;
				velX = Mathf.Min(velX, 175);
			}
			else
			{
				velX -= 5;
				velX = Mathf.Max(velX, 0);
			}
		}
	}

	private bool isFlapping;

	private void Flap()
	{
		SFXPlayer.Instance.PlaySFX(flapSFX, 0.05f);
		Vector3 vect = new Vector3(0, 10);
		if (canAcclerate)
		{
			// Acceleration restarts on every flap, so repeated flaps keep velX near the 175 cap.
			accelerateSpeed = 140;
		}

		rb.AddForce(vect, ForceMode2D.Impulse);

		// isFlapping keeps flaps from starting overlapping animation coroutines. The impulse still
		// applies on every flap.
		if (!isFlapping)
		{
			isFlapping = true;
			StartCoroutine(FlapAnimation());
		}

		if (follower)
		{
			birdFollower.Fly();
		}
	}

	/// <summary>
	/// Alternates flap and normal sprites four times, 0.1 seconds apart. If the bird died
	/// mid-animation, it stops early or ends on the dead sprite so the animation does not overwrite
	/// the death look.
	/// </summary>
	IEnumerator FlapAnimation()
	{
		for (int i = 0; i < 4; i++)
		{
			if (!isActivated)
			{
				isFlapping = false;
				yield break;
			}

			if (i % 2 == 0)
			{
				sr.sprite = flapSprite;
			}
			else
			{
				sr.sprite = normalSprite;
			}

			yield return new WaitForSeconds(0.1f);
		}

		isFlapping = false;

		if (isActivated)
		{
			sr.sprite = normalSprite;
		}
		else
		{
			sr.sprite = deadSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];

		}
	}

	void DoneFlap()
	{
		sr.sprite = normalSprite;
	}

	//Resurect
	public void Resurect()
	{
		sr.enabled = true;
		GetComponent<BoxCollider2D>().sharedMaterial = nonFrictionMat;
		rb.simulated = true;
		// Undoes the re-parenting done by the spear overload of Dead.
		_transform.SetParent(currentParent);

		lightSR.gameObject.active = false;

		int currentEffect = PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect", -1);
		if (currentEffect != -1)
		{
			effectPS[currentEffect].Play();

			if (effectPS2[currentEffect] != null)
			{
				effectPS2[currentEffect].Play();
			}
		}

		// Modes 0 and 1 respawn at the camera position and get a booster. Modes -1, 2 and 3
		// respawn where the bird died and get a shield. Both set isProtected before re-enabling
		// the collider.
		if (mode == 0 || mode == 1)
		{
			isProtected = true;
			isActivated = true;
			_transform.localEulerAngles = Vector3.zero;

			_transform.position = CameraFlow.Instance.transform.position;

			rb.constraints = RigidbodyConstraints2D.FreezeRotation;
			rb.velocity = Vector2.zero;

			GetComponent<BoxCollider2D>().enabled = true;

			sr.sprite = playerSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];

			ActiveBooster();
		}
		else if (mode == -1 || mode == 2 || mode == 3)
		{
			isProtected = true;
			isActivated = true;
			_transform.localEulerAngles = Vector3.zero;

			_transform.position = lastPosBeforeDie;

			rb.constraints = RigidbodyConstraints2D.FreezeRotation;
			rb.velocity = Vector2.zero;

			GetComponent<BoxCollider2D>().enabled = true;

			sr.sprite = playerSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];

			ActiveShield();
		}
	}

	//BOOSTER SYSTEM

	void ActiveBooster()
	{
		// isProtected is set here, before the 90-frame wind-up, so pickups and hazards are already
		// ignored while isBoosting is still false.
		BlockGenerator.Instance.isBoosting = true;
		isProtected = true;
		rb.isKinematic = true;

		StartCoroutine(Boost());
	}

	void DeactiveBooster()
	{
		BlockGenerator.Instance.isBoosting = false;
		// Tells the generator to place the next items 20 units above the current height.
		BlockGenerator.Instance.rootItem = _transform.position.y + 20;
		CameraFlow.Instance.DeactiveBoostMode();
		isBoosting = false;
	}

	/// <summary>
	/// Sequence: rotate the sprite 90° at 1° per frame while holding velocity at zero. Then boost
	/// for 3 seconds with the booster sprite grown in 0.2 steps (4 frames to reach 0.8) and shrunk
	/// by 0.1 in the last 0.5 seconds. Then rotate back in nine 10° steps, end the boost, and blink
	/// for 1 second. Only after that are protection cleared and the blocks reset.
	/// </summary>
	IEnumerator Boost()
	{
		SFXPlayer.Instance.PlaySFX(boostSFX, 1);

		CameraFlow.Instance.DeactiveSpike();

		Transform _transformSprite = sr.transform;
		float angle = 0;
		rb.velocity = Vector3.zero;

		CameraShake.Instance.Shake(0.03f, 1.2f);

		while (angle < 90)
		{
			rb.velocity = Vector3.zero;
			angle += 1;
			_transformSprite.localEulerAngles += new Vector3(0, 0, 1);
			yield return null;
		}

		instruction.active = true;

		CameraFlow.Instance.ActiveSpike();
		CameraFlow.Instance.ActiveBoostMode();

		EffectController.Instance.ActiveSpeedLine();

		rb.velocity = Vector3.zero;
		rb.isKinematic = false;
		isBoosting = true;

		CameraShake.Instance.Shake(0.1f, 3);

		float timer = 3f;

		//BOOST
		Transform _transformBooster = boosterSR.transform;

		boosterSR.enabled = true;
		booster2SR.enabled = true;

		_transformBooster.localScale = Vector2.zero;
		while (timer > 0)
		{
			if (timer >= 0.5f && _transformBooster.localScale.x < 0.7f)
			{
				_transformBooster.localScale += new Vector3(0.2f, 0.2f);
			}


			if (timer < 0.5f)
			{
				if (_transformBooster.localScale.x > 0)
				{
					_transformBooster.localScale -= new Vector3(0.1f, 0.1f);
				}
			}

			timer -= Time.deltaTime;
			yield return null;
		}

		//DEACTIVE BOOST
		EffectController.Instance.DeactiveSpeedLine();
		instruction.active = false;

		boosterSR.enabled = false;
		booster2SR.enabled = false;

		angle = 90;
		while (angle > 0)
		{
			angle -= 10;
			_transformSprite.localEulerAngles -= new Vector3(0, 0, 10);
			yield return null;
		}
		_transformSprite.localEulerAngles = new Vector3(0, 0, 0);

		DeactiveBooster();

		// The bird is still protected during this blink, which gives a grace period after boost
		// mode ends.
		timer = 1f;
		while (timer > 0)
		{
			if (sr.enabled)
			{
				sr.enabled = false;
			}
			else
			{
				sr.enabled = true;
			}

			timer -= Time.deltaTime;
			yield return null;
		}

		sr.enabled = true;
		isProtected = false;

		BlockGenerator.Instance.ResetAllBlock();

	}

	//END OF BOOSTER

	//SHIELD SYSTEM

	private void ActiveShield()
	{
		// In mode 2 the generator's boost flag is not raised for a shield.
		if (mode != 2)
		{
			BlockGenerator.Instance.isBoosting = true;
		}

		shieldSR.enabled = true;

		if (isInvinsibled)
		{
			shield2SR.enabled = false;
		}

		isProtected = true;

		StartCoroutine(ShieldUp());
	}

	private void DeactiveShield()
	{
		BlockGenerator.Instance.isBoosting = false;
		// Mode -1 keeps its existing blocks when the shield ends. Other modes regenerate them.
		if (mode != -1)
		{
			BlockGenerator.Instance.ResetAllBlock();
		}
		isProtected = false;
		shieldSR.enabled = false;

		if (isInvinsibled)
		{
			shield2SR.enabled = true;
		}
	}

	/// <summary>
	/// The shield lasts 5 seconds. It grows by 0.1 per frame up to at least 0.5 during the first 2
	/// seconds, holds, and blinks every frame during the last second.
	/// </summary>
	IEnumerator ShieldUp()
	{
		SFXPlayer.Instance.PlaySFX(shieldSFX, 1);

		CameraShake.Instance.Shake(0.1f, 0.3f);

		float timer = 5f;

		Transform _transformShield = shieldSR.transform;

		_transformShield.localScale = Vector2.zero;
		while (timer > 0)
		{
			if (timer >= 3)
			{
				if (_transformShield.localScale.x < 0.5f)
				{
					_transformShield.localScale += new Vector3(0.1f, 0.1f);
				}

			}
			else if (timer < 1)
			{
				if (shieldSR.enabled)
				{
					shieldSR.enabled = false;
				}
				else
				{
					shieldSR.enabled = true;
				}
			}

			timer -= Time.deltaTime;
			yield return null;
		}

		shieldSR.enabled = false;
		DeactiveShield();

	}

	//END OF SHIELD SYSTEM

	void CanStomp()
	{
		canStomp = true;
	}

	private bool canGenerateSpike = true;
	private void ResetGenerateSpike()
	{
		canGenerateSpike = true;
	}

	private bool canKill = true;
	private void ResetKill()
	{
		canKill = true;
	}

	/// <summary>
	/// Ignored if already dead or while a shield or booster is active. The impulse at a random
	/// nearby point makes the body tumble.
	/// </summary>
	public void Dead(string name)
	{
		if (!isActivated || isProtected)
		{
			return;
		}


		rb.constraints = RigidbodyConstraints2D.None;
		rb.AddForceAtPosition(new Vector3(0, 0.5f), _transform.position + new Vector3(Random.RandomRange(-1f, 1f), Random.RandomRange(-1f, 1f)), ForceMode2D.Impulse);

		StartCoroutine(DeadFX(name));
	}

	/// <summary>
	/// Used for spears. Disabling simulation and parenting to the hazard makes the body move with
	/// it.
	/// </summary>
	public void Dead(string name, Transform parent)
	{
		if (!isActivated || isProtected)
		{
			return;
		}

		rb.simulated = false;
		_transform.SetParent(parent);
		_transform.localPosition = Vector3.zero;

		StartCoroutine(DeadFX(name));
	}

	/// <summary>
	/// The hazard's object name chooses the death sound and whether the burnt or the dead sprite is
	/// shown. After reporting game over with 0 and a 1.8-second pause, it fades the sprite out
	/// while a light fades in, then fades the light out. Each stage returns early if Resurect has
	/// set isActivated again.
	/// </summary>
	IEnumerator DeadFX(string name)
	{
		CameraShake.Instance.Shake(0.1f, 0.35f);

		bool isBurnt = false;

		if (name.Contains("Block1") || name.Contains("Block2") || name.Contains("Block3") || name.Contains("Block6") || name.Contains("Block3"))
		{
			//Slicer
			SFXPlayer.Instance.PlaySFX(deadBySlicerSFX, 1);
		}
		else if (name.Contains("Collider"))
		{
			//Lazor (RED)
			isBurnt = true;
			SFXPlayer.Instance.PlaySFX(deadByFireSFX, 1);
		}
		else if (name.Contains("Spear"))
		{
			//Spear
			SFXPlayer.Instance.PlaySFX(deadBySpearSFX, 1);
		}
		else if (name.Contains("Laser"))
		{
			//Lazor2 (YELLOW)
			isBurnt = true;
		}
		else
		{
			//Normal Death
			SFXPlayer.Instance.PlaySFX(deadSFX, 0.8f);
		}


		GetComponent<BoxCollider2D>().sharedMaterial = frictionMat;
		isActivated = false;

		rb.constraints = RigidbodyConstraints2D.None;
		rb.AddForceAtPosition(new Vector3(0, 0.5f), _transform.position + new Vector3(Random.RandomRange(-1f, 1f), Random.RandomRange(-1f, 1f)), ForceMode2D.Impulse);

		if (!isBurnt)
		{
			sr.sprite = deadSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
		}
		else
		{
			sr.sprite = burntSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];

		}


		if (birdFollower != null)
		{
			StartCoroutine(birdFollower.Dead());
		}

		// Recorded before GameOver so a respawn in modes -1, 2 and 3 uses this spot.
		lastPosBeforeDie = _transform.position;

		GameController.Instance.GameOver(0);

		yield return new WaitForSeconds(1.8f);

		if (isActivated)
		{
			yield break;
		}


		lightSR.gameObject.active = true;
		sr.enabled = false;
		EffectController.Instance.BlowEffect4(_transform.position);


		int currentEffect = PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect", -1);
		if (currentEffect != -1)
		{
			effectPS[currentEffect].Stop();
			if (effectPS2[currentEffect] != null)
			{
				effectPS2[currentEffect].Stop();
			}
		}

		// Alpha steps of 0.1 per frame, so each fade takes about 10 frames.
		Color c = new Color(1, 1, 1, 1);
		Color c2 = new Color(1, 1, 1, 0);
		lightSR.color = c2;

		while (sr.color.a > 0)
		{
			c.a -= 0.1f;
			c2.a += 0.1f;
			lightSR.color = c2;
			sr.color = c;

			if (isActivated)
			{
				sr.enabled = true;
				sr.color = new Color(1, 1, 1, 1);
				yield break;
			}

			yield return null;
		}

		sr.enabled = false;
		// Alpha is restored while the sprite is hidden, so a later Resurect shows it fully opaque.
		c.a = 1;
		sr.color = c;

		while (lightSR.color.a > 0)
		{
			c2.a -= 0.1f;
			lightSR.color = c2;

			yield return null;
		}

		lightSR.gameObject.active = false;

	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (!isActivated)
		{
			return;
		}

		if (collision.gameObject.CompareTag("Box"))
		{
			Transform parent = collision.transform.parent;
			if (parent != null && parent.gameObject.name.Contains("Mark"))
			{
				// Boxes under a parent whose name contains Mark are handed to the CannonShooter
				// above them.
				collision.transform.parent.GetComponentInParent<CannonShooter>().Grab(collision.rigidbody);
			}
		}

		// canKill gives 0.5 seconds of immunity after invincibility absorbs a hit. During that
		// window, spike contacts fall through to the later branches.
		if (canKill && !isProtected && (collision.gameObject.CompareTag("Spike") || collision.gameObject.CompareTag("Spike2")))
		{

			if (!isInvinsibled)
			{
				if (collision.gameObject.name.Contains("Spear"))
				{
					Dead(collision.gameObject.name, collision.transform);
				}
				else
				{
					Dead(collision.gameObject.name);
				}
			}
			else
			{
				isInvinsibled = false;

				shield2SR.enabled = false;

				canKill = false;

				Invoke("ResetKill", 0.5f);

				//Reverse direction...
				if (mode == 2)
				{

					//Check direction
					if (collision.gameObject.CompareTag("Spike"))
					{
						// In mode 2, hitting a Spike-tagged hazard while invincible bounces the
						// bird like a wall. It also blocks the wall-triggered spike spawn in
						// Raycast for 1 second, so the bounce does not spawn two sets.
						BlockGenerator.Instance.GenerateSpike(-(int)(velX / Mathf.Abs(velX)));
						canGenerateSpike = false;
						Invoke("ResetGenerateSpike", 1);
						velX = -velX;

						if (index != 5)
						{
							_transform.localScale = new Vector3(-_transform.localScale.x, 1, 1);
						}
					}
				}

				// Spike2 hazards and layer 8 only give a bounce sound. Other spikes are destroyed
				// and pay score plus 1 or 2 coins, because Random.Range with ints excludes its
				// maximum.
				if (collision.gameObject.CompareTag("Spike2") || collision.gameObject.layer == 8)
				{
					CameraShake.Instance.Shake(0.1f, 0.1f);
					SFXPlayer.Instance.PlaySFX(springSFX, 0.4f);
				}
				else
				{
					CameraShake.Instance.Shake(0.1f, 0.3f);
					SFXPlayer.Instance.PlaySFX(hitSFX, 1);
					GameController.Instance.UpdateScore();
					GameController.Instance.UpdateCoin(Random.Range(1, 3));
					EffectController.Instance.BlowEffect(collision.transform.position);

					
					string name = collision.gameObject.name;
					// Hammer and Monster are children of a parent object, so the parent is
					// disabled to remove the whole hazard.
					if (name.Equals("Hammer") || name.Equals("Monster"))
					{
						Transform parent = collision.transform.parent;
						parent.gameObject.active = false;
					}
					else
					{
						collision.gameObject.active = false;
					}
				}
			}
		}
		else if (collision.gameObject.CompareTag("Step") && canStomp)
		{
			CameraShake.Instance.Shake(0.1f, 0.1f);
			SFXPlayer.Instance.PlaySFX(hitSFX, 0.4f);

			// A 0.5-second stomp cooldown, shared by Step and Spring through CanStomp.
			canStomp = false;
			Invoke("CanStomp", 0.5f);

			if (lastStep == null || !lastStep.Equals(collision.gameObject))
			{
				lastStep = collision.gameObject;
				EffectController.Instance.GemEffect(collision.transform.position);
				GameController.Instance.UpdateCoin(Random.Range(1, 3));
			}
		}
		else if (collision.gameObject.CompareTag("Spring") && canStomp)
		{
			collision.gameObject.GetComponent<Animator>().SetTrigger("Active");

			CameraShake.Instance.Shake(0.1f, 0.1f);
			SFXPlayer.Instance.PlaySFX(springSFX, 0.4f);

			canStomp = false;
			Invoke("CanStomp", 0.5f);

			if (lastStep == null || !lastStep.Equals(collision.gameObject))
			{
				lastStep = collision.gameObject;
				EffectController.Instance.GemEffect(collision.transform.position);
				GameController.Instance.UpdateCoin(Random.Range(1, 3));
			}
		}
		else if (isProtected && collision.gameObject.layer != 8)
		{

			if (collision.gameObject.CompareTag("Spike") || collision.gameObject.CompareTag("Spring"))
			{
				CameraShake.Instance.Shake(0.1f, 0.3f);
				SFXPlayer.Instance.PlaySFX(hitSFX, 1);
				GameController.Instance.UpdateCoin(Random.Range(1, 5));
				GameController.Instance.UpdateScore();
				EffectController.Instance.BlowEffect(collision.transform.position);

				string name = collision.gameObject.name;
				if (name.Equals("Hammer") || name.Equals("Monster") || name.Equals("Spike"))
				{
					Transform parent = collision.transform.parent;
					parent.gameObject.active = false;
				}
				else
				{
					collision.gameObject.active = false;
				}
			}
		}

	}

	/// <summary>
	/// Level-exit animation: over 40 frames (alpha 0.025 per frame) the bird fades, shrinks toward
	/// 0.3 while keeping its facing sign, and drifts toward x 0, just above its current height.
	/// </summary>
	private IEnumerator FadeOut()
	{
		if (birdFollower != null)
		{
			birdFollower.Escape();
		}

		Color c = new Color(1, 1, 1, 1);
		Vector3 to = _transform.position;
		Vector3 toScale = new Vector3(0.3f * _transform.localScale.x / Mathf.Abs(_transform.localScale.x), 0.3f, 1);
		to.y += 0.45f;
		to.x = 0;
		while (c.a > 0)
		{
			sr.color = c;
			c.a -= 0.025f;

			_transform.localScale = Vector3.Lerp(_transform.localScale, toScale, 0.02f);
			_transform.position = Vector3.Lerp(_transform.position, to, 0.1f);
			yield return null;
		}
	}

	/// <summary>
	/// Same fade and shrink as FadeOut, but it moves toward the given position.
	/// </summary>
	private IEnumerator GetInSafeHouse(Vector3 toPos)
	{
		if (birdFollower != null)
		{
			birdFollower.Escape();
		}

		Color c = new Color(1, 1, 1, 1);
		Vector3 to = toPos;
		Vector3 toScale = new Vector3(0.3f * _transform.localScale.x / Mathf.Abs(_transform.localScale.x), 0.3f, 1);
		while (c.a > 0)
		{
			sr.color = c;
			c.a -= 0.025f;

			_transform.localScale = Vector3.Lerp(_transform.localScale, toScale, 0.02f);
			_transform.position = Vector3.Lerp(_transform.position, to, 0.1f);
			yield return null;
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (!isActivated)
		{
			return;
		}

		if (collision.gameObject.CompareTag("Shield"))
		{
			// Pickups are left untouched while a power-up is running, so they can be collected
			// afterwards.
			if (isProtected || isBoosting)
			{
				return;
			}

			collision.gameObject.active = false;

			ActiveShield();
		}
		else if (collision.gameObject.CompareTag("Booster"))
		{
			if (isProtected || isBoosting)
			{
				return;
			}
			collision.gameObject.active = false;
			ActiveBooster();
		}
		else if (collision.gameObject.CompareTag("Gem"))
		{
			SFXPlayer.Instance.PlaySFX(collectSFX, 1);
			collision.gameObject.active = false;

			GameController.Instance.UpdateCoin(1);
		}
		else if (collision.gameObject.CompareTag("Key"))
		{
			// Only in mode -1 does a key finish the level. It freezes the body, plays the exit
			// animation, and reports GameOver(1). In other modes the key is only removed.
			if (mode != -1)
			{
				collision.gameObject.active = false;
			}
			else
			{
				collision.gameObject.active = false;
				isActivated = false;
				rb.isKinematic = true;
				rb.velocity = Vector2.zero;


				if (chapter != 3)
				{
					StartCoroutine(FadeOut());
				}
				else if (chapter == 3)
				{
					StartCoroutine(GetInSafeHouse(collision.transform.position));
				}


				GameController.Instance.GameOver(1);
			}

		}
		else if (!isProtected && collision.gameObject.CompareTag("Spike"))
		{
			Dead(collision.gameObject.name);
		}
		else if (collision.gameObject.CompareTag("Star"))
		{
			// The star's name must start with its 1-based order digit. For example, a name
			// starting with 2 gives starOrder 1.
			int starOrder = (int.Parse(collision.gameObject.name[0].ToString()) - 1);

			BlockGenerator.Instance.GetStar(chapter, level, starOrder, collision.gameObject);
		}
	}
}
