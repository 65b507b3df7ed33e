/*
 * Checks that calls on the control reach handlers attached through the event provider, with the
 * arguments passed and in call order. It also checks that a handler removed with -= or a disposed
 * provider hears nothing.
 */
using System.Collections.Generic;
using KoDrawLib;
using Xunit;

public class EventsTests
{
	[Fact]
	public void ControlCallsReachTheHandlersWithTheirValues()
	{
		_DKoDraw control = new KoDraw();
		var heard = new List<string>();
		var events = new _DKoDrawEvents_EventProvider(control);
		events.OnCreateDemarcate += (id, screen_length) => heard.Add($"demarcate {id} {screen_length}");
		events.OnZoomChanged += (nPageId, nZoom) => heard.Add($"zoom {nPageId} {nZoom}");
		events.OnCanvasMoving += (offset_x, offset_y) => heard.Add($"move {offset_x} {offset_y}");

		control.KoAddDemarcate(3, 240, 10, 1, 0, "ruler");
		control.KoCanvasZoom(150);
		control.KoMoveCanvas(30, -20);

		// The zoom entry's page id is 0 because KoCanvasZoom in the KoDraw class always raises
		// OnZoomChanged with page 0.
		Assert.Equal(new[] { "demarcate 3 240", "zoom 0 150", "move 30 -20" }, heard);
	}

	[Fact]
	public void RemovedHandlersAndDisposedProvidersAreNotCalled()
	{
		_DKoDraw control = new KoDraw();
		var heard = new List<string>();
		var events = new _DKoDrawEvents_EventProvider(control);
		// The handler is kept in a variable so that the same delegate instance can be removed
		// later; a new lambda would not match it.
		_DKoDrawEvents_OnZoomChangedEventHandler first = (nPageId, nZoom) => heard.Add($"first {nZoom}");
		events.OnZoomChanged += first;
		events.OnZoomChanged += (nPageId, nZoom) => heard.Add($"second {nZoom}");

		events.OnZoomChanged -= first;
		control.KoCanvasZoom(200);
		events.Dispose();
		control.KoCanvasZoom(300);

		// Only the second handler hears the 200 zoom, and the 300 zoom made after Dispose adds
		// nothing.
		Assert.Equal(new[] { "second 200" }, heard);
	}
}
