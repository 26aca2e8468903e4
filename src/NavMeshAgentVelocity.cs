/*
 * Freezes and later restores components under a GameObject during a game pause. SetPause acts only
 * when the requested state differs from the last one. Pause collects awake Rigidbody2D, enabled
 * NavMeshAgent, playing ParticleSystem (from EffectManager's hierarchy and this one), enabled
 * Animator and enabled MonoBehaviour components, saves the motion values needed, and stops each.
 * Resume walks the same arrays to restart them. The small snapshot classes hold values read at
 * pause time, index-aligned with their component arrays, and anything on a GameObject listed in
 * ignoreGameObjects is left running.
 */
using UnityEngine;
using UnityEngine.AI;

namespace LORNEREX
{
    public class RigidbodyVelocity
    {
        public Vector3 velocity;
        public float angularVeloccity;
        public RigidbodyVelocity(Rigidbody2D rigidbody)
        {
            // Rigidbody2D.velocity is a Vector2, so the stored Vector3 has z of 0 and only x and y
            // go back on resume.
            velocity = rigidbody.velocity;
            angularVeloccity = rigidbody.angularVelocity;
        }
    }

    public class NavMeshAgentVelocity
    {
        public Vector3 velocity;
        public NavMeshAgentVelocity(NavMeshAgent agent)
        {
            velocity = agent.velocity;
        }
    }

    public class ParticleSystemIsPlay
    {
        public bool isPlay;
        public ParticleSystemIsPlay(ParticleSystem particle)
        {
            isPlay = particle.isPlaying;
        }

    }

    public class PausableObjects : MonoBehaviour
    {
        /// <summary>
        /// Both flags start false, so an initial SetPause(false) does nothing and Resume is reached
        /// only after a Pause has filled the arrays.
        /// </summary>
        private bool pausing;
        private bool prevPausing;

        /// <summary>
        /// Matching is by exact GameObject, so a component on a child of a listed object is still
        /// paused.
        /// </summary>
        public GameObject[]     ignoreGameObjects;

        RigidbodyVelocity[]     rigidbodyVelocities;
        private Rigidbody2D[]      pausingRigidbodies;
        NavMeshAgentVelocity[]  navMeshAgentVelocities;
        private NavMeshAgent[] pausingNavMeshAgents;
        ParticleSystemIsPlay[]  particleSystemIsPlays;
        private ParticleSystem[] pausingParticleSystems;
        private Animator[] pausingAnimators;
        private MonoBehaviour[] pausingMonoBehaviours;

        public void SetPause(bool tf)
        {
            pausing = tf;
            if (prevPausing != pausing)
            {
                if (pausing)
                {
                    Pause();
                }
                else
                {
                    Resume();
                }

                prevPausing = pausing;
            }
        }

        void Pause()
        {
			AudioManager.Instance.PauseAllSEAndVoice(true);
            // Sleeping bodies are skipped, so only bodies awake at pause time are put to sleep and
            // later woken. Their velocities are read before Sleep so Resume can write them back.
            pausingRigidbodies = System.Array.FindAll(transform.GetComponentsInChildren<Rigidbody2D>(),
                obj => !obj.IsSleeping() && System.Array.FindIndex(ignoreGameObjects, (gameObject) => gameObject == obj.gameObject) < 0
            );
            rigidbodyVelocities = new RigidbodyVelocity[pausingRigidbodies.Length];
            for (int i = 0; i < pausingRigidbodies.Length; ++i)
            {
                rigidbodyVelocities[i] = new RigidbodyVelocity(pausingRigidbodies[i]);
                 pausingRigidbodies[i].Sleep();
            }

            // Disabling an agent stops it. Its velocity is read first because Resume re-enables
            // the agent and then assigns the saved value.
            pausingNavMeshAgents = System.Array.FindAll(transform.GetComponentsInChildren<NavMeshAgent>(),
                obj => obj.enabled && System.Array.FindIndex(ignoreGameObjects, (gameObject) => gameObject == obj.gameObject) < 0
            );
            navMeshAgentVelocities = new NavMeshAgentVelocity[pausingNavMeshAgents.Length];
            for (int i = 0; i < pausingNavMeshAgents.Length; ++i)
            {
                navMeshAgentVelocities[i] = new NavMeshAgentVelocity(pausingNavMeshAgents[i]);
                pausingNavMeshAgents[i].enabled = false;
            }

            // Playing systems from EffectManager's hierarchy come first, then those from this
            // hierarchy, joined into one list. EffectManager.Instance must exist when Pause runs.
            pausingParticleSystems = System.Array.FindAll( EffectManager.Instance.transform.GetComponentsInChildren<ParticleSystem>(),
                obj => obj.isPlaying && System.Array.FindIndex(ignoreGameObjects, (gameObject) => gameObject == obj.gameObject) < 0
            );
			var temp = new System.Collections.Generic.List<ParticleSystem> (pausingParticleSystems);
			pausingParticleSystems = System.Array.FindAll( transform.GetComponentsInChildren<ParticleSystem>(),
				obj => obj.isPlaying && System.Array.FindIndex( ignoreGameObjects, (gameObject) => gameObject == obj.gameObject) < 0);
			temp.AddRange (pausingParticleSystems);
			pausingParticleSystems = temp.ToArray ();
				
            particleSystemIsPlays = new ParticleSystemIsPlay[pausingParticleSystems.Length];
            for (int i = 0; i < pausingParticleSystems.Length; ++i)
            {
                particleSystemIsPlays[i] = new ParticleSystemIsPlay(pausingParticleSystems[i]);
                // Pause(false) affects only this system; child systems are paused only if they are
                // playing themselves and therefore in the list.
                pausingParticleSystems[i].Pause(false);
            }

            pausingAnimators = System.Array.FindAll(transform.GetComponentsInChildren<Animator>(),
                obj => obj.enabled && obj != this && System.Array.FindIndex(ignoreGameObjects, (gameObject) => gameObject == obj.gameObject) < 0
            );
            foreach (var animator in pausingAnimators)
            {
                animator.enabled = false;
            }

            // MonoBehaviours on GameObjects that carry an AttachEffect or a BossModelController
            // are left enabled, as is this PausableObjects itself.
            pausingMonoBehaviours = System.Array.FindAll(transform.GetComponentsInChildren<MonoBehaviour>(),
                obj => obj.enabled && obj != this && obj.GetComponent<AttachEffect>() == null && obj.GetComponent<BossModelController>() == null && System.Array.FindIndex(ignoreGameObjects, (gameObject) => gameObject == obj.gameObject) < 0
            );
            foreach (var monoBehaviour in pausingMonoBehaviours)
            {
                // IPausableObject is looked up on the GameObject, not on this behaviour, so a
                // GameObject with several enabled scripts gets Pause once per script.
                var pausable = monoBehaviour.GetComponent<IPausableObject>();
                if(pausable != null) { pausable.Pause(); }
                monoBehaviour.enabled = false;
            }

        }

        void Resume()
        {
            AudioManager.Instance.PauseAllSEAndVoice(false);

            // Index i restores the body captured at the same index; WakeUp comes first and the
            // saved velocities are then written back.
            for (int i = 0; i < pausingRigidbodies.Length; ++i)
            {
                pausingRigidbodies[i].WakeUp();
                pausingRigidbodies[i].velocity = rigidbodyVelocities[i].velocity;
                pausingRigidbodies[i].angularVelocity = rigidbodyVelocities[i].angularVeloccity;
            }

            for (int i = 0; i < pausingNavMeshAgents.Length; ++i)
            {
                pausingNavMeshAgents[i].enabled = true;
                pausingNavMeshAgents[i].velocity = navMeshAgentVelocities[i].velocity;
            }

            // Every collected system is replayed, and Play(false) restarts only that system.
            for (int i = 0; i < pausingParticleSystems.Length; ++i)
            {
                pausingParticleSystems[i].Play(false);
            }

            foreach (var animator in pausingAnimators)
            {
                animator.enabled = true;
            }

            foreach (var monoBehaviour in pausingMonoBehaviours)
            {
                // Behaviours destroyed while paused compare equal to null under Unity's overload
                // and are skipped.
                if(monoBehaviour == null)
                    continue;
                
                var pausable = monoBehaviour.GetComponent<IPausableObject>();
                if(pausable != null) { pausable.Resume(); }
                monoBehaviour.enabled = true;
            }

        }
    }
}
