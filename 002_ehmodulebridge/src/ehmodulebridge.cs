/*
 * Exposes native objects and static routines to managed code through thin wrappers that forward
 * every call to the ehmodulebridgePINVOKE entry points. Each instance class keeps a native pointer
 * in a HandleRef along with an ownership flag. Instance methods pass that handle as the first
 * native argument, while static methods call native functions with no instance at all. Disposal,
 * whether explicit or from the finalizer, deletes the native object only when the wrapper owns it,
 * then zeroes the handle. Several string-taking methods check a pending-exception slot after the
 * native call and rethrow whatever the native side recorded there.
 */
namespace ehmodulebridge {
	using System;
	using System.Runtime.InteropServices;
	public class CEHDxWrapper : IDisposable {
		/// <summary>
		/// HandleRef keeps this wrapper reachable for the duration of a native call, so the
		/// finalizer cannot delete the native object while a call that uses it is still running.
		/// </summary>
		private HandleRef swigCPtr;
		/// <summary>
		/// True when this wrapper allocated the native object and must delete it. False for a
		/// borrowed pointer, in which case Dispose only drops the handle.
		/// </summary>
		protected bool swigCMemOwn;
		internal CEHDxWrapper(IntPtr cPtr, bool cMemoryOwn) {
			swigCMemOwn = cMemoryOwn;
			swigCPtr = new HandleRef(this, cPtr);
		}
		/// <summary>
		/// Lets other code pass a possibly null wrapper to native functions, with null mapped to a
		/// zero pointer.
		/// </summary>
		internal static HandleRef getCPtr(CEHDxWrapper obj) {
			return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
		}
		/// <summary>
		/// Calls Dispose so that an owned native object is still released if the wrapper is
		/// collected without being disposed.
		/// </summary>
		~CEHDxWrapper() {
			Dispose();
		}
		public virtual void Dispose() {
			// The lock serialises concurrent Dispose calls. The ownership flag is cleared before
			// the delete, so a second call cannot delete the same native object twice.
			lock(this) {
				if(swigCPtr.Handle != IntPtr.Zero) {
					if(swigCMemOwn) {
						swigCMemOwn = false;
						ehmodulebridgePINVOKE.delete_CEHDxWrapper(swigCPtr);
					}
					// Once the handle is zero, later Dispose calls skip the delete entirely.
					// Instance methods called after this point would pass a zero handle to native
					// code.
					swigCPtr = new HandleRef(null, IntPtr.Zero);
				}
				// After an explicit dispose, this stops the finalizer from running Dispose a
				// second time.
				GC.SuppressFinalize(this);
			}
		}
		public static bool CheckDXVersion() {
			bool ret = ehmodulebridgePINVOKE.CEHDxWrapper_CheckDXVersion();
			return ret;
		}

		/// <summary>
		/// Static, so it acts on native state that is not tied to any wrapper instance. Creating a
		/// CEHDxWrapper is not needed to call it.
		/// </summary>
		public static bool CreateEnvironment(int Width, int Height, int WindowOverride) {
			bool ret = ehmodulebridgePINVOKE.CEHDxWrapper_CreateEnvironment(Width, Height, WindowOverride);
			return ret;
		}

		public static int ResetEnvironment() {
			int ret = ehmodulebridgePINVOKE.CEHDxWrapper_ResetEnvironment();
			return ret;
		}

		public static bool ResizeWindow(int NewWidth, int NewHeight) {
			bool ret = ehmodulebridgePINVOKE.CEHDxWrapper_ResizeWindow(NewWidth, NewHeight);
			return ret;
		}

		public static void CleanUpEnvironment() {
			ehmodulebridgePINVOKE.CEHDxWrapper_CleanUpEnvironment();
		}

		public static bool RenderEnvironment() {
			bool ret = ehmodulebridgePINVOKE.CEHDxWrapper_RenderEnvironment();
			return ret;
		}

		public static int GetRenderTarget() {
			int ret = ehmodulebridgePINVOKE.CEHDxWrapper_GetRenderTarget();
			return ret;
		}

		public static int GetBackBufferWidth() {
			int ret = ehmodulebridgePINVOKE.CEHDxWrapper_GetBackBufferWidth();
			return ret;
		}

		public static int GetBackBufferHeight() {
			int ret = ehmodulebridgePINVOKE.CEHDxWrapper_GetBackBufferHeight();
			return ret;
		}

		/// <summary>
		/// Allocates a new native object and takes ownership of it, so Dispose or the finalizer
		/// will delete it.
		/// </summary>
		public CEHDxWrapper() : this(ehmodulebridgePINVOKE.new_CEHDxWrapper(), true) {
		}

	}

	/// <summary>
	/// Uses the same handle, ownership and disposal pattern as CEHDxWrapper.
	/// </summary>
	public class CEHAscertain : IDisposable {
		private HandleRef swigCPtr;
		protected bool swigCMemOwn;
		internal CEHAscertain(IntPtr cPtr, bool cMemoryOwn) {
			swigCMemOwn = cMemoryOwn;
			swigCPtr = new HandleRef(this, cPtr);
		}
		internal static HandleRef getCPtr(CEHAscertain obj) {
			return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
		}
		~CEHAscertain() {
			Dispose();
		}
		public virtual void Dispose() {
			lock(this) {
				if(swigCPtr.Handle != IntPtr.Zero) {
					if(swigCMemOwn) {
						swigCMemOwn = false;
						ehmodulebridgePINVOKE.delete_CEHAscertain(swigCPtr);
					}
					swigCPtr = new HandleRef(null, IntPtr.Zero);
				}
				GC.SuppressFinalize(this);
			}
		}
		public bool Open(string Filename) {
			bool ret = ehmodulebridgePINVOKE.CEHAscertain_Open(swigCPtr, Filename);
			// The native side can record an exception instead of throwing across the boundary.
			// Checking Pending right after the call rethrows it here and discards ret. Close and
			// Get make no such check.
			if (ehmodulebridgePINVOKE.SWIGPendingException.Pending) throw ehmodulebridgePINVOKE.SWIGPendingException.Retrieve();
			return ret;
		}

		public bool Merge(string Now) {
			bool ret = ehmodulebridgePINVOKE.CEHAscertain_Merge(swigCPtr, Now);
			if (ehmodulebridgePINVOKE.SWIGPendingException.Pending) throw ehmodulebridgePINVOKE.SWIGPendingException.Retrieve();
			return ret;
		}

		public bool Update(string Now) {
			bool ret = ehmodulebridgePINVOKE.CEHAscertain_Update(swigCPtr, Now);
			if (ehmodulebridgePINVOKE.SWIGPendingException.Pending) throw ehmodulebridgePINVOKE.SWIGPendingException.Retrieve();
			return ret;
		}

		public bool Close() {
			bool ret = ehmodulebridgePINVOKE.CEHAscertain_Close(swigCPtr);
			return ret;
		}

		public string Get(uint Id) {
			string ret = ehmodulebridgePINVOKE.CEHAscertain_Get(swigCPtr, Id);
			return ret;
		}

		/// <summary>
		/// Allocates and owns a new native object, which is what Open, Merge and Update then act on
		/// through swigCPtr.
		/// </summary>
		public CEHAscertain() : this(ehmodulebridgePINVOKE.new_CEHAscertain(), true) {
		}

	}

	/// <summary>
	/// Uses the same handle, ownership and disposal pattern as the other wrappers.
	/// </summary>
	public class CEHDistinguishFactory : IDisposable {
		private HandleRef swigCPtr;
		protected bool swigCMemOwn;
		internal CEHDistinguishFactory(IntPtr cPtr, bool cMemoryOwn) {
			swigCMemOwn = cMemoryOwn;
			swigCPtr = new HandleRef(this, cPtr);
		}
		internal static HandleRef getCPtr(CEHDistinguishFactory obj) {
			return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
		}
		~CEHDistinguishFactory() {
			Dispose();
		}
		public virtual void Dispose() {
			lock(this) {
				if(swigCPtr.Handle != IntPtr.Zero) {
					if(swigCMemOwn) {
						swigCMemOwn = false;
						ehmodulebridgePINVOKE.delete_CEHDistinguishFactory(swigCPtr);
					}
					swigCPtr = new HandleRef(null, IntPtr.Zero);
				}
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// Insular is passed here as an unsigned integer; a pending native exception is rethrown
		/// before the result is returned.
		/// </summary>
		public bool Merge(string Filename, string Unexclusive, string LicenseId, string VolumeId, uint Insular) {
			bool ret = ehmodulebridgePINVOKE.CEHDistinguishFactory_Merge(swigCPtr, Filename, Unexclusive, LicenseId, VolumeId, Insular);
			if (ehmodulebridgePINVOKE.SWIGPendingException.Pending) throw ehmodulebridgePINVOKE.SWIGPendingException.Retrieve();
			return ret;
		}
		
		/// <summary>
		/// Static, so no factory instance is required. Unlike Merge, it takes Insular as a string.
		/// </summary>
		public static bool WriteRecruitFile(string Filename, string LicenseKey, string Insular) {
			bool ret = ehmodulebridgePINVOKE.CEHDistinguishFactory_WriteRecruitFile(Filename, LicenseKey, Insular);
			if (ehmodulebridgePINVOKE.SWIGPendingException.Pending) throw ehmodulebridgePINVOKE.SWIGPendingException.Retrieve();
			return ret;
		}

		public CEHDistinguishFactory() : this(ehmodulebridgePINVOKE.new_CEHDistinguishFactory(), true) {
		}

	}

	/// <summary>
	/// Has only an empty constructor and no other members.
	/// </summary>
	public class ehmodulebridge {
		public ehmodulebridge() {
		}
	}

	/// <summary>
	/// Uses the same handle, ownership and disposal pattern as the other wrappers.
	/// </summary>
	public class CEHDistinguishObject : IDisposable {
		private HandleRef swigCPtr;
		protected bool swigCMemOwn;
		internal CEHDistinguishObject(IntPtr cPtr, bool cMemoryOwn) {
			swigCMemOwn = cMemoryOwn;
			swigCPtr = new HandleRef(this, cPtr);
		}
		internal static HandleRef getCPtr(CEHDistinguishObject obj) {
			return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
		}
		~CEHDistinguishObject() {
			Dispose();
		}
		public virtual void Dispose() {
			lock(this) {
				if(swigCPtr.Handle != IntPtr.Zero) {
					if(swigCMemOwn) {
						swigCMemOwn = false;
						ehmodulebridgePINVOKE.delete_CEHDistinguishObject(swigCPtr);
					}
					swigCPtr = new HandleRef(null, IntPtr.Zero);
				}
				GC.SuppressFinalize(this);
			}
		}
		
		/// <summary>
		/// The only method on this class that checks for a pending native exception. The getters
		/// below return native results unchecked.
		/// </summary>
		public bool Create(string ObjectName) {
			bool ret = ehmodulebridgePINVOKE.CEHDistinguishObject_Create(swigCPtr, ObjectName);
			if (ehmodulebridgePINVOKE.SWIGPendingException.Pending) throw ehmodulebridgePINVOKE.SWIGPendingException.Retrieve();
			return ret;
		}

		
		public string GetUnexclusiveDistinguish() {
			string ret = ehmodulebridgePINVOKE.CEHDistinguishObject_GetUnexclusiveDistinguish(swigCPtr);
			return ret;
		}

		
		public string GetID() {
			string ret = ehmodulebridgePINVOKE.CEHDistinguishObject_GetID(swigCPtr);
			return ret;
		}

		
		public string GetVID() {
			string ret = ehmodulebridgePINVOKE.CEHDistinguishObject_GetVID(swigCPtr);
			return ret;
		}

		
		public bool HasValidDisunite(uint Insular) {
			bool ret = ehmodulebridgePINVOKE.CEHDistinguishObject_HasValidDisunite(swigCPtr, Insular);
			return ret;
		}

		
		public void Invalidate() {
			ehmodulebridgePINVOKE.CEHDistinguishObject_Invalidate(swigCPtr);
		}

		
		public int GetCreateState() {
			int ret = ehmodulebridgePINVOKE.CEHDistinguishObject_GetCreateState(swigCPtr);
			return ret;
		}

		
		/// <summary>
		/// These three static calls take no arguments, so any position they track is kept on the
		/// native side and not in this wrapper.
		/// </summary>
		public static uint InsularDistinguishStart() {
			uint ret = ehmodulebridgePINVOKE.CEHDistinguishObject_InsularDistinguishStart();
			return ret;
		}

		
		public static uint NextInsularDistinguish() {
			uint ret = ehmodulebridgePINVOKE.CEHDistinguishObject_NextInsularDistinguish();
			return ret;
		}
		public static bool IsLastInsular() {
			bool ret = ehmodulebridgePINVOKE.CEHDistinguishObject_IsLastInsular();
			return ret;
		}
		/// <summary>
		/// Allocates and owns a new native object for Create and the instance getters to act on.
		/// </summary>
		public CEHDistinguishObject() : this(ehmodulebridgePINVOKE.new_CEHDistinguishObject(), true) {
		}

	}

}
