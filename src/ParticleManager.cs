using UnityEngine;

/// <summary>
/// Round robin pools of hit effects taken from the first two children; each pool reuses its oldest
/// effect.
/// </summary>
public class ParticleManager : MonoBehaviour
{
    static ParticleManager m_instance = null;
    public static ParticleManager instance { get { return m_instance; } }
    private void Awake()
    {
        m_instance = this;
    }
    // Use this for initialization
    void Start()
    {
        GetParticles();
    }
    private int index_1 = 0;
    private int index_2 = 0;
    private float timer;
    private ParticleSystem[] particle_1;
    private ParticleSystem[] particle_2;
    private void GetParticles()
    {
        // Child 0 and child 1 must exist; their children are the pooled effects, and every child
        // needs a ParticleSystem.
        particle_1 = new ParticleSystem[transform.GetChild(0).childCount];
        particle_2 = new ParticleSystem[transform.GetChild(1).childCount];
        for (int i = 0; i < particle_1.Length; i++)
        {
            particle_1[i] = transform.GetChild(0).GetChild(i).GetComponent<ParticleSystem>();
            transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < particle_2.Length; i++)
        {
            particle_2[i] = transform.GetChild(1).GetChild(i).GetComponent<ParticleSystem>();
            transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
        }
    }
    public void PlayParticle_1(Vector3 position)
    {
        if (SaveAndLoad.instance.isChildMode)
        {
            return;
        }
        // Limits the first pool to at most one effect per second; calls in between are dropped.
        if (timer <= Time.time)
        {
            particle_1[index_1].transform.position = position;
            particle_1[index_1].gameObject.SetActive(true);
            particle_1[index_1].Play();
            index_1++;
            // An empty pool makes this modulo divide by zero, so each pool needs at least one
            // child.
            index_1 %= particle_1.Length;
            timer = Time.time + 1;
        }
    }
    public void PlayParticle_2(Vector3 position)
    {
        if (SaveAndLoad.instance.isChildMode)
        {
            return;
        }
        particle_2[index_2].transform.position = position;
        particle_2[index_2].gameObject.SetActive(true);
        particle_2[index_2].Play();
        index_2++;
        index_2 %= particle_2.Length;
    }
}
