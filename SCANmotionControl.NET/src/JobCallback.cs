/*
 * Pairs the native pointer of a job callback with an ownership flag. Native calls take the pointer
 * from getCPtr, which gives a zero handle for null. Dispose clears the flag before the native
 * delete and zeroes the handle afterwards, so a second Dispose or a later finalizer run does
 * nothing.
 */
using System;
using System.Runtime.InteropServices;

public class JobCallback : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal JobCallback(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(JobCallback obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~JobCallback() {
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
          SCANmotionControlPINVOKE.delete_JobCallback(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}
