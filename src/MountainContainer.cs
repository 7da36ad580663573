/// <summary>
/// Owns spawned mountains and is told when one is removed.
/// </summary>
public interface MountainContainer {
	void handleMountainRemoved(DynamicMountain mountain);
}
