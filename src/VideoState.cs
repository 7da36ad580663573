/// <summary>
/// Names two video states; WATCH_TO_SKIP comes first, with value 0.
/// </summary>
public enum VideoState {
	WATCH_TO_SKIP, WATCH_TO_EARN_100
}
