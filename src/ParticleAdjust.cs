/*
 * Scales, resets and copies the state of particle systems at runtime. On enable it can zero the
 * start rotation of the rotatePaticles list, and on Start it scales the particles list by the
 * inverse of CameraAdapter.mAdjustor. SynParticle pairs this component's systems with another
 * ParticleAdjust's systems by index and copies their live particles, shifted by the offset between
 * the two transforms. IncreaseLayer moves the renderers in the sorting order.
 */
using UnityEngine;

public class ParticleAdjust : MonoBehaviour
{
    public ParticleSystem [] particles;
    public ParticleSystem [] rotatePaticles;

    public bool bRotate = false;

    /// <summary>
    /// Runs on every enable, not just the first, so the rotation reset is applied again each time
    /// the object is re-enabled.
    /// </summary>
    void OnEnable()
    {
        if (bRotate)
            rotate();
    }
	void Start () {
        if (particles.Length > 0)
        {            
            // For example, if mAdjustor is 2 the factor is 0.5, which halves each start size.
            SetPariticleSize(1.0f / CameraAdapter.mAdjustor);
        }
	}

    public void rotate()
    {
        for (int i = 0; i < rotatePaticles.Length; i++)
        {
            rotatePaticles[i].startRotation = 0;
        }
    }

    /// <summary>
    /// Multiplies rather than assigns, so repeated calls compound: 0.5 applied twice gives a
    /// quarter of the original size. Null entries are skipped.
    /// </summary>
    public void SetPariticleSize(float size)
    {
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i] == null)
                continue;

            if (particles[i].shape.shapeType != ParticleSystemShapeType.BoxEdge)
            {
                particles[i].startSize *= size;
            }
            else
            {
                // Box-edge emitters are scaled through the transform's local scale, which also
                // scales any child objects, instead of through the start size.
                particles[i].transform.localScale *= size;
            }
        }
    }


    /// <summary>
    /// Index i of source.particles is paired with index i of particles, so the source array must
    /// have at least as many entries as this one.
    /// </summary>
    public void SynParticle(ParticleAdjust source)
    {        
        for (int i = 0; i < particles.Length; i++)
        {
            ParticleSystem.Particle[] srcParticles = new ParticleSystem.Particle[source.particles[i].particleCount];
            source.particles[i].GetParticles(srcParticles);

            ParticleSystem.Particle[] desParticles = new ParticleSystem.Particle[source.particles[i].particleCount];
            particles[i].GetParticles(desParticles);
            for (int j = 0; j < srcParticles.Length; j++)
            {
                desParticles[j].angularVelocity = srcParticles[j].angularVelocity;
                desParticles[j].angularVelocity3D = srcParticles[j].angularVelocity3D;
                desParticles[j].axisOfRotation = srcParticles[j].axisOfRotation;
                // The offset keeps each particle in the same place relative to its owner. If this
                // object is at (5,0,0) and the source is at the origin, a source particle at
                // (1,1,0) is placed at (6,1,0).
                desParticles[j].position = srcParticles[j].position + (transform.position - source.transform.position);
                desParticles[j].randomSeed = srcParticles[j].randomSeed;
                desParticles[j].remainingLifetime = srcParticles[j].remainingLifetime;
                desParticles[j].rotation = srcParticles[j].rotation;
                desParticles[j].rotation3D = srcParticles[j].rotation3D;
                desParticles[j].velocity = srcParticles[j].velocity;
                desParticles[j].size = srcParticles[j].size;
            }

            // Replaces the live particles with the copied array, then copies the playback time so
            // emission continues in step with the source.
            particles[i].SetParticles(desParticles, desParticles.Length);
            particles[i].time = source.particles[i].time;
        }
    }

    /// <summary>
    /// Adds to the existing sorting order, so calls stack and negative values lower the order. Null
    /// entries are skipped.
    /// </summary>
    public void IncreaseLayer(int layer)
    {
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i] != null)
                particles[i].GetComponent<Renderer>().sortingOrder += layer;
        }
    }
}
