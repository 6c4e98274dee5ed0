/* Stand-in for Windows' User32 SetForegroundWindow, which Linux lacks. Mono's own window
 * manager integration raises the window; this only lets MainForm.MakeVisible's call succeed.
 * Build: cc -shared -fPIC -o stubs/libUser32.so stubs/User32.c; found through LD_LIBRARY_PATH. */
int SetForegroundWindow(int hWnd)
{
    (void)hWnd;
    return 1;
}
