/*
 * Holds login details as a single object that persists across scenes. The first enabled instance
 * keeps itself alive, and later duplicates destroy their own object. On enable it calls the page's
 * LoginApp function through Application.ExternalCall. Login stores the user name and shows it.
 * SetID stores the id and fires OnLogin only when the id is non-empty.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class bl_Facebook : MonoBehaviour
{
    #region Public Variables
    [Header("Info")]
    public string UserName;
    public bool isLogin;
    public string ID;
    #endregion

    #region Private Variables
    [SerializeField, Header("References")]
    private Text m_Text;
    [SerializeField, Header("Event")]
    private OnLogin m_OnLogin = new OnLogin();
    private static bl_Facebook Instance;
    #endregion

    void OnEnable()
    {
        // A second instance removes its whole object and returns before calling out again.
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;

        DontDestroyOnLoad(this.gameObject);

        Call();
    }

    public void Call()
    {
        Application.ExternalCall("LoginApp");
    }

    public void Login(string userName)
    {
       UserName = userName;
       isLogin = true;
        m_Text.text = userName;
    }

    public void SetID( string id)
    {
        ID = id;
        if(!string.IsNullOrEmpty(ID))
        {
            m_OnLogin.Invoke();
        }
    }

    [System.Serializable]
    public class OnLogin : UnityEvent { };
}
