/*
 * Declares managed views of a COM drawing control: a dispatch interface for calling its Ko*
 * methods, an event interface that the control calls back on, and the plumbing that turns those
 * callbacks into .NET events. Outgoing calls go through IDispatch by DispId. For incoming calls,
 * _DKoDrawEvents_EventProvider looks up the control's connection point for _DKoDrawEvents. When
 * the first handler is added, it advises one _DKoDrawEvents_SinkHelper, whose methods forward each
 * callback to the delegate stored for that event. Dispose unadvises that sink, and adding a
 * handler afterwards advises a fresh one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace KoDrawLib
{
	/// <summary>
	/// Dispatch-only interface on the control. Each call is made through IDispatch::Invoke with the
	/// member's DispId, so the DispId values must match the control's type information; member
	/// names and order do not matter. Changing a DispId routes the call to a different control
	/// method.
	/// </summary>
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[Guid("B2F9558E-8A61-4348-813B-4F4ABA76F5C8")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _DKoDraw
	{
		/// <summary>
		/// -552 is the standard OLE dispatch ID for showing a control's About box.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-552)]
		void AboutBox();

		/// <summary>
		/// Each int result is the value that the control's method returns through Invoke, handed
		/// back to the caller unchanged; nothing here checks it or turns it into an exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1)]
		int KoInit();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
		int KoSetParam(int param, int sub_param, int value);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)]
		int KoSetFunctionMode(int lMode);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)]
		int KoSetEntityType(int lType);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(5)]
		int KoSetEarseType(int lType);

		/// <summary>
		/// String parameters, and the KoGetDemarcate result, cross the COM boundary as BSTRs
		/// because of their MarshalAs(UnmanagedType.BStr) attributes.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)]
		int KoInsert(int lObjectType, [MarshalAs(UnmanagedType.BStr)] string czFilePath);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(7)]
		int KoEntityOperate(int lEditType, int lParam);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(8)]
		int KoSetPage(int lOperate);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(9)]
		int KoCanvasZoom(int lZoom);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(10)]
		int KoUseTool(int lToolType);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(11)]
		int KoStdOperate(int lOperate, [MarshalAs(UnmanagedType.BStr)] string czFilePath);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(12)]
		int KoAddDemarcate(int id, int screen_length, int actual_length_mm, int @decimal, int nUnit, [MarshalAs(UnmanagedType.BStr)] string name);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(13)]
		int KoSetDemarcate(int id);

		/// <summary>
		/// The BSTR that the control returns is converted to a managed string by the interop
		/// marshaller.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(14)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string KoGetDemarcate();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(15)]
		int KoRemoveDemarcate(int id);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(16)]
		int KoApplyEffect(int nEffect, int param1, int param2);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(17)]
		int KoAdjuctColors(int eAdjType, int param);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(18)]
		int KoOpenFile([MarshalAs(UnmanagedType.BStr)] string strFileName, int nFlag);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(19)]
		int KoSaveFile([MarshalAs(UnmanagedType.BStr)] string strFileName, int nFlag);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(20)]
		int KoPrint();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(21)]
		int KoSetStringParam(int param, int sub_param, [MarshalAs(UnmanagedType.BStr)] string value);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(22)]
		int KoNewDocument([MarshalAs(UnmanagedType.BStr)] string strImageFileName);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(23)]
		int KoSetCanvasSize(int nWidth, int nHeight);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(24)]
		int KoMoveCanvas(int offset_x, int offset_y);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(25)]
		int KoUnLockCanvas();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(26)]
		int KoCanvasRotate(float fAngle);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(27)]
		int KoSetFullScreen(int bFullScreen);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(28)]
		int KoFlip(int bHor);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(29)]
		int KoCheckModify();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(30)]
		int KoSetLanguageFile([MarshalAs(UnmanagedType.BStr)] string strFileName);

		/// <summary>
		/// lpParam is passed by reference, so the control can write a value back into the caller's
		/// variable; the int result is a separate value from the one written to lpParam.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(31)]
		int KoGetParam(int arg, ref int lpParam);

		/// <summary>
		/// a1 is passed by reference as a single byte, so the control can change the caller's byte.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(32)]
		int KoTest(ref byte a1);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(33)]
		int KoGetFont(int param);
	}

	/// <summary>
	/// Source interface that the control calls back on. Its GUID is the IID the provider uses to
	/// find the connection point, and each callback reaches a sink method by DispId 1 to 8. A
	/// DispId that does not match the control's would deliver a callback to the wrong handler or to
	/// none.
	/// </summary>
	[ComImport]
	[Guid("AD52FE3F-F7F2-45CC-A43E-96EC4A0DEC50")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	public interface _DKoDrawEvents
	{
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1)]
		void OnCreateDemarcate(int id, int screen_length);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
		void OnSelectObject(int id, int entity_type);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)]
		void OnLButtonDown(int x, int y, int nFlags);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)]
		void OnRButtonUP(int x, int y, int nFlags);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(5)]
		void OnCanvasMoving(int offset_x, int offset_y);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)]
		void OnAddCalcEntity(int id, [MarshalAs(UnmanagedType.BStr)] string sContent);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(7)]
		void OnZoomChanged(int nPageId, int nZoom);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(8)]
		void OnTrackPopuMenu(int nEntityId, int nEntityType, int ptx, int pty);
	}

	/// <summary>
	/// The delegates mirror the callback signatures one for one and are marked not COM-visible, so
	/// they serve only as managed handler types.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DKoDrawEvents_OnAddCalcEntityEventHandler(int id, [MarshalAs(UnmanagedType.BStr)] string sContent);

	[ComVisible(false)]
	public delegate void _DKoDrawEvents_OnCanvasMovingEventHandler(int offset_x, int offset_y);

	[ComVisible(false)]
	public delegate void _DKoDrawEvents_OnCreateDemarcateEventHandler(int id, int screen_length);

	[ComVisible(false)]
	public delegate void _DKoDrawEvents_OnLButtonDownEventHandler(int x, int y, int nFlags);

	[ComVisible(false)]
	public delegate void _DKoDrawEvents_OnRButtonUPEventHandler(int x, int y, int nFlags);

	[ComVisible(false)]
	public delegate void _DKoDrawEvents_OnSelectObjectEventHandler(int id, int entity_type);

	[ComVisible(false)]
	public delegate void _DKoDrawEvents_OnTrackPopuMenuEventHandler(int nEntityId, int nEntityType, int ptx, int pty);

	[ComVisible(false)]
	public delegate void _DKoDrawEvents_OnZoomChangedEventHandler(int nPageId, int nZoom);

	/// <summary>
	/// ComEventInterface ties this event interface to the _DKoDrawEvents source interface and to
	/// _DKoDrawEvents_EventProvider, which implements the add and remove logic for every event.
	/// </summary>
	[ComEventInterface(typeof(_DKoDrawEvents), typeof(_DKoDrawEvents_EventProvider))]
	public interface _DKoDrawEvents_Event
	{
		event _DKoDrawEvents_OnCreateDemarcateEventHandler OnCreateDemarcate;
		event _DKoDrawEvents_OnSelectObjectEventHandler OnSelectObject;
		event _DKoDrawEvents_OnLButtonDownEventHandler OnLButtonDown;
		event _DKoDrawEvents_OnRButtonUPEventHandler OnRButtonUP;
		event _DKoDrawEvents_OnCanvasMovingEventHandler OnCanvasMoving;
		event _DKoDrawEvents_OnAddCalcEntityEventHandler OnAddCalcEntity;
		event _DKoDrawEvents_OnZoomChangedEventHandler OnZoomChanged;
		event _DKoDrawEvents_OnTrackPopuMenuEventHandler OnTrackPopuMenu;
	}

	/// <summary>
	/// Object handed to the control as the callback target. ClassInterfaceType.None means that COM
	/// sees only the _DKoDrawEvents interface it implements and no class interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _DKoDrawEvents_SinkHelper : _DKoDrawEvents
	{
		/// <summary>
		/// These fields are public so the provider can combine and remove handlers on them
		/// directly; a null field means the event has no handler.
		/// </summary>
		public _DKoDrawEvents_OnCreateDemarcateEventHandler m_OnCreateDemarcateDelegate;
		public _DKoDrawEvents_OnSelectObjectEventHandler m_OnSelectObjectDelegate;
		public _DKoDrawEvents_OnLButtonDownEventHandler m_OnLButtonDownDelegate;
		public _DKoDrawEvents_OnRButtonUPEventHandler m_OnRButtonUPDelegate;
		public _DKoDrawEvents_OnCanvasMovingEventHandler m_OnCanvasMovingDelegate;
		public _DKoDrawEvents_OnAddCalcEntityEventHandler m_OnAddCalcEntityDelegate;
		public _DKoDrawEvents_OnZoomChangedEventHandler m_OnZoomChangedDelegate;
		public _DKoDrawEvents_OnTrackPopuMenuEventHandler m_OnTrackPopuMenuDelegate;

		/// <summary>
		/// Each callback invokes its delegate only when one is set, so a callback for an event with
		/// no subscriber returns without doing anything.
		/// </summary>
		public void OnCreateDemarcate(int id, int screen_length) => m_OnCreateDemarcateDelegate?.Invoke(id, screen_length);
		public void OnSelectObject(int id, int entity_type) => m_OnSelectObjectDelegate?.Invoke(id, entity_type);
		public void OnLButtonDown(int x, int y, int nFlags) => m_OnLButtonDownDelegate?.Invoke(x, y, nFlags);
		public void OnRButtonUP(int x, int y, int nFlags) => m_OnRButtonUPDelegate?.Invoke(x, y, nFlags);
		public void OnCanvasMoving(int offset_x, int offset_y) => m_OnCanvasMovingDelegate?.Invoke(offset_x, offset_y);
		public void OnAddCalcEntity(int id, string sContent) => m_OnAddCalcEntityDelegate?.Invoke(id, sContent);
		public void OnZoomChanged(int nPageId, int nZoom) => m_OnZoomChangedDelegate?.Invoke(nPageId, nZoom);
		public void OnTrackPopuMenu(int nEntityId, int nEntityType, int ptx, int pty) => m_OnTrackPopuMenuDelegate?.Invoke(nEntityId, nEntityType, ptx, pty);
	}

	/// <summary>
	/// Per-control event provider that holds a single connection to the control's _DKoDrawEvents
	/// source; all eight events share one sink and one advise cookie.
	/// </summary>
	public sealed class _DKoDrawEvents_EventProvider : _DKoDrawEvents_Event, IDisposable
	{
		/// <summary>
		/// Found once in the constructor and reused for every Advise and Unadvise call.
		/// </summary>
		private readonly IConnectionPoint m_ConnectionPoint;
		/// <summary>
		/// Null until the first handler is added, and null again after Dispose; while it is
		/// non-null, the sink has been passed to Advise.
		/// </summary>
		private _DKoDrawEvents_SinkHelper m_Sink;
		/// <summary>
		/// Cookie returned by Advise; Unadvise needs it to detach that exact sink, and it has
		/// meaning only while m_Sink is non-null.
		/// </summary>
		private int m_Cookie;

		public _DKoDrawEvents_EventProvider(object control)
		{
			// The lookup uses the GUID on _DKoDrawEvents, so that attribute must match the
			// control's source interface. The cast throws InvalidCastException if control does not
			// implement IConnectionPointContainer.
			Guid iid = typeof(_DKoDrawEvents).GUID;
			((IConnectionPointContainer)control).FindConnectionPoint(ref iid, out m_ConnectionPoint);
		}

		/// <summary>
		/// Creates and advises the sink lazily, so no callback connection exists until something
		/// subscribes. For example, adding an OnLButtonDown handler and then an OnZoomChanged
		/// handler advises once, on the first add; the second add finds m_Sink set and only
		/// combines its delegate.
		/// </summary>
		private _DKoDrawEvents_SinkHelper Sink()
		{
			if (m_Sink == null)
			{
				m_Sink = new _DKoDrawEvents_SinkHelper();
				// Registers the sink with the control and stores the cookie that Dispose later
				// passes to Unadvise.
				m_ConnectionPoint.Advise(m_Sink, out m_Cookie);
			}
			return m_Sink;
		}

		/// <summary>
		/// Unadvises only when a sink is connected, so calling Dispose twice, or before any
		/// subscription, does nothing. Clearing m_Sink discards every handler it held, and a later
		/// add creates and advises a new, empty sink.
		/// </summary>
		public void Dispose()
		{
			if (m_Sink != null)
			{
				m_ConnectionPoint.Unadvise(m_Cookie);
				m_Sink = null;
			}
		}

		/// <summary>
		/// Add goes through Sink(), so subscribing connects to the control if needed. Remove uses
		/// m_Sink directly and does nothing when no sink exists. Removing the last handler leaves
		/// the sink advised until Dispose.
		/// </summary>
		public event _DKoDrawEvents_OnCreateDemarcateEventHandler OnCreateDemarcate
		{
			add { Sink().m_OnCreateDemarcateDelegate += value; }
			remove { m_Sink?.m_OnCreateDemarcateDelegate -= value; }
		}

		public event _DKoDrawEvents_OnSelectObjectEventHandler OnSelectObject
		{
			add { Sink().m_OnSelectObjectDelegate += value; }
			remove { m_Sink?.m_OnSelectObjectDelegate -= value; }
		}

		public event _DKoDrawEvents_OnLButtonDownEventHandler OnLButtonDown
		{
			add { Sink().m_OnLButtonDownDelegate += value; }
			remove { m_Sink?.m_OnLButtonDownDelegate -= value; }
		}

		public event _DKoDrawEvents_OnRButtonUPEventHandler OnRButtonUP
		{
			add { Sink().m_OnRButtonUPDelegate += value; }
			remove { m_Sink?.m_OnRButtonUPDelegate -= value; }
		}

		public event _DKoDrawEvents_OnCanvasMovingEventHandler OnCanvasMoving
		{
			add { Sink().m_OnCanvasMovingDelegate += value; }
			remove { m_Sink?.m_OnCanvasMovingDelegate -= value; }
		}

		public event _DKoDrawEvents_OnAddCalcEntityEventHandler OnAddCalcEntity
		{
			add { Sink().m_OnAddCalcEntityDelegate += value; }
			remove { m_Sink?.m_OnAddCalcEntityDelegate -= value; }
		}

		public event _DKoDrawEvents_OnZoomChangedEventHandler OnZoomChanged
		{
			add { Sink().m_OnZoomChangedDelegate += value; }
			remove { m_Sink?.m_OnZoomChangedDelegate -= value; }
		}

		/// <summary>
		/// Every event here follows the same pattern: add goes through Sink() and remove goes
		/// through m_Sink. A new event therefore needs a method with the control's DispId in
		/// _DKoDrawEvents, a delegate type, a field and forwarding method in the sink, and an entry
		/// in _DKoDrawEvents_Event.
		/// </summary>
		public event _DKoDrawEvents_OnTrackPopuMenuEventHandler OnTrackPopuMenu
		{
			add { Sink().m_OnTrackPopuMenuDelegate += value; }
			remove { m_Sink?.m_OnTrackPopuMenuDelegate -= value; }
		}
	}
}
