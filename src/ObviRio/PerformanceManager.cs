using ObviRio;
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.SynDebug;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

// A performance report service data object
public class ServicePerformanceSettings : ServiceData {
	public readonly int sendInterval;
	public readonly List<string> sections;

	public ServicePerformanceSettings() {
		sendInterval = 30;
		sections = new List<string>() { "full_session" };
	}

	public ServicePerformanceSettings(JSONObject json) {
		json.FieldValue("send_interval", out sendInterval, 0);
		json.FieldValue("section", out sections);
	}

	public override IServiceData Create(JSONObject json) {
		return new ServicePerformanceSettings(json);
	}
}

// A Manager for checking Memory FPS
public class PerformanceManager : AbstractManager {
	#region Nested Classes

	class SegmentData {
		public bool paused = false;

		public string id = null;
		public int eventCount = 0;

		public int frameCount = 0;
		public double frameTime = 0.0;
		public int fpsSpike25Count = 0;
		public int fpsSpike50Count = 0;
		public double minFrameTime = double.PositiveInfinity;
		public double maxFrameTime = 0.0;

		public long maxMemoryBytes = 0;
		public long? startMemoryBytes = null;
		public int deltaMemoryCount = 0;
		public long deltaMemoryBytes = 0;

		public double beginTime = -1.0;
		public double duration = 0.0;

		public double loadTimeBegin = -1.0;
		public int loadTimeCount = 0;
		public double loadTimeSum = 0.0;
		public double loadTimeMax = 0.0;

		public float batteryLevelBegin = -1.0f;
		public float totalBatteryDrain = 0.0f;

		public void SampleFrameTime() {
			frameCount++;
			frameTime += Time.unscaledDeltaTime;
			minFrameTime = Math.Min(minFrameTime, Time.unscaledDeltaTime);
			maxFrameTime = Math.Max(maxFrameTime, Time.unscaledDeltaTime);
			double avgFrameTime = frameTime / frameCount;
			// Hack: disregard spikes in the first 50 frames
			if (frameCount > 50) {
				if (Time.unscaledDeltaTime > avgFrameTime * 1.5) {
					fpsSpike50Count++;
				}
				if (Time.unscaledDeltaTime > avgFrameTime * 1.25) {
					fpsSpike25Count++;
				}
			}
		}

		public void SampleMemory(bool calcDelta = false) {
			long currentMemoryBytes = GetRealMemoryUsageBytes();
			maxMemoryBytes = Math.Max(maxMemoryBytes, currentMemoryBytes);
			if (!startMemoryBytes.HasValue) {
				startMemoryBytes = currentMemoryBytes;
			} else if (calcDelta) {
				deltaMemoryBytes += currentMemoryBytes - startMemoryBytes.Value;
				deltaMemoryCount++;
			}
		}
	}

	class LowMemoryException : Exception {
		public LowMemoryException() { }
	}

	#endregion

	#region Fields

	// Memory sampling
	[DllImport("__Internal", EntryPoint = "_GetRealMemoryUsageBytes")]

	public static extern int _GetRealMemoryUsageBytes();

	private static long previousBytesMeasured = 0;
	private static long previousBytesMeasuredFrame = 0;

	private static long bytesPerMB = 1024 * 1024;
	public static LocalPref_bool measureMemory = new LocalPref_bool("measureMemory", false);

	private List<SegmentData> reportingSegments = new List<SegmentData>();
	private JSONObject dataQueue = new JSONObject(JSONObject.Type.ARRAY);

	// FPS stuffs
	private float[] frameTimes = new float[25];
	private int? buildRevision;
	private int frameTimesIndex = 0;

	// Battery Stuffs
	private float previousBatteryMeasured = -1;
	private float totalBatteryDrain = 0.0f;

	public Action<float, float, float> UpdatePerformanceDisplay;

	// Memory sampling
	private static long androidMemoryBytes = 0;

	// Settings
	private ServicePerformanceSettings settings = new ServicePerformanceSettings();
	private float sendDataLastTriggered = float.PositiveInfinity;

	#endregion

	#region Properties

	// Returns the average frame time in milliseconds
	public float FrameTime {
		get {
			// Average the frame times
			float runningTime = 0f;
			for (int i = 0; i < frameTimes.Length; ++i) {
				runningTime += frameTimes[i];
			}
			return runningTime / frameTimes.Length;
		}
	}

	// Returns the current FPS
	public float FPS {
		get {
			// Convert to frequency
			return 1000f / FrameTime;
		}
	}

	private float BatteryLevel {
		get {
			return SystemInfo.batteryStatus == BatteryStatus.Unplugged ? SystemInfo.batteryLevel : -1;
		}
	}

	#endregion

	public string GetWorldMapSection(string mapName) {
		string section = "world_map_" + mapName.ToLower();
		if (settings.sections.Contains(section)) {
			return section;
		} else {
			return "world_map";
		}
	}

	public override void OnAPIResponse(JSONObject json) {
		json.Path("config_data").FieldValue("performance_settings", ref settings);
	}

	private AndroidJavaClass AndroidPerformanceUtility {
		get {
			return new AndroidJavaClass("com.zaldatragames.zaldatrautility.PerformanceUtility");
		}
	}

	#region MonoBehaviours

	private void Start() {
		// Reset our timer
		sendDataLastTriggered = Time.realtimeSinceStartup;

		BeginReporting("full_session");

		// Initialize memory monitoring for Android
#if UNITY_ANDROID && !UNITY_EDITOR
		AndroidPerformanceUtility.CallStatic("BeginMemoryMonitoring", 1000L);
#endif

#if UNITY_ANDROID || UNITY_EDITOR
#pragma warning disable 0168 // warning #0168: the variable 'e' is declared but never used

		try {
			buildRevision = Int32.Parse(AppInfo.Revision);
        } catch (Exception e) {
			buildRevision = null;
        }

#pragma warning restore 0168
#endif
	}

	private void Update() {
		float frameTime = Time.unscaledDeltaTime * 1000.0f;
		frameTimes[frameTimesIndex] = frameTime;

		frameTimesIndex = (frameTimesIndex + 1) % frameTimes.Length;

		// Let the debug controller know the new estimates.
		// Debug controller may be null, we need to check.
		if (UpdatePerformanceDisplay != null) {
			UpdatePerformanceDisplay(FPS, (float)previousBytesMeasured / (float)bytesPerMB, totalBatteryDrain);
		}

		for (int i = 0; i < reportingSegments.Count; i++) {
			var segment = reportingSegments[i];
			if (segment.paused) {
				continue;
			}
			reportingSegments[i].SampleFrameTime();
		}

		if (Time.realtimeSinceStartup - sendDataLastTriggered > settings.sendInterval) {
			FlushData();
			SendPerformanceData();
		}
	}

	#endregion

	#region AbstractManager

	public override void PreInit() { }

	public override void Startup() {
		Application.lowMemory += ReportLowMemory;
		DorvaDex.PopupManager.PerformanceTrackingOnBeginLoad += OnBeginLoadPopup;
		DorvaDex.PopupManager.PerformanceTrackingOnEndLoad += OnEndLoadPopup;
		DorvaDex.PopupManager.PerformanceTrackingOnClose += OnClosePopup;
		_status = TManagerStatus.STARTED;
	}

	public override void Shutdown() {
		_status = TManagerStatus.SHUTDOWN;
		Application.lowMemory -= ReportLowMemory;
		DorvaDex.PopupManager.PerformanceTrackingOnBeginLoad -= OnBeginLoadPopup;
		DorvaDex.PopupManager.PerformanceTrackingOnEndLoad -= OnEndLoadPopup;
		DorvaDex.PopupManager.PerformanceTrackingOnClose -= OnClosePopup;
	}

	private void OnApplicationPause(bool pause) {
		if (!pause) {
			BeginReporting("full_session");
		} else if (_status == TManagerStatus.STARTED) {
			OnApplicationQuit();
		}
	}

	[ContextMenu("Flush Data")]
	private void OnApplicationQuit() {
		while (reportingSegments.Count > 0) {
			PauseReporting(reportingSegments[0]);
			EndReporting(reportingSegments[0]);
		}
		SendPerformanceData();
	}
	#endregion

	#region PopupManager

	private string GetPopupSectionName(GameObject obj) {
		var name = obj.name.ToLower().Replace(' ', '_').Replace("(clone)", string.Empty);
		if (!settings.sections.Contains(name)) {
			name = "popup";
        }
		return name;
    }

	private void OnBeginLoadPopup(GameObject obj) {
		BeginReporting(GetPopupSectionName(obj));
	}

	private void OnEndLoadPopup(GameObject obj) {
		MarkLoadCompleted(GetPopupSectionName(obj));
	}

	private void OnClosePopup(GameObject obj) {
		PauseReporting(GetPopupSectionName(obj));
	}

	#endregion

	public void SampleMemory(bool calcDelta = false) {
		for (int i = 0; i < reportingSegments.Count; i++) {
			if (reportingSegments[i].paused) {
				continue;
			}
			reportingSegments[i].SampleMemory(calcDelta);
		}
	}

	public void BeginReporting(string id) {
		// Is this a special section?
		var isSpecial = settings.sections.Contains(id);
		if (!isSpecial) {
			return;
		}

		var data = GetSegmentData(id);
		if (data == null) {
			data = new SegmentData {
				id = id,
				paused = true
			};
			reportingSegments.Add(data);
		}

		if (data.paused) {
			data.paused = false;
			data.beginTime = Time.realtimeSinceStartup;
			data.loadTimeBegin = Time.realtimeSinceStartup;

			data.batteryLevelBegin = this.BatteryLevel;

			// Sample memory but don't add in a new delta
			SampleMemory();
		}
	}

	public void MarkLoadCompleted(string id) {
		var data = GetSegmentData(id);
		if (data == null) {
			return;
		}
		if (data.loadTimeBegin < 0) {
			return;
		}
		data.eventCount++;
		var loadTime = Time.realtimeSinceStartup - data.loadTimeBegin;
		data.loadTimeMax = Math.Max(data.loadTimeMax, loadTime);
		data.loadTimeCount++;
		data.loadTimeSum += loadTime;
		data.loadTimeBegin = -1;

		SampleMemory();
	}

	public void PauseReporting(string id) {
		var data = GetSegmentData(id);
		if (data != null) {
			PauseReporting(data);
		}
	}

	private void PauseReporting(SegmentData data) {
		if (data.paused) {
			return;
		}
		data.paused = true;
		data.duration += Time.realtimeSinceStartup - data.beginTime;

		var batteryLevel = this.BatteryLevel;
		float drain = data.batteryLevelBegin - batteryLevel;
		// If our battery drain is negative, then the player must have charged the battery.
		// We don't want to record that.
		if (drain > 0f) {
			data.totalBatteryDrain += drain;
		}

		// Sample memory and calculate delta
		SampleMemory(true);
	}

	public void EndReporting(string id) {
		var data = GetSegmentData(id);
		if (data != null) {
			EndReporting(data);
		}
	}

	private void EndReporting(SegmentData data) {
		JSONObject sample = new JSONObject(JSONObject.Type.OBJECT);
		sample.AddField("player_id", AbstractManagers.UserID);
		sample.AddField("device_type", SystemInfo.deviceModel);
		sample.AddField("client_version", AppInfo.ClientVersion);
		if (buildRevision != null) {
			sample.AddField("build_revision", buildRevision.Value);
		}

		sample.AddField("event_name", data.id);
		sample.AddField("event_count", data.eventCount);

		sample.AddField("avg_fps", Math.Round(data.frameCount / data.frameTime, 2));
		sample.AddField("fps_spike_25", data.fpsSpike25Count);
		sample.AddField("fps_spike_50", data.fpsSpike50Count);

		if (data.loadTimeCount > 0) {
			sample.AddField("load_time_avg", Math.Round(data.loadTimeSum / data.loadTimeCount, 2));
			sample.AddField("load_time_max", Math.Round(data.loadTimeMax, 2));
		}

		sample.AddField("duration", Math.Round(data.duration, 2));
		sample.AddField("session_duration", Math.Round(Time.realtimeSinceStartup, 2));

		if (data.deltaMemoryCount > 0) {
			sample.AddField("avg_delta_memory", Math.Round((float)data.deltaMemoryBytes / data.deltaMemoryCount / (float)bytesPerMB, 2));
		}
		if (data.maxMemoryBytes > 0) {
			sample.AddField("max_memory", Math.Round((float)data.maxMemoryBytes / (float)bytesPerMB, 2));
		}

		if (data.totalBatteryDrain > 0.0f) {
			sample.AddField("battery_drain", Mathf.RoundToInt(data.totalBatteryDrain * 100));
		}

		dataQueue.Add(sample);

		// Release resource
		reportingSegments.Remove(data);
	}

	private void FlushData() {
		for (int i = 0; i < reportingSegments.Count; i++) {
			if (!reportingSegments[i].paused) {
				continue;
			}
			EndReporting(reportingSegments[i--]);
		}
	}

	private void SendPerformanceData() {
		sendDataLastTriggered = Time.realtimeSinceStartup;
		if (dataQueue.list.Count == 0) {
			return;
		}

		StartCoroutine(ServerAPI.RecordPerformanceData(dataQueue));
		dataQueue.Clear();
		dataQueue.type = JSONObject.Type.ARRAY;
	}

	private SegmentData GetSegmentData(string id) {
		for (int i = 0; i < reportingSegments.Count; i++) {
			if (reportingSegments[i].id == id) {
				return reportingSegments[i];
			}
		}
		return null;
	}

	public static long GetRealMemoryUsageBytes() {
		if (previousBytesMeasuredFrame == Time.frameCount) {
			return previousBytesMeasured;
		}

		var bytes = -bytesPerMB;

#if UNITY_EDITOR

#elif UNITY_IOS
		bytes = _GetRealMemoryUsageBytes();
#elif UNITY_ANDROID
		bytes = androidMemoryBytes;
#endif

		previousBytesMeasured = bytes;
		previousBytesMeasuredFrame = Time.frameCount;

		return bytes;
	}

	public void AndroidMemoryCallback(string _args) {
		string[] args = _args.Split(',');

		androidMemoryBytes = Int64.Parse(args[1]);
	}

	private static void ReportLowMemory() {
		throw new LowMemoryException();
	}
}

namespace ObviRio {
	// Shortcut class for the logger
	public class Performance : _Log<Performance> { }
}
