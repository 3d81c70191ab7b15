/*
 * Holds particle lifetime and speed multipliers, both defaulting to 1.
 */
using UnityEngine;

public class ParticleSystemMultipliers
{
    public float LifeTime = 1;
    public float Speed = 1;
}
