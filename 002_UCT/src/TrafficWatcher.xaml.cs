/*
 * Window that lists serial traffic lines, copies the selected lines or opens all of them in
 * Notepad, and can follow new lines through a one-second timer. Typed commands go out through the
 * SendSerialTraffic delegate, and Up and Down recall earlier commands. The owner needs to set
 * SendSerialTraffic and ClearLogAction before the user sends or clears, since both are invoked
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;

namespace UCT
{

    /// <summary>
    /// Interaction logic for TrafficWatcher.xaml
    /// </summary>
    public partial class TrafficWatcher : Window
    {
        public TrafficWatcher()
        {
            this.InitializeComponent();
            // Binding Copy on the list box itself routes Ctrl+C there to the two handlers below.
            // The timer is created here but only started by the auto-scroll box.
            var copy = new CommandBinding(ApplicationCommands.Copy, this.CopyCmdExecuted, this.CopyCmdCanExecute);
            lbTrafficWatcher.CommandBindings.Add(copy);
            var tspan = new TimeSpan(0, 0, 1);
            _scrollTimer = new DispatcherTimer();
            _scrollTimer.Interval = tspan;
            _scrollTimer.Tick += new EventHandler(_scrollTimer_Tick);
            cbAutoScroll.IsChecked = false;

        }

        /// <summary>
        /// Each item must be a string, because the loop casts it. Selecting "A" and "B" copies A, a
        /// newline, then B and a trailing newline.
        /// </summary>
        private void CopyCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var src = e.OriginalSource as ListBox;
            var fb = String.Empty;

            foreach (string s in src.SelectedItems)
            {
                fb += s;
                fb += Environment.NewLine;
            }

            Clipboard.SetText(fb);
            return;
        }

        private void CopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var src = e.OriginalSource as ListBox;

            if (src.SelectedItems.Count > 0)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
            return;
        }
        private void OpenInNotePad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var full = String.Empty;

                foreach (string item in lbTrafficWatcher.Items)
                {
                    full += item;

                    if (cbNotepadWithNewlines.IsChecked == true)
                    {
                        full += Environment.NewLine;
                    }
                }

                // The new Guid gives a fresh file name, so AppendText creates a new file instead
                // of adding to an earlier log.
                var keyLog = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ".txt";

                var sr = System.IO.File.AppendText(keyLog);
                sr.WriteLine(full);

                sr.Flush();
                sr.Close();

                Process.Start("notepad.exe", keyLog);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to open notepad {ex.Message}");
            }
        }

        public Action ClearLogAction
        {
            get;
            set;
        }

        private void cbAutoScroll_Click(object sender, RoutedEventArgs e)
        {
            if (cbAutoScroll.IsChecked == true)
            {
                _scrollTimer.IsEnabled = true;
                _scrollTimer.Start();
            }
            else
            {
                _scrollTimer.IsEnabled = false;
                _scrollTimer.Stop();
            }
        }

        private void _scrollTimer_Tick(object sender, EventArgs e)
        {
            // Takes the list box template's first child and then that child's first child. It only
            // scrolls when that child is a ScrollViewer and the item count has changed since the
            // last tick. Without new lines, a user who scrolled up is not pulled back each second.
            if (VisualTreeHelper.GetChildrenCount(lbTrafficWatcher) > 0)
            {
                DependencyObject border = VisualTreeHelper.GetChild(lbTrafficWatcher, 0);
                if (border != null)
                {
                    var scroll = VisualTreeHelper.GetChild(border, 0);
                    if (scroll is ScrollViewer)
                    {
                        ScrollViewer scrollVieuwer = (ScrollViewer)VisualTreeHelper.GetChild(border, 0);
                        if (_lastItemCount != lbTrafficWatcher.Items.Count)
                        {
                            _lastItemCount = lbTrafficWatcher.Items.Count;
                            scrollVieuwer.ScrollToBottom();
                        }
                    }
                }
            }
        }

        private void sendData(object sender, RoutedEventArgs e)
        {
            submitCommand();
        }

        /// <summary>
        /// prevCmds holds every submitted line, and lastCmdIndex equals its count. viewingCmdIndex
        /// is the recalled position, and it equals lastCmdIndex when no recall is active.
        /// </summary>
        List<string> prevCmds = new List<string>();
        int lastCmdIndex = 0;
        int viewingCmdIndex = 0;

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                //fire data send
                submitCommand();
            }
            else if (e.Key == Key.Up)
            {
                // After submitting "a" and "b" (view 2), Up shows "b" (view 1), then "a" (view 0).
                // A further Up does nothing, because view must be above zero.
                if (prevCmds != null && prevCmds.Count > 0 && prevCmds.Count >= viewingCmdIndex && viewingCmdIndex > 0)
                {
                    if (viewingCmdIndex >= 1)
                    {
                        viewingCmdIndex = viewingCmdIndex - 1;
                    }
                    SerialWriteText.Text = prevCmds[viewingCmdIndex];
                }
            }
            else if (e.Key == Key.Down)
            {
                if (prevCmds != null && prevCmds.Count > 0 && prevCmds.Count > viewingCmdIndex)
                {
                    // From view 0 with two entries, Down shows "b" at view 1. Later Downs stay on
                    // "b", because view never reaches lastCmdIndex here.
                    if ((viewingCmdIndex + 1) < lastCmdIndex)
                    {
                        viewingCmdIndex = viewingCmdIndex + 1;
                    }
                    SerialWriteText.Text = prevCmds[viewingCmdIndex];
                }
            }
            else
            { viewingCmdIndex = lastCmdIndex; }


        }

        private int _lastItemCount;

        private DispatcherTimer _scrollTimer;


        public Func<string, string> SendSerialTraffic
        {
            get { return _SendSerialTraffic; }
            set { _SendSerialTraffic = value; }
        }



        private void ClearLog_Click(object sender, RoutedEventArgs e)
        {
            ClearLogAction();
        }


        /// <summary>
        /// Empty text is recorded and sent as well. The delegate's returned string is ignored.
        /// Resetting viewingCmdIndex to the end makes the next Up recall this command.
        /// </summary>
        private void submitCommand()
        {
            prevCmds.Add(SerialWriteText.Text);
            lastCmdIndex = lastCmdIndex + 1;
            _SendSerialTraffic(SerialWriteText.Text);
            SerialWriteText.Text = "";
            viewingCmdIndex = lastCmdIndex;
        }

        Func<string, string> _SendSerialTraffic;
    }
}
