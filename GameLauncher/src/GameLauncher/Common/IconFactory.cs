/*
 * Draws small square icons as anti-aliased GDI+ shapes on transparent bitmaps, scaled from the
 * requested size. Each method builds a new Bitmap and draws on it through a Graphics that is
 * disposed before returning. The bitmap then goes to the caller, who must dispose it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GameLauncher.Common;

internal static class IconFactory
{
    public static Bitmap CreatePlayIcon(int size, Color color)
    {
        var bmp = new Bitmap(size, size);
        using var g = Graphics.FromImage(bmp);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.Clear(Color.Transparent);
        using var brush = new SolidBrush(color);

        // A right-pointing triangle inset 22% on each side: size 20 gives margin 4.4 and points
        // (4.4,4.4), (15.6,10) and (4.4,15.6).
        var margin = size * 0.22f;
        var p1 = new PointF(margin, margin);
        var p2 = new PointF(size - margin, size / 2f);
        var p3 = new PointF(margin, size - margin);
        g.FillPolygon(brush, new[] { p1, p2, p3 });

        return bmp;
    }

        public static Bitmap CreateGlobeIcon(int size, Color color)
        {
            var bmp = new Bitmap(size, size);
            using var g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.Transparent);

            using var pen = new Pen(color, 2f);
            using var pen2 = new Pen(Color.FromArgb(160, color), 1f);

            // 外圆
            var rOut = new Rectangle(2, 2, size - 4, size - 4);
            g.DrawEllipse(pen, rOut);

            // 横向与纵向两个扁椭圆(经纬线)
            g.DrawEllipse(pen2, new Rectangle(2, size / 2 - ((size - 6) / 6), size - 4, (size - 6) / 3));
            g.DrawEllipse(pen2, new Rectangle(size / 2 - ((size - 6) / 6), 2, (size - 6) / 3, size - 4));

            return bmp;
        }

        public static Bitmap CreateMagnifierIcon(int size, Color color)
        {
            var bmp = new Bitmap(size, size);
            using var g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.Transparent);

            // Pen width grows with size but is at least 1.5 px, so tiny icons keep a visible
            // stroke.
            using var pen = new Pen(color, Math.Max(1.5f, size * 0.12f));
            // 放大镜:圆+手柄
            var r = size * 0.32f;
            var cx = size * 0.38f;
            var cy = size * 0.38f;
            g.DrawEllipse(pen, cx - r, cy - r, r * 2, r * 2);

            // 手柄(从圆的右下角引出)
            var hx = cx + r * 0.65f;
            var hy = cy + r * 0.65f;
            g.DrawLine(pen, hx, hy, size - size * 0.12f, size - size * 0.12f);

            return bmp;
        }

        /// <summary>微信品牌向图标（浅绿对话框 + 微信绿对话框）。</summary>
        public static Bitmap CreateWeChatBadgeIcon(int size)
        {
            var bmp = new Bitmap(size, size);
            using var g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.Transparent);

            float s = size;
            using var wechatGreen = new SolidBrush(Color.FromArgb(7, 193, 96));
            using var bubbleLight = new SolidBrush(Color.FromArgb(220, 240, 230));

            // 浅绿对话框（后一层略偏左上）
            g.FillEllipse(bubbleLight, s * 0.08f, s * 0.18f, s * 0.55f, s * 0.55f);
            // 微信绿对话框（前层）
            g.FillEllipse(wechatGreen, s * 0.35f, s * 0.28f, s * 0.58f, s * 0.58f);

            return bmp;
        }

        /// <summary>微信品牌图标的灰色版本。</summary>
        public static Bitmap CreateWeChatBadgeIconGray(int size)
        {
            var bmp = new Bitmap(size, size);
            using var g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Color.Transparent);

            float s = size;
            // Uses the same two circles as the coloured badge, drawn in semi-transparent greys, so
            // the two versions line up when swapped.
            using var gray = new SolidBrush(Color.FromArgb(175, 156, 163, 175));
            using var grayLight = new SolidBrush(Color.FromArgb(210, 200, 205, 208));

            g.FillEllipse(grayLight, s * 0.08f, s * 0.18f, s * 0.55f, s * 0.55f);
            g.FillEllipse(gray, s * 0.35f, s * 0.28f, s * 0.58f, s * 0.58f);

            return bmp;
        }
}
