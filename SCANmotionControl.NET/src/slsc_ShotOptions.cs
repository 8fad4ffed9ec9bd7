/*
 * Keeps shot settings in a native struct: a shot mode and a pre-shot duration as a double. Both
 * are read and written through SCANmotionControlPINVOKE with the stored pointer rather than held
 * in managed fields. The public constructor allocates and owns the struct, and Dispose or the
 * finalizer deletes it once, and only when owned.
 */
using System;
using System.Runtime.InteropServices;

public class slsc_ShotOptions : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal slsc_ShotOptions(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slsc_ShotOptions obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slsc_ShotOptions() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SCANmotionControlPINVOKE.delete_slsc_ShotOptions(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The enum crosses the native boundary as an int. A returned int outside slsc_ShotMode still
  /// casts without error, giving an unnamed value.
  /// </summary>
  public slsc_ShotMode Mode {
    set {
      SCANmotionControlPINVOKE.slsc_ShotOptions_Mode_set(swigCPtr, (int)value);
    } 
    get {
      slsc_ShotMode ret = (slsc_ShotMode)SCANmotionControlPINVOKE.slsc_ShotOptions_Mode_get(swigCPtr);
      return ret;
    } 
  }

  public double PreShotDuration {
    set {
      SCANmotionControlPINVOKE.slsc_ShotOptions_PreShotDuration_set(swigCPtr, value);
    } 
    get {
      double ret = SCANmotionControlPINVOKE.slsc_ShotOptions_PreShotDuration_get(swigCPtr);
      return ret;
    } 
  }

  public slsc_ShotOptions() : this(SCANmotionControlPINVOKE.new_slsc_ShotOptions(), true) {
  }

}
