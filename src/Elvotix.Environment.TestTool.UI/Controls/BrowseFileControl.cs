/*
 * A read-only TextBox that keeps the full path in FilePath and shows in Text a form of it
 * shortened to fit the width of the template's PART_ContentHost. A change to FilePath or to the
 * control's size calls UpdateText. UpdateText measures the path with FormattedText and asks
 * ShrinkPath for one character less at a time until the text fits, then sets IsTrimmed. The Browse
 * command, also bound to Ctrl+O, opens a file dialog through DialogService and writes the chosen
 * file back to FilePath. Copy puts the full FilePath on the clipboard. UpdateText does nothing
 * until OnApplyTemplate has found the content host.
 */
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Elvotix.Environment.TestTool.UI.Common;
using Elvotix.Environment.TestTool.UI.Services.Dialogs;
using Prism.Services.Dialogs;

namespace Elvotix.Environment.TestTool.UI.Controls
{
    public class BrowseFileControl : TextBox
    {
        /// <summary>
        /// OnApplyTemplate throws if the template has no element with this name.
        /// </summary>
        public const string ContentHostTemplatePartName = "PART_ContentHost";

        /// <summary>
        /// Binds two-way by default, so a path chosen in the dialog flows back to the bound source.
        /// The default is the empty string, and the coercion turns null into empty so UpdateText
        /// can always read Length.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register(
                nameof(FilePath),
                typeof(string),
                typeof(BrowseFileControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFilePathPropertyChanged, OnFilePathCoerceValue));

        /// <summary>
        /// When this is null the Browse command cannot execute.
        /// </summary>
        public static readonly DependencyProperty DialogServiceProperty =
            DependencyProperty.Register(nameof(DialogService), typeof(IFileDialogService), typeof(BrowseFileControl));

        /// <summary>
        /// Passed unchanged to the dialog under the "Filter" key.
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register(nameof(Filter), typeof(string), typeof(BrowseFileControl));

        /// <summary>
        /// Only the control can set IsTrimmed, through this key in UpdateText.
        /// </summary>
        private static readonly DependencyPropertyKey IsTrimmedPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsTrimmed),
                typeof(bool),
                typeof(BrowseFileControl),
                new PropertyMetadata(BooleanBoxes.FalseBoxedValue));

        public static readonly DependencyProperty IsTrimmedProperty = IsTrimmedPropertyKey.DependencyProperty;

        public static readonly RoutedCommand BrowseCommand = new RoutedCommand("Browse", typeof(BrowseFileControl));

        /// <summary>
        /// Its RenderSize.Width is the width the displayed text must fit; it stays null until the
        /// template is applied.
        /// </summary>
        private FrameworkElement? _contentHost;

        static BrowseFileControl()
        {
            var type = typeof(BrowseFileControl);

            // The default is true and the coercion returns true for any value, so the box can
            // never become editable. Text only changes through UpdateText.
            IsReadOnlyProperty.OverrideMetadata(
                type,
                new FrameworkPropertyMetadata(BooleanBoxes.TrueBoxedValue, FrameworkPropertyMetadataOptions.Inherits, null, OnIsReadOnlyCoerceValue));

            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }

        public BrowseFileControl()
        {
            // Copies the full FilePath rather than the shortened text on screen.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopyCommandExecuted));
            CommandBindings.Add(new CommandBinding(BrowseCommand, OnBrowseCommandExecuted, OnBrowseCommandCanExecute));

            InputBindings.Add(new KeyBinding(BrowseCommand, Key.O, ModifierKeys.Control));
        }

        public string FilePath
        {
            get => (string) GetValue(FilePathProperty);
            set => SetValue(FilePathProperty, value);
        }

        public IFileDialogService? DialogService
        {
            get => (IFileDialogService) GetValue(DialogServiceProperty);
            set => SetValue(DialogServiceProperty, value);
        }

        public string? Filter
        {
            get => (string) GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        public bool IsTrimmed => (bool) GetValue(IsTrimmedProperty);

        /// <summary>
        /// A new width can allow more of the path or need less, so the shown text is recomputed.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            UpdateText();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _contentHost = GetTemplateChild(ContentHostTemplatePartName) as FrameworkElement;

            if (_contentHost == null)
            {
                throw new System.InvalidOperationException("Template part 'PART_ContentHost' missing.");
            }
        }

        /// <summary>
        /// Ignores baseValue, so setting IsReadOnly to false has no effect.
        /// </summary>
        private static object OnIsReadOnlyCoerceValue(DependencyObject dependencyObject, object baseValue)
        {
            return BooleanBoxes.TrueBoxedValue;
        }

        private static object OnFilePathCoerceValue(DependencyObject dependencyObject, object baseValue)
        {
            return baseValue ?? string.Empty;
        }

        private static void OnFilePathPropertyChanged(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            ((BrowseFileControl) dependencyObject).UpdateText();
        }

        /// <summary>
        /// Shortens path to at most limit characters and keeps the file name for as long as it
        /// fits. When the path is longer than limit and limit is at least 2 delimiter lengths plus
        /// 1, the result has exactly limit characters.
        /// </summary>
        private static string ShrinkPath(string path, int limit, string delimiter = "…")
        {
            if (string.IsNullOrEmpty(path)) 
            {
                return string.Empty;
            }

            var fileName = Path.GetFileName(path);
            var fileNameLength = fileName.Length;
            var pathLength = path.Length;
            // The directory part, including its trailing separator.
            var filePath = path[..(pathLength - fileNameLength)];
            var delimiterLength = delimiter.Length;
            var fileLimit = fileNameLength + delimiterLength;
            // Any forward slash in the path makes the inserted separator "/"; otherwise it is a
            // backslash.
            var isSlashPath = path.IndexOf("/", System.StringComparison.Ordinal) > -1;
            var slash = isSlashPath ? "/" : "\\";

            // With the one-character default, a limit under 3 leaves no room for two delimiters
            // and one character.
            if (limit < 2 * delimiterLength + 1)
            {
                return string.Empty;
            }

            if (limit >= pathLength)
            {
                return path;
            }

            // For "file.txt" with limit 6 this gives "…file…".
            if (limit < fileLimit)
            {
                return delimiter + fileName[..(limit - (2 * delimiterLength))] + delimiter;
            }

            // For "file.txt" with limit 9 this gives "…file.txt".
            if (limit == fileLimit)
            {
                return delimiter + fileName;
            }

            // For "C:\dir\sub\file.txt" (19 characters) with limit 15: 5 characters of
            // "C:\dir\sub\" are kept, which gives "C:\di…\file.txt".
            return filePath[..(limit - (fileLimit + 1))] + delimiter + slash + fileName;
        }

        private void UpdateText()
        {
            // Before OnApplyTemplate there is nothing to measure against. The next size change or
            // FilePath change fills Text.
            if (_contentHost == null)
            {
                return;
            }

            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            // FormattedText needs the DPI scale to report the correct width.
            var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            bool isOverflowing;
            var path = FilePath;
            // Each pass shrinks the original FilePath to one character fewer than the pass before.
            // The loop ends once the text fits or i drops below zero; below 3, ShrinkPath returns
            // the empty string.
            var i = path.Length;

            do
            {
                var formattedText = new FormattedText(path, CultureInfo.CurrentUICulture, FlowDirection, typeface, FontSize, Foreground, pixelsPerDip);
                // Keeps a margin of 5 units between the text and the edge of the host.
                isOverflowing = formattedText.Width + 5 > _contentHost.RenderSize.Width;
                if (isOverflowing)
                {
                    path = ShrinkPath(FilePath, --i);
                }
            } while (isOverflowing && i >= 0);

            // SetCurrentValue changes the shown text without removing any binding on Text.
            SetCurrentValue(TextProperty, path);
            // IsTrimmed is true whenever the shown text is shorter than the full path.
            SetValue(IsTrimmedPropertyKey, BooleanBoxes.Box(Text.Length < FilePath.Length));
        }

        private void OnCopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Clipboard.SetText(FilePath);
        }

        private void OnBrowseCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no dialog service the command is disabled, and so is its Ctrl+O binding.
            e.CanExecute = DialogService != null;
        }

        /// <summary>
        /// Sends the current path as "FileName" together with the filter. Only an OK result reads
        /// "FileName" back; any other result leaves FilePath as it was. This runs only after
        /// CanExecute has found DialogService set.
        /// </summary>
        private async void OnBrowseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var parameters = new DialogParameters
            {
                { "FileName", FilePath },
                { "Filter", Filter }
            };

            var result = await DialogService!.BrowseAsync(parameters);
            if (result.Result == ButtonResult.OK)
            {
                var fileName = result.Parameters.GetValue<string>("FileName");
                // The FilePath change callback then runs UpdateText.
                FilePath = fileName;
            }
        }
    }
}
