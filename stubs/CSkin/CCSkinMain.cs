// Stand-in for the outside CSkin (CCWin) skin library, written from this project's callers.
// CCSkinMain is a plain WinForms Form: the skin properties keep the values the designers give them and
// the window is drawn by WinForms itself. The system buttons of the caption (SysButtonItems) become
// small WinForms buttons at their Bounds whose clicks raise SysBottomClick; the caption boxes that ControlBox and
// MinimizeBox ask for are such buttons at the caption's right end: close closes the form, minimise hands
// WM_SYSCOMMAND/SC_MINIMIZE to the form's WndProc.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using CCWin.SkinClass;

namespace CCWin
{
    public enum ControlBoxState { Normal, Hover, Pressed }

    public enum TitleType { None, Title }

    public class CCSkinMain : Form
    {
        public delegate void SysBottomEventHandler(object sender, SysButtonEventArgs e);

        public event SysBottomEventHandler SysBottomClick;

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MINIMIZE = 0xF020;

        private Image back;
        private ToolTip tips;

        public CCSkinMain()
        {
            SysButtonItems = new CustomSysButtonCollection();
        }

        public CustomSysButtonCollection SysButtonItems { get; }

        /// <summary>The skin's background picture; WinForms shows it as the form's BackgroundImage.</summary>
        public Image Back
        {
            get { return back; }
            set { back = value; BackgroundImage = value; }
        }

        public bool BackShade { get; set; }
        public bool CanResize { get; set; } = true;
        public Font CaptionFont { get; set; }
        public int CaptionHeight { get; set; } = 24;
        public Size CloseBoxSize { get; set; }
        public Image CloseDownBack { get; set; }
        public Image CloseMouseBack { get; set; }
        public Image CloseNormlBack { get; set; }
        public Color EffectBack { get; set; }
        public TitleType EffectCaption { get; set; }
        public int EffectWidth { get; set; }
        public Size MaxSize { get; set; }
        public Image MiniDownBack { get; set; }
        public Image MiniMouseBack { get; set; }
        public Image MiniNormlBack { get; set; }
        public Size MiniSize { get; set; }
        public int Radius { get; set; }
        public RoundStyle RoundStyle { get; set; }
        public bool ShowBorder { get; set; } = true;
        public bool ShowDrawIcon { get; set; } = true;
        public double SkinOpacity { get; set; } = 1D;
        public Color TitleColor { get; set; }
        public Point TitleOffset { get; set; }

        protected virtual void OnSysBottomClick(SysButtonEventArgs e)
        {
            SysBottomClick?.Invoke(this, e);
        }

        protected override void OnLoad(EventArgs e)
        {
            foreach (CmSysButton item in SysButtonItems)
            {
                if (!item.Visibale)
                {
                    continue;
                }
                CmSysButton sysButton = item;
                AddCaptionButton("sys_" + sysButton.Name, sysButton.Bounds, sysButton.SysButtonNorml, sysButton.ToolTip,
                    (s, a) => OnSysBottomClick(new SysButtonEventArgs(sysButton)));
            }
            if (ControlBox)
            {
                Rectangle close = new Rectangle(new Point(ClientSize.Width - CloseBoxSize.Width, 0), CloseBoxSize);
                AddCaptionButton("box_close", close, CloseNormlBack, null, (s, a) => Close());
                if (MinimizeBox)
                {
                    // As Windows does when a user minimises: the form's own WndProc gets WM_SYSCOMMAND with SC_MINIMIZE
                    AddCaptionButton("box_mini", new Rectangle(new Point(close.X - MiniSize.Width, 0), MiniSize), MiniNormlBack, null, (s, a) =>
                    {
                        Message m = Message.Create(Handle, WM_SYSCOMMAND, (IntPtr)SC_MINIMIZE, IntPtr.Zero);
                        WndProc(ref m);
                    });
                }
            }
            base.OnLoad(e);
        }

        private void AddCaptionButton(string name, Rectangle bounds, Image image, string toolTip, EventHandler click)
        {
            Button button = new Button
            {
                Name = name,
                Bounds = bounds,
                Image = image,
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                TabStop = false
            };
            button.Click += click;
            if (!string.IsNullOrEmpty(toolTip))
            {
                tips = tips ?? new ToolTip();
                tips.SetToolTip(button, toolTip);
            }
            Controls.Add(button);
            button.BringToFront();
        }
    }

    /// <summary>A button of the caption; Location and Size are the two halves of Bounds.</summary>
    public class CmSysButton
    {
        public Rectangle Bounds { get; set; }

        public Point Location
        {
            get { return Bounds.Location; }
            set { Bounds = new Rectangle(value, Bounds.Size); }
        }

        public Size Size
        {
            get { return Bounds.Size; }
            set { Bounds = new Rectangle(Bounds.Location, value); }
        }

        public string Name { get; set; }
        public ControlBoxState BoxState { get; set; }
        public Form OwnerForm { get; set; }
        public Image SysButtonDown { get; set; }
        public Image SysButtonMouse { get; set; }
        public Image SysButtonNorml { get; set; }
        public string ToolTip { get; set; }
        public bool Visibale { get; set; } = true;
    }

    public class CustomSysButtonCollection : Collection<CmSysButton>
    {
        public void AddRange(CmSysButton[] buttons)
        {
            foreach (CmSysButton button in buttons)
            {
                Add(button);
            }
        }
    }

    public class SysButtonEventArgs : EventArgs
    {
        public SysButtonEventArgs(CmSysButton sysButton)
        {
            SysButton = sysButton;
        }

        public CmSysButton SysButton { get; }
    }
}
