/*
 * A modal that shows a single image with a caller-given title. RECTANGLE sizes it to 662x480 and
 * anything else to 480x480, and clicking the image closes the modal.
 */
using VelriLin.ServiceTool.Modal.Base;
using TiAssist.Core.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VelriLin.ServiceTool.Modal.Content
{
    /// <summary>
    /// Interaktionslogik für ImageViewModal.xaml
    /// </summary>
    public partial class ImageViewModal : ModalPage
    {
        public ImageViewModal()
        {
            // Leaves the image source unset and keeps the size defined in the XAML.
            InitializeComponent();
        }

        public enum SizeType { SQUARE, RECTANGLE }

        public ImageViewModal(ImageSource imageSource, SizeType sizeType, string title)
        {
            InitializeComponent();

            imgControl.Source = imageSource;

            // Any value other than RECTANGLE, including SQUARE, falls through to the square
            // 480x480 size.
            if(sizeType == SizeType.RECTANGLE)
            {
                Width = 662;
                Height = 480;
            }
            else   
            {
                Width = 480;
                Height = 480;
            }

            Title = title;
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
