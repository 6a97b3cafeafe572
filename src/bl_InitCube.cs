/*
 * A starting cube that stays kinematic until a "Back" trigger makes it fall. ResetCube freezes it
 * again and puts it back at the position recorded in Awake.
 */
using UnityEngine;

public class bl_InitCube : MonoBehaviour
{
    #region Private Variables
    private Vector3 DefaultPosition;
    private Transform m_Transform;
    private Rigidbody m_Rigid;
    #endregion

    void Awake()
    {
        m_Transform = transform;
        DefaultPosition = m_Transform.position;
        m_Rigid = GetComponent<Rigidbody>();
        m_Rigid.isKinematic = true;
        m_Rigid.useGravity = false;
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.transform.tag == "Back")
        {
            m_Rigid.isKinematic = false;
            m_Rigid.useGravity = true;
        }
    }

    public void ResetCube()
    {
        m_Rigid.isKinematic = true;
        m_Rigid.useGravity = false;
        // Sets the position after making the body kinematic, so physics does not move it again.
        m_Transform.position = DefaultPosition;
    }
}
