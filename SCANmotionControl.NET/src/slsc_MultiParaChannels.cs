/*
 * Holds a pointer to a native slsc_MultiParaChannels object and a flag for whether this wrapper
 * owns it; getCPtr passes the pointer to native calls, and Dispose or the finalizer deletes an
 * owned object once.
 */
using System;
using System.Runtime.InteropServices;

public class slsc_MultiParaChannels : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal slsc_MultiParaChannels(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slsc_MultiParaChannels obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slsc_MultiParaChannels() {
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
          SCANmotionControlPINVOKE.delete_slsc_MultiParaChannels(swigCPtr);
        }
        // Zeroing the handle, owned or not, makes any later Dispose do nothing.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}
