using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating text of the shop's pool: shows a text that drifts and hides itself after a delay,
/// so that the pool can use it again.
/// </summary>
public class bl_FloatingText : MonoBehaviour
{
    /// <summary>
    /// What to show, where it starts and how it moves.
    /// </summary>
    [System.Serializable]
    public class Info
    {
        public Vector3 FloatDirection;
        public float Delay;
        public Vector3 InitPosition;
        public float Speed;
        public string Text;
    }

    #region Private Variables
    private Info m_Info;
    private float ShownTime;
    #endregion

    /// <summary>
    /// Show the text at its start position and begin to float.
    /// </summary>
    public void Instance(Info info)
    {
        m_Info = info;
        ShownTime = 0;
        GetComponent<Text>().text = info.Text;
        transform.position = info.InitPosition;
    }

    void Update()
    {
        if (m_Info == null) return;

        transform.Translate(m_Info.FloatDirection * m_Info.Speed * Time.deltaTime);
        ShownTime += Time.deltaTime;
        //hide it, so the pool can use it again
        if (ShownTime >= m_Info.Delay)
        {
            gameObject.SetActive(false);
        }
    }
}
