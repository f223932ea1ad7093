using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// A combo box that reports the item the mouse is over in its open list (LivePreviewItem), so
    /// the item can be previewed before it is chosen.
    /// </summary>
    public class LivePreviewComboBox : ComboBox, INotifyPropertyChanged
    {
        private object livePreviewItem;

        /// <summary>
        /// Occurs when LivePreviewItem changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the item the mouse is over, or was last over.
        /// </summary>
        public object LivePreviewItem
        {
            get { return livePreviewItem; }
            private set
            {
                if (!Equals(livePreviewItem, value))
                {
                    OldLivePreviewItem = livePreviewItem;
                    livePreviewItem = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("LivePreviewItem"));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the item LivePreviewItem held before.
        /// </summary>
        public object OldLivePreviewItem { get; private set; }

        /// <summary>
        /// Watches each list item for the mouse.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((ComboBoxItem)element).MouseEnter += delegate(object sender, MouseEventArgs e) { LivePreviewItem = ((ComboBoxItem)sender).Content; };
        }
    }
}
