/// <summary>Owns spawned mountains.</summary>
public interface MountainContainer {
	void handleMountainRemoved(DynamicMountain mountain);
}
