// Stand-in for the outside CSkin (CCWin) skin library, written from this project's callers.
// CCSkinMain is a plain WinForms Form: the skin properties keep the values the designers give them and
// the window is drawn by WinForms itself. The system buttons of the caption (SysButtonItems) become
// small WinForms buttons at their Bounds whose clicks raise SysBottomClick.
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

        private Image back;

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
            ToolTip tips = null;
            foreach (CmSysButton item in SysButtonItems)
            {
                if (!item.Visibale)
                {
                    continue;
                }
                CmSysButton sysButton = item;
                Button button = new Button
                {
                    Name = "sys_" + sysButton.Name,
                    Bounds = sysButton.Bounds,
                    Image = sysButton.SysButtonNorml,
                    Anchor = AnchorStyles.Top | AnchorStyles.Right,
                    TabStop = false
                };
                button.Click += (s, a) => OnSysBottomClick(new SysButtonEventArgs(sysButton));
                if (!string.IsNullOrEmpty(sysButton.ToolTip))
                {
                    tips = tips ?? new ToolTip();
                    tips.SetToolTip(button, sysButton.ToolTip);
                }
                Controls.Add(button);
                button.BringToFront();
            }
            base.OnLoad(e);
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
