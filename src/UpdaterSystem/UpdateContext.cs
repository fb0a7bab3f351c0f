/*
 * Carries an Updater and a scaled dt; Update forwards to UpdateTarget.
 */
namespace Utility.UpdaterSystem
{
	public struct UpdateContext
	{
		public Updater updater;
		public float dt;

		public void Update(IUpdatable updatable)
		{
			updater.UpdateTarget(updatable);
		}
	}
}
