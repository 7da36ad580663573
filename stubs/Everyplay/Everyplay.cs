// Stand-in for the Everyplay video-sharing SDK on a device that records: plain, no frames; recording state and metadata kept, calls logged.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay {
	static bool recording;
	static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

	/// <summary>A new handler is told at once that recording is supported.</summary>
	public static event Action<bool> ReadyForRecording {
		add { value(true); }
		remove { }
	}
	public static event Action RecordingStopped;
	public static event Action<int> UploadDidStart, UploadDidComplete;
	public static event Action<int, float> UploadDidProgress;

	public static bool IsRecording() { return recording; }

	public static void StartRecording() {
		recording = true;
		Debug.Log("Everyplay: recording");
	}

	public static void StopRecording() {
		recording = false;
		Debug.Log("Everyplay: recording stopped");
		RecordingStopped?.Invoke();
	}

	public static void SetMetadata(string key, object value) { metadata[key] = value; }

	public static void ShowSharingModal() {
		object content;
		metadata.TryGetValue("content", out content);
		Debug.Log("Everyplay: sharing the last recording: " + content);
	}

	public static void Show() { Debug.Log("Everyplay: community"); }

	/// <summary>Host only: a new run, nothing recorded.</summary>
	public static void Clear() {
		recording = false;
		metadata.Clear();
	}
}

public class EveryplayAnimatedThumbnail : MonoBehaviour { }

public class EveryplayThumbnailPool : MonoBehaviour { }
