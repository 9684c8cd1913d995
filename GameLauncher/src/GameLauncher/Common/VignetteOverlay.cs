using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GameLauncher.Common;

/// <summary>
/// A see-through layer that darkens the edges of whatever lies beneath it with a radial gradient.
/// Strength is the alpha of the darkest edge, 0..255.
/// </summary>
internal sealed class VignetteOverlay : Control
{
    public int Strength { get; set; } = 160;

    public VignetteOverlay()
    {
        SetStyle(ControlStyles.UserPaint
                 | ControlStyles.AllPaintingInWmPaint
                 | ControlStyles.OptimizedDoubleBuffer
                 | ControlStyles.ResizeRedraw
                 | ControlStyles.SupportsTransparentBackColor, true);
        BackColor = Color.Transparent;
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        if (Parent is null)
        {
            base.OnPaintBackground(e);
            return;
        }

        // The parent and the siblings below this control (higher child index) are painted into
        // this control's bounds, so the vignette lies over them rather than hiding them.
        PaintInto(e.Graphics, Parent, -Left, -Top);
        for (int i = Parent.Controls.Count - 1; i > Parent.Controls.GetChildIndex(this); i--)
        {
            var sibling = Parent.Controls[i];
            if (sibling.Visible && sibling.Bounds.IntersectsWith(Bounds))
                PaintInto(e.Graphics, sibling, sibling.Left - Left, sibling.Top - Top);
        }
    }

    private void PaintInto(Graphics g, Control control, int dx, int dy)
    {
        var state = g.Save();
        try
        {
            g.TranslateTransform(dx, dy);
            var args = new PaintEventArgs(g, new Rectangle(0, 0, control.Width, control.Height));
            InvokePaintBackground(control, args);
            InvokePaint(control, args);
        }
        finally
        {
            g.Restore(state);
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        if (Width <= 2 || Height <= 2)
            return;

        // The ellipse reaches past the corners, so the edge colour is reached only at its rim and
        // the corners are the darkest part inside the control.
        var ellipse = ClientRectangle;
        ellipse.Inflate(Width / 4, Height / 4);
        using var path = new GraphicsPath();
        path.AddEllipse(ellipse);
        using var brush = new PathGradientBrush(path)
        {
            CenterColor = Color.FromArgb(0, 0, 0, 0),
            SurroundColors = new[] { Color.FromArgb(Math.Clamp(Strength, 0, 255), 0, 0, 0) },
            FocusScales = new PointF(0.45f, 0.45f),
        };
        e.Graphics.FillRectangle(brush, ClientRectangle);
        base.OnPaint(e);
    }
}
