/*
 * Declares the native entry points of the ehmodulebridge library, plus a per-thread slot for an
 * exception raised in native code that managed code must rethrow. The entry points cover the
 * DirectX environment that D3DGrid drives, the CEHAscertain store, the licence factory and the
 * distinguish object. Each native class has a new_ entry that returns a raw pointer and a delete_
 * entry that frees it. Instance methods take that pointer wrapped in a HandleRef.
 */
namespace ehmodulebridge {
	using System;
	using System.Runtime.InteropServices;
	internal class ehmodulebridgePINVOKE {
		/// <summary>
		/// Holds at most one exception per thread: Set throws while the slot is still full, so each
		/// Set must be matched by a Retrieve before the next one.
		/// </summary>
		public class SWIGPendingException {
			[ThreadStatic]
			private static Exception pendingException;
			public static bool Pending {
				get {
					return pendingException != null;
				}
			}
			public static void Set(Exception e) {
				if (pendingException != null) {
					// The new exception becomes the inner exception; the missed one survives only
					// as text in the message.
					throw new ApplicationException("FATAL: An earlier pending exception from unmanaged code was missed and thus not thrown (" + pendingException.ToString() + ")", e);
				}
				pendingException = e;
			}
			public static Exception Retrieve() {
				Exception e = pendingException;
				pendingException = null;
				return e;
			}
		}
		/// <summary>
		/// Without a MarshalAs attribute, a bool crosses as a four-byte Win32 BOOL and strings
		/// cross as ANSI, so the native side must use those types.
		/// </summary>
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_CheckDXVersion")]
		public static extern bool CEHDxWrapper_CheckDXVersion();
		/// <summary>
		/// D3DGrid passes the pixel width and height, and 0 as the third argument.
		/// </summary>
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_CreateEnvironment")]
		public static extern bool CEHDxWrapper_CreateEnvironment(int jarg1, int jarg2, int jarg3);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_ResetEnvironment")]
		public static extern int CEHDxWrapper_ResetEnvironment();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_ResizeWindow")]
		public static extern bool CEHDxWrapper_ResizeWindow(int jarg1, int jarg2);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_CleanUpEnvironment")]
		public static extern void CEHDxWrapper_CleanUpEnvironment();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_RenderEnvironment")]
		public static extern bool CEHDxWrapper_RenderEnvironment();
		/// <summary>
		/// The surface pointer comes back as a 32-bit int. D3DGrid wraps it in an IntPtr and treats
		/// 0 as no target.
		/// </summary>
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_GetRenderTarget")]
		public static extern int CEHDxWrapper_GetRenderTarget();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_GetBackBufferWidth")]
		public static extern int CEHDxWrapper_GetBackBufferWidth();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDxWrapper_GetBackBufferHeight")]
		public static extern int CEHDxWrapper_GetBackBufferHeight();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_new_CEHDxWrapper")]
		public static extern IntPtr new_CEHDxWrapper();
		/// <summary>
		/// HandleRef keeps the managed wrapper alive until the native call returns, so it cannot be
		/// finalized during the call.
		/// </summary>
		[DllImport("ehmodulebridge", EntryPoint="CSharp_delete_CEHDxWrapper")]
		public static extern void delete_CEHDxWrapper(HandleRef jarg1);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHAscertain_Open")]
		public static extern bool CEHAscertain_Open(HandleRef jarg1, string jarg2);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHAscertain_Merge")]
		public static extern bool CEHAscertain_Merge(HandleRef jarg1, string jarg2);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHAscertain_Update")]
		public static extern bool CEHAscertain_Update(HandleRef jarg1, string jarg2);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHAscertain_Close")]
		public static extern bool CEHAscertain_Close(HandleRef jarg1);
		/// <summary>
		/// The default marshaler copies a returned string and frees the native buffer with
		/// CoTaskMemFree, so the native side must allocate it that way.
		/// </summary>
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHAscertain_Get")]
		public static extern string CEHAscertain_Get(HandleRef jarg1, uint jarg2);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_new_CEHAscertain")]
		public static extern IntPtr new_CEHAscertain();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_delete_CEHAscertain")]
		public static extern void delete_CEHAscertain(HandleRef jarg1);
		/// <summary>
		/// CEHRecruiter's Factory.Merge passes the licence file path, then the public key, licence
		/// id and volume id as decimal strings, then the insular value.
		/// </summary>
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishFactory_Merge")]
		public static extern bool CEHDistinguishFactory_Merge(HandleRef jarg1, string jarg2, string jarg3, string jarg4, string jarg5, uint jarg6);
		/// <summary>
		/// Takes no instance handle, only the target file, the key and the insular value as text.
		/// </summary>
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishFactory_WriteRecruitFile")]
		public static extern bool CEHDistinguishFactory_WriteRecruitFile(string jarg1, string jarg2, string jarg3);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_new_CEHDistinguishFactory")]
		public static extern IntPtr new_CEHDistinguishFactory();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_delete_CEHDistinguishFactory")]
		public static extern void delete_CEHDistinguishFactory(HandleRef jarg1);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_Create")]
		public static extern bool CEHDistinguishObject_Create(HandleRef jarg1, string jarg2);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_GetUnexclusiveDistinguish")]
		public static extern string CEHDistinguishObject_GetUnexclusiveDistinguish(HandleRef jarg1);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_GetID")]
		public static extern string CEHDistinguishObject_GetID(HandleRef jarg1);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_GetVID")]
		public static extern string CEHDistinguishObject_GetVID(HandleRef jarg1);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_HasValidDisunite")]
		public static extern bool CEHDistinguishObject_HasValidDisunite(HandleRef jarg1, uint jarg2);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_Invalidate")]
		public static extern void CEHDistinguishObject_Invalidate(HandleRef jarg1);
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_GetCreateState")]
		public static extern int CEHDistinguishObject_GetCreateState(HandleRef jarg1);
		/// <summary>
		/// These three take no handle, so the insular sequence they walk is held natively.
		/// CEHRecruiter uses only the first value, from Start.
		/// </summary>
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_InsularDistinguishStart")]
		public static extern uint CEHDistinguishObject_InsularDistinguishStart();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_NextInsularDistinguish")]
		public static extern uint CEHDistinguishObject_NextInsularDistinguish();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_CEHDistinguishObject_IsLastInsular")]
		public static extern bool CEHDistinguishObject_IsLastInsular();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_new_CEHDistinguishObject")]
		public static extern IntPtr new_CEHDistinguishObject();
		[DllImport("ehmodulebridge", EntryPoint="CSharp_delete_CEHDistinguishObject")]
		public static extern void delete_CEHDistinguishObject(HandleRef jarg1);
	}
}
