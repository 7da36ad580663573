// Stand-in for the Everyplay video-sharing SDK: recording is not supported here; each call is logged.
using System;
using UnityEngine;

public static class Everyplay {
	public static event Action<bool> ReadyForRecording;
	public static event Action RecordingStopped;
	public static event Action<int> UploadDidStart, UploadDidComplete;
	public static event Action<int, float> UploadDidProgress;

	public static bool IsRecording() { return false; }
	public static void StartRecording() { Debug.Log("Everyplay: recording not supported"); }
	public static void StopRecording() { Debug.Log("Everyplay: stop recording"); }
	public static void SetMetadata(string key, object value) { Debug.Log("Everyplay: metadata " + key + " = " + value); }
	public static void ShowSharingModal() { Debug.Log("Everyplay: sharing modal"); }
	public static void Show() { Debug.Log("Everyplay: community"); }
}

public class EveryplayAnimatedThumbnail : MonoBehaviour { }

public class EveryplayThumbnailPool : MonoBehaviour { }
