/*
 * Builds and recycles a zig-zag path of cubes. Start instantiates MaxCubes cubes one step apart
 * from CurrentPosition. Each step goes +x or +z as chosen by NextSide, and CalculateGem's
 * countdown decides which cubes get a gem. When a cube hits the limit, RePositioned moves it to
 * the path's current end, so a fixed set of cubes extends the path. A box check against LimitMask
 * forces a run of turns away from the blocked side. ResetAll lays the whole pool out again from
 * the start point. A pool of 10 gem particles is tinted with the game manager's current inverted
 * color.
 */
using UnityEngine;

public class bl_Spawner : MonoBehaviour
{

    #region Public Variables
    [Range(2, 10), Header("Settings")]
    public int MaxCubesInLine = 5;
    #endregion

    #region Private Variables
    [SerializeField]
    private int MaxCubes = 100;
    [SerializeField]
    private Vector2 GemAppearRange = new Vector2(1,10);
    [SerializeField]
    private LayerMask LimitMask;

    [SerializeField, Header("References")]
    private GameObject CubePrefab;
    [SerializeField]
    private GameObject ParticleGemPrefab;

    private Vector3 defaultInitPosition;
    /// <summary>
    /// The end of the path, where the next cube is placed.
    /// </summary>
    private Vector3 CurrentPosition = new Vector3(6.233f, -2.532f, 5.271f);
    /// <summary>
    /// True means the next step advances along +x; false means along +z.
    /// </summary>
    private bool isRight = true;
    private bool separateFromRight = false;
    /// <summary>
    /// Number of remaining steps that are forced away from the side where the limit was hit.
    /// </summary>
    private int SeparateCount;
    private int cubesInLine;
    private int NextGemIn;
    private int CurrentParticleGem = 0;
    private bl_GameManager GameManager;
    private Transform m_poolParent;
    private System.Collections.Generic.List<GameObject> PoolCubes = new System.Collections.Generic.List<GameObject>();
    private System.Collections.Generic.List<GameObject> PoolParticles = new System.Collections.Generic.List<GameObject>();

    #endregion

    void Awake()
    {
        defaultInitPosition = CurrentPosition;
        GameManager = FindObjectOfType<bl_GameManager>();
    }

    void Start()
    {
        // NextGemIn starts at 0, so this first call returns true and only sets up a countdown; the
        // first cube therefore does not get a gem automatically.
        CalculateGem();
        InstanceCubes();
        InstanceParticles();
    }

    void InstanceCubes()
    {
        GameObject go = null;
        for(int i = 0; i < MaxCubes; i++)
        {
            go = Instantiate(CubePrefab, CurrentPosition, Quaternion.identity);

            // Half-extents of Vector3.one test a 2×2×2 box centred on the new cube.
            if(Physics.CheckBox(go.transform.position, Vector3.one, go.transform.rotation, LimitMask))
            {
                SetLimit(isRight);
            }
            if(CalculateGem())
            {
                go.GetComponent<bl_Cube>().ActiveGem();
            }
            NextSide();
            // Steps one unit in the direction NextSide just chose.
            CurrentPosition.x += isRight ? 1 : 0;
            CurrentPosition.z += isRight ? 0 : 1;
            go.transform.parent = PoolParent;
            PoolCubes.Add(go);
        } 
    }

    void InstanceParticles()
    {
        GameObject go = null;
        // The pool size of 10 must match the modulo in SetParticleGem.
        for(int i = 0; i < 10; i++)
        {
            go = Instantiate(ParticleGemPrefab);
            go.transform.parent = PoolParent;
            PoolParticles.Add(go);
            go.SetActive(false);
        }
    }

    public void SetParticleGem(Vector3 position)
    {
        //Set Particle in position
        PoolParticles[CurrentParticleGem].transform.position = position;
        //Get current invert color and set into particle
        PoolParticles[CurrentParticleGem].GetComponent<ParticleSystem>().startColor = GameManager.GetCurrentInvertColor;
        //Actived de Particle object
        PoolParticles[CurrentParticleGem].SetActive(true);
        //Get Particle to use in other gmes
        CurrentParticleGem = (CurrentParticleGem + 1) % 10;
    }

    public void ResetAll()
    {
        cubesInLine = 0;
        SeparateCount = 0;
        // isRight and NextGemIn are not reset, so the rebuilt path starts from the same point but
        // continues their current values.
        CurrentPosition = defaultInitPosition;
        separateFromRight = false;

        // Repeats InstanceCubes' placement steps on the pooled cubes rather than creating new
        // ones.
        for(int i = 0; i < PoolCubes.Count; i++)
        {
            PoolCubes[i].GetComponent<bl_Cube>().ResetCube();
            PoolCubes[i].transform.position = CurrentPosition;

            if (Physics.CheckBox(PoolCubes[i].transform.position, Vector3.one, PoolCubes[i].transform.rotation, LimitMask))
            {
                SetLimit(isRight);
            }
            if (CalculateGem())
            {
                PoolCubes[i].GetComponent<bl_Cube>().ActiveGem();
            }
            NextSide();
            CurrentPosition.x += isRight ? 1 : 0;
            CurrentPosition.z += isRight ? 0 : 1;
        }
    }

    public void RePositioned(Transform t)
    {
        // The cube is placed at the current end, and then the end moves one step on, as in
        // InstanceCubes.
        t.position = CurrentPosition;

        if (Physics.CheckBox(t.position, Vector3.one, t.rotation, LimitMask))
        {
            SetLimit(isRight);
        }

        if (CalculateGem()) { t.GetComponent<bl_Cube>().ActiveGem(); }

        NextSide();

        CurrentPosition.x += isRight ? 1 : 0;
        CurrentPosition.z += isRight ? 0 : 1;
    }

    /// <summary>
    /// Chooses the next direction: it is forced while a separation is pending, random otherwise. A
    /// run of equal choices is capped by MaxCubesInLine. With the default of 5, five consecutive
    /// repeats flip the direction and restart the count.
    /// </summary>
    void NextSide()
    {
        bool prev = isRight;
        //Separete
        if(NeedSeparate)
        {
            // Goes the other way from the side that hit the limit, for three steps.
            isRight = !separateFromRight;
            SeparateCount--;
        }
        else
        {
            isRight = UnityEngine.Random.Range(0, 2) == 1;
        }
        

        //De cubos en cubos
        if (isRight == prev)
        {
            cubesInLine++;
            if (cubesInLine >= MaxCubesInLine) { isRight = !isRight; cubesInLine = 0; }
        }
        else { cubesInLine = 0; }
    }

    bool CalculateGem()
    {
        if(NextGemIn > 0)
        {
            NextGemIn--;
            return false;
        }

        // The float Range is truncated, so with (1, 10) the countdown is usually 1 to 9. A gem
        // then appears about every 2 to 10 cubes.
        NextGemIn = (int)UnityEngine.Random.Range(GemAppearRange.x, GemAppearRange.y);
        return true;
    }

    bool NeedSeparate { get { return SeparateCount > 0; } }

    public void SetLimit(bool right)
    {
        separateFromRight = right;
        // Starts a forced run of three steps, which NextSide counts down.
        SeparateCount = 3;
    }

    Transform PoolParent
    {
        get
        {
            // Creates the "PoolCube" parent on first use.
            if(m_poolParent == null)
            {
                GameObject g = new GameObject("PoolCube");
                m_poolParent = g.transform;
            }
            return m_poolParent;
        }
    }
}
