using TabTale;

/// <summary>The signals of a sync of the player's model with the server: started, and completed (true when data came down).</summary>
public class ModelSync {

	public Signal modelSyncStartSignal = new Signal();
	public Signal<bool> modelSyncCompletedSignal = new Signal<bool>();
}
