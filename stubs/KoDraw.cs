// Stand-in for the KoDraw ActiveX control (Windows-only): it draws nothing, reads and writes no file,
// keeps only what a caller reads back and raises the events that the control raises for a call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace KoDrawLib
{
	public class KoDraw : _DKoDraw, IConnectionPointContainer, IConnectionPoint
	{
		private readonly Dictionary<int, int> m_Params = new Dictionary<int, int>();
		private readonly List<(int Id, string Name)> m_Demarcates = new List<(int Id, string Name)>();
		private readonly Dictionary<int, _DKoDrawEvents> m_Sinks = new Dictionary<int, _DKoDrawEvents>();
		private int m_LastCookie;
		private bool m_Modified;

		private int Modify(bool modified)
		{
			m_Modified = modified;
			return 0;
		}

		private int Raise(Action<_DKoDrawEvents> raise)
		{
			foreach (_DKoDrawEvents sink in m_Sinks.Values.ToList())
				raise(sink);
			return 0;
		}

		public void AboutBox() { }
		public int KoInit() => 0;
		public int KoSetFunctionMode(int lMode) => 0;
		public int KoSetEntityType(int lType) => 0;
		public int KoSetEarseType(int lType) => 0;
		public int KoSetPage(int lOperate) => 0;
		public int KoUseTool(int lToolType) => 0;
		public int KoStdOperate(int lOperate, string czFilePath) => 0;
		public int KoPrint() => 0;
		public int KoSetStringParam(int param, int sub_param, string value) => 0;
		public int KoSetCanvasSize(int nWidth, int nHeight) => 0;
		public int KoUnLockCanvas() => 0;
		public int KoCanvasRotate(float fAngle) => 0;
		public int KoSetFullScreen(int bFullScreen) => 0;
		public int KoFlip(int bHor) => 0;
		public int KoSetLanguageFile(string strFileName) => 0;
		public int KoTest(ref byte a1) => 0;
		public int KoGetFont(int param) => 0;

		public int KoInsert(int lObjectType, string czFilePath) => Modify(true);
		public int KoEntityOperate(int lEditType, int lParam) => Modify(true);
		public int KoApplyEffect(int nEffect, int param1, int param2) => Modify(true);
		public int KoAdjuctColors(int eAdjType, int param) => Modify(true);
		public int KoNewDocument(string strImageFileName) => Modify(false);
		public int KoOpenFile(string strFileName, int nFlag) => Modify(false);
		public int KoSaveFile(string strFileName, int nFlag) => Modify(false);
		public int KoCheckModify() => m_Modified ? 1 : 0;

		public int KoSetParam(int param, int sub_param, int value)
		{
			m_Params[param] = value;
			return 0;
		}

		public int KoGetParam(int arg, ref int lpParam) => m_Params.TryGetValue(arg, out lpParam) ? 0 : -1;

		public int KoAddDemarcate(int id, int screen_length, int actual_length_mm, int @decimal, int nUnit, string name)
		{
			m_Demarcates.RemoveAll(d => d.Id == id);
			m_Demarcates.Add((id, name));
			return Raise(sink => sink.OnCreateDemarcate(id, screen_length));
		}

		public int KoSetDemarcate(int id) => m_Demarcates.Exists(d => d.Id == id) ? 0 : -1;
		public int KoRemoveDemarcate(int id) => m_Demarcates.RemoveAll(d => d.Id == id) > 0 ? 0 : -1;
		public string KoGetDemarcate() => string.Join(";", m_Demarcates.Select(d => d.Name));

		public int KoCanvasZoom(int lZoom) => Raise(sink => sink.OnZoomChanged(0, lZoom));
		public int KoMoveCanvas(int offset_x, int offset_y) => Raise(sink => sink.OnCanvasMoving(offset_x, offset_y));

		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
		{
			// Under the COM connection-point contract, an interface the control does not source
			// gives CONNECT_E_NOCONNECTION, which interop raises as a COMException; this stub
			// throws NotSupportedException instead.
			ppCP = riid == typeof(_DKoDrawEvents).GUID ? this : throw new NotSupportedException();
		}

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			pdwCookie = ++m_LastCookie;
			// A sink that lacks the event interface throws InvalidCastException here, whereas COM
			// Advise reports CONNECT_E_CANNOTCONNECT.
			m_Sinks.Add(pdwCookie, (_DKoDrawEvents)pUnkSink);
		}

		/// <summary>
		/// An unknown cookie is silently ignored here, whereas COM Unadvise returns
		/// CONNECT_E_NOCONNECTION for it.
		/// </summary>
		public void Unadvise(int dwCookie) => m_Sinks.Remove(dwCookie);

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) => throw new NotSupportedException();
		public void GetConnectionInterface(out Guid pIID) => throw new NotSupportedException();
		public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => throw new NotSupportedException();
		public void EnumConnections(out IEnumConnections ppEnum) => throw new NotSupportedException();
	}
}
