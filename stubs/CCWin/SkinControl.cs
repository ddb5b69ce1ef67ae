// Stand-in for the CCWin skin library's controls (see Skin_Color.cs): the plain WinForms controls
// with the skin properties the tool's designers set. Skin images are kept but not drawn.
using System.Drawing;
using System.Windows.Forms;
using CCWin.SkinClass;

namespace CCWin.SkinControl
{
    public class SkinLabel : Label
    {
        public Color BorderColor { get; set; }
    }

    public class SkinButton : Button
    {
        public ControlState ControlState { get; set; }
        public Image DownBack { get; set; }
        public Image MouseBack { get; set; }
        public Image NormlBack { get; set; }

        /// <summary>
        /// The button face colour.
        /// </summary>
        public Color BaseColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }
    }

    public class SkinCheckBox : CheckBox
    {
        public ControlState ControlState { get; set; }
        public Image DownBack { get; set; }
        public Image MouseBack { get; set; }
        public Image NormlBack { get; set; }
        public Image SelectedDownBack { get; set; }
        public Image SelectedMouseBack { get; set; }
        public Image SelectedNormlBack { get; set; }
    }

    public class SkinComboBox : ComboBox
    {
        public Color BaseColor { get; set; }
        public string WaterText { get; set; }

        /// <summary>
        /// The designers set DrawMode.OwnerDrawFixed, so the items are drawn here.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    public class SkinGroupBox : GroupBox
    {
        public Color BorderColor { get; set; }
        public Color RectBackColor { get; set; }
        public RoundStyle RoundStyle { get; set; }
        public Color TitleBorderColor { get; set; }
        public Color TitleRectBackColor { get; set; }
        public RoundStyle TitleRoundStyle { get; set; }
    }

    public class SkinWaterTextBox : TextBox
    {
        public Color WaterColor { get; set; }
        public string WaterText { get; set; }
    }
}
