/*
 * A pooled path cube that stays kinematic until it enters a "Back" trigger, then falls under
 * gravity. Entering "Limit" freezes it again and passes it to the spawner, which moves it to the
 * current end of the path. ActiveGem, PickGem and ResetCube show or hide its gem child.
 */
using UnityEngine;

public class bl_Cube : MonoBehaviour {

    #region Private Variables
    [SerializeField]
    private GameObject Gem;

    private bl_Spawner Spawner;
    private Rigidbody m_Rigid;
    #endregion

    void Awake()
    {
        Spawner = FindObjectOfType<bl_Spawner>();
        m_Rigid = GetComponent<Rigidbody>();
        m_Rigid.isKinematic = true;
        m_Rigid.useGravity = false;
        Gem.SetActive(false);
    }

    void OnTriggerEnter(Collider c)
    {
        if(c.transform.tag == "Limit")
        {
            m_Rigid.isKinematic = true;
            m_Rigid.useGravity = false;
            // Freezing before repositioning stops the cube from carrying velocity to its new
            // place.
            Spawner.RePositioned(transform);
        }
        else if(c.transform.tag == "Back")
        {
            m_Rigid.isKinematic = false;
            m_Rigid.useGravity = true;
        }
    }

    public void ActiveGem() { Gem.SetActive(true); }

    public void PickGem() { Gem.SetActive(false); }

    public void ResetCube()
    {
        Gem.SetActive(false);
        m_Rigid.isKinematic = true;
        m_Rigid.useGravity = false;
    }
}
