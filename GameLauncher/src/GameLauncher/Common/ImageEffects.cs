/*
 * Makes a 32-bit ARGB copy of an image with its colour channels and alpha scaled by a colour
 * matrix. The caller owns the returned bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace GameLauncher.Common;

internal static class ImageEffects
{
    public static Bitmap ApplyOpacityAndBrightness(Image src, float opacity, float brightness)
    {
        opacity = Math.Clamp(opacity, 0f, 1f);
        brightness = Math.Clamp(brightness, 0f, 2f);

        var target = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
        using var g = Graphics.FromImage(target);
        g.Clear(Color.Transparent);
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

        // This is a diagonal matrix: R, G and B are multiplied by brightness and alpha by opacity.
        // Brightness 0.5 halves each channel, while 1.5 brightens until channels cap at 255.
        var cm = new ColorMatrix(new float[][]
        {
            new float[]{brightness,0,0,0,0},
            new float[]{0,brightness,0,0,0},
            new float[]{0,0,brightness,0,0},
            new float[]{0,0,0,opacity,0},
            new float[]{0,0,0,0,1}
        });

        using var attrs = new ImageAttributes();
        attrs.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

        g.DrawImage(src, new Rectangle(0, 0, target.Width, target.Height), 0, 0, src.Width, src.Height, GraphicsUnit.Pixel, attrs);
        return target;
    }
}
