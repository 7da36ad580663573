// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): Obscured types holding the plain value, no encoding.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes {
	public struct ObscuredInt {
		int value;
		public static implicit operator ObscuredInt(int v) { return new ObscuredInt { value = v }; }
		public static implicit operator int(ObscuredInt v) { return v.value; }
		public override string ToString() { return value.ToString(); }
	}

	public struct ObscuredFloat {
		float value;
		public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat { value = v }; }
		public static implicit operator float(ObscuredFloat v) { return v.value; }
		public override string ToString() { return value.ToString(); }
	}

	public struct ObscuredBool {
		bool value;
		public static implicit operator ObscuredBool(bool v) { return new ObscuredBool { value = v }; }
		public static implicit operator bool(ObscuredBool v) { return v.value; }
		public override string ToString() { return value.ToString(); }
	}

	public sealed class ObscuredString {
		readonly string value;
		ObscuredString(string v) { value = v; }
		public static implicit operator ObscuredString(string v) { return v == null ? null : new ObscuredString(v); }
		public static implicit operator string(ObscuredString v) { return v == null ? null : v.value; }
		public override string ToString() { return value; }
	}
}

namespace CodeStage.AntiCheat.Detectors {
	/// <summary>Nothing here detects cheating, so the callback never fires.</summary>
	public static class ObscuredCheatingDetector {
		public static void StartDetection(Action callback) { }
	}
}
