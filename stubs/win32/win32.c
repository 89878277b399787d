/*
 * Stand-in for the Windows user32/gdi32 functions that BelveRex.Win32.WindowsAPI imports
 * (GetDC, ReleaseDC, UpdateLayeredWindow, CreateCompatibleDC, SelectObject, DeleteObject,
 * DeleteDC). Written from those callers, for Mono on hosts without Windows: the build compiles
 * it to libuser32.so and libgdi32.so beside DesignMate.exe. Device contexts are kept as small
 * records holding the selected object; there is no screen, so UpdateLayeredWindow only checks
 * its arguments and draws nothing.
 */
#include <stdlib.h>

typedef struct { int x, y; } POINT;
typedef struct { int cx, cy; } SIZE;
typedef struct { unsigned char BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat; } BLENDFUNCTION;

typedef struct { void *selected; } DC;

/* The screen DC handed out by GetDC(NULL); never freed. */
static DC screen_dc;

void *GetDC(void *hwnd)
{
	return &screen_dc;
}

int ReleaseDC(void *hwnd, void *hdc)
{
	return hdc == &screen_dc;
}

void *CreateCompatibleDC(void *hdc)
{
	return calloc(1, sizeof(DC));
}

/* Selects obj into the DC and returns the object selected before. */
void *SelectObject(void *hdc, void *obj)
{
	DC *dc = hdc;
	void *old;
	if (dc == NULL || obj == NULL)
		return NULL;
	old = dc->selected;
	dc->selected = obj;
	return old;
}

/* The bitmap handles come from the managed side, which owns them. */
int DeleteObject(void *obj)
{
	return obj != NULL;
}

int DeleteDC(void *hdc)
{
	if (hdc == NULL || hdc == &screen_dc)
		return 0;
	free(hdc);
	return 1;
}

int UpdateLayeredWindow(void *hwnd, void *hdcDst, POINT *pptDst, SIZE *psize, void *hdcSrc,
	POINT *pptSrc, int crKey, BLENDFUNCTION *pblend, int dwFlags)
{
	if (hwnd == NULL || psize == NULL || psize->cx < 0 || psize->cy < 0)
		return 0;
	if (hdcSrc != NULL && ((DC *) hdcSrc)->selected == NULL)
		return 0;
	return 1;
}
