/*
 * Stops particles at the moment they enter this particle system's trigger volume and cuts their
 * remaining life to one second. The system is looked up on enable, and the pass runs in edit mode
 * too.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class FadeOutParticleOnCollision : MonoBehaviour
{
   ParticleSystem ps;
  
   /// <summary>
   /// Reused buffer that GetTriggerParticles refills on each trigger callback, so no list is
   /// allocated per event.
   /// </summary>
   List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();
   List<ParticleSystem.Particle> exit = new List<ParticleSystem.Particle>();
	
   void OnEnable()
   {
      ps = GetComponent<ParticleSystem>();
   }
        
   void OnParticleTrigger()
   { 
      int numEnter = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);
	  
      for (int i = 0; i < numEnter; i++)
      {
		// Particle is a struct, so p is a copy and must be written back into the list after it is
		// edited.
		ParticleSystem.Particle p = enter[i];
		
		p.remainingLifetime = 1;
		p.velocity = Vector3.zero;
		p.angularVelocity = 0;
		p.angularVelocity3D = Vector3.zero;

		enter[i] = p;
      }
	  
	  // The edits only reach the live particles once the modified list is handed back to the
	  // system.
	  ps.SetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);
   }
}
