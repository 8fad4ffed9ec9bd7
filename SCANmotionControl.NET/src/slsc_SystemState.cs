/*
 * Mirrors a native system-state struct with three fields: planner and loader states of type
 * slsc_ProcState, and an execution state of type slsc_ExecState. Each field is forwarded through
 * SCANmotionControlPINVOKE on every access, so a read fetches the native value anew. Only an
 * owning instance deletes the struct when disposed; one built on a borrowed pointer just forgets
 * it.
 */
using System;
using System.Runtime.InteropServices;

public class slsc_SystemState : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal slsc_SystemState(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slsc_SystemState obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slsc_SystemState() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock stops concurrent Dispose calls from both deleting the struct, and the zeroed handle
    // makes later calls skip the delete.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          SCANmotionControlPINVOKE.delete_slsc_SystemState(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public slsc_ProcState PlannerState {
    set {
      SCANmotionControlPINVOKE.slsc_SystemState_PlannerState_set(swigCPtr, (int)value);
    } 
    get {
      slsc_ProcState ret = (slsc_ProcState)SCANmotionControlPINVOKE.slsc_SystemState_PlannerState_get(swigCPtr);
      return ret;
    } 
  }

  public slsc_ProcState LoaderState {
    set {
      SCANmotionControlPINVOKE.slsc_SystemState_LoaderState_set(swigCPtr, (int)value);
    } 
    get {
      slsc_ProcState ret = (slsc_ProcState)SCANmotionControlPINVOKE.slsc_SystemState_LoaderState_get(swigCPtr);
      return ret;
    } 
  }

  public slsc_ExecState ExecState {
    set {
      SCANmotionControlPINVOKE.slsc_SystemState_ExecState_set(swigCPtr, (int)value);
    } 
    get {
      slsc_ExecState ret = (slsc_ExecState)SCANmotionControlPINVOKE.slsc_SystemState_ExecState_get(swigCPtr);
      return ret;
    } 
  }

  public slsc_SystemState() : this(SCANmotionControlPINVOKE.new_slsc_SystemState(), true) {
  }

}
