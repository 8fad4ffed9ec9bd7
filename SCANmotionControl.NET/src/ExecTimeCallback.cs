/*
 * Wraps a native callback object in a HandleRef and releases it at most once. getCPtr turns a null
 * wrapper into a zero handle. Dispose, called directly or by the finalizer, locks the instance,
 * deletes the native object only while the wrapper owns it, and then zeroes the handle.
 */
using System;
using System.Runtime.InteropServices;

public class ExecTimeCallback : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ExecTimeCallback(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ExecTimeCallback obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ExecTimeCallback() {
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
          SCANmotionControlPINVOKE.delete_ExecTimeCallback(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}
