/*
 * A rounded panel painted as a see-through card: a vertical gradient or flat fill, a soft glow and
 * thin border inset by PaintInset, and a faint highlight along the top. Its Region is cut to the
 * same rounded shape on each resize. When BackColor is fully transparent, the parent's background
 * and content are painted underneath first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GameLauncher.Common;

internal sealed class TechPanel : Panel
{
    public int Radius { get; set; } = 12;
    public Color BorderColor { get; set; } = Color.FromArgb(120, 34, 197, 94);
    public Color GlowColor { get; set; } = Color.FromArgb(26, 34, 197, 94);

    public Color FillColor { get; set; } = Color.FromArgb(22, 18, 22, 20);
    public Color FillColor2 { get; set; } = Color.FromArgb(30, 10, 16, 12);
    public bool UseGradient { get; set; } = true;
    public int PaintInset { get; set; } = 2;

    public TechPanel()
    {
        SetStyle(ControlStyles.UserPaint
                 | ControlStyles.AllPaintingInWmPaint
                 | ControlStyles.OptimizedDoubleBuffer
                 | ControlStyles.ResizeRedraw
                 | ControlStyles.SupportsTransparentBackColor, true);
        BackColor = Color.Transparent;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        UpdateRegion();
    }

    private void UpdateRegion()
    {
        if (Width <= 2 || Height <= 2)
            return;
        // Width-1 and Height-1 keep the right and bottom edges inside the control. Corners outside
        // the path are excluded from drawing and from mouse hits.
        using var path = RoundedRect(new Rectangle(0, 0, Width - 1, Height - 1), Radius);
        Region = new Region(path);
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // 透明背景直接绘制父级背景，避免未重绘区域残影。
        if (BackColor.A == 0 && Parent != null)
        {
            var state = e.Graphics.Save();
            try
            {
                // Shifts the origin so the parent, painting in its own coordinates, lands at this
                // panel's top-left. The clip rectangle is this panel's bounds in parent
                // coordinates, and the parent's Paint content shows through as well.
                e.Graphics.TranslateTransform(-Left, -Top);
                var args = new PaintEventArgs(e.Graphics, new Rectangle(Left, Top, Width, Height));
                InvokePaintBackground(Parent, args);
                InvokePaint(Parent, args);
            }
            finally
            {
                e.Graphics.Restore(state);
            }
            return;
        }
        base.OnPaintBackground(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        int inset = Math.Max(0, PaintInset);
        var rect = ClientRectangle;
        if (rect.Width <= 2 || rect.Height <= 2)
            return;

        using var path = RoundedRect(new Rectangle(0, 0, Width - 1, Height - 1), Radius);
        var inner = ClientRectangle;
        // The inner outline shrinks by the inset and so does its radius, which keeps the corners
        // concentric: Radius 12 with inset 2 gives radius 10.
        inner.Inflate(-inset, -inset);
        using var innerPath = RoundedRect(inner, Math.Max(0, Radius - inset));

        // Clipping to the outer path keeps the fill and highlight inside the rounded corners. The
        // earlier clip is put back before base.OnPaint.
        var clip = e.Graphics.Clip;
        e.Graphics.SetClip(path);
        if (UseGradient)
        {
            using var brush = new LinearGradientBrush(ClientRectangle, FillColor, FillColor2, LinearGradientMode.Vertical);
            e.Graphics.FillPath(brush, path);
        }
        else
        {
            using var brush = new SolidBrush(FillColor);
            e.Graphics.FillPath(brush, path);
        }
        // The 2 px translucent glow is drawn first, then the 1 px border on the same path on top.
        using var glowPen = new Pen(GlowColor, 2f);
        e.Graphics.DrawPath(glowPen, innerPath);
        using var borderPen = new Pen(BorderColor, 1f);
        e.Graphics.DrawPath(borderPen, innerPath);

        // subtle top highlight
        var topRect = new Rectangle(6, 4, Math.Max(1, Width - 12), Math.Min(18, Height / 3));
        using var hl = new LinearGradientBrush(topRect,
            Color.FromArgb(28, 34, 197, 94),
            Color.FromArgb(0, 34, 197, 94),
            LinearGradientMode.Vertical);
        e.Graphics.FillRectangle(hl, topRect);
        e.Graphics.Clip = clip;

        base.OnPaint(e);
    }

    internal static GraphicsPath RoundedRect(Rectangle rect, int radius)
    {
        // A zero or negative radius gives a plain rectangle.
        int r = Math.Max(0, radius) * 2;
        var path = new GraphicsPath();
        if (r == 0)
        {
            path.AddRectangle(rect);
            path.CloseFigure();
            return path;
        }

        path.AddArc(rect.X, rect.Y, r, r, 180, 90);
        path.AddArc(rect.Right - r, rect.Y, r, r, 270, 90);
        path.AddArc(rect.Right - r, rect.Bottom - r, r, r, 0, 90);
        path.AddArc(rect.X, rect.Bottom - r, r, r, 90, 90);
        path.CloseFigure();
        return path;
    }
}
