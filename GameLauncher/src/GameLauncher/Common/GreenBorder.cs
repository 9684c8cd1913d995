/*
 * Hooks a control's Paint and Resize events so that it draws a semi-transparent green rounded
 * outline every time it is painted.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GameLauncher.Common;

/// <summary>
/// Paints a rounded green border inside a control, in the control's own Paint event.
/// </summary>
internal static class GreenBorder
{
    public static void Attach(Control control, int radius, int thickness)
    {
        control.Paint += (_, e) =>
        {
            if (control.Width <= thickness * 2 || control.Height <= thickness * 2)
                return;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The pen is centred on the path, so the rectangle is inset by half the thickness and
            // shrunk by the whole thickness plus one pixel. For example, a 100x40 control with
            // thickness 4 gives the rectangle (2, 2, 95, 35).
            var rect = new Rectangle(thickness / 2, thickness / 2, control.Width - thickness - 1, control.Height - thickness - 1);
            using var path = TechPanel.RoundedRect(rect, radius);
            using var pen = new Pen(Color.FromArgb(120, 34, 197, 94), thickness);
            e.Graphics.DrawPath(pen, path);
        };
        // Invalidating the whole control redraws the border at the new size rather than only the
        // newly exposed strip.
        control.Resize += (_, _) => control.Invalidate();
    }
}
