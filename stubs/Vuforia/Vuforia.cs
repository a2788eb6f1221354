// Stand-in for the Vuforia AR engine and its sample DefaultTrackableEventHandler: no camera or
// tracking. A marker is found or lost when the start's typed command calls SetStatus on its
// TrackableBehaviour; virtual buttons are pressed the same way with SetPressed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public interface IVirtualButtonEventHandler
    {
        void OnButtonPressed(VirtualButtonBehaviour vb);
        void OnButtonReleased(VirtualButtonBehaviour vb);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NO_POSE = -1, LIMITED = 0, DETECTED = 1, TRACKED = 2, EXTENDED_TRACKED = 3 }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        Status seen = Status.NO_POSE;

        public Status CurrentStatus { get; private set; } = Status.NO_POSE;
        public string TrackableName => name;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { if (!handlers.Contains(handler)) handlers.Add(handler); }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Remove(handler);

        /// <summary>The marker is seen (TRACKED) or lost (NO_POSE): called by the start's typed commands.</summary>
        public void SetStatus(Status status)
        {
            seen = status;
            Report(true);
        }

        /// <summary>What the camera reports of the marker: nothing while the scene's AR camera is stopped.</summary>
        internal void Report(bool always)
        {
            VuforiaBehaviour camera = FindObjectOfType<VuforiaBehaviour>(true);
            Status previous = CurrentStatus;
            CurrentStatus = camera != null && !camera.isActiveAndEnabled ? Status.NO_POSE : seen;
            if (always || previous != CurrentStatus)
                foreach (ITrackableEventHandler h in handlers.ToArray()) h.OnTrackableStateChanged(previous, CurrentStatus);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour { }

    /// <summary>A VuMark: a marker printed with a number, which it reads and reports each frame while it is tracked.</summary>
    public class VuMarkBehaviour : TrackableBehaviour
    {
        public long NumericValue;
        public event Action VuMarkTracked;

        void Update()
        {
            if (CurrentStatus == Status.TRACKED) VuMarkTracked?.Invoke();
        }
    }

    public class VirtualButtonBehaviour : MonoBehaviour
    {
        readonly List<IVirtualButtonEventHandler> handlers = new List<IVirtualButtonEventHandler>();

        public bool Pressed { get; private set; }
        public string VirtualButtonName => name;

        public void RegisterEventHandler(IVirtualButtonEventHandler handler) { if (!handlers.Contains(handler)) handlers.Add(handler); }

        public bool UnregisterEventHandler(IVirtualButtonEventHandler handler) => handlers.Remove(handler);

        /// <summary>Presses or releases the button: called by the start's typed commands.</summary>
        public void SetPressed(bool pressed)
        {
            if (Pressed == pressed) return;
            Pressed = pressed;
            foreach (IVirtualButtonEventHandler h in handlers.ToArray())
                if (pressed) h.OnButtonPressed(this); else h.OnButtonReleased(this);
        }
    }

    public class VuforiaBehaviour : MonoBehaviour
    {
        public static VuforiaBehaviour Instance => FindObjectOfType<VuforiaBehaviour>();

        /// <summary>A stopped camera sees no marker: each is lost while it is off, and seen again when it is back on.</summary>
        void OnEnable() => ReportAll();
        void OnDisable() => ReportAll();
        static void ReportAll() { foreach (TrackableBehaviour t in FindObjectsOfType<TrackableBehaviour>(true)) t.Report(false); }
    }

    public class VuforiaRuntime
    {
        public static VuforiaRuntime Instance { get; } = new VuforiaRuntime();
        public bool HasInitialized { get; private set; }
        public void InitVuforia() => HasInitialized = true;
        public void Deinit() => HasInitialized = false;
    }

    public class VuforiaARController
    {
        public enum WorldCenterMode { SPECIFIC_TARGET = 0, FIRST_TARGET = 1, CAMERA = 2, DEVICE = 3 }

        public static VuforiaARController Instance { get; } = new VuforiaARController();
        public WorldCenterMode CurrentWorldCenterMode { get; private set; } = WorldCenterMode.FIRST_TARGET;
        public TrackableBehaviour WorldCenter { get; private set; }

        public void SetWorldCenterMode(WorldCenterMode mode) => CurrentWorldCenterMode = mode;
        public void SetWorldCenter(TrackableBehaviour trackable) => WorldCenter = trackable;
        public void RegisterVuforiaStartedCallback(Action callback) => callback?.Invoke();
        public void RegisterOnPauseCallback(Action<bool> callback) { }
        public void UnregisterVuforiaStartedCallback(Action callback) { }
        public void UnregisterOnPauseCallback(Action<bool> callback) { }
    }

    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL = 0, FOCUS_MODE_TRIGGERAUTO = 1, FOCUS_MODE_CONTINUOUSAUTO = 2, FOCUS_MODE_INFINITY = 3, FOCUS_MODE_MACRO = 4 }

        public static CameraDevice Instance { get; } = new CameraDevice();
        public FocusMode CurrentFocusMode { get; private set; }
        public bool SetFocusMode(FocusMode mode) { CurrentFocusMode = mode; return true; }
    }
}

/// <summary>Vuforia's sample handler: on the marker's state change it calls OnTrackingFound or OnTrackingLost.</summary>
public class DefaultTrackableEventHandler : MonoBehaviour, Vuforia.ITrackableEventHandler
{
    protected Vuforia.TrackableBehaviour mTrackableBehaviour;

    protected virtual void Start()
    {
        mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour>();
        if (mTrackableBehaviour) mTrackableBehaviour.RegisterTrackableEventHandler(this);
    }

    protected virtual void OnDestroy()
    {
        if (mTrackableBehaviour) mTrackableBehaviour.UnregisterTrackableEventHandler(this);
    }

    public void OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status previousStatus, Vuforia.TrackableBehaviour.Status newStatus)
    {
        if (newStatus == Vuforia.TrackableBehaviour.Status.DETECTED || newStatus == Vuforia.TrackableBehaviour.Status.TRACKED ||
            newStatus == Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED)
            OnTrackingFound();
        else if (previousStatus == Vuforia.TrackableBehaviour.Status.TRACKED && newStatus == Vuforia.TrackableBehaviour.Status.NO_POSE)
            OnTrackingLost();
        else
            OnTrackingLost();
    }

    protected virtual void OnTrackingFound() { }

    protected virtual void OnTrackingLost() { }
}
