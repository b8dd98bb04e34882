/* Stand-in for wxHTML (009_ViewersLib/src/Controls/HtmlCtl/HTMLControl.cs). The HTML renderer is
 * not rebuilt: no window is made and setting HTML answers 0, which the control reports as
 * "Can't set html text to control." */
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

EXPORT void *CreateHTMLWindow(void *instance, void *parentWindow, void **htmlWnd, void **parent)
{
    (void)instance; (void)parentWindow;
    *htmlWnd = 0;
    *parent = 0;
    return 0;
}
EXPORT int32_t CloseHTMLWindow(void *htmlWindow, void *parent) { (void)htmlWindow; (void)parent; return 0; }
EXPORT int32_t HTMLWindow_SetHTML(void *htmlWindow, const uint16_t *html) { (void)htmlWindow; (void)html; return 0; }
