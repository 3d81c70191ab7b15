// Stand-in for UnityEngine.ParticleSystem (Unity 4 engine): keeps its particles, ages and emits them as game time passes, draws nothing; not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float size { get; set; }
		}

		// Unity's defaults for a new system.
		public float startLifetime = 5f, startSize = 1f, startSpeed = 5f, emissionRate = 10f, duration = 5f;
		public bool loop = true, enableEmission = true;

		List<Particle> m_particles;
		int m_owner;
		bool m_playing = true;
		float m_playStart, m_lastTime, m_emitCarry;

		public bool isPlaying { get { Advance(); return m_playing; } }
		public int particleCount { get { Advance(); return m_particles.Count; } }

		public void Play(bool _withChildren = true) { foreach (ParticleSystem s in Systems(_withChildren)) s.PlaySelf(); }
		public void Stop(bool _withChildren = true) { foreach (ParticleSystem s in Systems(_withChildren)) { s.Advance(); s.m_playing = false; } }
		public void Clear(bool _withChildren = true) { foreach (ParticleSystem s in Systems(_withChildren)) { s.Advance(); s.m_particles.Clear(); } }

		// Particles live in the system's local space (Unity 4's default), leaving the origin along +z.
		public void Emit(int _count) { Advance(); Spawn(_count); }

		void Spawn(int _count)
		{
			for (int i = 0; i < _count; i++)
				m_particles.Add(new Particle { velocity = Vector3.forward * startSpeed, lifetime = startLifetime, startLifetime = startLifetime, size = startSize });
		}

		public int GetParticles(Particle[] _particles)
		{
			Advance();
			int n = System.Math.Min(_particles.Length, m_particles.Count);
			m_particles.CopyTo(0, _particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] _particles, int _size)
		{
			Advance();
			m_particles.Clear();
			for (int i = 0; i < _size && i < _particles.Length; i++) m_particles.Add(_particles[i]);
		}

		IEnumerable<ParticleSystem> Systems(bool _withChildren) { return _withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

		void PlaySelf()
		{
			Advance();
			if (m_playing) return;
			m_playing = true;
			m_playStart = Time.time;
		}

		// Brings the system up to Time.time: particles age, move and die; a playing system emits emissionRate a second
		// (for one duration unless it loops). The particle list is made per system, also after Instantiate copied it.
		void Advance()
		{
			float now = Time.time;
			if (m_owner != GetInstanceID())
			{
				m_particles = m_particles == null ? new List<Particle>() : new List<Particle>(m_particles);
				m_owner = GetInstanceID();
				m_lastTime = m_playStart = now;
			}
			float dt = now - m_lastTime;
			m_lastTime = now;
			if (dt <= 0f) return;
			for (int i = m_particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_particles[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				if (p.lifetime <= 0f) m_particles.RemoveAt(i);
				else m_particles[i] = p;
			}
			if (!m_playing) return;
			if (enableEmission && (loop || now - m_playStart < duration))
			{
				m_emitCarry += emissionRate * dt;
				int n = (int)m_emitCarry;
				m_emitCarry -= n;
				Spawn(n);
			}
			else if (!loop && m_particles.Count == 0) m_playing = false;
		}
	}
}
