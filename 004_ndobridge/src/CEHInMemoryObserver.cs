/*
 * Wraps a native in-memory observer behind a handle: GetText returns the text it has gathered and
 * ClearLog empties it. The public constructor creates the native object and owns it. Dispose frees
 * it once under a lock, and the finalizer calls Dispose.
 */
namespace ndobridge {

using System;
using System.Runtime.InteropServices;

public class CEHInMemoryObserver : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal CEHInMemoryObserver(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(CEHInMemoryObserver obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~CEHInMemoryObserver() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Clearing the ownership flag before the delete, and zeroing the handle afterwards, make
          // any later Dispose or finalizer run a no-op.
          swigCMemOwn = false;
          ndobridgePINVOKE.delete_CEHInMemoryObserver(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public CEHInMemoryObserver() : this(ndobridgePINVOKE.new_CEHInMemoryObserver(), true) {
  }

  public string GetText() {
    string ret = ndobridgePINVOKE.CEHInMemoryObserver_GetText(swigCPtr);
    return ret;
  }

  public void ClearLog() {
    ndobridgePINVOKE.CEHInMemoryObserver_ClearLog(swigCPtr);
  }

}

}
