/*
 * Runs a two-file text comparison in a window. Each file's lines are classified against the other
 * file's lines on two background workers, then shown numbered and colored in two rich text boxes.
 * A compare flows through ResetData, ResetDisplayBox, loading, Compare on both workers, a wait
 * loop, ResetDisplayBoxProperties, RichTextboxEditor and RestoreControls, in that order. The
 * static line arrays and index lists are the shared state: workers fill them and the UI thread
 * reads them only after both finish. Search, synchronized scrolling and saved window layout work
 * alongside the compare.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;

namespace TextCompare
{
    public sealed partial class MainWindow
    {
        /// <summary>
        /// Win32 scroll values for the sync-scroll handlers. SbVert selects the vertical bar for
        /// GetScrollPos, and SbThumbPosition is the scroll code sent in the low word of a
        /// WM_VSCROLL message whose high word carries the thumb position.
        /// </summary>
        const int SbVert = 1;
        const int SbThumbPosition = 4;
        const uint WmVScroll = 0x115;

        /// <summary>
        /// Per-box search cursors for FindMyText. The start is the index just past the last match,
        /// so the next click continues from there. Both return to 0 when a search fails, when the
        /// search text changes, and in ResetData.
        /// </summary>
        int _leftSearchStart, _leftSearchEnd, _rightSearchStart, _rightSearchEnd;
        /// <summary>
        /// Lines read from disk. Compare takes one side's array as the lines to classify and the
        /// other side's as the lines to match against, so each file is checked against the other in
        /// both directions.
        /// </summary>
        string[] _leftFileLines, _rightFileLines;
        /// <summary>
        /// Lines taken from the text boxes after loading. Compare rewrites them in place with
        /// zero-padded line numbers, and RichTextboxEditor shows them in unfiltered mode. They are
        /// static because the static Compare and RichTextboxEditor reach them through the worker
        /// handlers.
        /// </summary>
        static string[] _leftLines, _rightLines;
        /// <summary>
        /// Filtered-mode output per side. The changed-lines list collects numbered changed lines,
        /// and the result list holds the rows a filtered mode displays: not-found lines first, then
        /// changed lines, sorted by line number in DIFF mode.
        /// </summary>
        static List<string> _leftChangedLines, _leftResultLines, _rightChangedLines, _rightResultLines;
        /// <summary>
        /// Line indices per side. In unfiltered mode they index the numbered file lines. After a
        /// DIFF compare, Compare replaces the changed and not-found lists with new ones whose
        /// indices point into the result list, which is what RichTextboxEditor then selects.
        /// </summary>
        static List<int> _leftNotFound, _leftChanged, _leftUnchanged, _rightNotFound, _rightChanged, _rightUnchanged;

        /// <summary>
        /// There is one worker per side, so both directions of the comparison run at the same time.
        /// Their DoWork handlers are attached in Window_Loaded.
        /// </summary>
        static readonly BackgroundWorker _leftWorker = new BackgroundWorker();
        static readonly BackgroundWorker _rightWorker = new BackgroundWorker();
        /// <summary>
        /// Set when Window_Loaded starts a compare from the command-line arguments. It suppresses
        /// the result message box for that compare and is cleared at its end.
        /// </summary>
        bool _fromCommandLine;
        private static string _settingsPath = string.Concat(Forms.Application.StartupPath, "\\TextCompareSettings.ini");
        /// <summary>
        /// Created before the constructor body runs, so Get_Window_Location_From_Settings can
        /// already read from it. Window_Loaded replaces it with a new instance when the file
        /// exists.
        /// </summary>
        private SettingsStore _settings = new SettingsStore(_settingsPath);
        /// <summary>
        /// The last text searched in each box. A Find click with the same text continues from the
        /// saved cursor; any other text restarts at the top.
        /// </summary>
        string _lastLeftSearch = string.Empty;
        string _lastRightSearch = string.Empty;
        private System.Timers.Timer _timer = new System.Timers.Timer();

        /// <summary>
        /// Each side has its own pair of colors. The "changed" color marks lines that occur in the
        /// other file but not at the same index. The "not found" color marks lines that occur
        /// nowhere in the other file.
        /// </summary>
        private static Color _leftChangedColor = Color.LightSteelBlue;
        private static Color _leftNotFoundColor = Color.GreenYellow;
        private static Color _rightChangedColor = Color.DarkSeaGreen;
        private static Color _rightNotFoundColor = Color.Tomato;

        /// <summary>
        /// Label texts that Compare writes on the worker threads. ResetDisplayBoxProperties copies
        /// them onto the labels after both workers finish.
        /// </summary>
        string _leftSummary = string.Empty;
        string _leftChangedSummary = string.Empty;
        string _leftNotFoundSummary = string.Empty;
        string _rightSummary = string.Empty;
        string _rightChangedSummary = string.Empty;
        string _rightNotFoundSummary = string.Empty;

        /// <summary>
        /// Header prefixes. Compare appends the total of changed and not-found lines to form the
        /// header summary, for example the left prefix followed by 7.
        /// </summary>
        private static string _leftPrefix = " - File 1 (Text) :  ";
        private static string _rightPrefix = " - File 2 (Text) :  ";

        /// <summary>
        /// Redraw throttle for long highlighting loops. A loop resets _refreshAt to _refreshStart,
        /// and when its counter equals _refreshAt, RefreshDisplay pumps messages and adds
        /// _refreshStep. With 10 and 20, the window updates at items 10, 30, 50 and so on.
        /// </summary>
        private static int _refreshAt = 10;
        private static int _refreshStep = 20;
        private static int _refreshStart = 10;

        /// <summary>
        /// Passing -1 for both limits asks Windows to trim the process working set. It is called
        /// after a compare and before a new search.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr proc, IntPtr min, IntPtr max);

        /// <summary>
        /// GetScrollPos reads a box's vertical thumb position, and SendMessage forwards it as
        /// WM_VSCROLL to the other box.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int GetScrollPos(IntPtr hWnd, int nBar);

        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Geometry is read here, before the window is shown, so the saved position and size apply
        /// at first display. The menu check states are read again in Window_Loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Get_Window_Location_From_Settings();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SnapsToDevicePixels = true;

            // The dispatcher timer ticks on the UI thread once a second, so Timer_Tick can set the
            // date and clock labels directly.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += Timer_Tick;
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Start();

            UserLabel.Content = Environment.UserDomainName + @"\" + Environment.UserName;
            DateLabel.Content = DateTime.Now.ToShortDateString();
            WeekdayLabel.Content = DateTime.Now.DayOfWeek;
            ClockLabel.Content = DateTime.Now.ToShortTimeString();

            // Each worker gets its own handler. CompareButton_Click starts both workers and reads
            // their results only after they finish.
            _leftWorker.WorkerReportsProgress = false;
            _leftWorker.DoWork += bw_DoWork_File1;
            _rightWorker.WorkerReportsProgress = false;
            _rightWorker.DoWork += bw_DoWork_File2;

            // The lists must exist before the command-line check below, because a compare started
            // there calls ResetData, which clears them in place.
            _leftChangedLines = new List<string>();
            _leftResultLines = new List<string>();
            _leftNotFound = new List<int>();
            _leftChanged = new List<int>();
            _leftUnchanged = new List<int>();
            _rightChangedLines = new List<string>();
            _rightResultLines = new List<string>();
            _rightNotFound = new List<int>();
            _rightChanged = new List<int>();
            _rightUnchanged = new List<int>();

            // When the file exists, a fresh SettingsStore replaces the field-initialized one. A
            // failure is shown and loading continues with the earlier instance.
            try
            {
                string file = _settingsPath;
                if (File.Exists(file))
                    _settings = new SettingsStore(file);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            try
            {
                // Only "1" or "0" changes a check state; a missing or other value leaves the state
                // as it was. The sync-scroll choice is stored under HighlightTextOption.
                if (_settings.Read("TextCompareFilePosition", "HighlightTextOption") == "1") SyncScrollMenuItem.IsChecked = true;
                if (_settings.Read("TextCompareFilePosition", "HighlightTextOption") == "0") SyncScrollMenuItem.IsChecked = false;
                if (_settings.Read("TextCompareFilePosition", "LocationOption") == "1") RememberLayoutMenuItem.IsChecked = true;
                if (_settings.Read("TextCompareFilePosition", "LocationOption") == "0") RememberLayoutMenuItem.IsChecked = false;
            }
            catch (Exception)
            {
                // ignored
            }

            // Shown when the arguments name a missing file, a mode outside 1 to 4, or a mode that
            // is not a number.
            string helpText = @"To open text files in Text Compare, if double clicked then by default choose it to open with this application, else -"
                             + Environment.NewLine +
                             Environment.NewLine + @"1. Open from Shortcut on Desktop or Quick Launch Bar" + Environment.NewLine +
                             @"2. Inbuilt browse option" + Environment.NewLine + @"3. Drag n Drop a file into Text Box" + Environment.NewLine +
                             @"4. Or, place path and filename in the Command Line as Arg" + Environment.NewLine + Environment.NewLine +
                             @"   Example: textcompare file1.txt file2.txt" + Environment.NewLine +
                             @"   Or: Screen.exe file1.txt file2.txt 2" + Environment.NewLine +
                             @"   Option 2 to show DIFF by lines" + Environment.NewLine + @"   Option 3 to show SAME by lines" +
                             Environment.NewLine + @"   Option 4 to show UNIQUE by lines [ cannot see SAME ]";

            string[] cmdArgumentsFromCLI;
            try
            {
                // GetCommandLineArgs puts the program path at index 0, so three elements mean two
                // file paths and four mean two paths and a mode. Any other count, including a
                // start with no arguments, skips both branches.
                cmdArgumentsFromCLI = Environment.GetCommandLineArgs();
                if (cmdArgumentsFromCLI.Length == 3)
                {
                    string cmd1 = cmdArgumentsFromCLI[1];
                    string cmd2 = cmdArgumentsFromCLI[2];
                    if (File.Exists(cmd1) && File.Exists(cmd2))
                    {
                        _fromCommandLine = true;
                        LeftPathBox.Text = cmd1;
                        RightPathBox.Text = cmd2;
                        // RaiseEvent runs the Click handlers synchronously with the button as
                        // sender, so the compare finishes before Window_Loaded goes on. With only
                        // two paths, mode 1 runs.
                        CompareMode1Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    }
                    else
                    {
                        MessageBox.Show(helpText, @"Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                if (cmdArgumentsFromCLI.Length == 4)
                {
                    string cmd1 = cmdArgumentsFromCLI[1];
                    string cmd2 = cmdArgumentsFromCLI[2];
                    // A non-numeric mode makes Convert.ToInt32 throw, which lands in the catch
                    // that shows the help text. For example, "a.txt b.txt 3" clicks the mode 3
                    // button, and a mode of 5 shows the help text.
                    int cmd3 = Convert.ToInt32(cmdArgumentsFromCLI[3]);
                    if ((File.Exists(cmd1) && File.Exists(cmd2) && cmd3 == 1) ||
                        (File.Exists(cmd1) && File.Exists(cmd2) && cmd3 == 2) ||
                        (File.Exists(cmd1) && File.Exists(cmd2) && cmd3 == 3) ||
                        (File.Exists(cmd1) && File.Exists(cmd2) && cmd3 == 4))
                    {
                        _fromCommandLine = true;
                        LeftPathBox.Text = cmd1;
                        RightPathBox.Text = cmd2;

                        if (cmd3 == 1) CompareMode1Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                        if (cmd3 == 2) CompareMode2Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                        if (cmd3 == 3) CompareMode3Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                        if (cmd3 == 4) CompareMode4Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    }
                    else
                    {
                        MessageBox.Show(helpText, @"Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(helpText, @"Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Runs each second from the dispatcher timer started in Window_Loaded, keeping the date,
        /// weekday and clock labels current.
        /// </summary>
        void Timer_Tick(object sender, EventArgs e)
        {
            DateLabel.Content = DateTime.Now.ToShortDateString();
            WeekdayLabel.Content = DateTime.Now.DayOfWeek;
            ClockLabel.Content = DateTime.Now.ToShortTimeString();
        }

        void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        void WebsiteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://textcompare.example/");
        }

        void SupportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://textcompare.example/support");
        }

        void HelpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Help help = new Help();
            help.ShowDialog();
        }

        void OptionsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OptionsWindow options = new OptionsWindow();
            options.ShowDialog();
        }

        /// <summary>
        /// Each dropped path that exists as a file is written to the target box in turn, so with
        /// several files the last existing one stays. Folders and missing paths fail File.Exists
        /// and are skipped.
        /// </summary>
        void PathBox_PreviewDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string file in files)
                {
                    if (File.Exists(file))
                    {
                        TextBox box = sender as TextBox;
                        box.Text = file;
                    }
                }
            }
        }

        void PathBox_PreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
        }

        /// <summary>
        /// Handling the preview drag-over keeps the TextBox's built-in text drag handling from
        /// taking over, so file drops reach PreviewDrop.
        /// </summary>
        void PathBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The dialog returns a nullable result, and only true, meaning a file was chosen, writes
        /// the path. Cancelling keeps the old path.
        /// </summary>
        void BrowseLeftButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".txt";
            dialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                TextBox box = FindName("LeftPathBox") as TextBox;
                box.Text = dialog.FileName;
            }
        }

        void BrowseRightButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".txt";
            dialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                TextBox box = FindName("RightPathBox") as TextBox;
                box.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Opens the path in an external editor process. The quotes keep a path with spaces as one
        /// argument, and a failure to start is shown in a message box.
        /// </summary>
        void OpenLeftPathButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("notepad.exe", "\"" + LeftPathBox.Text + "\"");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        void OpenRightPathButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("notepad.exe", "\"" + RightPathBox.Text + "\"");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// With the same text as last time, the search continues from the saved cursor. New text
        /// trims memory, resets both cursors and searches from the start of the box.
        /// </summary>
        void FindLeftButton_Click(object sender, RoutedEventArgs e)
        {
            if (_lastLeftSearch == FindLeftBox.Text)
            {
                FindMyText(LeftTextBox, FindLeftBox, ref _leftSearchStart, ref _leftSearchEnd);
                _lastLeftSearch = FindLeftBox.Text;
                return;
            }

            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
            _lastLeftSearch = FindLeftBox.Text;
            _leftSearchStart = 0;
            _leftSearchEnd = 0;
            FindMyText(LeftTextBox, FindLeftBox, ref _leftSearchStart, ref _leftSearchEnd);
        }

        /// <summary>
        /// Works like the left handler, using the right box, its own cursor and its own last-search
        /// text.
        /// </summary>
        void FindRightButton_Click(object sender, RoutedEventArgs e)
        {
            if (_lastRightSearch == FindRightBox.Text)
            {
                FindMyText(RightTextBox, FindRightBox, ref _rightSearchStart, ref _rightSearchEnd);
                _lastRightSearch = FindRightBox.Text;
                return;
            }

            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
            _lastRightSearch = FindRightBox.Text;
            _rightSearchStart = 0;
            _rightSearchEnd = 0;
            FindMyText(RightTextBox, FindRightBox, ref _rightSearchStart, ref _rightSearchEnd);
        }

        /// <summary>
        /// Forwards the left box's scroll position to the right box. Only the focused box forwards,
        /// and only while sync-scroll is checked.
        /// </summary>
        void LeftTextBox_VScroll(object sender, EventArgs e)
        {
            Forms.RichTextBox box = sender as Forms.RichTextBox;
            if (box.Focused && SyncScrollMenuItem.IsChecked)
            {
                int position = GetScrollPos(LeftTextBox.Handle, SbVert);
                // The thumb position goes in the high word of wParam and the scroll code in the
                // low word. Position 37 gives 37 << 16 | 4 = 2424836.
                position <<= 16;
                uint wParam = (uint)(SbThumbPosition | position);
                SendMessage(RightTextBox.Handle, WmVScroll, new UIntPtr(wParam), new IntPtr(0));
            }
        }

        /// <summary>
        /// Works like the left handler, in the other direction.
        /// </summary>
        void RightTextBox_VScroll(object sender, EventArgs e)
        {
            Forms.RichTextBox box = sender as Forms.RichTextBox;
            if (box.Focused && SyncScrollMenuItem.IsChecked)
            {
                int position = GetScrollPos(RightTextBox.Handle, SbVert);
                position <<= 16;
                uint wParam = (uint)(SbThumbPosition | position);
                SendMessage(LeftTextBox.Handle, WmVScroll, new UIntPtr(wParam), new IntPtr(0));
            }
        }

        /// <summary>
        /// Runs one comparison for the mode named by the sender button: it loads both files, runs
        /// Compare on both workers, waits, colors each box and reports the outcome.
        /// </summary>
        void CompareButton_Click(object sender, RoutedEventArgs e)
        {
            // This must run before the workers start, because Compare only appends to the lists
            // and would otherwise add to the previous run's indices.
            ResetData();

            // An empty path stops here, before ResetDisplayBox clears the boxes, so the previous
            // text stays on screen.
            if (LeftPathBox.Text.Length == 0 || RightPathBox.Text.Length == 0)
            {
                MessageBox.Show(@"Please input both the files along with full path!", @"Information", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                RestoreControls();

                return;
            }

            ResetDisplayBox();

            string file1 = LeftPathBox.Text;
            string file2 = RightPathBox.Text;

            try
            {
                // Each file is read twice: once as a line array for counting and comparing, and
                // once as full text for display. The boxes' own Lines then become the arrays
                // Compare numbers in place.
                _leftFileLines = File.ReadAllLines(file1);
                _rightFileLines = File.ReadAllLines(file2);

                LeftLineCountLabel.Content = $@"Lines : {_leftFileLines.Count()}";
                RightLineCountLabel.Content = $@"Lines : {_rightFileLines.Count()}";

                LeftTextBox.Text = File.ReadAllText(file1);
                RightTextBox.Text = File.ReadAllText(file2);

                _leftLines = LeftTextBox.Lines;
                _rightLines = RightTextBox.Lines;

                try
                {
                    // Reading index 1 of both box line arrays throws when either box has fewer
                    // than two lines. The message is then shown and the compare stops with
                    // controls restored.
                    string secondLine = _leftLines[1];
                    secondLine = _rightLines[1];
                }
                catch (Exception)
                {
                    MessageBox.Show(
                        @"This tool cannot read more than 1.5 Million character per lines, and may not show correct result!",
                        @"Information", MessageBoxButton.OK, MessageBoxImage.Information);

                    LeftStatusLabel.Content = @"Lines Counter";
                    RightStatusLabel.Content = @"Lines Counter";

                    RestoreControls();
                    return;
                }

                Button btnCompare = sender as Button;
                string btnCompareName = btnCompare?.Name;

                // The worker argument is a one-element list holding the sender's Name. The DoWork
                // handlers compare it against literal button names, so those literals and the
                // button names must stay in step.
                List<object> argument = new List<object>();
                argument.Add(btnCompareName);

                // Both workers run Compare together. Each writes only its own side's fields and
                // list objects, and both read the two file arrays without changing them.
                _leftWorker.RunWorkerAsync(argument);
                _rightWorker.RunWorkerAsync(argument);

                _timer.Interval = 1000;
                _timer.Elapsed += (timerSender, elapsedArgs) => { return; };
                _timer.Start();

                // The UI thread waits here, sleeping 100 ms and pumping messages between checks so
                // the window keeps repainting. Results are read only after both workers report
                // they are no longer busy.
                while (_leftWorker.IsBusy || _rightWorker.IsBusy)
                {
                    System.Threading.Thread.Sleep(100);
                    Forms.Application.DoEvents();
                }

                _timer.Stop();

                ResetDisplayBoxProperties();

                // The flags are passed as filtered, showDiff, showSame, showUnique. Mode 1 is
                // unfiltered, mode 2 shows DIFF, mode 3 SAME and mode 4 UNIQUE. These arguments
                // must match those the DoWork handlers gave Compare for the same mode.
                if (btnCompareName == CompareMode1Button.Name)
                {
                    RichTextboxEditor(
                                      LeftTextBox, _leftLines, false, false, false, false, _leftFileLines, _rightFileLines,
                                      _leftChangedColor, _leftNotFoundColor, _leftChangedLines, _leftResultLines, _leftNotFound, _leftChanged, _leftUnchanged);

                    RichTextboxEditor(
                                      RightTextBox, _rightLines, false, false, false, false, _rightFileLines, _leftFileLines,
                                      _rightChangedColor, _rightNotFoundColor, _rightChangedLines, _rightResultLines, _rightNotFound, _rightChanged, _rightUnchanged);
                }
                if (btnCompareName == CompareMode2Button.Name)
                {
                    RichTextboxEditor(
                                      LeftTextBox, _leftLines, true, true, false, false, _leftFileLines, _rightFileLines,
                                      _leftChangedColor, _leftNotFoundColor, _leftChangedLines, _leftResultLines, _leftNotFound, _leftChanged, _leftUnchanged);

                    RichTextboxEditor(
                                      RightTextBox, _rightLines, true, true, false, false, _rightFileLines, _leftFileLines,
                                      _rightChangedColor, _rightNotFoundColor, _rightChangedLines, _rightResultLines, _rightNotFound, _rightChanged, _rightUnchanged);
                }
                if (btnCompareName == CompareMode3Button.Name)
                {
                    RichTextboxEditor(
                                      LeftTextBox, _leftLines, true, false, true, false, _leftFileLines, _rightFileLines,
                                      _leftChangedColor, _leftNotFoundColor, _leftChangedLines, _leftResultLines, _leftNotFound, _leftChanged, _leftUnchanged);

                    RichTextboxEditor(
                                      RightTextBox, _rightLines, true, false, true, false, _rightFileLines, _leftFileLines,
                                      _rightChangedColor, _rightNotFoundColor, _rightChangedLines, _rightResultLines, _rightNotFound, _rightChanged, _rightUnchanged);
                }
                if (btnCompareName == CompareMode4Button.Name)
                {
                    RichTextboxEditor(
                                      LeftTextBox, _leftLines, true, false, false, true, _leftFileLines, _rightFileLines,
                                      _leftChangedColor, _leftNotFoundColor, _leftChangedLines, _leftResultLines, _leftNotFound, _leftChanged, _leftUnchanged);

                    RichTextboxEditor(
                                      RightTextBox, _rightLines, true, false, false, true, _rightFileLines, _leftFileLines,
                                      _rightChangedColor, _rightNotFoundColor, _rightChangedLines, _rightResultLines, _rightNotFound, _rightChanged, _rightUnchanged);
                }

                // Each status label shows the string EncodingDetector returns for its file.
                LeftStatusLabel.Content = @"File : " + EncodingDetector.DetectEncoding(file1);
                RightStatusLabel.Content = @"File : " + EncodingDetector.DetectEncoding(file2);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

                RestoreControls();
                return;
            }

            // A difference is any not-found or changed line, counted on both sides. Left "a","b"
            // against right "b","a" has no not-found lines but two changed lines per side, for a
            // total of 4.
            int leftDifferenceCount = _leftNotFound.Count() + _leftChanged.Count();
            int rightDifferenceCount = _rightNotFound.Count() + _rightChanged.Count();
            int allDifferenceCount = leftDifferenceCount + rightDifferenceCount;

            // The message depends on two things: whether the total is zero, and whether both files
            // give the same encoding string.
            string file1Encoding = EncodingDetector.DetectEncoding(file1);
            string file2Encoding = EncodingDetector.DetectEncoding(file2);

            // Controls are restored before the message box, so the window is usable behind it.
            RestoreControls();

            // A command-line compare shows no message and clears the flag, so later clicks show
            // messages again.
            if (_fromCommandLine == false)
            {
                string message;

                if (allDifferenceCount == 0 && file1Encoding == file2Encoding)
                {
                    message =
                        @"Cool! [ File1 and File2 text were compared but found SAME files with same name! ]   [ 0 difference ]";

                    MessageBox.Show(
                        this, message,
                        @"Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (allDifferenceCount == 0 && file1Encoding != file2Encoding)
                {
                    message =
                        @"Damn! [ File1 and File2 text were compared and found SAME but files are different names ]   [ 0 difference ]";

                    MessageBox.Show(
                        this, message,
                        @"Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                if (allDifferenceCount != 0 && file1Encoding == file2Encoding)
                {
                    message =
                        @"Yuck! [ File1 and File2 text were compared and found difference with same file name ]";

                    MessageBox.Show(
                        this, message,
                        @"Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                message =
                                            @"Ahh!!! A Pickle! But.. Yummy! [ File1 and File2 text were compared and found difference ]";

                MessageBox.Show(
                    this, message,
                    @"Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                _fromCommandLine = false;
            }
        }

        /// <summary>
        /// Runs on the left worker's thread. It matches the mode name and runs Compare with the
        /// left file as the lines to classify and the right file as the lines to match against. A
        /// missing or unknown name runs nothing and leaves the lists empty.
        /// </summary>
        void bw_DoWork_File1(object sender, DoWorkEventArgs e)
        {
            List<object> state = e.Argument as List<object>;
            string data = state?[0] as string;

            if (data == "CompareMode1Button")
                Compare(_leftLines, false, false, false, false, _leftFileLines, _rightFileLines,
                    ref _leftSummary, ref _leftPrefix, ref _leftChangedSummary, ref _leftNotFoundSummary, _leftChangedLines, _leftResultLines, ref _leftNotFound, ref _leftChanged, _leftUnchanged);

            if (data == "CompareMode2Button")
                Compare(_leftLines, true, true, false, false, _leftFileLines, _rightFileLines,
                    ref _leftSummary, ref _leftPrefix, ref _leftChangedSummary, ref _leftNotFoundSummary, _leftChangedLines, _leftResultLines, ref _leftNotFound, ref _leftChanged, _leftUnchanged);

            if (data == "CompareMode3Button")
                Compare(_leftLines, true, false, true, false, _leftFileLines, _rightFileLines,
                    ref _leftSummary, ref _leftPrefix, ref _leftChangedSummary, ref _leftNotFoundSummary, _leftChangedLines, _leftResultLines, ref _leftNotFound, ref _leftChanged, _leftUnchanged);

            if (data == "CompareMode4Button")
                Compare(_leftLines, true, false, false, true, _leftFileLines, _rightFileLines,
                    ref _leftSummary, ref _leftPrefix, ref _leftChangedSummary, ref _leftNotFoundSummary, _leftChangedLines, _leftResultLines, ref _leftNotFound, ref _leftChanged, _leftUnchanged);
        }

        /// <summary>
        /// Works like the left handler with the sides swapped: the right file is classified against
        /// the left.
        /// </summary>
        void bw_DoWork_File2(object sender, DoWorkEventArgs e)
        {
            List<object> state = e.Argument as List<object>;
            string data = state?[0] as string;

            if (data == "CompareMode1Button")
                Compare(_rightLines, false, false, false, false, _rightFileLines, _leftFileLines,
                    ref _rightSummary, ref _rightPrefix, ref _rightChangedSummary, ref _rightNotFoundSummary, _rightChangedLines, _rightResultLines, ref _rightNotFound, ref _rightChanged, _rightUnchanged);

            if (data == "CompareMode2Button")
                Compare(_rightLines, true, true, false, false, _rightFileLines, _leftFileLines,
                    ref _rightSummary, ref _rightPrefix, ref _rightChangedSummary, ref _rightNotFoundSummary, _rightChangedLines, _rightResultLines, ref _rightNotFound, ref _rightChanged, _rightUnchanged);

            if (data == "CompareMode3Button")
                Compare(_rightLines, true, false, true, false, _rightFileLines, _leftFileLines,
                    ref _rightSummary, ref _rightPrefix, ref _rightChangedSummary, ref _rightNotFoundSummary, _rightChangedLines, _rightResultLines, ref _rightNotFound, ref _rightChanged, _rightUnchanged);

            if (data == "CompareMode4Button")
                Compare(_rightLines, true, false, false, true, _rightFileLines, _leftFileLines,
                    ref _rightSummary, ref _rightPrefix, ref _rightChangedSummary, ref _rightNotFoundSummary, _rightChangedLines, _rightResultLines, ref _rightNotFound, ref _rightChanged, _rightUnchanged);
        }

        /// <summary>
        /// Empties the search cursors and every result list in place, whichever list objects the
        /// fields point to at that moment.
        /// </summary>
        void ResetData()
        {
            _leftSearchStart = _leftSearchEnd = _rightSearchStart = _rightSearchEnd = 0;

            _leftChangedLines.Clear();
            _leftResultLines.Clear();
            _leftNotFound.Clear();
            _leftChanged.Clear();
            _leftUnchanged.Clear();

            _rightChangedLines.Clear();
            _rightResultLines.Clear();
            _rightNotFound.Clear();
            _rightChanged.Clear();
            _rightUnchanged.Clear();
        }

        /// <summary>
        /// Clears both boxes, shows the indeterminate progress bar and disables the mode, file and
        /// path groups while the workers run. RestoreControls undoes each of these settings.
        /// </summary>
        void ResetDisplayBox()
        {
            LeftTextBox.Text = string.Empty;
            RightTextBox.Text = string.Empty;
            LeftTextBox.HideSelection = true;
            RightTextBox.HideSelection = true;
            CompareProgressBar.IsIndeterminate = true;
            ProgressGroup.Visibility = Visibility.Visible;
            ModesGroup.IsEnabled = false;
            FilesGroup.IsEnabled = false;
            LeftFileGroup.IsEnabled = false;
            RightFileGroup.IsEnabled = false;
        }

        /// <summary>
        /// Undoes ResetDisplayBox, disposes the workers, forces a collection and trims the working
        /// set. Every return path of CompareButton_Click after ResetData calls it.
        /// </summary>
        void RestoreControls()
        {
            CompareProgressBar.IsIndeterminate = false;
            ProgressGroup.Visibility = Visibility.Hidden;
            ModesGroup.IsEnabled = true;
            FilesGroup.IsEnabled = true;
            LeftFileGroup.IsEnabled = true;
            RightFileGroup.IsEnabled = true;

            _leftWorker.Dispose();
            _rightWorker.Dispose();

            GC.Collect();

            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
        }

        /// <summary>
        /// Must run after both workers finish, since Compare writes these strings on the worker
        /// threads.
        /// </summary>
        void ResetDisplayBoxProperties()
        {
            LeftHeaderLabel.Content = _leftSummary;
            LeftChangedLabel.Content = _leftChangedSummary;
            LeftRemovedLabel.Content = _leftNotFoundSummary;
            RightHeaderLabel.Content = _rightSummary;
            RightChangedLabel.Content = _rightChangedSummary;
            RightRemovedLabel.Content = _rightNotFoundSummary;
        }

        /// <summary>
        /// Colors one box from Compare's results. Filtered modes show the result list and color its
        /// rows; unfiltered mode shows all numbered lines. To reduce per-line selection calls, it
        /// usually fills the whole box with the larger group's color and then repaints only the
        /// smaller group's lines.
        /// </summary>
        static void RichTextboxEditor(
                        Forms.RichTextBox rTxt, string[] target, bool filtered, bool showDiff, bool showSame, bool showUnique, string[] original, string[] temp,
                        Color color1, Color color2, List<string> list1, List<string> list2,
                        List<int> notFound, List<int> changed, List<int> unchanged)
        {
            int count = original.Count();
            // countLength is the digit count of the line total, which is the width Compare pads
            // line numbers to. For 120 lines it is 3, so numbers run from 001 to 120.
            int countLength = count.ToString().Length;

            if ((filtered && showDiff) || (filtered && showSame) || (filtered && showUnique))
            {
                int notFoundCount = notFound.Count;
                int changedCount = changed.Count;

                string[] lines = list2.ToArray();

                // The box shows only the rows Compare put in the result list, so the changed and
                // notFound indices here are row numbers of that list.
                rTxt.Lines = lines;
                string line = string.Empty;

                if (filtered)
                {
                    if (showDiff)
                    {
                        _refreshAt = _refreshStart;

                        // With at least as many not-found rows as changed rows, the box is filled
                        // with the not-found color and only changed rows are repainted; otherwise
                        // the reverse. For example, 50 not-found and 3 changed rows need one fill
                        // and three selections instead of 53.
                        if (notFoundCount >= changedCount)
                        {
                            rTxt.SelectAll();
                            rTxt.SelectionBackColor = color2;
                            // Pumps messages so the fill appears before the per-row loop starts.
                            Forms.Application.DoEvents();

                            for (int i = 0; i < changed.Count; i++)
                            {
                                int idx = changed[i];

                                line = lines[idx];
                                int lineLength = line.Length;

                                // Each row's text already includes its number prefix, so the
                                // selection takes the full row length with no prefix added, unlike
                                // the unfiltered branch.
                                rTxt.Select(rTxt.GetFirstCharIndexFromLine(changed[i]), lineLength);
                                rTxt.SelectionBackColor = color1;

                                // Updates the display at rows 10, 30, 50 and so on, because
                                // RefreshDisplay moves _refreshAt forward by 20 each time.
                                if (i == _refreshAt)
                                {
                                    RefreshDisplay();
                                }
                            }
                        }

                        if (changedCount > notFoundCount)
                        {
                            rTxt.SelectAll();
                            rTxt.SelectionBackColor = color1;
                            Forms.Application.DoEvents();

                            for (int i = 0; i < notFound.Count; i++)
                            {
                                int idx = notFound[i];

                                line = lines[idx];
                                int lineLength = line.Length;

                                rTxt.Select(rTxt.GetFirstCharIndexFromLine(notFound[i]), lineLength);
                                rTxt.SelectionBackColor = color2;

                                if (i == _refreshAt)
                                {
                                    RefreshDisplay();
                                }
                            }
                        }
                    }
                }

                // The SAME result list holds only changed rows and the UNIQUE list only not-found
                // rows, so each mode needs just one fill in its color.
                if (filtered)
                {
                    if (showSame)
                    {
                        rTxt.SelectAll();
                        rTxt.SelectionBackColor = color1;
                    }
                }

                if (filtered)
                {
                    if (showUnique)
                    {
                        rTxt.SelectAll();
                        rTxt.SelectionBackColor = color2;
                    }
                }
            }

            if (!filtered)
            {
                int notFoundCount = notFound.Count;
                int changedCount = changed.Count;
                int differenceCount = notFoundCount + changedCount;

                // Shows the lines Compare numbered in place, one per file line.
                rTxt.Lines = target;
                Forms.Application.DoEvents();

                // unchangedCount is the number of lines with no difference. With 100 lines, 30
                // not found and 10 changed, it is 60, so the second branch below runs.
                int unchangedCount = count - differenceCount;

                if (unchangedCount <= differenceCount)
                {
                    _refreshAt = _refreshStart;

                    // Each displayed line is the number, then ". ", then the text. prefixLength is
                    // the number width plus those 2 characters. With 120 lines, prefixLength = 5, so
                    // "007. abc" is selected as 5 + 3 characters.
                    int prefixLength = countLength + 2;

                    // Ties fill with the not-found color and repaint the changed lines.
                    if (notFoundCount >= changedCount)
                    {
                        rTxt.SelectAll();
                        rTxt.SelectionBackColor = color2;

                        for (int i = 0; i < changed.Count; i++)
                        {
                            rTxt.Select(rTxt.GetFirstCharIndexFromLine(changed[i]), prefixLength + original[changed[i]].Length);
                            rTxt.SelectionBackColor = color1;

                            if (i == _refreshAt)
                            {
                                RefreshDisplay();
                            }
                        }
                    }

                    // Each loop starts its refresh count again at _refreshStart.
                    _refreshAt = _refreshStart;

                    if (changedCount > notFoundCount)
                    {
                        rTxt.SelectAll();
                        rTxt.SelectionBackColor = color1;

                        for (int i = 0; i < notFound.Count; i++)
                        {
                            rTxt.Select(rTxt.GetFirstCharIndexFromLine(notFound[i]), prefixLength + original[notFound[i]].Length);
                            rTxt.SelectionBackColor = color2;

                            if (i == _refreshAt)
                            {
                                RefreshDisplay();
                            }
                        }
                    }

                    _refreshAt = _refreshStart;

                    // Unchanged lines are repainted WhiteSmoke over the fill, and the display
                    // refreshes after every line here rather than at _refreshAt.
                    for (int i = 0; i < unchanged.Count(); i++)
                    {
                        rTxt.Select(rTxt.GetFirstCharIndexFromLine(unchanged[i]), prefixLength + original[unchanged[i]].Length);
                        rTxt.SelectionBackColor = System.Drawing.Color.WhiteSmoke;

                        RefreshDisplay();
                    }
                }

                // Here unchanged lines outnumber differences, so they keep the default background
                // and only the difference lines are painted.
                if (unchangedCount > differenceCount)
                {
                    int prefixLength = countLength + 2;
                    _refreshAt = _refreshStart;

                    for (int i = 0; i < notFound.Count; i++)
                    {
                        rTxt.Select(rTxt.GetFirstCharIndexFromLine(notFound[i]), prefixLength + original[notFound[i]].Length);
                        rTxt.SelectionBackColor = color2;

                        if (i == _refreshAt)
                        {
                            RefreshDisplay();
                        }
                    }

                    _refreshAt = _refreshStart;

                    for (int i = 0; i < changed.Count; i++)
                    {
                        rTxt.Select(rTxt.GetFirstCharIndexFromLine(changed[i]), prefixLength + original[changed[i]].Length);
                        rTxt.SelectionBackColor = color1;

                        if (i == _refreshAt)
                        {
                            RefreshDisplay();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies each line of original against temp. A line is not found when its text occurs
        /// nowhere in temp. Otherwise it is changed when temp has other text at that index or no
        /// line there, and in unfiltered mode every remaining line is unchanged. It then numbers
        /// target and, in filtered modes, builds the rows to display.
        /// </summary>
        static void Compare(
                                string[] target, bool filtered, bool showDiff, bool showSame, bool showUnique, string[] original, string[] temp,
                                ref string summary, ref string prefix, ref string changedSummary, ref string notFoundSummary, List<string> list1, List<string> list2,
                                ref List<int> notFound, ref List<int> changed, List<int> unchanged)
        {

            int count = original.Count();
            int countLength = count.ToString().Length;

            if ((filtered && showDiff) || (filtered && showSame) || (filtered && showUnique))
            {
                if ((filtered && showDiff) || (filtered && showSame) || (filtered && showUnique))
                {
                    // For each line, Contains scans all of temp, so two 10,000-line files can take
                    // up to 100 million comparisons.
                    for (int i = 0; i < (original.Count()); i++)
                    {
                        if (!temp.Contains(original[i])) notFound.Add(i);
                    }
                }

                for (int i = 0; i < (original.Count()); i++)
                {
                    if (!notFound.Contains(i))
                    {
                        try
                        {
                            // When temp is shorter, temp[i] throws and the catch counts the line
                            // as changed. Original a,b,c against c,b gives not found [0],
                            // unchanged "b", and changed [2].
                            if (original[i] != temp[i]) changed.Add(i);
                        }
                        catch (Exception)
                        {
                            changed.Add(i);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < (original.Count()); i++)
                {
                    if (!temp.Contains(original[i])) notFound.Add(i);
                }

                for (int i = 0; i < (original.Count()); i++)
                {
                    if (!notFound.Contains(i))
                    {
                        try
                        {
                            if (original[i] != temp[i]) changed.Add(i);
                        }
                        catch (Exception)
                        {
                            changed.Add(i);
                        }
                    }
                }

                // Any index in neither list is unchanged, so the three lists together hold each
                // index exactly once.
                for (int i = 0; i < (original.Count()); i++)
                {
                    try
                    {
                        if (!notFound.Contains(i) && !changed.Contains(i)) unchanged.Add(i);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            // For example, 2 changed and 1 not-found line give the prefix followed by 3, "Changed
            // : 2" and "Not Found : 1".
            summary = prefix + (changed.Count + notFound.Count);
            changedSummary = @"Changed : " + changed.Count;
            notFoundSummary = @"Not Found : " + notFound.Count;

            if ((filtered && showDiff) || (filtered && showSame) || (filtered && showUnique))
            {
                for (int i = 0; i < count; i++)
                {
                    string lineInFile = target[i];
                    string preLineNumber = (i + 1).ToString().PadLeft(countLength, '0');
                    target[i] = preLineNumber + @". " + lineInFile;
                }

                // DIFF and SAME collect changed lines, and DIFF and UNIQUE collect not-found lines
                // below. So SAME shows only changed lines and UNIQUE only not-found ones.
                if ((filtered && showDiff) || (filtered && showSame))
                {
                    for (int i = 0; i < (changed.Count); i++)
                    {
                        int idx = changed[i];
                        string line = target[idx];
                        list1.Add(line);
                    }
                }

                List<string> notFoundLines = new List<string>();

                if ((filtered && showDiff) || (filtered && showUnique))
                {
                    for (int i = 0; i < (notFound.Count); i++)
                    {
                        int idx = notFound[i];
                        string line = target[idx];
                        notFoundLines.Add(line);
                    }
                }

                int notFoundLineCount = notFoundLines.Count();
                int changedLineCount = list1.Count();

                // Not-found lines come first, then changed lines. Only DIFF sorts them back into
                // line-number order.
                list2.AddRange(notFoundLines);
                list2.AddRange(list1);

                if (filtered)
                {
                    if (showDiff)
                    {
                        list2.Sort();

                        // After sorting, changed and notFound are replaced with row positions in
                        // list2. Being ref parameters bound to the static fields, those fields now
                        // hold the new lists. Membership is tested against list1 when not-found
                        // lines outnumber changed ones, otherwise against notFoundLines.
                        int countAll = list2.Count();
                        changed = new List<int>();
                        notFound = new List<int>();

                        // Example: rows "002. x" (changed), "005. y" (not found) and "009. z"
                        // (changed) take the else branch, giving notFound [1] and changed [0, 2].
                        if (notFoundLineCount > changedLineCount)
                        {
                            for (int i = 0; i < countAll; i++)
                            {
                                if (list1.Contains(list2[i])) changed.Add(i);
                                else notFound.Add(i);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < countAll; i++)
                            {
                                if (notFoundLines.Contains(list2[i])) notFound.Add(i);
                                else changed.Add(i);
                            }
                        }
                    }
                }
            }

            // Classification has already run on the unnumbered file arrays, so numbering target
            // here does not affect it.
            if (!filtered)
            {
                for (int i = 0; i < count; i++)
                {
                    string lineInFile = target[i];
                    string preLineNumber = (i + 1).ToString().PadLeft(countLength, '0');
                    target[i] = preLineNumber + @". " + lineInFile;
                }
            }
        }

        /// <summary>
        /// Saves the menu choices as "1" or "0", the values Window_Loaded and
        /// Get_Window_Location_From_Settings read back. Geometry is saved only when remember-layout
        /// is checked, and write failures do not stop the close.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (RememberLayoutMenuItem.IsChecked)
                {
                    _settings.Write("TextCompareFilePosition", "LocationOption", "1");
                    Save_Window_Location_Settings();
                }
                else
                {
                    _settings.Write("TextCompareFilePosition", "LocationOption", "0");
                }

                if (SyncScrollMenuItem.IsChecked)
                {
                    _settings.Write("TextCompareFilePosition", "HighlightTextOption", "1");
                }
                else
                {
                    _settings.Write("TextCompareFilePosition", "HighlightTextOption", "0");
                }
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// Selects the next match of the find box text in rTxt, searching from startIndex to the
        /// end, and moves startIndex past the match. HideSelection is set false so the match stays
        /// highlighted while focus is on the find controls.
        /// </summary>
        void FindMyText(Forms.RichTextBox rTxt, TextBox txt, ref int startIndex, ref int searchEnd)
        {
            rTxt.HideSelection = false;

            int retVal = 0;

            if (txt.Text.Length > 0)
            {
                // The search uses the trimmed text, and the selection below takes its length.
                retVal = FindMyText(txt.Text.Trim(), startIndex, rTxt.Text.Length, searchEnd, rTxt);
            }

            // An empty find box leaves retVal at 0, so the selection is empty at index 0 and the
            // cursor stays at 0.
            if (retVal >= 0)
            {
                int matchLength = txt.Text.Trim().Length;
                rTxt.Select(retVal, matchLength);
                startIndex = retVal + matchLength;
            }
            else
            {
                // A failed search resets both cursors, so the next click starts from the top.
                // Searching "bc" in "abcabc" selects index 1, then 4; the third click finds
                // nothing, and the fourth selects index 1 again.
                startIndex = 0;
                searchEnd = 0;
            }
        }

        /// <summary>
        /// The arguments are, in order: the text to find, the start, an end limit (the caller
        /// passes the box text length) and the caller's stored search-end cursor. It returns the
        /// index RichTextBox.Find reports, or -1 when it finds nothing or does not search.
        /// </summary>
        int FindMyText(string txtToSearch, int searchStart, int searchEnd, int retVal, Forms.RichTextBox rTxt)
        {
            // On a continued search, the previous match is deselected before the next Find.
            if (searchStart > 0 && searchEnd > 0 && retVal >= 0)
            {
                rTxt.DeselectAll();
            }

            int returnValue = -1;

            if (searchStart >= 0)
            {
                if (retVal >= 0)
                {
                    // When the start has reached the end limit, no search runs and -1 is returned.
                    // For example, start 6 in a 6-character text returns -1.
                    if ((searchEnd > searchStart) || searchEnd == -1)
                    {
                        retVal = rTxt.Find(txtToSearch, searchStart, searchEnd, Forms.RichTextBoxFinds.None);
                        if (retVal != -1) returnValue = retVal;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Pumps pending messages so highlighting shows during long loops, then moves the next
        /// refresh point forward by _refreshStep.
        /// </summary>
        static void RefreshDisplay()
        {
            Forms.Application.DoEvents();
            _refreshAt = _refreshAt + _refreshStep;
        }

        void Save_Window_Location_Settings()
        {
            try
            {
                _settings.Write("TextCompareFilePosition", "Top", Top.ToString());
                _settings.Write("TextCompareFilePosition", "Left", Left.ToString());
                _settings.Write("TextCompareFilePosition", "Height", this.Height.ToString());
                _settings.Write("TextCompareFilePosition", "Width", Width.ToString());

                if (WindowState == WindowState.Maximized)
                {
                    _settings.Write("TextCompareFilePosition", "StartState", "1");
                }
                else
                {
                    _settings.Write("TextCompareFilePosition", "StartState", "0");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Applies the saved geometry only when LocationOption is "1". A missing file, a value of
        /// "0", or any read or parse exception gives a centered window 1124 wide and 500 high.
        /// </summary>
        void Get_Window_Location_From_Settings()
        {
            try
            {
                if (!File.Exists(_settingsPath))
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    this.Height = 500;
                    Width = 1124;
                    RememberLayoutMenuItem.IsChecked = false;
                }
                else
                {
                    if (_settings.Read("TextCompareFilePosition", "LocationOption") == "1")
                    {
                        RememberLayoutMenuItem.IsChecked = true;
                        double top = Convert.ToDouble(_settings.Read("TextCompareFilePosition", "Top"));
                        double left = Convert.ToDouble(_settings.Read("TextCompareFilePosition", "Left"));
                        double height = Convert.ToDouble(_settings.Read("TextCompareFilePosition", "Height"));
                        double width = Convert.ToDouble(_settings.Read("TextCompareFilePosition", "Width"));

                        Top = top;
                        Left = left;
                        this.Height = height;
                        Width = width;

                        // The maximized state is set after the saved bounds, so those bounds are
                        // already in place when it is applied.
                        if (_settings.Read("TextCompareFilePosition", "StartState") == "1")
                        {
                            WindowState = WindowState.Maximized;
                        }
                    }

                    if (_settings.Read("TextCompareFilePosition", "LocationOption") == "0")
                    {
                        RememberLayoutMenuItem.IsChecked = false;
                        WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        this.Height = 500;
                        Width = 1124;
                    }
                }
            }
            catch (Exception)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                this.Height = 500;
                Width = 1124;
            }
        }
    }
}
