/*
 * Property panel for a ValueText, placed in row 2 of its parent Grid and bound to that item. After
 * each change the item reports, it checks whether the text still fits and, if not, shrinks the
 * font one point at a time to the first size that fits.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for ValueTextProperties.xaml
    /// </summary>
    public partial class ValueTextProperties : UserControl
    {
        private ValueText valueText;

        public ValueTextProperties(ValueText item)
        {
            InitializeComponent();
            this.valueText = item;
            Grid.SetRow(this, 2);
            this.DataContext = valueText;
            valueText.PropertyChanged += new PropertyChangedEventHandler(valueText_PropertyChanged);
        }

        /// <summary>
        /// Gives the anonymous method a concrete delegate type so it can be passed to
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void ReduceFontSizeDelegate();
        private void valueText_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            double temp = valueText.SizeOfFont;
            if (!ValueText.DoesTextFit(valueText))
            {
                // The search starts at the current size; for example, if 20 does not fit but 17
                // does, it tries 20, 19 and 18, then stops at 17.
                while (!ValueText.DoesTextFit(valueText, temp))
                {
                    temp -= 1;
                }
                ReduceFontSizeDelegate delg = delegate()
                {
                    valueText.SizeOfFont = temp;
                };
                // The smaller size is applied asynchronously on the UI thread, outside this
                // change notification.
                Dispatcher.BeginInvoke(delg);
            }
        }
    }
}
