/*
 * Moves a 2D sailing boat by pushing its rigidbody along its local left axis, with a force scaled
 * by sail length, wind strength and how closely the boat points with the wind. The boat also
 * tracks its health. Start sets up enemy boats by itself, while player boats get their wind, HUD
 * and impact sound only when GetLevelAssets is called with a player number. TakeDamage and
 * collisions lower health and update the HUD. The first drop to zero or below runs Die, which
 * stops physics and starts a one-second sinking coroutine. That coroutine then hides an enemy, or
 * parks a player far away until EnablePlayer brings it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoatController : MonoBehaviour
{
    /// <summary>
    /// MoveBoat applies no wind force while the state is Dropped or Raising; in Raised or Dropping
    /// the boat is still pushed.
    /// </summary>
    private enum AnchorState
    {
        Raised,
        Dropping,
        Dropped,
        Raising
    }

    /// <summary>
    /// Scales the wind force in MoveBoat and is also the flat damage taken per qualifying hit in
    /// OnCollisionEnter2D.
    /// </summary>
    private const float WIND_CONSTANT = 10;
    private const float SAIL_CHANGE_CONSTANT = 0.015f;
    /// <summary>
    /// Used by SteerBoat: at a squared speed equal to MAX_SPEED the turn rate is multiplied by 1 +
    /// 0.4 = 1.4.
    /// </summary>
    private const float MAX_TURN_MODIFIER = 0.4f;
    private const float MAX_SPEED = 6.49f;
    /// <summary>
    /// Both thresholds are compared with velocity magnitude: above 2 on first contact deals 10
    /// damage, above 0.4 during ongoing contact deals 0.1 per step.
    /// </summary>
    private const float COLLISION_DAMAGE_THRESHOLD = 2.0f;
    private const float COLLISION_STAY_DAMAGE_THRESHOLD = 0.4f;
    /// <summary>
    /// Seconds of scaled game time that SinkingAnimation waits before hiding or parking the boat.
    /// </summary>
    private const float TIME_TO_SINK = 1f;

    [SerializeField]
    private float steerMultiplier = 0.6f;
    [SerializeField]
    private float maxHealth = 100;
    [SerializeField]
    private Transform sailTransform;
    [SerializeField]
    private SpriteRenderer boatCircle;

    /// <summary>
    /// Decides whether Start keeps the boat across scene loads or registers it as an enemy, and
    /// whether death hides it or parks it.
    /// </summary>
    public bool IsEnemy = true;

    /// <summary>
    /// Holds either the EnemyHudController on this object or a player HUD found through the
    /// Hud-tagged object; it stays null when that lookup fails.
    /// </summary>
    private PlayerHudController hudController;
    private Rigidbody2D rigidBody;

    private float currentHealth = 100;
    /// <summary>
    /// Kept in the range 0.01 to 1 by ModifySail, and multiplies the wind force directly.
    /// </summary>
    private float sailLength = 1;

    private AnchorState anchorState = AnchorState.Raised;
    /// <summary>
    /// Position saved by DisablePlayer so that EnablePlayer can put the boat back where it sank.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;
    private AudioSource boatImpactSound;
    /// <summary>
    /// Stops TakeDamage from calling Die again while the boat is already sinking.
    /// </summary>
    public bool isDead = false;

    WindController windController;
    // Start is called before the first frame update
    void Start()
    {

        // Player boats survive scene loads, so the same boat is reused from level to level.
        if (!IsEnemy)
            DontDestroyOnLoad(this);

        currentHealth = maxHealth;
        rigidBody = GetComponent<Rigidbody2D>();

        if (rigidBody == null)
        {
            Debug.LogError("No Rigidbody in BoatController");
        }
        if (sailTransform == null)
        {
            Debug.LogError("Sail Transform not connected to BoatController Script");
        }
        //If its an enemy, this is being instantiated by the level
        if (IsEnemy)
        {
            // Enemies register with the GameManager's enemy count here, which later drives the
            // switch to the next level.
            InstantiateEnemy();
        }
    }

    /// <summary>
    /// Health is capped at maxHealth: for example, 90 plus 25 is stored as 100.
    /// </summary>
    public void Heal(float amount)
    {
        currentHealth += amount;

        if(currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }

        if (hudController)
        {
            hudController.SetHealthSlider(currentHealth);
        }
    }

    /// <summary>
    /// Player boats get the wind, HUD and impact sound only through this call, because Start does
    /// this setup just for enemies.
    /// </summary>
    public void GetLevelAssets(int playerNumber)
    {
        GetWindController();
        InitiatePlayerHUD(playerNumber);
        // Each boat plays its own copy of the impact sound, so one boat's sound playing does not
        // block another's.
        boatImpactSound = GameAudioController.instance.GetBoatImpactSoundCopy();
    }
    private void InstantiateEnemy()
    {
        GetWindController();
        GameManager.instance.AddEnemy();
        hudController = GetComponent<EnemyHudController>();
        // This overload sets both the slider's value and its maximum to full health.
        hudController.SetHealthSlider(maxHealth, maxHealth);

        boatImpactSound = GameAudioController.instance.GetBoatImpactSoundCopy();
    }

    private void InitiatePlayerHUD(int playerNumber)
    {
        string tagName = "Hud";
        GameObject hudObject = GameObject.FindGameObjectWithTag(tagName);
        if(hudObject == null)
        {
            Debug.LogError($"Unable to find object tagged with {tagName}");
            return;
        }
        // If the Hud object has no PlayerHudMasterController, the null-conditional leaves
        // hudController null, and the error below is logged.
        hudController = hudObject.GetComponent<PlayerHudMasterController>()?.GetPlayerHudByIndex(playerNumber);
        if(hudController == null)
        {
            Debug.LogError($"GameObject tagged with {tagName} does not contain PlayerHudController for PlayerNumber: {playerNumber}");
            return;
        }

        hudController.gameObject.SetActive(true);

        hudController.SetHealthSlider(currentHealth, maxHealth);
    }

    public void SetBoatColor(Color color)
    {
        if(boatCircle == null)
        {
            Debug.LogError("No Circle object attached to Boat Controller, but trying to set color");
            return;
        }

        boatCircle.color = color;
    }
    // Update is called once per frame
    void Update()
    {        
    }

    /// <summary>
    /// Force is applied in the physics step, which is why MoveBoat scales it by
    /// Time.fixedDeltaTime.
    /// </summary>
    void FixedUpdate()
    {
        MoveBoat();
    }

    /// <summary>
    /// Health can fall below zero; the first value at or below zero calls Die.
    /// </summary>
    public void TakeDamage(float damageAmount, Vector2 force)
    {
        //Take Damage
        //Add Force
        rigidBody.AddForce(force);
        // Health is not clamped at zero, so repeated hits can drive it negative.
        currentHealth -= damageAmount;

        if (hudController)
        {
            hudController.SetHealthSlider(currentHealth);
        }

        if(currentHealth <= 0 && !isDead)
        {
            Die();
        }
    }

    //THIS SHOULD BE CALLED ON OBJECTS IF DESTROYED
    public void Die()
    {
        isDead = true;
        // Turning simulation off stops further collisions and forces on the sinking boat.
        rigidBody.simulated = false;
        hudController.ToggleHealthSlider(false);

        if(IsEnemy)
        {
            // This can bring the enemy count to zero, which makes the GameManager load the next
            // level.
            GameManager.instance.RemoveEnemy();
        }

        StartCoroutine(SinkingAnimation());
    }

    IEnumerator SinkingAnimation()
    {
        float currentTime = 0;
        // Uses scaled time, so the sinking wait stalls while Time.timeScale is 0.
        while(currentTime < TIME_TO_SINK)
        {
            currentTime += Time.deltaTime;
            yield return null;
        }
        //Turn off boat
        if (!IsEnemy)
        {
            DisablePlayer();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void DisablePlayer()
    {
        rigidBody.simulated = false;
        GetComponent<Collider2D>().enabled = false;
        // The position is saved before the boat is moved far away; with its collider off, the
        // parked boat cannot be hit.
        lastPosition = transform.position;
        transform.position = new Vector3(1000, 1000, 0);
    }

    public void EnablePlayer()
    {
        rigidBody.simulated = true;
        // Clears the old momentum so that the restored boat starts at rest.
        rigidBody.velocity = Vector3.zero;
        GetComponent<Collider2D>().enabled = true;
        transform.position = lastPosition;
    }

    public void SteerBoat(float horizontalInput)
    {
        float squaredSpeed = rigidBody.velocity.sqrMagnitude; //0-whatever maxspeed
        // Example: a squared speed of 6.49 (about 2.55 units/s) gives 1 + 0.4 * 1 = 1.4, and at
        // rest the modifier is 1, so faster boats turn harder.
        float modifier = 1 + MAX_TURN_MODIFIER * (squaredSpeed / MAX_SPEED);
        transform.Rotate(Vector3.forward, horizontalInput * steerMultiplier * modifier);
    }

    public void ModifySail(float verticalInput)
    {
        // Each unit of input moves the sail by 0.015, so lowering it from 1 to the 0.01 floor
        // takes about 66 full-input calls.
        sailLength += verticalInput * SAIL_CHANGE_CONSTANT;
        sailLength = Mathf.Clamp(sailLength, 0.01f, 1);
        if (hudController)
        {
            hudController.SetSailSlider(sailLength);
        }

        if (sailTransform == null)
            return;
        // Only the local z scale follows the sail length.
        sailTransform.localScale = new Vector3(1, 1, sailLength);
    }

    private void MoveBoat()
    {
        if (anchorState == AnchorState.Dropped || anchorState == AnchorState.Raising)
            return;

        // Without a wind controller the boat gets no push at all.
        if (windController == null)
        {
            return;
        }

        // Compares the boat's forward direction (its negative right axis) with the wind object's
        // right axis, giving an angle from 0 to 180 degrees.
        float angleToWind = Mathf.Abs(Vector2.SignedAngle(-transform.right, windController.gameObject.transform.right));
        // 0 degrees (running with the wind) gives 1.0, 90 degrees gives 0.75 and 180 degrees
        // (straight into the wind) gives 0.5, so the wind always pushes at half strength or more.
        float angleModifier = 0.5f + 0.5f*(1 - (angleToWind/180));

        rigidBody.AddForce(-transform.right * sailLength * windController.magnitude * Time.fixedDeltaTime * angleModifier * WIND_CONSTANT);
    }

    public void GetWindController()
    {
        GameObject levelWind = GameObject.FindGameObjectWithTag("LevelWind");
        if (levelWind == null)
        {
            // On failure windController keeps its earlier value, which is null on first use, so
            // MoveBoat applies no force.
            Debug.LogError("Unable to find wind object in level.. Using default\nObject should be tagged with \"LevelWind\"");
            return;
        }
        windController = levelWind.GetComponent<WindController>();
    }

    public Vector2 GetVelocity()
    {
        return rigidBody.velocity;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // This boat's own speed is checked first; the other body's speed is checked only when this
        // boat is slow.
        if (rigidBody.velocity.magnitude > COLLISION_DAMAGE_THRESHOLD)
        {
            TakeDamage(WIND_CONSTANT, Vector2.zero);
            GameAudioController.instance.PlaySound(boatImpactSound, GameSoundType.Game);

        }
        else if(collision.gameObject.TryGetComponent<Rigidbody2D>(out Rigidbody2D body))
        {
            if (body.velocity.magnitude > COLLISION_DAMAGE_THRESHOLD)
            {
                TakeDamage(WIND_CONSTANT, Vector2.zero);
                GameAudioController.instance.PlaySound(boatImpactSound, GameSoundType.Game);
            }
        }

    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        // While the contact lasts and the boat moves faster than 0.4, it loses 0.1 health each
        // time this runs.
        if (rigidBody.velocity.magnitude > COLLISION_STAY_DAMAGE_THRESHOLD)
        {
            TakeDamage(0.1f, Vector2.zero);
        }
    }

    private void OnDestroy()
    {
    }
}
