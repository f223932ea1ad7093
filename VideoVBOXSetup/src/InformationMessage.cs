using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace VideoVBOXSetup
{
    /// <summary>
    /// The message panel of the main window (the application resource "InformationMessage"),
    /// shown by InformationMessageControl. Messages asked for while one is shown wait their turn.
    /// A message is closed by one of its buttons, or after its time when it has none.
    /// </summary>
    public class InformationMessage : INotifyPropertyChanged
    {
        private readonly Queue<Request> waiting = new Queue<Request>();
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private Request shown;
        private DispatcherTimer timer;

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets whether a message is shown.
        /// </summary>
        public bool DisplayMessage
        {
            get { return shown != null; }
        }

        /// <summary>
        /// Gets the title of the shown message.
        /// </summary>
        public string Title
        {
            get { return shown != null ? shown.Title : string.Empty; }
        }

        /// <summary>
        /// Gets the text of the shown message.
        /// </summary>
        public string Message
        {
            get { return shown != null ? shown.Message : string.Empty; }
        }

        /// <summary>
        /// Gets whether the shown message is a warning.
        /// </summary>
        public bool IsWarning
        {
            get { return shown != null && shown.IsWarning; }
        }

        /// <summary>
        /// Gets whether the shown message has buttons; a message shown for a time has none.
        /// </summary>
        public Visibility ButtonVisibility
        {
            get { return shown != null && shown.Milliseconds == 0 ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets whether the Yes and No buttons are shown.
        /// </summary>
        public Visibility YesNoVisibility
        {
            get { return ShownWith(InformationMessageButton.YesNo, InformationMessageButton.YesNoCancel); }
        }

        /// <summary>
        /// Gets whether the OK button is shown.
        /// </summary>
        public Visibility OKVisibility
        {
            get { return ShownWith(InformationMessageButton.OK, InformationMessageButton.OKCancel); }
        }

        /// <summary>
        /// Gets whether the Cancel button is shown.
        /// </summary>
        public Visibility CancelVisibility
        {
            get { return ShownWith(InformationMessageButton.OKCancel, InformationMessageButton.YesNoCancel); }
        }

        /// <summary>
        /// Shows a message with an OK button.
        /// </summary>
        public void ShowInformationMessage(string title, string message)
        {
            Show(new Request(title, message, false, InformationMessageButton.OK, 0, null));
        }

        /// <summary>
        /// Shows a message without buttons for the given time.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The text.</param>
        /// <param name="milliseconds">How long the message is shown, in milliseconds.</param>
        public void ShowInformationMessage(string title, string message, int milliseconds)
        {
            Show(new Request(title, message, false, InformationMessageButton.OK, milliseconds, null));
        }

        /// <summary>
        /// Shows a message with the given buttons and tells the handler which one closed it: true
        /// for Yes or OK, false for No, null for Cancel.
        /// </summary>
        public void ShowInformationMessage(string title, string message, InformationMessageButton buttons, EventHandler<InformationMessageCloseEventArgs> closed)
        {
            Show(new Request(title, message, false, buttons, 0, closed));
        }

        /// <summary>
        /// Shows a message with the given buttons and waits, keeping the window working, until one
        /// of them closes it.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The text.</param>
        /// <param name="isWarning">Whether the message is a warning.</param>
        /// <param name="buttons">The buttons.</param>
        /// <returns>True when Yes or OK closed the message.</returns>
        public bool InputQuery(string title, string message, bool isWarning, InformationMessageButton buttons)
        {
            bool? result = null;
            DispatcherFrame frame = new DispatcherFrame();
            Show(new Request(title, message, isWarning, buttons, 0, delegate(object sender, InformationMessageCloseEventArgs e)
            {
                result = e.Result;
                frame.Continue = false;
            }));
            Dispatcher.PushFrame(frame);
            return result == true;
        }

        /// <summary>
        /// Closes the shown message with the answer of the button pressed (true for Yes or OK,
        /// false for No, null for Cancel) and shows the next waiting message.
        /// </summary>
        public void Close(bool? result)
        {
            Request closing = shown;
            if (closing == null)
            {
                return;
            }
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            shown = null;
            NotifyAll();
            if (closing.Closed != null)
            {
                closing.Closed(this, new InformationMessageCloseEventArgs(result));
            }
            if (shown == null && waiting.Count > 0)
            {
                ShowNext();
            }
        }

        private void Show(Request request)
        {
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(() => Show(request)));
                return;
            }
            waiting.Enqueue(request);
            if (shown == null)
            {
                ShowNext();
            }
        }

        private void ShowNext()
        {
            shown = waiting.Dequeue();
            if (shown.Milliseconds > 0)
            {
                timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(shown.Milliseconds) };
                timer.Tick += delegate { Close(null); };
                timer.Start();
            }
            NotifyAll();
        }

        private Visibility ShownWith(InformationMessageButton first, InformationMessageButton second)
        {
            return ButtonVisibility == Visibility.Visible && (shown.Buttons == first || shown.Buttons == second) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void NotifyAll()
        {
            foreach (string name in new[] { "Title", "Message", "IsWarning", "YesNoVisibility", "OKVisibility", "CancelVisibility", "ButtonVisibility", "DisplayMessage" })
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        /// <summary>
        /// A message waiting to be shown or being shown.
        /// </summary>
        private class Request
        {
            internal Request(string title, string message, bool isWarning, InformationMessageButton buttons, int milliseconds, EventHandler<InformationMessageCloseEventArgs> closed)
            {
                Title = title;
                Message = message;
                IsWarning = isWarning;
                Buttons = buttons;
                Milliseconds = milliseconds;
                Closed = closed;
            }

            internal string Title { get; private set; }

            internal string Message { get; private set; }

            internal bool IsWarning { get; private set; }

            internal InformationMessageButton Buttons { get; private set; }

            internal int Milliseconds { get; private set; }

            internal EventHandler<InformationMessageCloseEventArgs> Closed { get; private set; }
        }
    }
}
