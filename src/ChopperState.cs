/// <summary>Order matters: states before RESPAWNING face left; sent as a byte.</summary>
public enum ChopperState {
	LANDED_LEFT, FLY_LEFT, FALL_LEFT, RESPAWNING, LANDED_RIGHT, FLY_RIGHT, FALL_RIGHT
}
