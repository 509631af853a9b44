/*
 * Wraps a native light context the same way CnDoContext wraps its object, using a handle plus an
 * ownership flag. Dispose deletes the native object only when it is owned, then zeroes the handle.
 * Objects built with the public constructor own a new native object, while those from
 * CnDoContext.GetLightContext do not. None of its calls check for a pending native exception.
 */
namespace ndobridge {

using System;
using System.Runtime.InteropServices;

public class CnDoLightContext : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// True only for wrappers from the public constructor, or any other caller that passes cMemoryOwn
  /// true.
  /// </summary>
  protected bool swigCMemOwn;

  internal CnDoLightContext(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(CnDoLightContext obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~CnDoLightContext() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          ndobridgePINVOKE.delete_CnDoLightContext(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public void AddLight(float OffsetX, float OffsetY, float OffsetZ, float ColorR, float ColorG, float ColorB, float Radius, float Intensity) {
    ndobridgePINVOKE.CnDoLightContext_AddLight(swigCPtr, OffsetX, OffsetY, OffsetZ, ColorR, ColorG, ColorB, Radius, Intensity);
  }

  public void ForceUpdate() {
    ndobridgePINVOKE.CnDoLightContext_ForceUpdate(swigCPtr);
  }

  public void SetTransformMode(EH_LIGHT_TRANSFORMATION_MODE Mode) {
    ndobridgePINVOKE.CnDoLightContext_SetTransformMode(swigCPtr, (int)Mode);
  }

  public void StoreLightTransform() {
    ndobridgePINVOKE.CnDoLightContext_StoreLightTransform(swigCPtr);
  }

  public bool ResetLightTransform() {
    bool ret = ndobridgePINVOKE.CnDoLightContext_ResetLightTransform(swigCPtr);
    return ret;
  }

  public void Clear() {
    ndobridgePINVOKE.CnDoLightContext_Clear(swigCPtr);
  }

  /// <summary>
  /// Allocates a new native light context and owns it, so Dispose deletes it.
  /// </summary>
  public CnDoLightContext() : this(ndobridgePINVOKE.new_CnDoLightContext(), true) {
  }

}

}
