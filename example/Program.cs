/*
 * Drives the KoDraw control the way a hosting form would. It attaches three handlers through the
 * event provider, then makes init, document, demarcate, canvas, insert and save calls and prints
 * each return value. Dispose comes last, so the handlers stay attached for every call.
 */
using System;
using KoDrawLib;

// Does what a form hosting the KoDraw control does: hears its events and makes calls of each kind on it.
_DKoDraw control = new KoDraw();
var events = new _DKoDrawEvents_EventProvider(control);
events.OnCreateDemarcate += (id, screen_length) => Console.WriteLine($"  OnCreateDemarcate: id {id}, screen length {screen_length}");
events.OnZoomChanged += (nPageId, nZoom) => Console.WriteLine($"  OnZoomChanged: page {nPageId}, zoom {nZoom}");
events.OnCanvasMoving += (offset_x, offset_y) => Console.WriteLine($"  OnCanvasMoving: offset {offset_x}, {offset_y}");

// Each call runs before Show prints, so an event line such as OnCreateDemarcate appears above the
// line of the call that raised it.
void Show(string call, object answer) => Console.WriteLine($"{call}: {answer}");
Show("KoInit", control.KoInit());
Show("KoNewDocument", control.KoNewDocument("photo.bmp"));
Show("KoAddDemarcate 1", control.KoAddDemarcate(1, 200, 50, 2, 0, "ruler 50 mm"));
Show("KoAddDemarcate 2", control.KoAddDemarcate(2, 400, 10, 1, 1, "slide 10 mm"));
Show("KoSetDemarcate 2", control.KoSetDemarcate(2));
// With the KoDraw class here this prints -1, because only ids 1 and 2 were added.
Show("KoSetDemarcate 9, never added", control.KoSetDemarcate(9));
// Prints the names in the order they were added, joined by semicolons: "ruler 50 mm;slide 10 mm".
Show("KoGetDemarcate", control.KoGetDemarcate());
Show("KoCanvasZoom 150", control.KoCanvasZoom(150));
Show("KoMoveCanvas 30, -20", control.KoMoveCanvas(30, -20));
Show("KoInsert", control.KoInsert(1, "logo.png"));
// Prints 1, since KoInsert marks the document modified; the second check after KoSaveFile prints
// 0.
Show("KoCheckModify", control.KoCheckModify());
Show("KoSaveFile", control.KoSaveFile("photo.kod", 0));
Show("KoCheckModify", control.KoCheckModify());
events.Dispose();
