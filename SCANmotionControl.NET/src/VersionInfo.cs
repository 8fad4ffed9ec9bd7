/*
 * Holds major, minor and revision numbers in a native record and exposes them as uint properties.
 * Each getter and setter calls through SCANmotionControlPINVOKE with the stored pointer, so
 * nothing is cached on the managed side. The public constructor allocates the record and owns it,
 * while the internal constructor wraps a given pointer with ownership chosen by the caller.
 */
using System;
using System.Runtime.InteropServices;

public class VersionInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VersionInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(VersionInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~VersionInfo() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      // Zeroing the handle afterward turns any later Dispose or finalizer run into a no-op, so the
      // native delete happens at most once; a non-owning wrapper only drops its pointer.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SCANmotionControlPINVOKE.delete_VersionInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public uint Major {
    set {
      SCANmotionControlPINVOKE.VersionInfo_Major_set(swigCPtr, value);
    } 
    get {
      uint ret = SCANmotionControlPINVOKE.VersionInfo_Major_get(swigCPtr);
      return ret;
    } 
  }

  public uint Minor {
    set {
      SCANmotionControlPINVOKE.VersionInfo_Minor_set(swigCPtr, value);
    } 
    get {
      uint ret = SCANmotionControlPINVOKE.VersionInfo_Minor_get(swigCPtr);
      return ret;
    } 
  }

  public uint Revision {
    set {
      SCANmotionControlPINVOKE.VersionInfo_Revision_set(swigCPtr, value);
    } 
    get {
      uint ret = SCANmotionControlPINVOKE.VersionInfo_Revision_get(swigCPtr);
      return ret;
    } 
  }

  public VersionInfo() : this(SCANmotionControlPINVOKE.new_VersionInfo(), true) {
  }

}
