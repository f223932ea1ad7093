using System;
using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// An expander whose header holds a title and a "..." button (used to load an image); a click
    /// on the button raises ButtonPressed. The content shows the options of what was loaded.
    /// </summary>
    public class myExpander : Expander
    {
        private readonly TextBlock title = new TextBlock();

        /// <summary>
        /// Initializes a new instance of the myExpander class.
        /// </summary>
        public myExpander()
        {
            Button button = new Button();
            button.Content = "...";
            button.Margin = new Thickness(4, 0, 0, 0);
            button.Click += delegate(object sender, RoutedEventArgs e)
            {
                if (ButtonPressed != null)
                {
                    ButtonPressed(this, EventArgs.Empty);
                }
                e.Handled = true;
            };
            title.VerticalAlignment = VerticalAlignment.Center;
            StackPanel header = new StackPanel();
            header.Orientation = Orientation.Horizontal;
            header.Children.Add(title);
            header.Children.Add(button);
            Header = header;
        }

        /// <summary>
        /// Occurs when the header button is clicked.
        /// </summary>
        public event EventHandler ButtonPressed;

        /// <summary>
        /// Gets or sets the title shown in the header.
        /// </summary>
        public string Text
        {
            get { return title.Text; }
            set { title.Text = value; }
        }
    }
}
