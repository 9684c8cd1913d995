/*
 * Setters store the range and a clamped value and ask for a repaint. OnPaint recomputes the track
 * shape, the radius and the fill width from those fields each time.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GameLauncher.Common;

/// <summary>
/// 进度条：深色轨道 + 绿色圆角渐变填充。
/// 填充从左侧按比例取矩形，并裁剪在轨道范围内绘制。
/// </summary>
internal sealed class TechProgressBar : Control
{
    private int _minimum;
    private int _value;

    public int Minimum
    {
        get => _minimum;
        // Changing the bounds does not re-clamp _value; OnPaint clamps the fill fraction instead.
        set { _minimum = value; Invalidate(); }
    }

    public int Maximum
    {
        get => _maximum;
        set { _maximum = value; Invalidate(); }
    }

    public int Value
    {
        get => _value;
        set
        {
            int v = value;
            // Minimum is applied first, so if Minimum exceeds Maximum the value ends at Maximum:
            // bounds 10 and 5 with value 7 give 5.
            if (v < _minimum)
                v = _minimum;
            if (v > _maximum)
                v = _maximum;
            // Unchanged values skip Invalidate, which avoids needless repaints.
            if (_value == v)
                return;
            _value = v;
            Invalidate();
        }
    }

    private int _maximum = 100;

    public int CornerRadius { get; set; } = 3;

    /// <summary>
    /// 为 true 时两端为圆角（水平进度条常用）；为 false 时按 <see cref="CornerRadius"/> 做小圆角。
    /// </summary>
    public bool CapsuleEnds { get; set; } = true;

    public Color TrackColor { get; set; } = Color.FromArgb(0xFF, 0x0B, 0x0B, 0x0B);

    public Color TrackBorderColor { get; set; } = Color.FromArgb(200, 48, 52, 50);

    public Color FillColor1 { get; set; } = Color.FromArgb(0xFF, 0x15, 0x80, 0x3D);

    public Color FillColor2 { get; set; } = Color.FromArgb(0xFF, 0x34, 0xD3, 0x60);

    public TechProgressBar()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                     | ControlStyles.ResizeRedraw, true);
        DoubleBuffered = true;
        ForeColor = Color.FromArgb(95, 220, 140);
        BackColor = Color.FromArgb(11, 11, 11);
        TabStop = false;
    }

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
        using (var b = new SolidBrush(BackColor))
        {
            pevent.Graphics.FillRectangle(b, ClientRectangle);
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.PixelOffsetMode = PixelOffsetMode.HighQuality;

        var full = ClientRectangle;
        if (full.Width <= 1 || full.Height <= 1)
            return;
        // Shrinks by 1 px so the 1 px border pen is not clipped at the control edge.
        full.Inflate(-1, -1);

        // Capsule mode uses half the shorter side, which gives semicircular ends: a 200x10 control
        // becomes 198x8 with radius 4. Otherwise CornerRadius is capped at half the shorter side.
        int radius = CapsuleEnds
            ? Math.Min(full.Width / 2, full.Height / 2)
            : Math.Max(0, Math.Min(CornerRadius, Math.Min(full.Width, full.Height) / 2));

        using var track = RoundedRect(full, radius);
        using var trackBg = new SolidBrush(TrackColor);
        g.FillPath(trackBg, track);
        using var trackPen = new Pen(TrackBorderColor, 1f);
        g.DrawPath(trackPen, track);

        int range = _maximum - _minimum;
        // An empty or inverted range, or a value at the minimum, draws the track alone.
        if (range <= 0)
            return;
        if (_value <= _minimum)
            return;

        float frac = (float)(_value - _minimum) / range;
        frac = Math.Clamp(frac, 0f, 1f);
        // Any value above the minimum shows at least 2 px. A value of 1 in 0..1000 on a 198 px
        // track rounds to 0 and is raised to 2.
        int fillW = Math.Max(_value > _minimum && frac > 0f ? 2 : 0, (int)Math.Round(full.Width * frac));
        var fillRect = new Rectangle(full.X, full.Y, fillW, full.Height);
        if (fillRect.Width <= 0 || fillRect.Width > full.Width)
            return;

        // The fill's rounded ends can stick out when the fill is narrower than its corner arcs, so
        // clipping to the track keeps them inside it.
        using var clip = new Region(track);
        g.SetClip(clip, CombineMode.Intersect);
        using var fillPath = RoundedRect(fillRect, radius);
        using var fillBr = new LinearGradientBrush(fillRect, FillColor1, FillColor2, LinearGradientMode.Horizontal);
        g.FillPath(fillBr, fillPath);
        g.ResetClip();
    }

    private static GraphicsPath RoundedRect(Rectangle rect, int radius)
    {
        int r = Math.Max(0, radius) * 2;
        var path = new GraphicsPath();
        // Unlike TechPanel.RoundedRect, an empty rectangle also falls back to a plain rectangle.
        if (r <= 0 || rect.Width <= 0 || rect.Height <= 0)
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
