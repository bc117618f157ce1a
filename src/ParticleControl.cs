/*
 * Plays or stops an assigned particle system, and stops it whenever the parent's pool item
 * despawns.
 */
using UnityEngine;

public class ParticleControl : MonoBehaviour
{
    public ParticleSystem ParticleSystem;

    private void Awake()
    {
        // Requires a parent that carries a PoolItem.
        transform.parent.GetComponent<PoolItem>().OnDespawnDelegate += TurnOffParticleSystem;
    }

    public void SetParticleSystem(bool value)
    {
        if (value)
            ParticleSystem.Play();
            
        else
            ParticleSystem.Stop();
    }
    
    public void TurnOnParticleSystem()
    {
    	SetParticleSystem(true);
    }
    
    public void TurnOffParticleSystem()
    {
    	SetParticleSystem(false);
    }
}
