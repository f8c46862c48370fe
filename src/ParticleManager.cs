/*
 * Plays pooled hit and explosion effects at the given positions, except in child mode. Start
 * collects the ParticleSystem of every child under the first two children and hides them; each
 * play call then moves, activates and restarts the next one, with modulo wrapping the index. Hit
 * effects are also throttled by a shared timer.
 */
using UnityEngine;

/// <summary>
/// Round robin pools of effects, hits from the first child and explosions from the second; each pool
/// reuses its oldest effect.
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
    private int hitIndex = 0;
    private int explosionIndex = 0;
    private float timer;
    private ParticleSystem[] hitParticles;
    private ParticleSystem[] explosionParticles;
    private void GetParticles()
    {
        // Requires at least two children; each pool's size is the child count of its container.
        hitParticles = new ParticleSystem[transform.GetChild(0).childCount];
        explosionParticles = new ParticleSystem[transform.GetChild(1).childCount];
        for (int i = 0; i < hitParticles.Length; i++)
        {
            hitParticles[i] = transform.GetChild(0).GetChild(i).GetComponent<ParticleSystem>();
            // Hidden until first played; after that an effect stays active and is just moved and
            // restarted.
            transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < explosionParticles.Length; i++)
        {
            explosionParticles[i] = transform.GetChild(1).GetChild(i).GetComponent<ParticleSystem>();
            transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
        }
    }
    public void PlayHitParticle(Vector3 position)
    {
        // Child mode skips the effect entirely and leaves the index and timer unchanged.
        if (SaveAndLoad.instance.isChildMode)
        {
            return;
        }
        // Limits the hit pool to at most one effect per second; calls in between are dropped.
        if (timer <= Time.time)
        {
            hitParticles[hitIndex].transform.position = position;
            hitParticles[hitIndex].gameObject.SetActive(true);
            hitParticles[hitIndex].Play();
            hitIndex++;
            // With 4 hit effects, index 3 becomes 4 and wraps to 0.
            hitIndex %= hitParticles.Length;
            timer = Time.time + 1;
        }
    }
    public void PlayExplosionParticle(Vector3 position)
    {
        if (SaveAndLoad.instance.isChildMode)
        {
            return;
        }
        explosionParticles[explosionIndex].transform.position = position;
        explosionParticles[explosionIndex].gameObject.SetActive(true);
        explosionParticles[explosionIndex].Play();
        explosionIndex++;
        // Explosions are not throttled, so a burst of calls larger than the pool restarts effects
        // that are still playing.
        explosionIndex %= explosionParticles.Length;
    }
}
