/*
 * Declares a minimal set of Excel COM automation interfaces, each marked ComImport with a fixed
 * GUID and TypeIdentifier, so the runtime treats them as equivalent to the like-named types of the
 * Excel interop assembly. The interfaces are dispatch-only, so each call goes through IDispatch by
 * the member's DispId rather than through a vtable slot. Objects are reached in a chain:
 * Application gives Workbooks, whose Add returns a Workbook. Indexing its Sheets gives a plain
 * object that must be cast to Worksheet, whose Cells or Columns give a Range. The Range's indexer,
 * Value2 and AutoFit then read, write and size cells. None of these members has a managed body.
 */
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Enumerable collection of a workbook's sheets; its single declared member is the default
	/// indexer.
	/// </summary>
	[global::System.Runtime.InteropServices.TypeIdentifier]
	[global::System.Runtime.InteropServices.Guid("000208D7-0000-0000-C000-000000000046")]
	[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[global::System.Runtime.InteropServices.ComImport]
	public interface Sheets : global::System.Collections.IEnumerable
	{
		/// <summary>
		/// IndexerName sets the indexer's metadata name to _Default, and DispId 0 makes it the
		/// dispatch default member; Index travels as a VARIANT, so any VARIANT-compatible value can
		/// be passed.
		/// </summary>
		[global::System.Runtime.CompilerServices.IndexerName("_Default")]
		[global::System.Runtime.InteropServices.DispId(0)]
		object this[[global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Index]
		{
			// InternalCall with MethodCodeType.Runtime means there is no IL body, and the runtime
			// forwards the call to the COM object. The result is marshalled from an IDispatch
			// pointer and surfaces as a plain object.
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)]
			[global::System.Runtime.InteropServices.DispId(0)]
			get;
		}
	}
	
	/// <summary>
	/// Cell range that can be enumerated and offers a two-argument default indexer, Value2 and
	/// AutoFit.
	/// </summary>
	[global::System.Runtime.InteropServices.TypeIdentifier]
	[global::System.Runtime.InteropServices.Guid("00020846-0000-0000-C000-000000000046")]
	[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[global::System.Runtime.InteropServices.ComImport]
	public interface Range : global::System.Collections.IEnumerable
	{
		/// <summary>
		/// AutoFit's VARIANT result comes back as a plain object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig, MethodCodeType = MethodCodeType.Runtime)]
		[global::System.Runtime.InteropServices.DispId(237)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
		object AutoFit();

		/// <summary>
		/// Both indices are optional VARIANTs, and the result is dynamic, so members of the
		/// returned value are bound at run time through IDispatch rather than checked at compile
		/// time.
		/// </summary>
		[global::System.Runtime.CompilerServices.IndexerName("_Default")]
		[global::System.Runtime.InteropServices.DispId(0)]
		dynamic this[[global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.Optional] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object RowIndex, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.Optional] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object ColumnIndex]
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig, MethodCodeType = MethodCodeType.Runtime)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
			[global::System.Runtime.InteropServices.DispId(0)]
			get;
			// Setting through the indexer passes the assigned object as a VARIANT to the addressed
			// cell or range.
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig, MethodCodeType = MethodCodeType.Runtime)]
			[param: global::System.Runtime.InteropServices.In]
			[param: global::System.Runtime.InteropServices.Optional]
			[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
			[global::System.Runtime.InteropServices.DispId(0)]
			set;
		}

		/// <summary>
		/// Value2 reads and writes the range's value as a VARIANT, with both accessors sharing one
		/// DispId.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(1388)]
		object Value2
		{
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig, MethodCodeType = MethodCodeType.Runtime)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
			[global::System.Runtime.InteropServices.DispId(1388)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig, MethodCodeType = MethodCodeType.Runtime)]
			[param: global::System.Runtime.InteropServices.In]
			[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
			[global::System.Runtime.InteropServices.DispId(1388)]
			set;
		}
	}
	
	/// <summary>
	/// The application's collection of workbooks; only Add is declared.
	/// </summary>
	[global::System.Reflection.DefaultMember("_Default")]
	[global::System.Runtime.InteropServices.TypeIdentifier]
	[global::System.Runtime.InteropServices.Guid("000208DB-0000-0000-C000-000000000046")]
	[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[global::System.Runtime.InteropServices.ComImport]
	public interface Workbooks : global::System.Collections.IEnumerable
	{
		/// <summary>
		/// LCIDConversion(1) has the marshaller insert the calling thread's locale ID into the
		/// unmanaged call at the index given as 1. Template is an optional VARIANT, and the new
		/// workbook comes back as a Workbook interface pointer.
		/// </summary>
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[global::System.Runtime.InteropServices.DispId(181)]
		[global::System.Runtime.InteropServices.LCIDConversion(1)]
		global::Microsoft.Office.Interop.Excel.Workbook Add([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.Optional] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Template);
	}

	/// <summary>
	/// Excel's _Application, dispatched by DispId. It names ApplicationClass as its coclass, so
	/// "new Application()" starts Excel.
	/// </summary>
	[global::System.Runtime.InteropServices.TypeIdentifier]
	[global::System.Runtime.InteropServices.Guid("000208D5-0000-0000-C000-000000000046")]
	[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[global::System.Runtime.InteropServices.CoClass(typeof(global::Microsoft.Office.Interop.Excel.ApplicationClass))]
	[global::System.Runtime.InteropServices.ComImport]
	public interface Application
	{
		/// <summary>
		/// Returns the application's Workbooks collection, marshalled as an interface pointer.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(572)]
		global::Microsoft.Office.Interop.Excel.Workbooks Workbooks
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			[global::System.Runtime.InteropServices.DispId(572)]
			get;
		}

		/// <summary>
		/// Gets or sets whether the Excel window is shown; both accessors use the same DispId.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(558)]
		bool Visible
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[global::System.Runtime.InteropServices.DispId(558)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[param: global::System.Runtime.InteropServices.In]
			[global::System.Runtime.InteropServices.DispId(558)]
			set;
		}
	}

	/// <summary>
	/// Excel.Application's coclass; creating it starts Excel through COM.
	/// </summary>
	[global::System.Runtime.InteropServices.Guid("00024500-0000-0000-C000-000000000046")]
	[global::System.Runtime.InteropServices.ComImport]
	public class ApplicationClass
	{
	}

	/// <summary>
	/// Workbook; only its Sheets collection is declared.
	/// </summary>
	[global::System.Runtime.InteropServices.TypeIdentifier]
	[global::System.Runtime.InteropServices.Guid("000208DA-0000-0000-C000-000000000046")]
	[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[global::System.Runtime.InteropServices.ComImport]
	public interface Workbook
	{
		/// <summary>
		/// Returns the workbook's Sheets collection as an interface pointer.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(485)]
		global::Microsoft.Office.Interop.Excel.Sheets Sheets
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			[global::System.Runtime.InteropServices.DispId(485)]
			get;
		}
	}

	/// <summary>
	/// Excel's _Worksheet, dispatched by DispId; Cells and Columns both give the sheet's whole
	/// range.
	/// </summary>
	[global::System.Runtime.InteropServices.TypeIdentifier]
	[global::System.Runtime.InteropServices.Guid("000208D8-0000-0000-C000-000000000046")]
	[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[global::System.Runtime.InteropServices.ComImport]
	public interface Worksheet
	{
		/// <summary>
		/// Cells and Columns both return Range, so the same indexer, Value2 and AutoFit serve
		/// either one.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(238)]
		global::Microsoft.Office.Interop.Excel.Range Cells
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			[global::System.Runtime.InteropServices.DispId(238)]
			get;
		}

		/// <summary>
		/// Calling AutoFit on this range sizes the columns to their content.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(241)]
		global::Microsoft.Office.Interop.Excel.Range Columns
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			[global::System.Runtime.InteropServices.DispId(241)]
			get;
		}
	}
}
