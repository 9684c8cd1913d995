/*
 * Applies the Explorer visual style to a window through uxtheme.dll's SetWindowTheme.
 */
using System.Runtime.InteropServices;

namespace GameLauncher.Common;

internal static class ScrollBarTheme
{
    [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
    private static extern int SetWindowTheme(nint hwnd, string pszSubAppName, string pszSubIdList);

    public static void TryApplyExplorerTheme(nint hwnd)
    {
        if (hwnd == 0)
            return;
        // A zero handle is skipped, and the returned HRESULT and any exception are ignored.
        try
        {
            SetWindowTheme(hwnd, "Explorer", null);
        }
        catch
        {
        }
    }
}
