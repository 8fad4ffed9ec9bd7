/*
 * Wraps a native recording settings object: the public constructor allocates one natively and owns
 * it, and each property get or set goes straight to the native fields, so nothing is cached on
 * this side. Release frees owned memory once under a lock and then zeroes the handle.
 */
using System;
using System.Runtime.InteropServices;

public class slsc_RecordingSettings : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal slsc_RecordingSettings(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slsc_RecordingSettings obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slsc_RecordingSettings() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        // A wrapper that does not own its pointer only drops it here; the native object is left
        // alone.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SCANmotionControlPINVOKE.delete_slsc_RecordingSettings(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public double SamplingPeriod {
    set {
      SCANmotionControlPINVOKE.slsc_RecordingSettings_SamplingPeriod_set(swigCPtr, value);
    } 
    get {
      double ret = SCANmotionControlPINVOKE.slsc_RecordingSettings_SamplingPeriod_get(swigCPtr);
      return ret;
    } 
  }

  public bool RingBufferModeEnabled {
    set {
      SCANmotionControlPINVOKE.slsc_RecordingSettings_RingBufferModeEnabled_set(swigCPtr, value);
    } 
    get {
      bool ret = SCANmotionControlPINVOKE.slsc_RecordingSettings_RingBufferModeEnabled_get(swigCPtr);
      return ret;
    } 
  }

  /// <summary>
  /// Passing true marks the new object as owned, so Dispose or the finalizer deletes it natively.
  /// </summary>
  public slsc_RecordingSettings() : this(SCANmotionControlPINVOKE.new_slsc_RecordingSettings(), true) {
  }

}
