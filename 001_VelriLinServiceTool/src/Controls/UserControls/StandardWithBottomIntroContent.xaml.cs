/*
 * Exposes the parts of a wizard page's intro text as plain properties, each forwarding straight to
 * a named element from the XAML. Strings go to a text block, objects become content of content
 * controls, and BottomParagraph replaces a text block's inlines. The control keeps no state of its
 * own, so a getter returns whatever the element holds now.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace VelriLin.ServiceTool.Controls.UserControls
{
    /// <summary>
    /// Like StandardIntroContent, with one more block (TopParagraphAddition) before the closing
    /// paragraph.
    /// </summary>
    public partial class StandardWithBottomIntroContent : UserControl
    {
        public StandardWithBottomIntroContent()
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

        public object TopParagraphAddition
        {
            get { return ctlTopParagraphAddition.Content; }
            set { ctlTopParagraphAddition.Content = value; }
        }

        /// <summary>
        /// Text elements (a Span) shown as the last paragraph.
        /// </summary>
        public Inline BottomParagraph
        {
            get { return txtBottomParagraph.Inlines.FirstInline; }
            set
            {
                // Clearing first keeps at most one inline, so the getter's FirstInline gives back
                // the value last set here.
                txtBottomParagraph.Inlines.Clear();
                txtBottomParagraph.Inlines.Add(value);
            }
        }
    }
}
