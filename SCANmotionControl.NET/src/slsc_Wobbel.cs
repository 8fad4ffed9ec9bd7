/*
 * Describes a wobble motion in a native struct: a figure from slsc_WobbelFigure, a frequency, and
 * longitudinal and transversal amplitudes as doubles. Each property getter and setter calls
 * SCANmotionControlPINVOKE with the stored pointer, so changes land directly in native memory. The
 * public constructor creates and owns the struct, and the internal one wraps an existing pointer.
 * Disposal frees the struct only when the wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

public class slsc_Wobbel : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal slsc_Wobbel(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper yields a zero handle instead of a NullReferenceException.
  /// </summary>
  internal static HandleRef getCPtr(slsc_Wobbel obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slsc_Wobbel() {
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
          SCANmotionControlPINVOKE.delete_slsc_Wobbel(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The figure is sent as an int; with Ellipse the only member, any named value travels as 0.
  /// </summary>
  public slsc_WobbelFigure Figure {
    set {
      SCANmotionControlPINVOKE.slsc_Wobbel_Figure_set(swigCPtr, (int)value);
    } 
    get {
      slsc_WobbelFigure ret = (slsc_WobbelFigure)SCANmotionControlPINVOKE.slsc_Wobbel_Figure_get(swigCPtr);
      return ret;
    } 
  }

  public double Frequency {
    set {
      SCANmotionControlPINVOKE.slsc_Wobbel_Frequency_set(swigCPtr, value);
    } 
    get {
      double ret = SCANmotionControlPINVOKE.slsc_Wobbel_Frequency_get(swigCPtr);
      return ret;
    } 
  }

  public double AmplitudeLongitudinal {
    set {
      SCANmotionControlPINVOKE.slsc_Wobbel_AmplitudeLongitudinal_set(swigCPtr, value);
    } 
    get {
      double ret = SCANmotionControlPINVOKE.slsc_Wobbel_AmplitudeLongitudinal_get(swigCPtr);
      return ret;
    } 
  }

  public double AmplitudeTransversal {
    set {
      SCANmotionControlPINVOKE.slsc_Wobbel_AmplitudeTransversal_set(swigCPtr, value);
    } 
    get {
      double ret = SCANmotionControlPINVOKE.slsc_Wobbel_AmplitudeTransversal_get(swigCPtr);
      return ret;
    } 
  }

  public slsc_Wobbel() : this(SCANmotionControlPINVOKE.new_slsc_Wobbel(), true) {
  }

}
