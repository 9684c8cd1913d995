using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GameLauncher.Common;

/// <summary>
/// Draws its Image scaled to cover the whole control, centred, with the overflow cropped.
/// </summary>
internal sealed class CoverPictureBox : Control
{
    private Image? _image;

    public CoverPictureBox()
    {
        SetStyle(ControlStyles.UserPaint
                 | ControlStyles.AllPaintingInWmPaint
                 | ControlStyles.OptimizedDoubleBuffer
                 | ControlStyles.ResizeRedraw
                 | ControlStyles.SupportsTransparentBackColor, true);
        BackColor = Color.Transparent;
    }

    public Image? Image
    {
        get => _image;
        set
        {
            _image = value;
            Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (_image is null || Width <= 0 || Height <= 0)
            return;

        // The larger of the two scale factors fills both directions; the other direction spills
        // over evenly on both sides and is clipped away.
        float scale = Math.Max(Width / (float)_image.Width, Height / (float)_image.Height);
        float w = _image.Width * scale;
        float h = _image.Height * scale;
        e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        e.Graphics.SetClip(ClientRectangle);
        e.Graphics.DrawImage(_image, (Width - w) / 2f, (Height - h) / 2f, w, h);
    }
}
