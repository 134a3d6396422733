/*
 * Stand-in for Windows' user32.dll on Linux, built into libuser32.so beside the installer exe.
 * Linux has no Windows window manager to hand the title-bar drag to, so both calls that
 * SetupForm.TitleBar_MouseDown makes accept and return.
 */
#include <stdint.h>

int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(intptr_t hWnd, int msg, int wParam, int lParam)
{
    (void)hWnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}
