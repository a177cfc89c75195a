// Stand-in for the Unity engine (UnityEngine): particles (ParticleSystem).
// Nothing is drawn: a system counts the particles emitted into it.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		int count;

		// The particles emitted so far (none ever die in the stand-in).
		public int particleCount { get { return count; } }

		public void Emit(int count)
		{
			this.count += count;
		}
	}
}
