/*
 * Moves the camera. While the target player reports moving, it drifts diagonally on x and z each
 * frame. MoveToHelp and MoveToShop glide it by coroutine between its start position and fixed help
 * or shop positions. isReseting is set for the length of a glide, which pauses following and
 * ResetCamera, and ContentRoot stays hidden until the glide ends. Awake records the start position
 * used as home.
 */
using UnityEngine;
using System.Collections;

public class bl_Camera : MonoBehaviour
{

    #region Public Variables
    [Range(1,10)]
    public float Speed = 2;
    #endregion

    #region private Variables
    [SerializeField]
    private bl_Player Target;
    [SerializeField, Header("References")]
    private GameObject ContentRoot;

    private Transform m_Transform;
    private Vector3 DefaultPosition;
    /// <summary>
    /// Set only while a glide coroutine runs.
    /// </summary>
    private bool isReseting = false;
    private Vector3 HelpPosition = new Vector3(7,-7,-23);
    private Vector3 ShopPosition = new Vector3(-40, -7, -23);
    #endregion

    void Awake()
    {
        m_Transform = transform;
        DefaultPosition = m_Transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (Target == null)
            return;

        if (isReseting)
            return;

        if (Target.isMoving)
        {
            Follow();
        }
    }

    void Follow()
    {
        Vector3 p = m_Transform.position;
        // Moves x and z by the same amount, so the camera travels along the diagonal at Speed
        // units per second on each axis.
        p.x += (Time.smoothDeltaTime * Speed);
        p.z += (Time.smoothDeltaTime * Speed);
        m_Transform.position = p;
    }

    public void ResetCamera()
    {
        // Ignored during a glide, so it cannot jump the camera mid-move.
        if (isReseting) return;

        m_Transform.position = DefaultPosition;
    }

    public void MoveToHelp( bool toHelp)
    {
        // Stops a glide already running under this name, so two glides never pull the camera at
        // once.
        StopCoroutine("ResetPosition");
        StartCoroutine("ResetPosition",toHelp);
    }

    public void MoveToShop( bool toShop)
    {
        StopCoroutine("ResetPositionShop");
        StartCoroutine("ResetPositionShop", toShop);
    }

    IEnumerator ResetPosition(bool toHelp)
    {
        isReseting = true;
        ContentRoot.SetActive(false);
        if (!toHelp)
        {
            while (Vector3.Distance(m_Transform.position, DefaultPosition) > 0.1f)
            {
                // Each frame covers a share of the remaining gap (about 13% at 60 fps). The loop
                // ends within 0.1 units, and the position is then snapped exactly.
                m_Transform.position = Vector3.Lerp(m_Transform.position, DefaultPosition, Time.deltaTime * 8);
                yield return null;
            }
            m_Transform.position = DefaultPosition;
        }
        else
        {
            while (Vector3.Distance(m_Transform.position, HelpPosition) > 0.1f)
            {
                // A fixed factor of 0.4 closes 40% of the remaining gap every frame, whatever the
                // frame time.
                m_Transform.position = Vector3.Lerp(m_Transform.position, HelpPosition, 0.4f);
                yield return null;
            }
            m_Transform.position = HelpPosition;
        }
        // Shows the content again and unlocks following only after the camera has arrived.
        ContentRoot.SetActive(true);
        isReseting = false;
    }

    IEnumerator ResetPositionShop(bool toShop)
    {
        isReseting = true;
        ContentRoot.SetActive(false);
        if (!toShop)
        {
            while (Vector3.Distance(m_Transform.position, DefaultPosition) > 0.1f)
            {
                m_Transform.position = Vector3.Lerp(m_Transform.position, DefaultPosition, Time.deltaTime * 5);
                yield return null;
            }
            m_Transform.position = DefaultPosition;
        }
        else
        {
            while (Vector3.Distance(m_Transform.position, ShopPosition) > 0.1f)
            {
                m_Transform.position = Vector3.Lerp(m_Transform.position, ShopPosition, Time.deltaTime * 5);
                yield return null;
            }
            m_Transform.position = ShopPosition;
        }
        ContentRoot.SetActive(true);
        isReseting = false;
    }
}
