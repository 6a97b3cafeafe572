/*
 * Draws an editor gizmo cube in m_Color. It uses the object's transform matrix, so the object's
 * position, rotation and scale shape the box.
 */
using UnityEngine;

public class bl_ColliderGizmos : MonoBehaviour
{

    #region Public Variables
    public Color m_Color = Color.green;
    #endregion

    #region Private Variables
    private Collider m_Collider;
    #endregion

    void OnDrawGizmos()
    {
        if (m_Collider == null)
        {
            m_Collider = GetComponent<Collider>();
        }

        Gizmos.matrix = this.transform.localToWorldMatrix;
        Gizmos.color = m_Color;
        // A unit cube at the local origin, so its world size equals the transform's scale.
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
    }
}
