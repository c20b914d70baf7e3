/*
 * Plain stand-in for the one window-manager call of user32.dll that the configuration program
 * (part 002) makes under Mono: IsWindowEnabled, asked while a file is dragged over the main
 * window. Built as libuser32.so, which Mono loads for "user32.dll".
 *
 * Mono's Windows Forms keep a window's enabled state to themselves and hold back input from the
 * windows behind a modal dialog, so a drag reaches only a window that takes input: every window
 * handle reports enabled, a null handle does not.
 */
int IsWindowEnabled(void *window)
{
    return window != 0;
}
