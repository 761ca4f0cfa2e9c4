using System.Windows.Controls;
using System.Windows.Documents;

namespace VelriLin.ServiceTool.Controls.UserControls
{
    /// <summary>
    /// Intro text of a wizard page: a paragraph, two link blocks below it and a closing paragraph.
    /// </summary>
    public partial class StandardIntroContent : UserControl
    {
        public StandardIntroContent()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return txtText.Text; }
            set { txtText.Text = value; }
        }

        public object LinkContentTop
        {
            get { return ctlLinkContentTop.Content; }
            set { ctlLinkContentTop.Content = value; }
        }

        public object LinkContentBottom
        {
            get { return ctlLinkContentBottom.Content; }
            set { ctlLinkContentBottom.Content = value; }
        }

        /// <summary>
        /// Text elements (a Span) shown as the last paragraph.
        /// </summary>
        public Inline BottomParagraph
        {
            get { return txtBottomParagraph.Inlines.FirstInline; }
            set
            {
                txtBottomParagraph.Inlines.Clear();
                txtBottomParagraph.Inlines.Add(value);
            }
        }
    }
}
