/*
 * Stand-in for user32's clipboard viewer chain (SetClipboardViewer, ChangeClipboardChain,
 * SendMessage), which Linux lacks. It does for the registered window what Windows does for a
 * clipboard viewer: on joining, and each time the X CLIPBOARD selection gets a new owner (watched
 * with XFixes on an X connection and thread of its own), the first viewer of the chain gets
 * WM_DRAWCLIPBOARD. A message is delivered as Mono's X11 driver takes a posted window message:
 * a ClientMessage of type "_SWF_PostMessageAtom" sent to the X window that the handle names.
 */
#include <X11/Xlib.h>
#include <X11/extensions/Xfixes.h>
#include <pthread.h>
#include <stdint.h>

#define WM_DRAWCLIPBOARD 0x308
#define WM_CHANGECBCHAIN 0x30D

static volatile intptr_t viewer;   /* the first window of the chain, 0 for none */
static Display *caller_display;    /* for messages from the caller's thread */
static Display *watch_display;     /* used by the watching thread alone */

static void post(Display *dpy, intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	XEvent ev = { 0 };

	ev.xclient.type = ClientMessage;
	ev.xclient.window = (Window)hwnd;
	ev.xclient.message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = hwnd;
	ev.xclient.data.l[1] = msg;
	ev.xclient.data.l[2] = wparam;
	ev.xclient.data.l[3] = lparam;
	XSendEvent(dpy, (Window)hwnd, False, NoEventMask, &ev);
	XFlush(dpy);
}

static void *watch(void *event_base)
{
	XEvent ev;

	for (;;) {
		XNextEvent(watch_display, &ev);
		if (ev.type == (intptr_t)event_base + XFixesSelectionNotify && viewer)
			post(watch_display, viewer, WM_DRAWCLIPBOARD, 0, 0);
	}
	return NULL;
}

intptr_t SetClipboardViewer(intptr_t hwnd)
{
	intptr_t next = viewer;
	int event_base, error_base;
	pthread_t thread;

	if (!caller_display && !(caller_display = XOpenDisplay(NULL)))
		return 0;
	if (!watch_display && (watch_display = XOpenDisplay(NULL))
	    && XFixesQueryExtension(watch_display, &event_base, &error_base)) {
		XFixesSelectSelectionInput(watch_display, DefaultRootWindow(watch_display),
			XInternAtom(watch_display, "CLIPBOARD", False), XFixesSetSelectionOwnerNotifyMask);
		XSync(watch_display, False);
		pthread_create(&thread, NULL, watch, (void *)(intptr_t)event_base);
		pthread_detach(thread);
	}
	viewer = hwnd;
	post(caller_display, hwnd, WM_DRAWCLIPBOARD, 0, 0);
	return next;
}

int ChangeClipboardChain(intptr_t remove, intptr_t next)
{
	if (remove == viewer)
		viewer = next;
	else if (viewer && caller_display)
		post(caller_display, viewer, WM_CHANGECBCHAIN, remove, next);
	return 1;
}

int SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	if (hwnd && caller_display)
		post(caller_display, hwnd, msg, wparam, lparam);
	return 0;
}
