/*
 * Turns Revit element geometry and type previews into data for a native DirectX 11 renderer, and
 * keeps the load and unload bookkeeping of this mixed native and managed module.
 * GetRenderDataFromGeometry and GetRenderDataFromSymbolGeometry walk Revit geometry trees and pass
 * each qualifying solid to GetRenderDataFromSolid, all writing into the same RenderData and
 * VertexCount. The allocators size native vertex and render-item buffers from element counts,
 * capped so the byte count cannot overflow. During startup, each stage stores a failure message in
 * a GCHandle owned by the language-support object, so InitializeLanguageSupport's catch reports
 * the last stage reached. Loading increments the shared counter cy, and unloading decrements it;
 * these statics keep fixed addresses so native code can reach them.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Torrito.Rendering;

internal unsafe partial class Module1
{
    /// <summary>
    /// DomainUnload sets this to 1 through Interlocked.Exchange, so its body runs at most once
    /// until ResetUninitialized clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitialized;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedVtables;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedNative;
    
    /// <summary>
    /// While this is zero, DomainUnload does nothing; ResetInitialized sets it back to zero.
    /// </summary>
    [FixedAddressValueType]
    internal static int initialized;
    
    [FixedAddressValueType]
    internal static bool initializedNativeFromCctor;

	[FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedPerProcess;
    
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress initializedPerAppDomain;

	/// <summary>
	/// Start of the per-app-domain exit list, stored in EncodePointer form; _initatexit_app_domain
	/// sets it and the end pointer to the same address, so equal begin and end mean an empty list.
	/// </summary>
	[FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    [FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Null means no lock GCHandle exists; GetLockHandle turns a non-null value back into a
	/// GCHandle.
	/// </summary>
	[FixedAddressValueType]
    internal static void* lockHandle;

    /// <summary>
    /// Counts InitializeLock calls not yet matched by CleanupLock; it is changed with plain ++ and
    /// --, not Interlocked.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockReferenceCount;

    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// The exit-list pointers are stored only after EncodePointer, so they must pass through
    /// DecodePointer before being dereferenced.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer"), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SuppressUnmanagedCodeSecurity, SecurityCritical]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer"), SecurityCritical, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Native renderer entry points; each takes the renderer object as p0, and the bool results are
    /// marshalled as a single byte (U1).
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe NativeDirectX11Renderer* ConstructNativeRenderer(NativeDirectX11Renderer* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyNativeRenderer(NativeDirectX11Renderer* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool InitializeNativeRenderer(NativeDirectX11Renderer* p0, int p1, int p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ClearNativeRenderer(NativeDirectX11Renderer* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool RenderNativeRenderer(NativeDirectX11Renderer* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool SetNativeRendererOption(NativeDirectX11Renderer* p0, uint p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseNativeRenderer(NativeDirectX11Renderer* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Torrito.Utility.l* GetNativeRendererBitmap(NativeDirectX11Renderer* p0, Torrito.Utility.l* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool SaveNativeRendererImage(NativeDirectX11Renderer* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe PaintMaterial* ConstructPaintMaterial(PaintMaterial* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe VertexFormatPN* ConstructVertexFormatPN(VertexFormatPN* p0);

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);
    
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, ulong p1);

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ThrowLengthError(sbyte* p0);
    
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong p0);

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _invoke_watson(char* p0, char* p1, char* p2, uint p3, ulong p4);

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DeleteObject(void* p0);

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeallocateBuffer(void* p0, ulong p1);

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();
    
    /// <summary>
    /// Reports whether an image has any pixel that is not exactly opaque white, comparing ARGB
    /// values so that alpha differences count too.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsImageRenderedOk(System.Drawing.Bitmap image)
    {
        // Scans column by column and returns at the first non-white pixel, so a mostly drawn image
        // returns early while an all-white one is read in full.
        for (int i = 0; i < image.Width; ++i)
        {
            for (int j = 0; j < image.Height; ++j)
            {
                if (image.GetPixel(i, j).ToArgb() != System.Drawing.Color.White.ToArgb())
                {
                    return true;
                }
            }
        }

        // Reached for an all-white image and also for a zero-width or zero-height image, where the
        // loops never run.
        return false;
    }

    /// <summary>
    /// Gets a 128 by 128 preview from the element's type, not from the element itself, and returns
    /// null when there is no type, no preview, or only a blank preview.
    /// </summary>
    internal static System.Drawing.Bitmap GetBitmapPreviewFromElement(Autodesk.Revit.DB.Element element)
    {
        System.Drawing.Bitmap bitmap = null;
        System.Drawing.Size size;

        var typeId = element.GetTypeId();
        var type = element.Document.GetElement(typeId) as Autodesk.Revit.DB.ElementType;

        if (type != null)
        {
            size = new System.Drawing.Size(128, 128);
            bitmap = type.GetPreviewImage(size);
        }

        // A blank preview counts as missing: if the type returns an all-white 128x128 bitmap,
        // IsImageRenderedOk is false and the caller gets null.
        return (bitmap != null && IsImageRenderedOk(bitmap)) ? bitmap : null;
    }

    /// <summary>
    /// Walks a geometry tree depth-first: solids are handed to GetRenderDataFromSolid,
    /// GeometryElement groups are recursed child by child, and instances are recursed through their
    /// instance geometry. Any other geometry type, such as curves, and any null object add nothing.
    /// The Debug.Assert checks only apply in debug builds.
    /// </summary>
    internal static unsafe void GetRenderDataFromGeometry(Autodesk.Revit.DB.Document activeDocument, Autodesk.Revit.DB.Element renderedElement, Autodesk.Revit.DB.GeometryObject geometryObject, [MarshalAs(UnmanagedType.U1)] bool keepZeroVolumeSolids, std.m* RenderData, uint* VertexCount)
    {
        Debug.Assert(activeDocument != null, "activeDocument != nullptr");
        Debug.Assert(renderedElement != null, "renderedElement != nullptr");

        if (geometryObject != null)
        {
            var solid = geometryObject as Autodesk.Revit.DB.Solid;
            if (solid != null)
            {
                // Solids with a volume of 0.0007 or less are dropped unless keepZeroVolumeSolids
                // is set; with the flag, a zero-volume solid still reaches GetRenderDataFromSolid.
                if (keepZeroVolumeSolids || solid.Volume > 0.0007)
                {
                    GetRenderDataFromSolid(activeDocument, renderedElement, solid, RenderData, VertexCount);
                }
            }
            else
            {
                var group = geometryObject as Autodesk.Revit.DB.GeometryElement;
                if (group != null)
                {
                    // MoveNext before the do/while behaves like a plain while loop, so an empty
                    // group adds nothing.
                    var itGeometryObject = group.GetEnumerator();
                    if (itGeometryObject.MoveNext())
                    {
                        do
                        {
                            GetRenderDataFromGeometry(activeDocument, renderedElement, itGeometryObject.Current, keepZeroVolumeSolids, RenderData, VertexCount);
                        }
                        while (itGeometryObject.MoveNext());
                    }
                }
                else
                {
                    var instance = geometryObject as Autodesk.Revit.DB.GeometryInstance;
                    if (instance != null)
                    {
                        // The flag passes down unchanged, so nested solids under instances follow
                        // the same volume rule as top-level ones.
                        GetRenderDataFromGeometry(activeDocument, renderedElement, instance.GetInstanceGeometry(), keepZeroVolumeSolids, RenderData, VertexCount);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads only the top-level GeometryInstance entries of geometryElement and takes their
    /// SymbolGeometry instead of GetInstanceGeometry. Top-level solids that are not inside an
    /// instance are skipped.
    /// </summary>
    internal static unsafe void GetRenderDataFromSymbolGeometry(Autodesk.Revit.DB.Document activeDocument, Autodesk.Revit.DB.Element renderedElement, Autodesk.Revit.DB.GeometryElement geometryElement, std.m* RenderData, uint* VertexCount)
    {
        Debug.Assert(activeDocument != null, "activeDocument != nullptr");
        Debug.Assert(renderedElement != null, "renderedElement != nullptr");
        Debug.Assert(geometryElement != null, "geometryElement != nullptr");

        var itGeometryObject = geometryElement.GetEnumerator();

        if (itGeometryObject.MoveNext())
        {
            do
            {
                var instance = itGeometryObject.Current as Autodesk.Revit.DB.GeometryInstance;
                if (instance != null)
                {
                    // Only direct Solid children of the symbol geometry are used, and nested
                    // groups or instances are not followed. The volume filter always applies here,
                    // since there is no keepZeroVolumeSolids parameter.
                    var itSymbolGeometry = instance.SymbolGeometry.GetEnumerator();

                    if (itSymbolGeometry.MoveNext())
                    {
                        do
                        {
                            var solid = itSymbolGeometry.Current as Autodesk.Revit.DB.Solid;

                            if (solid != null && solid.Volume > 0.0007)
                            {
                                GetRenderDataFromSolid(activeDocument, renderedElement, solid, RenderData, VertexCount);
                            }
                        }
                        while (itSymbolGeometry.MoveNext());
                    }
                }
            }
            while (itGeometryObject.MoveNext());
        }
    }

    /// <summary>
    /// Treats the first pointer-sized slot of holder as an HGlobal block and frees it with
    /// FreeHGlobal when it is non-null.
    /// </summary>
    internal static unsafe void FreeGlobalMemoryHolder(Torrito.Utility.k* holder)
    {
        void* memory = *(void**)holder;
        if (memory != null)
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(new nint(memory));
        }
    }

    /// <summary>
    /// Treats the first pointer-sized slot of holder as a GDI bitmap handle and passes it to
    /// DeleteObject when it is non-null.
    /// </summary>
    internal static unsafe void DeleteBitmapHolder(Torrito.Utility.l* holder)
    {
        HBITMAP__* bitmap = *(HBITMAP__**)holder;
        if (bitmap != null)
        {
            DeleteObject(bitmap);
        }
    }

    internal static unsafe void DestroyVertexVector(std.r* vector)
    {
        et(vector);
    }

    internal static unsafe void DestroyRenderItems(std.ad* items)
    {
        ff((std.ac*)items);
    }

    /// <summary>
    /// The argument is ignored, and the value matches the cap in AllocateRenderItems, the largest
    /// count whose byte size at 144 bytes per item still fits in a ulong.
    /// </summary>
    internal static unsafe ulong RenderItemMaxSize(std.q* vector)
    {
        return 128102389400760775ul;
    }

    /// <summary>
    /// The argument is ignored, and the value matches the cap in AllocateVertices, the largest
    /// count whose byte size at 24 bytes per vertex still fits in a ulong.
    /// </summary>
    internal static unsafe ulong VertexMaxSize(std.r* vector)
    {
        return 768614336404564650ul;
    }

    /// <summary>
    /// Allocates space for _Count vertices of 24 bytes each; counts above the cap go to ed() before
    /// any multiplication.
    /// </summary>
    internal static unsafe VertexFormatPN* AllocateVertices(std.x* allocator, ulong _Count)
    {
        // The cap is floor((2^64 - 1) / 24), so 768614336404564650 * 24 = 18446744073709551600
        // still fits, while one more would wrap.
        if (_Count > 768614336404564650ul)
        {
            ed();
        }

        ulong byteCount = _Count * 24ul;
        // A zero count returns null without allocating. For example, 200 vertices need 4800 bytes,
        // which is 4096 or more, so ft is used; 100 vertices need 2400 bytes and go to @new.
        return (VertexFormatPN*)((byteCount == 0L) ? null : ((byteCount >= 4096) ? ft(byteCount) : @new(byteCount)));
    }

    /// <summary>
    /// Same scheme as AllocateVertices with 144-byte items: the cap is floor((2^64 - 1) / 144),
    /// zero yields null, and 29 items (4176 bytes) cross the 4096 threshold to ft.
    /// </summary>
    internal static unsafe std.s* AllocateRenderItems(std.v* allocator, ulong _Count)
    {
        if (_Count > 128102389400760775ul)
        {
            ed();
        }

        ulong byteCount = _Count * 144ul;
        return (std.s*)((byteCount == 0L) ? null : ((byteCount >= 4096) ? ft(byteCount) : @new(byteCount)));
    }

    /// <summary>
    /// Used when cleanup itself fails after a load failure, so both the first exception and the
    /// cleanup exception are kept; nestedException may be null for non-Exception throws.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Returns false only when __scrt_native_dllmain_reason is 0 or 1, and true for any other
    /// value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        uint reason = __scrt_native_dllmain_reason;
        if (reason == 0 || reason == 1u)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ignores cookie and always returns 0.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int DoNothing(void* cookie)
    {
        GC.KeepAlive(2147483647);
        return 0;
    }

    /// <summary>
    /// True when gb() holds and cx is false, or when gc() holds, dd is false, and native startup is
    /// still uninitialized. UninitializeDefaultDomainCallback clears cx and dd and can reset the
    /// startup state, which can make this true again.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        if ((gb() && !cx) || (gc() && !dd && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized))
        {
            return true;
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsUninitialization()
    {
        return cv;
    }

    /// <summary>
    /// The Reset methods each write zero or false to one flag, leaving the others alone, so a
    /// caller resetting state must call each one it needs.
    /// </summary>
    internal static void ResetInitialized()
    {
        initialized = 0;
    }

    internal static void ResetUninitialized()
    {
        uninitialized = 0;
    }

    internal static void ResetInitializedNativeFromCctor()
    {
        initializedNativeFromCctor = false;
    }

    internal static void ResetInitializedPerProcess()
    {
        initializedPerProcess = (CrtImplementationDetails.Progress)0;
    }

    internal static void ResetInitializedVtables()
    {
        initializedVtables = (CrtImplementationDetails.Progress)0;
    }

    internal static void ResetInitializedPerAppDomain()
    {
        initializedPerAppDomain = (CrtImplementationDetails.Progress)0;
    }

    internal static void ResetInitializedNative()
    {
        initializedNative = (CrtImplementationDetails.Progress)0;
    }

    /// <summary>
    /// The message is stored before gf() runs, so if gf throws, InitializeLanguageSupport reports
    /// this message through GetHandleTarget.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* languageSupport)
    {
        SetHandleTarget((ao*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        gf();
    }

    /// <summary>
    /// Stores its failure message first, then registers DomainUnload with the module uninitializer
    /// so it runs when the domain unloads.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* languageSupport)
    {
        SetHandleTarget((ao*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(DomainUnload);
    }

    [SecurityCritical]
    internal static void UninitializeAppDomain()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback and clears cx. _cexit runs only if da was set, and the native startup
    /// state returns to uninitialized only in that case. dd is cleared every time, and the result
    /// is always 0.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int UninitializeDefaultDomainCallback(void* cookie)
    {
        _exit_callback();
        cx = false;
        if (da)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            da = false;
        }

        dd = false;
        return 0;
    }

    /// <summary>
    /// Runs once per domain while initialized is non-zero. It decrements cy and uninitializes the
    /// app domain, then calls gw() only when this decrement brought cy to zero.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SecurityCritical]
    [PrePrepareMethod]
    internal static void DomainUnload(object source, EventArgs arguments)
    {
        // Interlocked.Exchange returns the old value, so a second call sees 1 and skips the body,
        // even when two calls race.
        if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
        {
            // The zero test is taken before UninitializeAppDomain, so the domain's own exit
            // callbacks run before gw().
            bool lastDomain = Interlocked.Decrement(ref cy) == 0;
            UninitializeAppDomain();
            if (lastDomain)
            {
                gw();
            }
        }
    }

    /// <summary>
    /// Undoes the cy increment from InitializeLanguageSupport using the same steps as DomainUnload.
    /// Any failure here is rethrown as a nested module-load exception that still carries
    /// innerException. On success it returns, and the caller then throws the original load failure.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void Cleanup(CrtImplementationDetails.LanguageSupport* languageSupport, Exception innerException)
    {
        try
        {
            bool lastDomain = Interlocked.Decrement(ref cy) == 0;
            UninitializeAppDomain();
            if (lastDomain)
            {
                gw();
            }
        }
        catch (Exception nestedException)
        {
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the GCHandle that later holds stage messages; this must run before
    /// InitializeLanguageSupport, because SetHandleTarget reads the handle from the same slot.
    /// </summary>
    [SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* languageSupport)
    {
        AllocateHandle((ao*)languageSupport);
        return languageSupport;
    }

    /// <summary>
    /// Frees the message handle and zeroes its slot; GetHandleTarget or SetHandleTarget on this
    /// object afterwards throws.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void DestroyLanguageSupport(CrtImplementationDetails.LanguageSupport* languageSupport)
    {
        FreeHandle((ao*)languageSupport);
    }

    /// <summary>
    /// Sets the generic load message, increments cy, then runs gt; later stages can replace the
    /// message. On any failure, Cleanup runs only if cy was incremented, keeping the counter
    /// balanced, and then a ModuleLoadException carries whichever message was stored last.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SecurityCritical]
    internal static unsafe void InitializeLanguageSupport(CrtImplementationDetails.LanguageSupport* languageSupport)
    {
        bool cleanupOwed = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetHandleTarget((ao*)languageSupport, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in a finally block so it cannot be cut off partway; cleanupOwed then
            // tells the handlers whether cleanup is owed.
            try { }
            finally
            {
                Interlocked.Increment(ref cy);
                cleanupOwed = true;
            }
            // If gt fails after storing its own stage message, such as the default-appdomain one,
            // that text rather than the generic one becomes the exception message.
            gt(languageSupport);
        }
        catch (Exception innerException)
        {
            if (cleanupOwed)
            {
                Cleanup(languageSupport, innerException);
            }
            ThrowModuleLoadException(GetHandleTarget((ao*)languageSupport), innerException);
        }
        catch
        {
            if (cleanupOwed)
            {
                Cleanup(languageSupport, null);
            }
            ThrowModuleLoadException(GetHandleTarget((ao*)languageSupport), null);
        }
    }

    /// <summary>
    /// Reads the first 8 bytes of the holder as a GCHandle value and returns its target as a
    /// string; a zeroed slot makes the GCHandle conversion throw.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe string GetHandleTarget(ao* handleHolder)
    {
        return (string)((GCHandle)new IntPtr(*(long*)handleHolder)).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ao* SetHandleTarget(ao* handleHolder, string value)
    {
        // GCHandle is only a wrapper around the handle value, so setting Target on this local copy
        // updates the shared handle slot that GetHandleTarget later reads.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)handleHolder);
        handle.Target = value;
        return handleHolder;
    }

    /// <summary>
    /// Frees the handle, then zeroes the slot so that a later read fails when converting zero to a
    /// GCHandle instead of reaching a freed handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeHandle(ao* handleHolder)
    {
        ((GCHandle)new IntPtr(*(long*)handleHolder)).Free();
        *(long*)handleHolder = 0L;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores its value in the holder's first
    /// slot; SetHandleTarget fills it in later.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe ao* AllocateHandle(ao* handleHolder)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(void**)handleHolder = intPtr.ToPointer();
        return handleHolder;
    }

    /// <summary>
    /// Returns a boxed GCHandle, or null when lockHandle is null; the ValueType return type is what
    /// allows the null.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetLockHandle()
    {
        if (lockHandle != null)
        {
            return GCHandle.FromIntPtr(new IntPtr(lockHandle));
        }

        return null;
    }

    /// <summary>
    /// Clears lockHandle before hj(value) so no earlier handle value remains in the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ConstructLock(object value)
    {
        lockHandle = (void*)0;
        hj(value);
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    [SecurityCritical]
    internal static bool IsLockInitialized()
    {
        return (hk() != null) ? true : false;
    }

    /// <summary>
    /// The first reference builds the lock around a new object and resets the count, so the count
    /// goes 0 to 1; later calls only increment.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void AddLockReference()
    {
        if (!IsLockInitialized())
        {
            ConstructLock(new object());
            lockReferenceCount = 0;
        }

        lockReferenceCount++;
    }

    /// <summary>
    /// When the count falls to zero, hl() runs; with balanced Initialize and Cleanup calls, this is
    /// the last CleanupLock.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void RemoveLockReference()
    {
        lockReferenceCount--;
        if (lockReferenceCount == 0)
        {
            hl();
        }
    }

    /// <summary>
    /// Adds a reference even if the lock ends up missing, and the caller learns the result from
    /// IsLockInitialized.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        AddLockReference();
        return IsLockInitialized();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void CleanupLock()
    {
        RemoveLockReference();
    }

    /// <summary>
    /// Returns 1 after setting up the exit list, or 0 without allocating when no lock exists.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (InitializeLock())
        {
            // 256 bytes hold 32 eight-byte function-pointer entries, which matches the capacity of
            // 32 stored in dr.
            IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            // The list start is kept only in EncodePointer form, and du starts equal to dq, which
            // marks the list as empty.
            dq = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            du = dq;
            dr = 32uL;
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Same layout as _initatexit_m, with 256 bytes, an encoded begin equal to the end, and a
    /// capacity of 32, but stored in the per-app-domain fields.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        if (InitializeLock())
        {
            IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }

        // Returns 1 even when InitializeLock fails, and in that case the list fields are left
        // untouched.
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer's value as a metadata token, cut to 32 bits, resolves it to a method in
    /// this module, and returns that method's native entry point.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        return (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer().ToPointer();
    }
}
