using UnityEngine;

/// <summary>
/// Control the player behaviour
/// </summary>
public class bl_Player : MonoBehaviour {

    /// <summary>
    /// Speed of the player movement.
    /// </summary>
    [Range(1, 10)] public float Speed = 2f;

    //Public Actions
    [Header("Settings")]
    public bool CanMove = false;

    [Header("References")]
    [SerializeField] private Transform RotateObject;
    [SerializeField] private Transform PlayerLight;
    [SerializeField] private AudioClip TouchSound;
    [SerializeField] private AudioClip GameOverSound;
    [SerializeField] private AudioClip PickGemSound;

    Rigidbody m_Rigid;
    Transform m_Transform;
    Vector3 Direction;
    Vector3 defaultPosition;

    bool isRight = true;
    bool GameOver = false;
    bl_GameManager GameManager;
    bl_Spawner Spawner;
    bl_Shop Shop;
    Vector3 DefaultLightPosition;
    // Use this for initialization
    void Awake () {
        //Initial declarations
        m_Transform = transform;
        // Captured before SetUpStart so that every reset returns to the scene position.
        defaultPosition = m_Transform.position;
        DefaultLightPosition = PlayerLight.localPosition;
        m_Rigid = GetComponent<Rigidbody>();
        GameManager = FindObjectOfType<bl_GameManager>();
        Spawner = FindObjectOfType<bl_Spawner>();
        Shop = FindObjectOfType<bl_Shop>();
        SetUpStart();
	}

    /// <summary>
    /// Initial player preferences.
    /// </summary>
    void SetUpStart()
    {
        m_Transform.position = defaultPosition;
        // Kinematic without gravity while moving, so physics never fights the Translate movement.
        m_Rigid.isKinematic = true;
        m_Rigid.useGravity = false;
    }
	
	// Update is called once per frame
	void Update () {
        InputControl();
        //only if the player can move should execute this
        if (CanMove && !GameOver)
        {
            Move();
            Rotate();
            DetectFloor();
        }
	}

    /// <summary>
    /// Control the player movement
    /// </summary>
    void Move()
    {
        //if player way is to the right set a direction of movement besides the other case
        Direction = (isRight)? Vector3.right : Vector3.forward;
        // Translate uses local axes, so this relies on the player transform staying unrotated; the
        // spin goes to RotateObject.
        m_Transform.Translate(Direction * Speed * Time.deltaTime);
    }

    public void StartGame()
    {
        CanMove = true;
        isRight = true;
        GameManager.OnStartPlay();
    }

    void DetectFloor()
    {
        //if there is no element blow player, he will fall
        if (!Physics.Raycast(m_Transform.position, Vector3.down, 1))
        {
            PlayerFall();
        }
    }

    /// <summary>
    /// If player lose, this method will make him fall.
    /// </summary>
    void PlayerFall()
    {
        GameOver = true;
        CanMove = false;
        //Detach the light, so it will not fall with the player
        PlayerLight.parent = null;
        //active rigidbody gravity and set gravity force
        m_Rigid.isKinematic = false;
        m_Rigid.useGravity = true;
        // Collisions are off so the falling body picks up no more gems.
        m_Rigid.detectCollisions = false;
        // Pushes the body onward along the last movement direction as it drops.
        m_Rigid.AddForce(Direction * 250);
        bl_SoundManager.Play(GameOverSound, transform.position);
        GameManager.OnGameOver();
    }

    void Rotate()
    {
        // The spin axis is perpendicular to the movement, so it reads as rolling: 12.8 × 60 = 768
        // degrees per second at any frame rate.
        Vector3 dir = (isRight) ? -Vector3.forward : Vector3.right;
        RotateObject.Rotate((dir * 12.8f * 60 * Time.deltaTime), Space.World); //12.8 degrees a frame at 60 frames a second
    }

    /// <summary>
    /// Mouse and keyboard input control
    /// </summary>
    void InputControl()
    {
        if (GameOver) return;
        // Taps are ignored on menus and after a fall.
        if (!bl_GameManager.isPlaying) return;
        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space) )
        {
            isRight = !isRight;
            // Every direction change scores one point.
            GameManager.SetPoint();
            bl_SoundManager.Play(TouchSound, transform.position);
        }
    }

    /// <summary>
    /// Detect collision with Bonus Object
    /// </summary>
    void OnTriggerEnter(Collider c)
    {
        if (c.transform.tag == "Gem")
        {
            // The gem's parent must carry a bl_Cube.
            c.transform.parent.GetComponent<bl_Cube>().PickGem();
            PickupGem();
        }
    }

    void PickupGem()
    {
        Shop.SetGem(m_Transform);
        Spawner.SetParticleGem(transform.position + new Vector3(0, 0.25f, 0));
        bl_SoundManager.Play(PickGemSound, m_Transform.position);
    }

    /// <summary>
    /// Reset All player preferences and components to start new game
    /// </summary>
    public void ResetPlayer()
    {
        // Velocity is cleared before going kinematic so no fall speed carries into the next game.
        m_Rigid.velocity = Vector3.zero;
        m_Rigid.isKinematic = true;
        m_Rigid.useGravity = false;
        m_Rigid.detectCollisions = true;
        m_Transform.position = defaultPosition;
        // Reattaches and restores the light that PlayerFall detached.
        PlayerLight.parent = m_Transform;
        PlayerLight.localPosition = DefaultLightPosition;
        GameOver = false;
        isRight = true;
        CanMove = false; 
    }

    public bool isMoving
    {
        get
        {
            return CanMove;
        }
    }

}
