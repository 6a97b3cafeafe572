/*
 * Keeps a pool of MaxAudios AudioSource objects, created in Awake from SourcePrefab under a
 * "PoolAudio" parent. The static Play moves the next source to a position and plays a clip, then
 * advances a round-robin index. With MaxAudios 4, the fifth call reuses the first source and
 * replaces whatever clip it holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class bl_SoundManager : MonoBehaviour
{

    #region Public Variables
    [HideInInspector]
    public int CurrentAudio = 0;
    #endregion

    #region Private Variables
    [SerializeField, Header("Settings")]
    private int MaxAudios;
    [SerializeField, Header("References")]
    private GameObject SourcePrefab;
    private List<AudioSource> PoolAudio = new List<AudioSource>();
    private Transform m_poolParent;

    private static bl_SoundManager m_SoundManager;
    #endregion

    void Awake()
    {
        InstanceAudios();
    }

    void InstanceAudios()
    {
        GameObject go = null;
        for (int i = 0; i < MaxAudios; i++)
        {
            go = Instantiate(SourcePrefab);
            // PoolParent creates its parent object on first use.
            go.transform.parent = PoolParent;
            PoolAudio.Add(go.GetComponent<AudioSource>());
        }
    }

    public static void Play(AudioClip clip, Vector3 position)
    {
        // Needs MaxAudios to be at least 1 and the pool to be filled by Awake before the first
        // call.
        SoundManager.PoolAudio[SoundManager.CurrentAudio].clip = clip;
        SoundManager.PoolAudio[SoundManager.CurrentAudio].transform.position = position;
        SoundManager.PoolAudio[SoundManager.CurrentAudio].Play();
        // Wraps the index, for example from 3 back to 0 when MaxAudios is 4.
        SoundManager.CurrentAudio = (SoundManager.CurrentAudio + 1) % SoundManager.MaxAudios;
    }

    Transform PoolParent
    {
        get
        {
            if (m_poolParent == null)
            {
                GameObject g = new GameObject("PoolAudio");
                m_poolParent = g.transform;
            }
            return m_poolParent;
        }
    }

    public static bl_SoundManager SoundManager
    {
        get
        {
            if (m_SoundManager == null)
            {
                // Searches the scene only when no instance is cached, or when the cached one has
                // been destroyed.
                m_SoundManager = FindObjectOfType<bl_SoundManager>();
            }
            return m_SoundManager;
        }
    }
}
