/*
 * Wraps a native rendering context in a managed class, forwarding each public call through
 * ndobridgePINVOKE with the stored handle as the first argument. The public constructor creates
 * the native object and takes ownership, while the internal constructor adopts an existing pointer
 * with whatever ownership flag the caller picks. Dispose, called directly or from the finalizer,
 * deletes the native object only when it is owned, then zeroes the handle, so any later call
 * passes a zero handle. Calls that take strings check SWIGPendingException afterwards and rethrow
 * what was recorded, and the other calls return without that check. GetLightContext hands out a
 * non-owning wrapper for the light context.
 */
namespace ndobridge {

using System;
using System.Runtime.InteropServices;

public class CnDoContext : IDisposable {
  /// <summary>
  /// Holding this object alongside the pointer keeps the wrapper reachable for the length of each
  /// P/Invoke call, so the finalizer cannot delete the native object partway through a call. This
  /// becomes a zero handle once disposed.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object. It is cleared before the delete, so the
  /// delete path is taken at most once.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// Adopts an existing native pointer. Passing false for cMemoryOwn makes this a borrowed view
  /// that never deletes the pointer, which is how GetLightContext uses it.
  /// </summary>
  internal CnDoContext(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Lets bridge code pass a wrapper or null to native calls. Null maps to a zero handle rather
  /// than throwing.
  /// </summary>
  internal static HandleRef getCPtr(CnDoContext obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only if Dispose was never called, because Dispose suppresses finalization.
  /// </summary>
  ~CnDoContext() {
    Dispose();
  }

  public virtual void Dispose() {
    // The check and reset below happen under the instance lock, so two callers that both lock this
    // object cannot both see a live handle and delete it twice.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          ndobridgePINVOKE.delete_CnDoContext(swigCPtr);
        }
        // Zeroing the handle turns every later Dispose into a no-op. Non-owned wrappers also reach
        // this line, so they drop the pointer without deleting it.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // This runs on every path, including when the handle was already zero, so an explicitly
      // disposed object is never finalized.
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Allocates a new native context and marks it owned, so disposing this wrapper deletes it.
  /// </summary>
  public CnDoContext() : this(ndobridgePINVOKE.new_CnDoContext(), true) {
  }

  /// <summary>
  /// Forwards the camera, target, paths, window size and zoom unchanged and returns the native
  /// result. If the native side recorded an exception during the call, that exception is thrown and
  /// the bool is discarded.
  /// </summary>
  public bool Create(string DebugEffectFile, float CameraLookAtX, float CameraLookAtY, float CameraLookAtZ, float CameraPositionX, float CameraPositionY, float CameraPositionZ, float CameraInitialRotationX, float CameraInitialRotationY, float CameraInitialRotationZ, float TargetInitialRotationX, float TargetInitialRotationY, float TargetInitialRotationZ, string PluginPath, string FBXPath, string LogPath, int WindowWidth, int WindowHeight, float InitialZoom) {
    bool ret = ndobridgePINVOKE.CnDoContext_Create(swigCPtr, DebugEffectFile, CameraLookAtX, CameraLookAtY, CameraLookAtZ, CameraPositionX, CameraPositionY, CameraPositionZ, CameraInitialRotationX, CameraInitialRotationY, CameraInitialRotationZ, TargetInitialRotationX, TargetInitialRotationY, TargetInitialRotationZ, PluginPath, FBXPath, LogPath, WindowWidth, WindowHeight, InitialZoom);
    // Throws whatever the native call recorded instead of returning ret.
    if (ndobridgePINVOKE.SWIGPendingException.Pending) throw ndobridgePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Texture, effect and model paths cross as strings and follow the same pending-exception rule as
  /// Create.
  /// </summary>
  public bool Load(string Diffuse, string DiffuseNormal, string Specular, string SpecularNormal, string Gloss, string AO, string Height, string EffectFile, string CustomModel) {
    bool ret = ndobridgePINVOKE.CnDoContext_Load(swigCPtr, Diffuse, DiffuseNormal, Specular, SpecularNormal, Gloss, AO, Height, EffectFile, CustomModel);
    if (ndobridgePINVOKE.SWIGPendingException.Pending) throw ndobridgePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Unlike the string-taking calls, nothing checks for a pending exception after this call.
  /// </summary>
  public void Unload() {
    ndobridgePINVOKE.CnDoContext_Unload(swigCPtr);
  }

  public void Destroy() {
    ndobridgePINVOKE.CnDoContext_Destroy(swigCPtr);
  }

  /// <summary>
  /// All seven values are forwarded as given. The wrapper does no range checking or clamping here
  /// or in the single-value setters below.
  /// </summary>
  public void SetMaterialParameters(float SpecularFactor, float GlossFactor, float UVTiling, float AOIntensity, float SpecularAOSensitivity, float DiffuseIntensity, float HeightMapScale) {
    ndobridgePINVOKE.CnDoContext_SetMaterialParameters(swigCPtr, SpecularFactor, GlossFactor, UVTiling, AOIntensity, SpecularAOSensitivity, DiffuseIntensity, HeightMapScale);
  }

  public void ReloadDiffuseNormalMap() {
    ndobridgePINVOKE.CnDoContext_ReloadDiffuseNormalMap(swigCPtr);
  }

  public void ReloadAmbientOcclusionMap() {
    ndobridgePINVOKE.CnDoContext_ReloadAmbientOcclusionMap(swigCPtr);
  }

  public void ReloadDiffuseMap() {
    ndobridgePINVOKE.CnDoContext_ReloadDiffuseMap(swigCPtr);
  }

  public void ReloadHeightMap() {
    ndobridgePINVOKE.CnDoContext_ReloadHeightMap(swigCPtr);
  }

  public void ReloadSpecularMap() {
    ndobridgePINVOKE.CnDoContext_ReloadSpecularMap(swigCPtr);
  }

  public void ReloadGlossMap() {
    ndobridgePINVOKE.CnDoContext_ReloadGlossMap(swigCPtr);
  }

  public void ReloadShaders() {
    ndobridgePINVOKE.CnDoContext_ReloadShaders(swigCPtr);
  }

  public void Reload() {
    ndobridgePINVOKE.CnDoContext_Reload(swigCPtr);
  }

  /// <summary>
  /// The enum crosses the boundary as its int value.
  /// </summary>
  public void SetCameraTransformMode(EH_CAMERA_TRANSFORMATION_MODE Mode) {
    ndobridgePINVOKE.CnDoContext_SetCameraTransformMode(swigCPtr, (int)Mode);
  }

  public EH_CAMERA_TRANSFORMATION_MODE GetCameraTransformMode() {
    // Casts the native int back to the enum. A value with no matching member still converts
    // without error.
    EH_CAMERA_TRANSFORMATION_MODE ret = (EH_CAMERA_TRANSFORMATION_MODE)ndobridgePINVOKE.CnDoContext_GetCameraTransformMode(swigCPtr);
    return ret;
  }

  public void SetCameraTransformType(EH_CAMERA_TRANSFORMATION_MODE Type) {
    ndobridgePINVOKE.CnDoContext_SetCameraTransformType(swigCPtr, (int)Type);
  }

  public EH_CAMERA_TRANSFORMATION_MODE GetCameraTransformType() {
    EH_CAMERA_TRANSFORMATION_MODE ret = (EH_CAMERA_TRANSFORMATION_MODE)ndobridgePINVOKE.CnDoContext_GetCameraTransformType(swigCPtr);
    return ret;
  }

  public void EvaluateInitialViewMatrix() {
    ndobridgePINVOKE.CnDoContext_EvaluateInitialViewMatrix(swigCPtr);
  }

  public void UpdateCameraWindow(int Width, int Height) {
    ndobridgePINVOKE.CnDoContext_UpdateCameraWindow(swigCPtr, Width, Height);
  }

  public void UpdateCameraTranslation(float X, float Y, float Z) {
    ndobridgePINVOKE.CnDoContext_UpdateCameraTranslation(swigCPtr, X, Y, Z);
  }

  public void UpdateCameraRotation(float InputX, float InputY, float Sensitivity) {
    ndobridgePINVOKE.CnDoContext_UpdateCameraRotation(swigCPtr, InputX, InputY, Sensitivity);
  }

  public void UpdateCameraBegin(float X, float Y) {
    ndobridgePINVOKE.CnDoContext_UpdateCameraBegin(swigCPtr, X, Y);
  }

  public void UpdateCameraZoom(float DeltaZoom) {
    ndobridgePINVOKE.CnDoContext_UpdateCameraZoom(swigCPtr, DeltaZoom);
  }

  public void UnloadCustomModels() {
    ndobridgePINVOKE.CnDoContext_UnloadCustomModels(swigCPtr);
  }

  public bool LoadCustomModel(string PluginName, string Filename) {
    bool ret = ndobridgePINVOKE.CnDoContext_LoadCustomModel(swigCPtr, PluginName, Filename);
    if (ndobridgePINVOKE.SWIGPendingException.Pending) throw ndobridgePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Define is marshalled as a string, so an exception recorded natively during the call is
  /// rethrown here.
  /// </summary>
  public void AddShaderDefine(string Define) {
    ndobridgePINVOKE.CnDoContext_AddShaderDefine(swigCPtr, Define);
    if (ndobridgePINVOKE.SWIGPendingException.Pending) throw ndobridgePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// This uses the same string marshalling and pending-exception check as AddShaderDefine.
  /// </summary>
  public void RemoveShaderDefine(string Define) {
    ndobridgePINVOKE.CnDoContext_RemoveShaderDefine(swigCPtr, Define);
    if (ndobridgePINVOKE.SWIGPendingException.Pending) throw ndobridgePINVOKE.SWIGPendingException.Retrieve();
  }

  public void RemoveAllShaderDefines() {
    ndobridgePINVOKE.CnDoContext_RemoveAllShaderDefines(swigCPtr);
  }

  public void UpdateCameraEnd() {
    ndobridgePINVOKE.CnDoContext_UpdateCameraEnd(swigCPtr);
  }

  public void Render() {
    ndobridgePINVOKE.CnDoContext_Render(swigCPtr);
  }

  public float GetHeightMapScale() {
    float ret = ndobridgePINVOKE.CnDoContext_GetHeightMapScale(swigCPtr);
    return ret;
  }

  public void SetHeightMapScale(float Scale) {
    ndobridgePINVOKE.CnDoContext_SetHeightMapScale(swigCPtr, Scale);
  }

  public void SetSpecularFactor(float Factor) {
    ndobridgePINVOKE.CnDoContext_SetSpecularFactor(swigCPtr, Factor);
  }

  public float GetSpecularFactor() {
    float ret = ndobridgePINVOKE.CnDoContext_GetSpecularFactor(swigCPtr);
    return ret;
  }

  public bool GetDebugPrimitives() {
    bool ret = ndobridgePINVOKE.CnDoContext_GetDebugPrimitives(swigCPtr);
    return ret;
  }

  public void SetDebugPrimitives(bool DrawDebugPrimitives) {
    ndobridgePINVOKE.CnDoContext_SetDebugPrimitives(swigCPtr, DrawDebugPrimitives);
  }

  public void SetGlossFactor(float Factor) {
    ndobridgePINVOKE.CnDoContext_SetGlossFactor(swigCPtr, Factor);
  }

  public float GetGlossFactor() {
    float ret = ndobridgePINVOKE.CnDoContext_GetGlossFactor(swigCPtr);
    return ret;
  }

  public void SetUVTiling(float Factor) {
    ndobridgePINVOKE.CnDoContext_SetUVTiling(swigCPtr, Factor);
  }

  public float GetUVTiling() {
    float ret = ndobridgePINVOKE.CnDoContext_GetUVTiling(swigCPtr);
    return ret;
  }

  public void SetDiffuseIntensity(float Intensity) {
    ndobridgePINVOKE.CnDoContext_SetDiffuseIntensity(swigCPtr, Intensity);
  }

  public float GetDiffuseIntensity() {
    float ret = ndobridgePINVOKE.CnDoContext_GetDiffuseIntensity(swigCPtr);
    return ret;
  }

  public void SetAOIntensity(float Intensity) {
    ndobridgePINVOKE.CnDoContext_SetAOIntensity(swigCPtr, Intensity);
  }

  public float GetAOIntensity() {
    float ret = ndobridgePINVOKE.CnDoContext_GetAOIntensity(swigCPtr);
    return ret;
  }

  public void SetSpecularAOIntensity(float Intensity) {
    ndobridgePINVOKE.CnDoContext_SetSpecularAOIntensity(swigCPtr, Intensity);
  }

  public float GetSpecularAOIntensity() {
    float ret = ndobridgePINVOKE.CnDoContext_GetSpecularAOIntensity(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The mesh type crosses the boundary as its int value, and GetSurfaceMesh casts it back the same
  /// way.
  /// </summary>
  public void SetSurfaceMesh(NDOGeometryTypes MeshType) {
    ndobridgePINVOKE.CnDoContext_SetSurfaceMesh(swigCPtr, (int)MeshType);
  }

  public void SetNextCustomSurfaceModel() {
    ndobridgePINVOKE.CnDoContext_SetNextCustomSurfaceModel(swigCPtr);
  }

  public NDOGeometryTypes GetSurfaceMesh() {
    NDOGeometryTypes ret = (NDOGeometryTypes)ndobridgePINVOKE.CnDoContext_GetSurfaceMesh(swigCPtr);
    return ret;
  }

  public void UpdateLightsBegin(float X, float Y) {
    ndobridgePINVOKE.CnDoContext_UpdateLightsBegin(swigCPtr, X, Y);
  }

  public void UpdateLightsTransform(float X, float Y) {
    ndobridgePINVOKE.CnDoContext_UpdateLightsTransform(swigCPtr, X, Y);
  }

  public void SetLightTransformMode(EH_LIGHT_TRANSFORMATION_MODE Mode) {
    ndobridgePINVOKE.CnDoContext_SetLightTransformMode(swigCPtr, (int)Mode);
  }

  public EH_LIGHT_TRANSFORMATION_MODE GetLightTransformMode() {
    EH_LIGHT_TRANSFORMATION_MODE ret = (EH_LIGHT_TRANSFORMATION_MODE)ndobridgePINVOKE.CnDoContext_GetLightTransformMode(swigCPtr);
    return ret;
  }

  public void UpdateLightsWindow(int Width, int Height) {
    ndobridgePINVOKE.CnDoContext_UpdateLightsWindow(swigCPtr, Width, Height);
  }

  public void UpdateLightsZoom(float DeltaZoom) {
    ndobridgePINVOKE.CnDoContext_UpdateLightsZoom(swigCPtr, DeltaZoom);
  }

  public void UpdateLightsEnd(bool FreezeTransform) {
    ndobridgePINVOKE.CnDoContext_UpdateLightsEnd(swigCPtr, FreezeTransform);
  }

  /// <summary>
  /// Wraps the returned pointer without ownership, so disposing the result only zeroes that wrapper
  /// and leaves the native light context alive. Returns null when the native side returns a zero
  /// pointer. Each call builds a new wrapper object.
  /// </summary>
  public CnDoLightContext GetLightContext() {
    IntPtr cPtr = ndobridgePINVOKE.CnDoContext_GetLightContext(swigCPtr);
    CnDoLightContext ret = (cPtr == IntPtr.Zero) ? null : new CnDoLightContext(cPtr, false);
    return ret;
  }

}

}
