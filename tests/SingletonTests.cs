/*
 * Checks that SynapseBehaviourSingleton keeps the first component as Instance, removes a later
 * duplicate component but not its GameObject, and clears HasInstance after the first is destroyed.
 */
using DorvaDex;
using UnityEngine;
using Xunit;

namespace Tests {
	public class SingletonTests : EngineTest {
		class Probe : SynapseBehaviourSingleton<Probe> {
		}

		[Fact]
		public void ASecondInstanceRemovesItselfAndTheFirstStays() {
			Probe first = new GameObject("first").AddComponent<Probe>();
			GameObject other = new GameObject("second");
			Probe second = other.AddComponent<Probe>();

			Assert.Same(first, Probe.Instance);
			// Unity's overloaded equality reports a destroyed component as null.
			Assert.True(second == null);
			Assert.True(other != null);

			Object.Destroy(first.gameObject);
			// Object.Destroy takes effect at the end of the frame, so a frame must run before
			// HasInstance can drop.
			EngineLoop.Frame();
			Assert.False(Probe.HasInstance);
		}
	}
}
