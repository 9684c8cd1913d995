/*
 * Runs a borderless launcher window that GameLogic drives through the ILauncherView methods:
 * status text, enabling inputs, the server list and download progress. The constructor binds the
 * form to GameLogic. Load then builds a skin scaled from a 1024×768 design grid onto the client
 * area, moves the designer's start button and status labels into the new panels, loads the artwork
 * and fills the news list from fetched notices. The skin builder stores the scale functions and
 * the caption height in fields; the layout helpers, the caption drag strip, the close button and
 * the WndProc hit test do nothing until those are set. Every image the skin loads is kept in a
 * list and disposed when the form closes.
 */
using GameLauncher.Common;
using GameLauncher.Launcher;
using static Protocols.NetworkProtocolData;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.InteropServices;

namespace GameLauncher
{
    public partial class Main : Form, ILauncherView
    {
        private bool _enableWebView;
        /// <summary>
        /// Root container of the skin. Once it is non-null a skin has been built, and both skin
        /// builders return at once if it is set.
        /// </summary>
        private Panel? _skinRoot;
        private PictureBox? _bg;
        private VignetteOverlay? _vignette;
        private PictureBox? _logo;
        private PictureBox? _title;
        private CoverPictureBox? _artCover;
        private Panel? _right;
        private Panel? _news;
        private Label? _newsTitle;
        private FlowLayoutPanel? _newsFlow;
        private Panel? _qr;
        private PictureBox? _qrDouyin;
        private PictureBox? _qrKuaishou;
        private PictureBox? _qrGzh;
        private TechPanel? _qrMidPanel;
        private Label? _lblQrDouyin;
        private Label? _lblQrKuaishou;
        private TechPanel? _wechatPanelRef;
        private Panel? _bottom;
        private Label? _labOnline;
        private Label? _labVersion;
        private PictureBox? _centerArt;
        private Button? _btnOfficial;
        private const string OfficialWebsiteUrl = "http://official-site.example";
        private TechPanel? _headerTechPanel;
        private TechPanel? _logoBoxPanel;
        private Label? _fallbackHeaderTitle;
        private Label? _labServer;
        /// <summary>
        /// Design-to-client scale functions, set by the reference skin builder. Every layout helper
        /// returns early while they are null, so those helpers do nothing before the skin exists.
        /// </summary>
        private Func<int, int>? _scaleX;
        private Func<int, int>? _scaleY;
        private TechPanel? _footerPanel;
        private Panel? _progressTrack;
        private TechProgressBar? _launcherProgress;
        /// <summary>
        /// Height in pixels of the top band that acts as the window caption. It stays 0 until the
        /// reference skin sets it, and 0 disables the drag strip, the close button and the custom
        /// hit test in WndProc.
        /// </summary>
        private int _dragCaptionHeightPx;
        private Button? _btnClose;
        private Panel? _captionDragStrip;
        /// <summary>
        /// Set once OnCaptionBarResize is attached to Resize, so recreating a disposed close button
        /// does not subscribe the handler a second time.
        /// </summary>
        private bool _captionResizeHooked;

        /// <summary>
        /// Images this form loads for the skin. They are disposed together in ReleaseOwnedImages
        /// when the form closes.
        /// </summary>
        private readonly List<Image> _ownedImages = new();
        public Main()
        {
            // The designer controls are created first. The form is then bound as GameLogic's view,
            // and the channel panel is hidden before initSystem receives the form.
            InitializeComponent();
            GameLogic.Instance.bindLauncherView(this);
            panel_chanelSelect.Visible = false;
            GameLogic.Instance.initSystem(this);
            // Opening the server drop-down raises the channel panel and the caption chrome above
            // the skin panels, which otherwise cover the whole client area.
            combox_selectServer.DropDown += (_, _) => EnsureChannelServerChromeOnTop();
        }

        public void ShowMessageBox(string showText, Action cb)
        {
            setStateText(showText);
        }

        /// <summary>
        /// labStats is hidden in the reference skin. Its text is the source that
        /// RefreshFooterStatusText copies into the visible footer label, so every status update
        /// goes through this method.
        /// </summary>
        public void setStateText(string text)
        {
            labStats.Text = text;
            RefreshFooterStatusText();
        }

        /// <summary>
        /// Turns the start button, server combo box, channel text box and channel button on or off
        /// as one group.
        /// </summary>
        public void enableUICtrl(bool enable)
        {
            btn_Start.Enabled = enable;
            combox_selectServer.Enabled = enable;
            edit_channel.Enabled = enable;
            btn_changechannel.Enabled = enable;
        }

        public void closeSelf()
        {
            // Close raises FormClosing, whose handler releases the owned images.
            Close();
        }


        private void btn_Start_Click(object sender, EventArgs e)
        {
            GameLogic.Instance.onStartClick();
        }

        private void btn_changechannel_Click(object sender, EventArgs e)
        {
            // A Yes/No confirmation comes first. Any answer other than Yes leaves the saved
            // channel and the server list untouched.
            DialogResult result = MessageBox.Show("确定要改变端口号吗?", "确认操作",
                                                  MessageBoxButtons.YesNo,
                                                  MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                // Text that is not a number is rejected, and the saved channel stays.
                if (!int.TryParse(edit_channel.Text, out int nChannel))
                {
                    setStateText("端口号无效，请重新输入！");
                    return;
                }
                // The channel is written to config and set on the shared HttpRequest.channel
                // string before updateServerList(false) is called. For example, an input of "8080"
                // stores 8080 and sets channel to "8080".
                GameLogic.Instance.writeChannelToCfg(nChannel);
                global::Common.HttpRequest.channel = nChannel.ToString();
                GameLogic.Instance.updateServerList(false);
            }
        }

        private void onChannelSelectChanged(object sender, EventArgs e)
        {
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            // The skin is built synchronously before the first await. This means _newsFlow already
            // exists when the fetched notices arrive and PopulateNoticeLogs fills it.
            ApplyModernWinFormsSkin_Reference1315x879();
            await RefreshNoticeLogsAsync();
        }

        private void ApplyModernWinFormsSkin_Reference1315x879()
        {
            // Guard against a second build. A second call would add another root panel and move
            // the designer controls again.
            if (_skinRoot != null) return;

            SuspendLayout();
            // Every size below is computed in pixels from the client size, so autoscaling is
            // switched off to keep the form from rescaling those pixel values again.
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.Black;
            ClientSize = new Size(1315, 900);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            _skinRoot = new Panel { Dock = DockStyle.Fill, BackColor = Color.Black };
            Controls.Add(_skinRoot);
            _skinRoot.BringToFront();

            // The background fills the root and is sent to the back. The vignette overlay is
            // docked above it and darkens the whole area.
            _bg = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.StretchImage };
            _skinRoot.Controls.Add(_bg);
            _bg.SendToBack();

            _vignette = new VignetteOverlay { Dock = DockStyle.Fill, Strength = 165 };
            _skinRoot.Controls.Add(_vignette);
            _vignette.BringToFront();

            // With the 1315×900 client, sx = 1315/1024 ≈ 1.284 and sy = 900/768 ≈ 1.172. So a
            // design value of 128 becomes 164 horizontally and 150 vertically.
            var sx = ClientSize.Width / 1024f;
            var sy = ClientSize.Height / 768f;
            int cx(int v) => (int)MathF.Round(v * sx);
            int cy(int v) => (int)MathF.Round(v * sy);

            // The same formulas as cx and cy, kept in fields so the later layout handlers can
            // rescale after this method returns.
            _scaleX = v => (int)MathF.Round(v * sx);
            _scaleY = v => (int)MathF.Round(v * sy);

            // Traced with the numbers above: margin = 23, gap = 21 and usable = 1315 − 46 = 1269.
            // The left column takes three quarters of what remains after the gap, (1269 − 21) × 3
            // / 4 = 936. The right column is 1269 − 21 − 936 = 312 wide and starts at x = 23 + 936
            // + 21 = 980.
            int margin = cx(18);
            int gap = cx(16);
            int usable = ClientSize.Width - margin * 2;
            int left = margin;
            int rightW = (usable - gap) * 3 / 4;
            int rightColW = usable - gap - rightW;
            int rightX = left + rightW + gap;
            // rightY = max(23, cy(26) = 30) = 30. That top gap becomes the draggable caption band,
            // which is why _dragCaptionHeightPx takes its value.
            int rightY = Math.Max(margin, cy(26));
            _dragCaptionHeightPx = rightY;

            int headerH = cy(128);
            _headerTechPanel = new TechPanel
            {
                Parent = _skinRoot,
                Location = new Point(left, rightY),
                Size = new Size(rightW, headerH),
                Radius = cx(14),
                FillColor = Color.FromArgb(26, 10, 16, 12),
                FillColor2 = Color.FromArgb(22, 8, 12, 10),
            };
            // The logo box is square and bounded by the header. Here it is min(150, min(164,
            // max(82, 936/4 = 234))) = 150, then min(150, 150 − 9) = 141. It is centred vertically
            // at y = (150 − 141)/2 = 4.
            int logoBox = Math.Min(
                cy(128),
                Math.Min(cx(128), Math.Max(cx(64), rightW / 4)));
            logoBox = Math.Min(logoBox, headerH - cy(8));
            _logoBoxPanel = new TechPanel
            {
                Parent = _headerTechPanel,
                Location = new Point(cx(10), (headerH - logoBox) / 2),
                Size = new Size(logoBox, logoBox),
                Radius = cx(14),
                FillColor = Color.FromArgb(28, 0, 0, 0),
                FillColor2 = Color.FromArgb(18, 0, 0, 0),
            };
            _logo = new PictureBox
            {
                Parent = _logoBoxPanel,
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Transparent,
            };
            // The title starts right of the logo, at 13 + 141 + 15 = 169. Its y is max(9, (150 −
            // 70)/2) = 40 and its width is max(180, 936 − 169 − 13) = 754.
            int titleLeft = cx(10) + logoBox + cx(12);
            int titleY = Math.Max(cy(8), (headerH - cy(60)) / 2);
            int titleW = Math.Max(cx(140), rightW - titleLeft - cx(10));
            _title = new PictureBox
            {
                Parent = _headerTechPanel,
                Location = new Point(titleLeft, titleY),
                Size = new Size(titleW, cy(60)),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Transparent,
            };
            // After a resize, the header contents are recomputed with the same formulas in
            // LayoutHeaderChrome.
            _headerTechPanel.SizeChanged += (_, _) => LayoutHeaderChrome();

            // The centre art panel starts one gap below the header: 30 + 150 + 21 = 201.
            int rightPanelY = rightY + headerH + gap;

            var logsHost = new TechPanel
            {
                Parent = _skinRoot,
                Location = new Point(rightX, rightY),
                Size = new Size(rightColW, cy(228)),
                Radius = cx(14),
            };
            _newsTitle = new Label
            {
                Parent = logsHost,
                Text = "最新日志",
                ForeColor = Color.FromArgb(90, 220, 140),
                Font = new Font("Microsoft YaHei UI", 10f, FontStyle.Bold),
                Location = new Point(cx(14), cy(12)),
                AutoSize = true,
                BackColor = Color.Transparent,
            };
            // The LOGS tag is positioned from the logs panel's width at creation and anchored
            // top-right so it follows that edge.
            var logsUpdatedLabel = new Label
            {
                Parent = logsHost,
                Text = "LOGS",
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                AutoSize = true,
                Font = new Font("Consolas", 7.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(105, 95, 105, 102),
                BackColor = Color.Transparent,
                Location = new Point(logsHost.Width - cx(46), cy(14)),
            };

            // The news list sits inside the logs panel with 14 design units of inset on each side.
            // Here it is 312 − 36 = 276 px wide, scrolls vertically and never wraps into columns.
            _newsFlow = new FlowLayoutPanel
            {
                Parent = logsHost,
                Location = new Point(cx(14), cy(40)),
                Size = new Size(rightColW - cx(28), cy(188)),
                BackColor = Color.Transparent,
                AutoScroll = true,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                Padding = new Padding(1, 0, 1, 0),
                Margin = new Padding(0),
            };
            // The scroll bar theme needs a window handle, so it is applied when the handle is
            // created, not at construction.
            _newsFlow.HandleCreated += (_, _) => ScrollBarTheme.TryApplyExplorerTheme(_newsFlow!.Handle);

            // The QR panel sits one gap below the logs panel: y = 30 + 267 + 21 = 318, height 246.
            var qrDouyinWrap = new TechPanel
            {
                Parent = _skinRoot,
                Location = new Point(rightX, logsHost.Bottom + gap),
                Size = new Size(rightColW, cy(210)),
                Radius = cx(14),
            };
            // The panel is stored so LayoutQrMidChrome can reach it from its SizeChanged handler.
            _qrMidPanel = qrDouyinWrap;

            _qrDouyin = new PictureBox { Parent = qrDouyinWrap, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Transparent };
            _qrKuaishou = new PictureBox { Parent = qrDouyinWrap, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Transparent };
            _lblQrDouyin = new Label
            {
                Parent = qrDouyinWrap,
                Text = "官方抖音",
                ForeColor = Color.Gainsboro,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.Transparent,
            };
            _lblQrKuaishou = new Label
            {
                Parent = qrDouyinWrap,
                Text = "官方快手",
                ForeColor = Color.Gainsboro,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.Transparent,
            };

            qrDouyinWrap.SizeChanged += (_, _) => LayoutQrMidChrome();

            // The size was set before the handler was attached, so the first layout is run by
            // hand.
            LayoutQrMidChrome();

            // The WeChat card is stacked under the QR panel at y = 564 + 21 = 585, height 164, so
            // the right column ends at 749.
            var qrWechatWrap = new TechPanel
            {
                Parent = _skinRoot,
                Location = new Point(rightX, qrDouyinWrap.Bottom + gap),
                Size = new Size(rightColW, cy(140)),
                Radius = cx(14),
                FillColor = Color.FromArgb(235, 10, 22, 18),
                FillColor2 = Color.FromArgb(235, 6, 14, 11),
                BorderColor = Color.FromArgb(77, 34, 197, 94),
                GlowColor = Color.FromArgb(38, 34, 197, 94),
                Cursor = Cursors.Default,
            };
            _wechatPanelRef = qrWechatWrap;
            _qrGzh = new PictureBox { Parent = qrWechatWrap, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White, Cursor = Cursors.Default };

            qrWechatWrap.SizeChanged += (_, _) => LayoutWechatQrOnly();
            // Same as for the QR panel: the initial size came before the subscription, so the
            // layout runs once directly.
            LayoutWechatQrOnly();

            // The centre art panel spans the left column at (23, 201) and is 936×389, ending at y
            // = 590.
            var centerHost = new TechPanel
            {
                Parent = _skinRoot,
                Location = new Point(left, rightPanelY),
                Size = new Size(rightW, cy(332)),
                Radius = cx(14),
            };
            var artWrap = new Panel
            {
                Parent = centerHost,
                Dock = DockStyle.Fill,
                Padding = new Padding(cx(6)),
                BackColor = Color.Transparent,
            };
            _artCover = new CoverPictureBox { Parent = artWrap, Dock = DockStyle.Fill };

            // The status badge sits 44 design units above the art panel's bottom edge. Its label
            // text is fixed.
            var onlineWrap = new TechPanel
            {
                Parent = centerHost,
                Location = new Point(cx(18), centerHost.Height - cy(44)),
                Size = new Size(cx(150), cy(28)),
                Radius = cx(10),
                FillColor = Color.FromArgb(20, 0, 0, 0),
                FillColor2 = Color.FromArgb(20, 0, 0, 0),
                BorderColor = Color.FromArgb(120, 34, 197, 94),
                GlowColor = Color.FromArgb(25, 34, 197, 94),
            };
            var onlineLbl = new Label
            {
                Parent = onlineWrap,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.FromArgb(90, 220, 140),
                Font = new Font("Consolas", 9f, FontStyle.Bold),
                Text = "ONLINE   1.0.19.20",
                BackColor = Color.Transparent,
            };

            // The start row is placed one gap under the art panel, at y = 611, and is 91 px tall.
            var startSection = new TechPanel
            {
                Parent = _skinRoot,
                Location = new Point(left, centerHost.Bottom + gap),
                Size = new Size(rightW, cy(78)),
                Radius = cx(14),
            };

            // The designer's start button is moved here. Its Click handler and its role as the
            // form's AcceptButton go with it.
            btn_Start.Parent = startSection;
            ApplyTechButtonStyle(btn_Start, isPrimary: true);
            btn_Start.Font = new Font("Microsoft YaHei UI", 12f, FontStyle.Bold);
            btn_Start.Text = "  开始游戏";
            btn_Start.Image = IconFactory.CreatePlayIcon(22, Color.White);
            btn_Start.ImageAlign = ContentAlignment.MiddleLeft;
            btn_Start.TextAlign = ContentAlignment.MiddleCenter;
            // The start button is 936 − 283 = 653 px wide and 61 px tall, centred vertically at y
            // = (91 − 61)/2 = 15. That leaves room on the right for the website button.
            btn_Start.Size = new Size(startSection.Width - cx(220), cy(52));
            btn_Start.Location = new Point(cx(16), (startSection.Height - btn_Start.Height) / 2);

            _btnOfficial = new Button
            {
                Parent = startSection,
                Font = new Font("Microsoft YaHei UI", 10f, FontStyle.Bold),
                Text = "  访问官网",
                Size = new Size(cx(180), cy(52)),
                Image = IconFactory.CreateGlobeIcon(18, Color.Gainsboro),
                ImageAlign = ContentAlignment.MiddleLeft,
                TextAlign = ContentAlignment.MiddleCenter,
            };
            ApplyTechButtonStyle(_btnOfficial, isPrimary: false);
            // The website button is 231 px wide and right-aligned 21 px from the edge, at x = 936
            // − 231 − 21 = 684. That leaves a 10 px gap after the start button, which ends at 674.
            _btnOfficial.Location = new Point(startSection.Width - _btnOfficial.Width - cx(16), (startSection.Height - _btnOfficial.Height) / 2);
            _btnOfficial.Click += (_, _) => openUrl(OfficialWebsiteUrl);

            // The footer starts below whichever column ends lower: max(702, 749) + 21 = 770. With
            // height 103 it would end at 873, inside the 900 px client.
            int footerTop = Math.Max(startSection.Bottom, qrWechatWrap.Bottom) + gap;

            _footerPanel = new TechPanel
            {
                Parent = _skinRoot,
                Location = new Point(margin, footerTop),
                Size = new Size(usable, cy(88)),
                Radius = cx(14),
                FillColor = Color.FromArgb(26, 10, 16, 12),
                FillColor2 = Color.FromArgb(22, 8, 12, 10),
            };
            // The footer font size in pixels derives from cy(24) = 28. 28 / 2.67 ≈ 10.49 is
            // clamped into 8.25–9.75, giving 9.75.
            float footerStatsTextEmPx = Math.Clamp(cy(24) / 2.67f, 8.25f, 9.75f);
            float footerServerTextEmPx = footerStatsTextEmPx;

            var statusColor = Color.FromArgb(74, 222, 128);
            var serverColor = Color.FromArgb(75, 85, 99);

            // The text of this label is filled by RefreshFooterStatusText from labStats, not set
            // here.
            _labOnline = new Label
            {
                Parent = _footerPanel,
                AutoSize = true,
                ForeColor = statusColor,
                Font = new Font("Courier New", footerStatsTextEmPx, FontStyle.Bold, GraphicsUnit.Pixel),
                BackColor = Color.Transparent,
                Text = "",
                UseMnemonic = false,
                Padding = new Padding(0),
            };
            // Fixed server text. LayoutFooterChrome right-aligns it by its measured width.
            _labServer = new Label
            {
                Parent = _footerPanel,
                AutoSize = true,
                Anchor = AnchorStyles.None,
                ForeColor = serverColor,
                Font = new Font("Courier New", footerServerTextEmPx, FontStyle.Regular, GraphicsUnit.Pixel),
                BackColor = Color.Transparent,
                Text = "SERVER: CN-1 [STABLE]",
                UseMnemonic = false,
            };

            // The designer status labels are moved into the footer but hidden. labStats keeps the
            // status text that the visible footer label copies.
            label1.Parent = _footerPanel;
            labStats.Parent = _footerPanel;
            label1.ForeColor = statusColor;
            labStats.ForeColor = statusColor;
            label1.BackColor = Color.Transparent;
            labStats.BackColor = Color.Transparent;
            label1.AutoSize = true;
            labStats.AutoSize = true;
            label1.Font = _labOnline.Font;
            labStats.Font = label1.Font;
            label1.Visible = false;
            labStats.Visible = false;

            _progressTrack = new Panel
            {
                Parent = _footerPanel,
                BackColor = Color.FromArgb(11, 11, 11),
                Padding = Padding.Empty,
            };

            // The range is 0–100, matching the value setProgress clamps to.
            _launcherProgress = new TechProgressBar
            {
                Parent = _progressTrack,
                Dock = DockStyle.Fill,
                Minimum = 0,
                Maximum = 100,
                Value = 0,
                CapsuleEnds = true,
            };

            // The designer progress bar is hidden but still updated by setProgress alongside the
            // new bar.
            down_prog.Visible = false;

            _footerPanel.SizeChanged += (_, _) => LayoutFooterChrome();

            download_panel.Visible = false;
            // The images are loaded only after every picture box above exists, because SetImage
            // ignores null targets.
            LoadHomeImages();

            // Raising every child except the background keeps the art panels in front of the
            // full-size background image.
            foreach (Control c in _skinRoot.Controls)
            {
                if (!ReferenceEquals(c, _bg))
                    c.BringToFront();
            }

            // Order matters here. Layout resumes first, then the caption strip and close button
            // are created (they need the caption height set above). The root is then raised with
            // the caption chrome over it, and only then are the header and footer laid out with
            // final sizes.
            ResumeLayout(performLayout: true);
            EnsureCaptionDragStrip();
            EnsureCaptionCloseButton();
            EnsureSkinRootOnTop();
            EnsureChannelServerChromeOnTop();

            LayoutHeaderChrome();
            RefreshFooterStatusText();
        }

        /// <summary>Modern layout with semi-transparent overlays on HomeBackground.</summary>
        private void ApplyModernWinFormsSkin()
        {
            // Shares the _skinRoot guard with the reference builder, so whichever builder runs
            // first is the only skin the form gets.
            if (_skinRoot != null) return;

            SuspendLayout();
            BackColor = Color.Black;
            ClientSize = new Size(1315, 881);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            _skinRoot = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.Black,
            };
            Controls.Add(_skinRoot);
            _skinRoot.BringToFront();

            _bg = new PictureBox
            {
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.StretchImage,
            };
            _skinRoot.Controls.Add(_bg);

            // The outer panel's padding sets the 20×16 px frame around all docked content.
            var outer = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.Transparent,
                Padding = new Padding(20, 16, 20, 16),
            };
            _skinRoot.Controls.Add(outer);
            outer.BringToFront();

            _bottom = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 42,
                BackColor = Color.FromArgb(15, 18, 16),
                Padding = new Padding(14, 10, 14, 10),
            };
            outer.Controls.Add(_bottom);
            GreenBorder.Attach(_bottom, 10, 1);

            _labOnline = new Label
            {
                AutoSize = true,
                Font = new Font("Consolas", 9f, FontStyle.Bold),
                ForeColor = Color.FromArgb(90, 220, 140),
                Text = "ONLINE",
                Dock = DockStyle.Left,
            };
            _bottom.Controls.Add(_labOnline);
            _labVersion = new Label
            {
                AutoSize = true,
                Font = new Font("Consolas", 9f, FontStyle.Regular),
                ForeColor = Color.Silver,
                Text = "1.0.0.0",
                Dock = DockStyle.Left,
                Padding = new Padding(18, 0, 0, 0),
            };
            _bottom.Controls.Add(_labVersion);

            _right = new Panel
            {
                Dock = DockStyle.Right,
                Width = 352,
                BackColor = Color.FromArgb(20, 25, 22),
                Padding = new Padding(12),
            };
            outer.Controls.Add(_right);
            GreenBorder.Attach(_right, 10, 1);

            var centerHolder = new Panel { Dock = DockStyle.Fill, BackColor = Color.Transparent };
            outer.Controls.Add(centerHolder);
            // Bringing the centre holder to the front makes it dock last, so its Fill takes
            // whatever space the right column and the bottom bar leave.
            centerHolder.BringToFront();

            // The designer's channel panel is moved into the right column and docked at its top
            // with a fixed height of 140.
            panel_chanelSelect.Parent = _right;
            panel_chanelSelect.Dock = DockStyle.Top;
            panel_chanelSelect.Height = 140;
            panel_chanelSelect.BackColor = Color.FromArgb(15, 18, 16);
            GreenBorder.Attach(panel_chanelSelect, 10, 1);

            _qr = new Panel { Dock = DockStyle.Bottom, Height = 250, BackColor = Color.FromArgb(15, 18, 16), Padding = new Padding(10) };
            _right.Controls.Add(_qr);
            GreenBorder.Attach(_qr, 10, 1);

            // A 2×3 grid: a 150 px row for the two QR images, a 22 px caption row, and a remaining
            // row for the WeChat image spanning both columns.
            var qrLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 3,
                BackColor = Color.Transparent,
            };
            qrLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            qrLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            qrLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 150f));
            qrLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 22f));
            qrLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            _qr.Controls.Add(qrLayout);

            _qrDouyin = new PictureBox { Dock = DockStyle.Fill, Margin = new Padding(4), SizeMode = PictureBoxSizeMode.Zoom };
            _qrKuaishou = new PictureBox { Dock = DockStyle.Fill, Margin = new Padding(4), SizeMode = PictureBoxSizeMode.Zoom };
            _qrGzh = new PictureBox { Dock = DockStyle.Fill, Margin = new Padding(4), SizeMode = PictureBoxSizeMode.Zoom };
            qrLayout.Controls.Add(_qrDouyin, 0, 0);
            qrLayout.Controls.Add(_qrKuaishou, 1, 0);
            var captionDouyin = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.Gainsboro, Text = "官方抖音" };
            var captionKuaishou = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.Gainsboro, Text = "官方快手" };
            qrLayout.Controls.Add(captionDouyin, 0, 1);
            qrLayout.Controls.Add(captionKuaishou, 1, 1);
            qrLayout.Controls.Add(_qrGzh, 0, 2);
            qrLayout.SetColumnSpan(_qrGzh, 2);
            _qrGzh.Anchor = AnchorStyles.None;

            _news = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(15, 18, 16), Padding = new Padding(10) };
            _right.Controls.Add(_news);
            GreenBorder.Attach(_news, 10, 1);
            _newsTitle = new Label
            {
                AutoSize = true,
                Font = new Font("Microsoft YaHei UI", 10f, FontStyle.Bold),
                ForeColor = Color.FromArgb(90, 220, 140),
                Text = "最新日志",
                Dock = DockStyle.Top,
            };
            _news.Controls.Add(_newsTitle);
            _newsFlow = new FlowLayoutPanel
            {
                ForeColor = Color.Gainsboro,
                Dock = DockStyle.Fill,
                Padding = new Padding(0, 10, 0, 0),
                BackColor = Color.Transparent,
                AutoScroll = true,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
            };
            _news.Controls.Add(_newsFlow);

            // Center column ------------------------------------------------
            var header = new Panel
            {
                Dock = DockStyle.Top,
                Height = 110,
                BackColor = Color.Transparent,
            };
            centerHolder.Controls.Add(header);

            _logo = new PictureBox
            {
                Size = new Size(90, 90),
                SizeMode = PictureBoxSizeMode.Zoom,
                Location = new Point(6, 6),
                BackColor = Color.Transparent,
            };
            header.Controls.Add(_logo);

            _title = new PictureBox
            {
                Size = new Size(520, 70),
                SizeMode = PictureBoxSizeMode.Zoom,
                Location = new Point(106, 20),
                BackColor = Color.Transparent,
            };
            header.Controls.Add(_title);

            // Centres the title in the header but never lets it start left of logo.Right + 10 =
            // 106. For a 900 px header the title goes to x = (900 − 520)/2 = 190; for a 600 px
            // header it stays at 106.
            void layoutHeaderTitle()
            {
                int hw = Math.Max(0, header.ClientSize.Width);
                int tx = Math.Max(_logo.Right + 10, (hw - _title.Width) / 2);
                _title.Location = new Point(tx, 20);
            }

            header.SizeChanged += (_, _) => layoutHeaderTitle();
            layoutHeaderTitle();

            var centerHost = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.Transparent,
                Padding = new Padding(0, 0, 0, 10),
            };
            centerHolder.Controls.Add(centerHost);
            GreenBorder.Attach(centerHost, 12, 1);

            _centerArt = new PictureBox
            {
                BackColor = Color.Transparent,
                SizeMode = PictureBoxSizeMode.Zoom,
                Anchor = AnchorStyles.None,
                Size = new Size(920, 520),
            };
            centerHost.Controls.Add(_centerArt);

            // The art box is capped at 920×520 and floored at 200 in each dimension, then centred.
            // For example, a 700×400 host gives a 700×400 box at (0, 0).
            void layoutCenterArt()
            {
                int hw = Math.Max(200, centerHost.ClientSize.Width);
                int hh = Math.Max(200, centerHost.ClientSize.Height);
                int w = Math.Min(920, hw);
                int h = Math.Min(520, hh);
                _centerArt.Size = new Size(w, h);
                _centerArt.Location = new Point(
                    (centerHost.ClientSize.Width - _centerArt.Width) / 2,
                    (centerHost.ClientSize.Height - _centerArt.Height) / 2);
            }

            centerHost.SizeChanged += (_, _) => layoutCenterArt();
            layoutCenterArt();

            var panel_bottom = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 210,
                BackColor = Color.Transparent,
                Padding = new Padding(0, 0, 0, 10),
            };
            centerHolder.Controls.Add(panel_bottom);
            panel_bottom.BringToFront();

            download_panel.Visible = false;
            var startRow = new Panel
            {
                Dock = DockStyle.Top,
                Height = 78,
                BackColor = Color.FromArgb(15, 18, 16),
                Padding = new Padding(18, 12, 18, 12),
            };
            panel_bottom.Controls.Add(startRow);
            GreenBorder.Attach(startRow, 12, 1);

            btn_Start.Parent = startRow;
            ApplyTechButtonStyle(btn_Start, isPrimary: true);
            btn_Start.Text = "开始游戏";
            btn_Start.Font = new Font(btn_Start.Font.FontFamily, 12f, FontStyle.Bold);
            btn_Start.Size = new Size(760, 52);
            _btnOfficial = new Button
            {
                Parent = startRow,
                Text = "访问官网",
                Font = new Font(btn_Start.Font.FontFamily, 10f, FontStyle.Bold),
                Size = new Size(170, 52),
            };
            ApplyTechButtonStyle(_btnOfficial, isPrimary: false);
            _btnOfficial.Click += (_, _) => openUrl(OfficialWebsiteUrl);

            void layoutStartRow()
            {
                // The start button is centred but kept at least 18 px from the left edge. The
                // website button is right-aligned 18 px from the right edge, and both are centred
                // vertically.
                btn_Start.Location = new Point(Math.Max(18, (startRow.ClientSize.Width - btn_Start.Width) / 2),
                    (startRow.ClientSize.Height - btn_Start.Height) / 2);
                _btnOfficial.Location = new Point(startRow.ClientSize.Width - _btnOfficial.Width - 18,
                    (startRow.ClientSize.Height - _btnOfficial.Height) / 2);
            }
            startRow.SizeChanged += (_, _) => layoutStartRow();
            layoutStartRow();

            var progressRow = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(15, 18, 16),
                Padding = new Padding(18, 12, 18, 12),
            };
            panel_bottom.Controls.Add(progressRow);
            progressRow.BringToFront();
            GreenBorder.Attach(progressRow, 12, 1);

            label1.Parent = progressRow;
            labStats.Parent = progressRow;
            down_prog.Parent = progressRow;

            label1.Location = new Point(18, 10);
            labStats.Location = new Point(label1.Right + 6, 10);
            // The progress bar is pinned 10 px above the row's bottom and spans the width minus 18
            // px on each side. The same rule is reapplied on every resize.
            down_prog.Location = new Point(18, progressRow.ClientSize.Height - down_prog.Height - 10);
            down_prog.Width = progressRow.ClientSize.Width - 36;

            progressRow.SizeChanged += (_, _) =>
            {
                down_prog.Location = new Point(18, progressRow.ClientSize.Height - down_prog.Height - 10);
                down_prog.Width = progressRow.ClientSize.Width - 36;
            };

            ApplyTechButtonStyle(btn_changechannel, isPrimary: false);
            LoadHomeImages();
            EnsureChannelServerChromeOnTop();

            ResumeLayout(performLayout: true);
        }

        /// <summary>
        /// Gives a button a flat style with a green border. Primary buttons get a brighter green
        /// fill and matching hover and pressed shades. UseVisualStyleBackColor has to be off for
        /// BackColor to show, and TabStop is cleared so keyboard tabbing skips the button.
        /// </summary>
        private void ApplyTechButtonStyle(Button btn, bool isPrimary)
        {
            btn.UseVisualStyleBackColor = false;
            btn.FlatStyle = FlatStyle.Flat;
            btn.FlatAppearance.BorderSize = 1;
            var border = Color.FromArgb(90, 220, 140);
            var back = isPrimary ? Color.FromArgb(25, 120, 70) : Color.FromArgb(18, 24, 20);
            var over = isPrimary ? Color.FromArgb(30, 140, 85) : Color.FromArgb(22, 32, 26);
            var down = isPrimary ? Color.FromArgb(18, 95, 55) : Color.FromArgb(16, 22, 18);
            btn.FlatAppearance.BorderColor = border;
            btn.FlatAppearance.MouseOverBackColor = over;
            btn.FlatAppearance.MouseDownBackColor = down;
            btn.BackColor = back;
            btn.ForeColor = Color.White;
            btn.TabStop = false;
        }

        private void ReleaseOwnedImages()
        {
            // Each image is disposed in its own try, so one failure does not stop the rest. The
            // list is then cleared so a second call disposes nothing twice.
            foreach (var img in _ownedImages)
            {
                try { img.Dispose(); } catch { /* ignore */ }
            }
            _ownedImages.Clear();
        }

        private void LoadHomeImages()
        {
            // The cover image is used twice: as the art panel's picture and as the source of a
            // faded, darker copy for the background. Both are tracked for disposal.
            var cover = HomeAssets.LoadImage(@"pic\欢迎进入怪兽巢穴.jpg");
            if (cover != null)
            {
                _ownedImages.Add(cover);
                if (_artCover != null)
                    _artCover.Image = cover;

                // 背景需“更淡”：降低不透明度 + 降亮度
                var dim = Common.ImageEffects.ApplyOpacityAndBrightness(cover, 0.22f, 0.75f);
                _bg.Image = dim;
                _ownedImages.Add(dim);
            }

            // SetImage ignores a missing file and a null picture box. So in the reference skin,
            // where _centerArt is never created, that line does nothing.
            SetImage(_logo, @"pic\Logo_New.png");
            SetImage(_title, @"pic\GameNameNew.png");
            SetImage(_centerArt, @"pic\欢迎进入怪兽巢穴.jpg");
            SetImage(_qrDouyin, @"pic\怪兽巢穴抖音二维码.jpg");
            SetImage(_qrKuaishou, @"pic\怪兽巢穴快手二维码.jpg");
            SetImage(_qrGzh, @"pic\怪兽巢穴公众号二维码.png");

            // Runs after the logo and title loads so it can tell whether either image is missing.
            EnsureHeaderFallback();
        }

        private void LayoutCaptionCloseButton()
        {
            if (_btnClose is null || _btnClose.IsDisposed || _dragCaptionHeightPx <= 0)
                return;
            // Without the scalers, plain design values are used. With them, inset is 13, width is
            // 51 and height is min(35, max(20, 30 − 2)) = 28. The button then sits at x = 1315 −
            // 51 − 13 = 1251, y = max(1, (30 − 28)/2) = 1.
            int inset = _scaleX?.Invoke(10) ?? 10;
            int bw = _scaleX?.Invoke(40) ?? 40;
            int bhMax = Math.Min(_scaleY?.Invoke(30) ?? 30, Math.Max(20, _dragCaptionHeightPx - 2));
            _btnClose.Size = new Size(bw, bhMax);
            _btnClose.Location = new Point(
                ClientSize.Width - _btnClose.Width - inset,
                Math.Max(1, (_dragCaptionHeightPx - _btnClose.Height) / 2));
        }

        private void EnsureCaptionDragStrip()
        {
            // No strip is made before the caption height is known. Once made, it is reused and
            // only resized to the full client width by the caption height.
            if (_dragCaptionHeightPx <= 0) return;
            if (_captionDragStrip is null || _captionDragStrip.IsDisposed)
            {
                // The strip is a direct child of the form, not of the skin root, so
                // BringCaptionChromeToFront has to keep raising it above the root.
                _captionDragStrip = new Panel
                {
                    Parent = this,
                    BackColor = BackColor,
                    Cursor = Cursors.Default,
                    TabStop = false,
                };
                _captionDragStrip.MouseDown += OnCaptionDragStripMouseDown;
            }

            _captionDragStrip.Location = new Point(0, 0);
            _captionDragStrip.Size = new Size(ClientSize.Width, _dragCaptionHeightPx);
        }

        private void OnCaptionDragStripMouseDown(object? sender, MouseEventArgs e)
        {
            // For a left press, mouse capture is released and the form is sent a non-client
            // left-button-down on the caption. Windows then runs its own window-move loop.
            if (e.Button != MouseButtons.Left) return;
            ReleaseCapture();
            SendMessage(Handle, WM_NCLBUTTONDOWN, HTCAPTION_DRAG, 0);
        }

        /// <summary>顶栏条带与关闭钮压在 backdrop 之上。</summary>
        private void BringCaptionChromeToFront()
        {
            try
            {
                // Pattern matching skips controls that are null or disposed. Any exception from
                // reordering is swallowed so a z-order call never breaks the caller.
                if (_captionDragStrip is { IsDisposed: false } dragStrip)
                    dragStrip.BringToFront();
                if (_btnClose is { IsDisposed: false } closeBtn)
                    closeBtn.BringToFront();
            }
            catch
            {
                /* ignore */
            }
        }

        private void EnsureChannelServerChromeOnTop()
        {
            try
            {
                // _right and _bottom exist only in the docked skin. In the reference skin these
                // checks fail, and only the channel panel and caption chrome are raised.
                if (_right is { IsDisposed: false } right && right.Parent is not null)
                {
                    right.BringToFront();
                    if (_bottom is { IsDisposed: false } bot)
                        bot.BringToFront();
                }

                if (panel_chanelSelect is { IsDisposed: false } panel)
                    panel.BringToFront();

                BringCaptionChromeToFront();
            }
            catch
            {
                /* ignore */
            }
        }

        private void EnsureCaptionCloseButton()
        {
            // Like the drag strip, the close button is made only after the caption height is set.
            // An existing, undisposed button is kept and only laid out again.
            if (_dragCaptionHeightPx <= 0) return;
            if (_btnClose is null || _btnClose.IsDisposed)
            {
                _btnClose = new Button
                {
                    Parent = this,
                    Text = "×",
                    Font = new Font("Segoe UI", 13f, FontStyle.Regular, GraphicsUnit.Pixel),
                    ForeColor = Color.FromArgb(210, 225, 215),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Color.FromArgb(24, 12, 14, 16),
                    Cursor = Cursors.Hand,
                    TabStop = false,
                    UseCompatibleTextRendering = false,
                };
                _btnClose.FlatAppearance.BorderSize = 0;
                _btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(120, 180, 60, 55);
                // Close raises FormClosing, which releases the owned images.
                _btnClose.Click += (_, _) => Close();
                if (!_captionResizeHooked)
                {
                    Resize += OnCaptionBarResize;
                    _captionResizeHooked = true;
                }
            }

            LayoutCaptionCloseButton();
            BringCaptionChromeToFront();
        }

        private void OnCaptionBarResize(object? sender, EventArgs e)
        {
            // Keeps the strip at full client width and the close button at the right edge whenever
            // the form resizes, then puts both back on top.
            if (_captionDragStrip is { } strip && _dragCaptionHeightPx > 0)
                strip.Size = new Size(ClientSize.Width, _dragCaptionHeightPx);
            LayoutCaptionCloseButton();
            BringCaptionChromeToFront();
        }

        private void EnsureSkinRootOnTop()
        {
            try
            {
                // Does nothing if the root was never built or has been removed. SetChildIndex
                // followed by BringToFront leaves the root at the top of the form's z-order, and
                // the caption chrome is raised after it so it stays above the root.
                if (_skinRoot is null || !Controls.Contains(_skinRoot))
                    return;
                Controls.SetChildIndex(_skinRoot, Controls.Count - 1);
                _skinRoot.BringToFront();
                BringCaptionChromeToFront();
            }
            catch
            {
                /* ignore */
            }
        }

        /// <summary>
        /// 中间大块容器按比例切分抖音 | 快手，并保证正方形二维码框与底部说明互不重叠。
        /// </summary>
        private void LayoutQrMidChrome()
        {
            if (_qrMidPanel is null || _scaleX is null || _scaleY is null)
                return;
            if (_qrDouyin is null || _qrKuaishou is null || _lblQrDouyin is null || _lblQrKuaishou is null)
                return;

            // Worked through for a 312×246 client: pad = 15, gap = 13, innerW = 282, and each
            // column is (282 − 13)/2 = 134 wide. The second column starts at 15 + 134 + 13 = 162.
            int w = _qrMidPanel.ClientSize.Width;
            int h = _qrMidPanel.ClientSize.Height;
            if (w < 40 || h < 40)
                return;

            int pad = _scaleX(12);
            int gap = _scaleX(10);
            int innerW = w - 2 * pad;
            if (innerW < gap + 2)
                return;

            int colW = (innerW - gap) / 2;
            if (colW < 1)
                return;

            int yImg = _scaleY(14);
            int iconCap = _scaleY(28);
            int maxIconSide = _scaleY(122);
            // The image height is capped by the 143 px design maximum, by the column width and by
            // the space left after the top offset and caption. Here that is min(min(143, 134),
            // max(1, 246 − 16 − 33)) = 134.
            int sq = Math.Min(Math.Min(maxIconSide, colW), Math.Max(1, h - yImg - iconCap));
            int yLbl = yImg + sq + _scaleY(6);
            // Captions go 7 px under the images, at 16 + 134 + 7 = 157. Only if that falls within
            // 21 px of the bottom are they pulled up to h − 23 (but not above the image bottom).
            // Caption height is min(26, max(14, 246 − 157)) = 26.
            if (yLbl >= h - _scaleY(18))
                yLbl = Math.Max(yImg + sq, h - _scaleY(20));
            int lh = Math.Min(_scaleY(22), Math.Max(14, h - yLbl));

            int x0 = pad;
            int x1 = pad + colW + gap;
            _qrDouyin.SetBounds(x0, yImg, colW, sq);
            _qrKuaishou.SetBounds(x1, yImg, colW, sq);
            _lblQrDouyin.SetBounds(x0, yLbl, colW, lh);
            _lblQrKuaishou.SetBounds(x1, yLbl, colW, lh);
        }

        /// <summary>
        /// 公众号二维码铺满整卡（留出内边距）。
        /// </summary>
        private void LayoutWechatQrOnly()
        {
            if (_wechatPanelRef is null || _qrGzh is null || _scaleX is null)
                return;
            int w = _wechatPanelRef.ClientSize.Width;
            int h = _wechatPanelRef.ClientSize.Height;
            if (w < 8 || h < 8)
                return;

            int pad = _scaleX(12);
            // The QR image fills the card minus a 15 px inset. For 312×164 that is bounds (15, 15,
            // 282, 134), and each dimension is floored at 1.
            _qrGzh.SetBounds(pad, pad, Math.Max(1, w - 2 * pad), Math.Max(1, h - 2 * pad));
        }

        /// <summary>
        /// 顶栏：左侧方形徽标，右侧标题（图片或备用文字）。
        /// </summary>
        private void LayoutHeaderChrome()
        {
            if (_headerTechPanel is null || _scaleX is null || _scaleY is null)
                return;

            int hpw = _headerTechPanel.Width;
            int hph = _headerTechPanel.Height;

            // Repeats the builder's logo formula with the panel's current size. For a 936×150
            // header the box is again 141 and is centred at y = 4.
            int logoBox = Math.Min(
                _scaleY(128),
                Math.Min(_scaleX(128), Math.Max(_scaleX(64), hpw / 4)));
            logoBox = Math.Min(logoBox, hph - _scaleY(8));

            if (_logoBoxPanel is { } logoSq)
            {
                logoSq.Size = new Size(logoBox, logoBox);
                logoSq.Location = new Point(_scaleX(10), (hph - logoBox) / 2);
            }

            int titleLeft = _scaleX(10) + logoBox + _scaleX(12);
            int titleH = _scaleY(60);
            int titleY = Math.Max(_scaleY(8), (hph - titleH) / 2);
            int maxTitleW = Math.Max(_scaleX(140), hpw - titleLeft - _scaleX(10));
            // The picture title is resized only while visible. When EnsureHeaderFallback has
            // hidden it, the text label takes the same slot instead.
            if (_title is { Visible: true } pictureTitle)
            {
                pictureTitle.Size = new Size(maxTitleW, titleH);
                pictureTitle.Location = new Point(titleLeft, titleY);
            }

            if (_fallbackHeaderTitle is { } fb && fb.Visible)
            {
                // The fallback text is at most 66 px tall (cy(56)), less if the header is shorter,
                // and is centred vertically in the title slot.
                int fbH = Math.Min(_scaleY(56), hph - _scaleY(8));
                fb.Size = new Size(maxTitleW, fbH);
                fb.Location = new Point(titleLeft, (hph - fbH) / 2);
            }
        }

        /// <summary>底栏状态文字随 labStats 刷新并重新布局。</summary>
        private void RefreshFooterStatusText()
        {
            // Prefixes the status text with a marker and label. A null labStats text becomes
            // empty. The footer layout then runs again because the new text can change the row
            // height.
            if (_labOnline is not null)
                _labOnline.Text = "● 当前状态：" + (labStats.Text ?? string.Empty);
            LayoutFooterChrome();
        }

        /// <summary>底栏布局：左侧状态、右侧服务器，下方进度槽。</summary>
        private void LayoutFooterChrome()
        {
            // Lays out two rows: the status text on the left and the server text on the right,
            // then a progress track below them. The footer's own height is then adjusted to fit
            // that band.
            if (_footerPanel is null || _progressTrack is null || _scaleX is null || _scaleY is null)
                return;

            int padX = _scaleX(16);
            int yRow = _scaleY(13);
            int gapRow = _scaleY(12);
            int gapTrack = _scaleY(10);
            int th = _scaleY(10);
            int w = _footerPanel.ClientSize.Width;
            int H = _footerPanel.ClientSize.Height;

            int srvPixW = 0;
            if (_labServer is not null && !string.IsNullOrEmpty(_labServer.Text))
            {
                // The server text is measured as one line and placed so its right edge sits padX
                // (21 px) from the panel's right edge.
                srvPixW = TextRenderer.MeasureText(_labServer.Text, _labServer.Font, Size.Empty, TextFormatFlags.SingleLine).Width;
                _labServer.Location = new Point(w - padX - srvPixW, yRow);
            }

            int gapStats = _scaleX(12);
            // The status text may use the width left after both paddings, the server text and a 15
            // px gap, but never less than 120 px.
            int statsMax = Math.Max(120, w - padX - srvPixW - gapStats - padX);

            int rowBottom = yRow;
            if (_labOnline is not null)
            {
                // MaximumSize with height 0 lets the status label wrap onto more lines instead of
                // running under the server text. Its measured height sets the row bottom, at least
                // 16 px below yRow.
                _labOnline.MaximumSize = new Size(statsMax, 0);
                _labOnline.Location = new Point(padX, yRow);
                var sz = _labOnline.GetPreferredSize(new Size(statsMax, 0));
                rowBottom = yRow + Math.Max(sz.Height, _scaleY(14));
            }
            else
            {
                rowBottom = yRow + _scaleY(14);
            }

            if (_labServer is not null)
            {
                int srH = TextRenderer.MeasureText(_labServer.Text, _labServer.Font, Size.Empty, TextFormatFlags.SingleLine).Height;
                rowBottom = Math.Max(rowBottom, yRow + Math.Max(srH, _scaleY(14)));
            }

            int gutter = _scaleY(7);
            // Example with the reference scale and a row no taller than 16 px: rowBottom = 15 + 16
            // = 31 and trackTop = 31 + 12 = 43. In the 103 px footer, trackH = 103 − 43 − 14 = 46,
            // so the track gets its full 12 px.
            int trackTop = rowBottom + gapTrack;
            int trackH = H - trackTop - gapRow;
            if (trackH < 0)
                trackH = 0;
            // The track is the design thickness if it fits. The design thickness is raised to the
            // gutter size when it is smaller and space allows. If even the gutter does not fit,
            // the track takes whatever space there is, but at least 1 px.
            int finalTh = Math.Min(th, trackH);
            if (finalTh < gutter && trackH >= gutter)
                finalTh = gutter;
            else if (finalTh < gutter)
                finalTh = Math.Max(1, trackH);

            _progressTrack.SetBounds(padX, trackTop, w - 2 * padX, finalTh);

            // Continuing the example, bandBottom = 43 + 12 + 14 = 69, so the footer shrinks from
            // 103 to max(56, 69) = 69. That height change re-enters this method, which now gets
            // the same 69 and stops, because differences of 1 px or less are ignored.
            int bandBottom = trackTop + finalTh + gapRow;
            if (bandBottom > 0 && Math.Abs(_footerPanel.Height - bandBottom) > 1)
                _footerPanel.Height = Math.Max(_scaleY(48), bandBottom);
        }

        private void EnsureHeaderFallback()
        {
            if (_headerTechPanel is null || _scaleX is null || _scaleY is null)
                return;

            // If the logo or title image failed to load, the title slot shows a text label instead
            // of the picture title. Once both images are present the picture title is shown again.
            if ((_logo is not null && _logo.Image is null) || (_title is not null && _title.Image is null))
            {
                if (_fallbackHeaderTitle is null)
                {
                    _fallbackHeaderTitle = new Label
                    {
                        Parent = _headerTechPanel,
                        Text = "weldalix\r\nBeast Hollow",
                        AutoSize = false,
                        Size = new Size(_scaleX(240), _scaleY(48)),
                        ForeColor = Color.FromArgb(92, 220, 142),
                        Font = new Font("Microsoft YaHei UI", 14.25f, FontStyle.Bold),
                        TextAlign = ContentAlignment.MiddleCenter,
                        BackColor = Color.Transparent,
                    };
                }

                _fallbackHeaderTitle.Visible = true;
                // Raised so it draws over the picture boxes in the header panel.
                _fallbackHeaderTitle.BringToFront();
                if (_title is not null)
                    _title.Visible = false;
            }
            else
            {
                if (_fallbackHeaderTitle is not null)
                    _fallbackHeaderTitle.Visible = false;
                if (_title is not null)
                    _title.Visible = true;
            }

            // Runs in both branches so the newly visible title control is placed in the slot.
            LayoutHeaderChrome();
        }

        private async Task RefreshNoticeLogsAsync()
        {
            // Fetched with arguments 0 and 20. After the await the form may already be closed, so
            // a disposed form drops the result.
            var items = await SysNoticeClient.FetchPageNoticesAsync(0, 20);
            if (IsDisposed)
                return;
            // The list is filled on the UI thread. It is posted with BeginInvoke when needed, and
            // disposal is checked again when the posted call runs.
            void apply() { if (!IsDisposed) PopulateNoticeLogs(items); }
            if (InvokeRequired)
                BeginInvoke(apply);
            else
                apply();
        }

        private void PopulateNoticeLogs(IReadOnlyList<SysNoticeItem>? items)
        {
            // Returns if the list was never built or is gone. Otherwise it rebuilds from scratch,
            // and layout is suspended during the rebuild so the rows are arranged once.
            if (_newsFlow is null || _newsFlow.IsDisposed)
                return;

            _newsFlow.SuspendLayout();
            _newsFlow.Controls.Clear();

            // Each row is narrowed by the scroll bar width plus 4 px, with 40 px as the floor. A
            // 276 px list with a 17 px scroll bar gives rows 255 px wide.
            int innerW = Math.Max(40, _newsFlow.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 4);

            // A null or empty result shows a single placeholder line, not an empty panel.
            if (items is null || items.Count == 0)
            {
                _newsFlow.Controls.Add(new Label
                {
                    Text = "暂无更新日志",
                    ForeColor = Color.Gray,
                    Font = new Font("Microsoft YaHei UI", 9f),
                    AutoSize = true,
                    Margin = new Padding(0, 4, 0, 0),
                    BackColor = Color.Transparent,
                });
                _newsFlow.ResumeLayout();
                return;
            }

            foreach (var log in items)
                _newsFlow.Controls.Add(BuildNoticeRow(log, innerW));

            _newsFlow.ResumeLayout();
        }

        private Control BuildNoticeRow(SysNoticeItem? log, int width)
        {
            // The date comes from QuickRemoveTime on the publish time. The HTML body is reduced to
            // plain text, and a null item or content is treated as empty.
            string dateStr = SysNoticeClient.QuickRemoveTime(log?.publicTime);
            string plain = HtmlNoticeFormatter.ToPlainText(log?.content ?? "");

            var fontDate = new Font("Consolas", 8.25f, FontStyle.Regular);
            var fontBody = new Font("Microsoft YaHei UI", 8.75f, FontStyle.Regular);
            var ruleDate = Color.FromArgb(120, 38, 48, 42);
            var ruleRow = Color.FromArgb(88, 44, 54, 46);
            var bodyFore = Color.FromArgb(218, 222, 219);

            // Each row stacks the date, a 1 px rule, the paragraph labels and a bottom rule. Its
            // height is set by relayout, not by the panel itself.
            var row = new Panel
            {
                Width = width,
                BackColor = Color.Transparent,
                Margin = new Padding(0, 0, 0, 4),
            };

            var dateLab = new Label
            {
                Text = dateStr,
                Location = new Point(0, 0),
                AutoSize = true,
                MaximumSize = new Size(width, 0),
                Font = fontDate,
                ForeColor = Color.FromArgb(125, 48, 200, 115),
                BackColor = Color.Transparent,
            };

            var dateRule = new Panel
            {
                Height = 1,
                BackColor = ruleDate,
            };

            var innerFlow = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Width = width,
                Padding = new Padding(0),
                Margin = new Padding(0),
                BackColor = Color.Transparent,
            };

            // CRLF is normalised to LF before splitting, so each line of the body becomes one
            // wrapped label. Blank and whitespace-only lines are dropped.
            var paras = plain.Replace("\r\n", "\n").Split('\n', StringSplitOptions.None);
            foreach (var para in paras)
            {
                string t = para.Trim();
                if (t.Length == 0)
                    continue;
                innerFlow.Controls.Add(new Label
                {
                    Text = t,
                    MaximumSize = new Size(width - 2, 0),
                    AutoSize = true,
                    Font = fontBody,
                    ForeColor = bodyFore,
                    BackColor = Color.Transparent,
                    Margin = new Padding(0, 0, 0, 2),
                });
            }

            // If every line was blank, a single placeholder label keeps the row from having an
            // empty body.
            if (innerFlow.Controls.Count == 0)
            {
                innerFlow.Controls.Add(new Label
                {
                    Text = "（无正文）",
                    AutoSize = true,
                    Font = fontBody,
                    ForeColor = Color.FromArgb(130, 120, 125, 122),
                    BackColor = Color.Transparent,
                });
            }

            var bottomRule = new Panel
            {
                Height = 1,
                BackColor = ruleRow,
            };

            row.Controls.Add(dateLab);
            row.Controls.Add(dateRule);
            row.Controls.Add(innerFlow);
            row.Controls.Add(bottomRule);

            // Stacks the parts with fixed gaps. For example, a 13 px date puts the rule at y = 16
            // and the body at y = 21. A 40 px body puts the bottom rule at 66, giving a row height
            // of 67.
            void relayout()
            {
                int w = row.Width;
                dateLab.MaximumSize = new Size(w, 0);
                dateRule.Location = new Point(0, dateLab.Bottom + 3);
                dateRule.Width = w;
                innerFlow.Location = new Point(0, dateRule.Bottom + 4);
                innerFlow.Width = w;
                foreach (Control c in innerFlow.Controls)
                {
                    if (c is Label lb)
                        lb.MaximumSize = new Size(w - 2, 0);
                }

                innerFlow.PerformLayout();
                bottomRule.Location = new Point(0, innerFlow.Bottom + 5);
                bottomRule.Width = w;
                row.Height = bottomRule.Bottom;
            }

            // Re-stacks whenever the date, the body or the row changes size. Setting row.Height
            // inside relayout raises the row's SizeChanged again only when the height differs, so
            // the repeat settles at once.
            dateLab.SizeChanged += (_, _) => relayout();
            innerFlow.SizeChanged += (_, _) => relayout();
            row.SizeChanged += (_, _) => relayout();
            relayout();
            return row;
        }

        private void SetImage(PictureBox? pb, string relativeUnderHome)
        {
            // A null target or an image that fails to load leaves the picture box unchanged. A
            // loaded image is recorded so it is disposed when the form closes.
            if (pb is null) return;
            var img = HomeAssets.LoadImage(relativeUnderHome);
            if (img is null) return;
            pb.Image = img;
            _ownedImages.Add(img);
        }

        public void setChannelText(string channelText)
        {
            edit_channel.Text = channelText;
        }

        public void updateServerList(List<ServerItemData> servers, bool initFlag, long serverId)
        {
            // The list is bound as the data source and shows each item's roomname, with Id as the
            // value.
            combox_selectServer.DataSource = servers;
            combox_selectServer.DisplayMember = "roomname";
            combox_selectServer.ValueMember = "Id";

            // On the first load with a stored server id, the item with that Id is selected. If
            // none matches, the loop changes nothing.
            if (initFlag && serverId != 0)
            {
                for (int i = 0; i < servers.Count; i++)
                {
                    if (servers[i].Id == serverId)
                    {
                        combox_selectServer.SelectedIndex = i;
                        break;
                    }
                }
            }
            else
            {
                // Otherwise a single server is selected automatically. With several servers, or an
                // id of 0, the selection is cleared so the player has to choose.
                if (combox_selectServer.Items.Count == 1)
                    combox_selectServer.SelectedIndex = 0;
                else
                    combox_selectServer.SelectedIndex = -1;
            }

        }

        public bool checkSelectIndex(ref long nSelectIdx)
        {
            // Returns false and leaves nSelectIdx untouched when nothing is selected. Otherwise it
            // writes the selected server's Id and returns true.
            if (combox_selectServer.SelectedItem is not ServerItemData server)
                return false;
            nSelectIdx = server.Id;
            return true;
        }

        public void setProgress(float fProgress)
        {
            // The value is rounded then clamped to 0–100. For example, 42.6 gives 43, 42.5 gives
            // 42 (Math.Round rounds halves to even), 130 gives 100 and −5 gives 0.
            int v = (int)Math.Clamp(Math.Round(fProgress), 0, 100);
            // The range is reset before Value is assigned, so the assignment always falls within
            // 0–100.
            down_prog.Minimum = 0;
            down_prog.Maximum = 100;
            down_prog.Value = v;
            if (_launcherProgress != null)
                _launcherProgress.Value = v;
        }


        private void setMainWindowVisible(bool visible)
        {
            download_panel.Visible = visible;
        }



        private bool RequiresConfirmation(string url)
        {
            return url.Contains("secure-domain.com") || url.Contains("financial-system");
        }

        private void initWebViewData()
        {
            setBaseUrl(global::Common.HttpRequest.baseUrl);
            setVersion(GameLogic.Instance._currentVer);

        }

        private void setVersion(string version)
        {

        }
        public void resetLauncher()
        {

        }
        public void setTargetVer(string nextVer)
        {

        }
        private void setBaseUrl(string baseUrl)
        {

        }

        private async Task initWebView2()
        {
            try
            {
                _enableWebView = true;

            }
            catch (Exception)
            {
                setMainWindowVisible(true);
                global::Common.SimpleLogger.log("启用Web界面失败,系统未安装webview,改为原版UI...", "INFO");
            }

        }



        private void openUrl(string url)
        {
            // On Windows the URL is opened through the shell, which uses the default browser. On
            // macOS it goes to the open command, and elsewhere to xdg-open.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                Process.Start("open", url);
            else
                Process.Start("xdg-open", url);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The channel panel and caption chrome are raised again once the form is first shown.
            EnsureChannelServerChromeOnTop();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A resize can reorder or cover controls, so the top-level chrome is raised again
            // after each one.
            EnsureChannelServerChromeOnTop();
        }

        // ================= 窗口拖拽逻辑 =================
        protected override void WndProc(ref Message m)
        {
            const int WM_NCHITTEST = 0x84;
            // Only the hit-test message is intercepted, and only for a borderless form once the
            // caption band exists. All other messages take the default path.
            if (m.Msg == WM_NCHITTEST)
            {
                if (FormBorderStyle == FormBorderStyle.None && _dragCaptionHeightPx > 0)
                {
                    // The screen point is packed in lParam as signed 16-bit x (low word) and y
                    // (high word). The short casts keep negative coordinates on monitors left of
                    // or above the primary one.
                    uint lp = unchecked((uint)m.LParam);
                    var scr = new Point((short)(lp & 0xFFFF), (short)(lp >> 16));
                    var cp = PointToClient(scr);
                    // Points over the close button get normal client hit testing so the click
                    // reaches the button.
                    if (_btnClose is { Visible: true } &&
                        _btnClose.Bounds.Contains(cp))
                    {
                        base.WndProc(ref m);
                        return;
                    }

                    // The drag strip also gets client hit testing, because it starts the move
                    // itself on mouse-down.
                    if (_captionDragStrip is { Visible: true } &&
                        _captionDragStrip.Bounds.Contains(cp))
                    {
                        base.WndProc(ref m);
                        return;
                    }

                    // Within the top band, the point is reported as caption so Windows drags the
                    // window. Because the drag strip covers this same band, this branch only
                    // applies while the strip is absent or hidden.
                    if (cp.X >= 0 && cp.X < ClientSize.Width && cp.Y >= 0 && cp.Y < _dragCaptionHeightPx)
                    {
                        m.Result = (nint)HTCAPTION_DRAG;
                        return;
                    }
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Releases mouse capture so the following non-client button-down can start the window
        /// move.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        /// <summary>
        /// Sends a message synchronously to the window. It is used here to deliver the caption
        /// button-down to the form.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        // 定义消息常量
        private const int WM_NCLBUTTONDOWN = 0xA1; // 左键按下的非客户区域消息
        private const int HTCAPTION_DRAG = 0x2; // 标题栏拖动指令

        private void Window_Closing(object sender, FormClosingEventArgs e)
        {
            // Disposes every image the skin loaded as the form closes.
            ReleaseOwnedImages();
        }
    }
}
