// Stand-in for the renderers of Xamarin.Forms.Platform.Android (not available here): the console screen.
// It prints the page on top (title, toolbar, tabs, and the visual tree: labels, inputs, buttons, switches,
// pickers, list rows, tappable views, each interactive element with a number) and runs one command a line
// from standard input on the main thread. A line answers the pending dialog question, if one waits.
// As a renderer does, it lays out each page that comes into view at the device's screen size
// (Device.Info.ScaledScreenSize, from DM_SCREEN), so that the page's OnSizeAllocated runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class ConsoleScreen
    {
        private class Question
        {
            public string Prompt;
            public TaskCompletionSource<string> Answer;
        }

        private class HostCommand
        {
            public string Usage;
            public Action<string> Run;
        }

        private class Target
        {
            public string Kind;
            public Element Element;
            public ListView List;
            public int Group = -1;
            public int Index;
            public Cell Cell;
        }

        private class Collector
        {
            public readonly List<string> Texts = new List<string>();
            public readonly List<string> Images = new List<string>();
        }

        private class Writer
        {
            public readonly List<string> Lines = new List<string>();
            public readonly List<Target> Targets = new List<Target>();

            public int Add(Target target)
            {
                Targets.Add(target);
                return Targets.Count;
            }

            public int Reserve()
            {
                Lines.Add(null);
                return Lines.Count - 1;
            }
        }

        // How long a command line waits for the app to finish what the previous line started.
        private static readonly TimeSpan SettleTimeout = TimeSpan.FromSeconds(30);

        private static readonly object _lock = new object();
        private static readonly object _subscriber = new object();
        private static readonly List<Question> _questions = new List<Question>();
        private static readonly Dictionary<string, HostCommand> _hostCommands = new Dictionary<string, HostCommand>();
        private static readonly ConditionalWeakTable<object, object> _hooked = new ConditionalWeakTable<object, object>();
        private static readonly ConditionalWeakTable<Cell, object> _appearedCells = new ConditionalWeakTable<Cell, object>();
        private static List<Target> _targets = new List<Target>();
        private static List<ToolbarItem> _toolbar = new List<ToolbarItem>();
        private static List<Page> _visible = new List<Page>();
        private static string _lastSignature;
        private static volatile bool _inCommand = true;
        private static volatile bool _inputEnded;
        private static VisualElement _focused;
        private static string _hint;
        private static Application _application;

        /// <summary>
        /// What the hardware back key does; the activity sets it (FormsAppCompatActivity.OnBackPressed).
        /// </summary>
        public static Action BackPressed { get; set; }

        /// <summary>
        /// Prints one block of text on the console (thread-safe).
        /// </summary>
        public static void Print(string text)
        {
            lock (_lock)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }

        /// <summary>
        /// Prints the prompt and returns the next input line (null once the input has ended).
        /// </summary>
        public static Task<string> Ask(string prompt)
        {
            var question = new Question { Prompt = prompt, Answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously) };
            if (_inputEnded)
            {
                Print(prompt);
                question.Answer.SetResult(null);
                return question.Answer.Task;
            }
            lock (_lock)
            {
                // Questions wait in the order they were asked, and the oldest takes the next line,
                // whereas on a device the dialog opened last lies on top and is answered first.
                _questions.Add(question);
                if (_questions.Count == 1)
                {
                    Console.Out.WriteLine(prompt);
                    Console.Out.Flush();
                }
            }
            return question.Answer.Task;
        }

        /// <summary>
        /// Adds a command of the host (the launcher's Android side); it runs on the main thread.
        /// </summary>
        public static void AddCommand(string name, string usage, Action<string> run)
        {
            _hostCommands[name] = new HostCommand { Usage = usage, Run = run };
        }

        public static void Quit()
        {
            MainLooper.Current.Quit();
        }

        /// <summary>
        /// Runs the screen on the calling thread, which becomes the main thread: start runs first on it,
        /// then one command a line from standard input until `quit` or the end of the input.
        /// </summary>
        public static void Run(Action start)
        {
            Acr.UserDialogs.UserDialogs.Print = Print;
            Acr.UserDialogs.UserDialogs.Ask = Ask;
            var looper = MainLooper.Current;
            looper.ItemDone += onItemDone;
            looper.Post(start);
            var reader = new Thread(readInput) { IsBackground = true, Name = "console input" };
            reader.Start();
            looper.Run();
        }

        /// <summary>
        /// Called by LoadApplication: the screen shows this application's pages and its page dialogs.
        /// </summary>
        internal static void Attach(Application application)
        {
            _application = application;
            application.PropertyChanged += (sender, args) =>
            {
                // Android's platform starts a new navigation model for a new main page: the modal
                // pages of the old one are gone.
                if (args.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                {
                    for (int i = application.MainPage.Navigation.ModalStack.Count; i > 0; i--)
                    {
                        application.MainPage.Navigation.PopModalAsync(false);
                    }
                }
            };
            // As Android's platform does, the pages a modal page covers or uncovers learn it as it is pushed or
            // popped, before the code that pushed or popped it goes on.
            application.ModalPushed += (sender, args) => updateVisible();
            application.ModalPopped += (sender, args) => updateVisible();
            MessagingCenter.Subscribe<Page, AlertArguments>(_subscriber, Page.AlertSignalName, (page, args) => onAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_subscriber, Page.ActionSheetSignalName, (page, args) => onActionSheet(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(_subscriber, Page.PromptSignalName, (page, args) => onPrompt(args));
        }

        #region Input

        private static void readInput()
        {
            var looper = MainLooper.Current;
            waitSettled();
            runOnMain(show);
            _inCommand = false;
            while (!looper.HasQuit)
            {
                string line;
                try
                {
                    line = Console.In.ReadLine();
                }
                catch (Exception)
                {
                    line = null;
                }
                if (line == null || looper.HasQuit)
                {
                    break;
                }
                _inCommand = true;
                waitSettled();
                bool showAfter = true;
                var question = firstQuestion();
                if (Console.IsInputRedirected)
                {
                    Print("> " + line);
                }
                if (question != null)
                {
                    answer(line);
                }
                else
                {
                    runOnMain(() => showAfter = runCommand(line.Trim()));
                }
                if (looper.HasQuit)
                {
                    break;
                }
                waitSettled();
                if (showAfter && firstQuestion() == null && !looper.HasQuit)
                {
                    runOnMain(show);
                }
                _inCommand = false;
            }
            _inputEnded = true;
            // Questions still open get no answer (null), as a dialog closed by going away.
            for (int i = 0; i < 50 && !looper.HasQuit && firstQuestion() != null; i++)
            {
                answer(null);
                waitSettled();
            }
            looper.Quit();
        }

        /// <summary>
        /// Runs the action as a work item of the main thread and waits for it. What it throws is
        /// unhandled on the main thread and ends the program, as a crash of the app on Android.
        /// </summary>
        private static void runOnMain(Action action)
        {
            var looper = MainLooper.Current;
            using (var done = new ManualResetEventSlim())
            {
                looper.Post(() =>
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                while (!done.Wait(100) && !looper.HasQuit)
                {
                }
            }
        }

        private static Question firstQuestion()
        {
            lock (_lock)
            {
                return _questions.FirstOrDefault();
            }
        }

        private static void answer(string line)
        {
            Question question;
            Question next;
            lock (_lock)
            {
                question = _questions[0];
                _questions.RemoveAt(0);
                next = _questions.FirstOrDefault();
                if (next != null)
                {
                    Console.Out.WriteLine(next.Prompt);
                    Console.Out.Flush();
                }
            }
            question.Answer.SetResult(line);
        }

        /// <summary>
        /// Waits until the app has done what the last line started (no work queued, no async handler
        /// running), or asks a question, or the time is up.
        /// </summary>
        private static void waitSettled()
        {
            var looper = MainLooper.Current;
            var until = DateTime.UtcNow + SettleTimeout;
            int idle = 0;
            while (DateTime.UtcNow < until && !looper.HasQuit)
            {
                if (firstQuestion() != null)
                {
                    return;
                }
                idle = looper.IsIdle ? idle + 1 : 0;
                if (idle >= 3)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        #endregion

        #region Commands

        private const string Help =
@"commands (N = a number shown in [ ] on the screen):
  show               print the page again
  tap N              tap a button, a tappable view, a list row or a cell
  type N text        type text into an entry, editor or search bar (\n = new line)
  enter N            press Enter in an entry (Completed) or search bar (search)
  pick N i           choose item i (as listed) in a picker
  toggle N           flip a switch or check box
  date N yyyy-MM-dd  set a date picker
  row N              tap a list row (ItemTapped, ItemSelected)
  long N             long press on a list row or cell (its context menu)
  refresh N          pull a list to refresh
  toolbar N          tap toolbar item N
  tab N              open tab N
  menu               open or close the side menu
  back               the hardware back key
  outside            tap outside a popup
  help               this text
  quit               end the program
A line typed while a question waits ([confirm], [prompt], [choose] ...) is its answer.";

        /// <summary>
        /// Runs one command on the main thread; returns whether the page is to be printed after it.
        /// </summary>
        private static bool runCommand(string line)
        {
            if (line.Length == 0)
            {
                return false;
            }
            int space = line.IndexOf(' ');
            string name = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? string.Empty : line.Substring(space + 1);
            switch (name)
            {
                case "help":
                case "?":
                    var help = new StringBuilder(Help);
                    if (_hostCommands.Count > 0)
                    {
                        help.Append("\nhost (what Android delivers to the app):");
                        foreach (var command in _hostCommands)
                        {
                            help.Append("\n  " + command.Value.Usage);
                        }
                    }
                    Print(help.ToString());
                    return false;
                case "show":
                    return true;
                case "quit":
                case "exit":
                    Quit();
                    return false;
                case "back":
                    // As on a device, back first hides the keyboard, and the field loses the focus.
                    if (_focused is InputView && isInside(_focused, topRoot()))
                    {
                        focus(null);
                    }
                    else if (BackPressed != null)
                    {
                        BackPressed();
                    }
                    else
                    {
                        SendBackPressed();
                    }
                    return true;
                case "outside":
                    return outside();
                case "menu":
                    return menu();
                case "tab":
                    return tab(rest);
                case "toolbar":
                    return toolbar(rest);
            }
            if (_hostCommands.TryGetValue(name, out var host))
            {
                host.Run(rest);
                return true;
            }
            switch (name)
            {
                case "tap":
                case "row":
                case "type":
                case "enter":
                case "pick":
                case "toggle":
                case "date":
                case "long":
                case "refresh":
                    break;
                default:
                    Print("unknown command: " + name + " (help lists them)");
                    return false;
            }
            string argument = string.Empty;
            space = rest.IndexOf(' ');
            string number = space < 0 ? rest : rest.Substring(0, space);
            if (space >= 0)
            {
                argument = rest.Substring(space + 1);
            }
            if (!int.TryParse(number, out int n) || n < 1 || n > _targets.Count)
            {
                Print("no element [" + number + "] on this screen");
                return false;
            }
            var target = _targets[n - 1];
            if (target.Element is VisualElement element && !element.IsEnabled && target.Cell == null)
            {
                Print("[" + n + "] is disabled");
                return false;
            }
            if (target.Cell != null && !target.Cell.IsEnabled)
            {
                Print("[" + n + "] is disabled");
                return false;
            }
            switch (name)
            {
                case "tap":
                    return tap(target);
                case "row":
                    if (target.Kind != "row")
                    {
                        break;
                    }
                    return tap(target);
                case "type":
                    return type(target, argument.Replace("\\n", "\n"));
                case "enter":
                    return enter(target);
                case "pick":
                    return pick(target, argument);
                case "toggle":
                    return toggle(target);
                case "date":
                    return date(target, argument);
                case "long":
                    return longPress(target);
                case "refresh":
                    return refresh(target);
            }
            Print("[" + n + "] is a " + target.Kind + ": " + name + " does not apply");
            return false;
        }

        private static bool tap(Target target)
        {
            switch (target.Kind)
            {
                case "button":
                    ((IButtonController)target.Element).SendClicked();
                    // Only SendClicked runs, which raises Clicked and the command, whereas a touch
                    // on a device also raises Pressed before it and Released after it.
                    return true;
                case "tap":
                    var view = (View)target.Element;
                    // Every TapGestureRecognizer on the view fires, whatever its
                    // NumberOfTapsRequired, whereas a single tap on a device fires only the
                    // recognizers that need one tap.
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        recognizer.SendTapped(view);
                    }
                    return true;
                case "row":
                    if (target.Group >= 0)
                    {
                        target.List.NotifyRowTapped(target.Group, target.Index, target.Cell);
                    }
                    else
                    {
                        target.List.NotifyRowTapped(target.Index, target.Cell);
                    }
                    return true;
                case "cell":
                case "switchcell":
                case "entrycell":
                    sendCellTapped(target.Cell);
                    return true;
                case "switch":
                case "check":
                    return toggle(target);
                case "entry":
                case "editor":
                case "search":
                case "input":
                    focus(target.Element as VisualElement);
                    return true;
            }
            Print("nothing to tap there");
            return false;
        }

        private static bool type(Target target, string text)
        {
            switch (target.Kind)
            {
                case "entry":
                case "editor":
                case "search":
                    focus((VisualElement)target.Element);
                    ((InputView)target.Element).Text = text;
                    return true;
                case "entrycell":
                    ((EntryCell)target.Cell).Text = text;
                    return true;
                case "input":
                    focus(target.Element as VisualElement);
                    target.Element.GetType().GetProperty("Text").SetValue(target.Element, text);
                    return true;
            }
            Print("not a text field");
            return false;
        }

        private static bool enter(Target target)
        {
            switch (target.Kind)
            {
                case "entry":
                    ((Entry)target.Element).SendCompleted();
                    return true;
                case "search":
                    ((SearchBar)target.Element).OnSearchButtonPressed();
                    return true;
                case "entrycell":
                    ((IEntryCellController)target.Cell).SendCompleted();
                    return true;
            }
            Print("not an entry");
            return false;
        }

        private static bool pick(Target target, string argument)
        {
            if (target.Kind != "picker")
            {
                Print("not a picker");
                return false;
            }
            var picker = (Picker)target.Element;
            if (!int.TryParse(argument.Trim(), out int i) || i < 1 || i > picker.Items.Count)
            {
                Print("pick N i: i is 1.." + picker.Items.Count);
                return false;
            }
            focus(picker);
            // The picker keeps the focus after the choice, whereas on a device the closing of its
            // dialog takes the focus away (the date command does this with focus(null)).
            picker.SelectedIndex = i - 1;
            return true;
        }

        private static bool toggle(Target target)
        {
            switch (target.Kind)
            {
                case "switch":
                    var sw = (Switch)target.Element;
                    sw.IsToggled = !sw.IsToggled;
                    return true;
                case "check":
                    var check = (CheckBox)target.Element;
                    check.IsChecked = !check.IsChecked;
                    return true;
                case "switchcell":
                    var cell = (SwitchCell)target.Cell;
                    cell.On = !cell.On;
                    return true;
            }
            Print("not a switch");
            return false;
        }

        private static bool date(Target target, string argument)
        {
            if (target.Kind != "date")
            {
                Print("not a date picker");
                return false;
            }
            if (!DateTime.TryParseExact(argument.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
            {
                Print("date N yyyy-MM-dd");
                return false;
            }
            var picker = (DatePicker)target.Element;
            if (value < picker.MinimumDate || value > picker.MaximumDate)
            {
                Print("the date must be between " + picker.MinimumDate.ToString("yyyy-MM-dd") + " and " + picker.MaximumDate.ToString("yyyy-MM-dd"));
                return false;
            }
            // As the dialog's OK: the date is set and the picker loses the focus.
            focus(picker);
            picker.Date = value;
            focus(null);
            return true;
        }

        private static bool longPress(Target target)
        {
            if (target.Cell == null)
            {
                Print("long press works on list rows and cells");
                return false;
            }
            if (target.Cell is MR.Gestures.ViewCell gestures)
            {
                gestures.RaiseLongPressing();
                return true;
            }
            var actions = target.Cell.ContextActions.ToList();
            if (actions.Count == 0)
            {
                Print("nothing happens on a long press there");
                return false;
            }
            chooseContextAction(actions);
            return true;
        }

        /// <summary>
        /// The context menu of a cell: the chosen item is activated as when it is tapped in the action bar.
        /// </summary>
        private static async void chooseContextAction(List<MenuItem> actions)
        {
            var prompt = new StringBuilder("[menu]");
            for (int i = 0; i < actions.Count; i++)
            {
                prompt.Append(" " + (i + 1) + ") " + actions[i].Text);
            }
            prompt.Append(" (number; empty = close)");
            var choice = await Ask(prompt.ToString());
            if (int.TryParse(choice?.Trim(), out int n) && n >= 1 && n <= actions.Count && actions[n - 1].IsEnabled)
            {
                ((IMenuItemController)actions[n - 1]).Activate();
            }
        }

        private static bool refresh(Target target)
        {
            var list = target.List;
            if (list == null || !list.IsPullToRefreshEnabled || !list.RefreshAllowed)
            {
                Print("that list cannot be pulled to refresh");
                return false;
            }
            list.SendRefreshing();
            return true;
        }

        private static bool toolbar(string argument)
        {
            if (!int.TryParse(argument.Trim(), out int n) || n < 1 || n > _toolbar.Count)
            {
                Print("no toolbar item " + argument);
                return false;
            }
            var item = _toolbar[n - 1];
            if (!item.IsEnabled)
            {
                Print("that toolbar item is disabled");
                return false;
            }
            ((IMenuItemController)item).Activate();
            return true;
        }

        private static bool tab(string argument)
        {
            var tabbed = chain(topRoot()).OfType<MultiPage<Page>>().LastOrDefault();
            if (tabbed == null)
            {
                Print("no tabs on this screen");
                return false;
            }
            if (!int.TryParse(argument.Trim(), out int n) || n < 1 || n > tabbed.Children.Count)
            {
                Print("tab N: N is 1.." + tabbed.Children.Count);
                return false;
            }
            tabbed.CurrentPage = tabbed.Children[n - 1];
            return true;
        }

        private static bool menu()
        {
            var flyout = chain(topRoot(), true).OfType<FlyoutPage>().LastOrDefault();
            if (flyout == null)
            {
                Print("no side menu on this screen");
                return false;
            }
            if (!flyout.IsGestureEnabled && !flyout.IsPresented && !flyout.ShouldShowToolbarButton())
            {
                Print("the side menu cannot be opened here");
                return false;
            }
            flyout.IsPresented = !flyout.IsPresented;
            return true;
        }

        private static bool outside()
        {
            var top = topRoot();
            if (top is Rg.Plugins.Popup.Pages.PopupPage popup)
            {
                popup.SendBackgroundClick();
                return true;
            }
            Print("no popup on top");
            return false;
        }

        /// <summary>
        /// The hardware back key as the Android platform hands it to the pages: the page on top (the top
        /// popup, else the top modal, else the main page) gets it; an open side menu closes first. Returns whether a page
        /// handled it.
        /// </summary>
        public static bool SendBackPressed()
        {
            var root = topRoot();
            if (root == null)
            {
                return false;
            }
            foreach (var flyout in chain(root, true).OfType<FlyoutPage>())
            {
                hookFlyout(flyout);
            }
            if (root is Rg.Plugins.Popup.Pages.PopupPage)
            {
                // A popup that does not handle the key itself is closed.
                if (!root.SendBackButtonPressed())
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                }
                return true;
            }
            return root.SendBackButtonPressed();
        }

        private static void sendCellTapped(Cell cell)
        {
            typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(cell, null);
        }

        /// <summary>
        /// Moves the input focus as touching a field does: the old field loses it, the new one gets it.
        /// </summary>
        private static void focus(VisualElement element)
        {
            if (element == _focused)
            {
                return;
            }
            var old = _focused;
            _focused = null;
            if (old != null && old.IsFocused)
            {
                old.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
            if (element != null)
            {
                _focused = element;
                element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            }
        }

        private static void onFocusChangeRequested(object sender, VisualElement.FocusRequestArgs args)
        {
            var element = (VisualElement)sender;
            if (args.Focus)
            {
                focus(element);
            }
            else if (element == _focused)
            {
                focus(null);
            }
            args.Result = true;
        }

        /// <summary>
        /// As the drawer does on Android: back closes an open side menu.
        /// </summary>
        private static void hookFlyout(FlyoutPage flyout)
        {
            if (_hooked.TryGetValue(flyout, out _))
            {
                return;
            }
            _hooked.Add(flyout, flyout);
            flyout.BackButtonPressed += (sender, args) =>
            {
                var page = (FlyoutPage)sender;
                if (page.IsPresented && page.FlyoutLayoutBehavior != FlyoutLayoutBehavior.Split)
                {
                    page.IsPresented = false;
                    args.Handled = true;
                }
            };
        }

        #endregion

        #region Page dialogs (Page.DisplayAlert, DisplayActionSheet, DisplayPromptAsync)

        private static async void onAlert(AlertArguments args)
        {
            string text = join(": ", args.Title, args.Message);
            if (args.Accept == null)
            {
                Print("[alert] " + text);
                // With no accept button the alert is only printed and completes with false at
                // once, whereas on a device DisplayAlert completes only when the user closes the
                // dialog.
                args.SetResult(false);
                return;
            }
            var reply = await Ask("[confirm] " + text + " (y = " + args.Accept + ", n = " + args.Cancel + ")");
            reply = reply?.Trim() ?? string.Empty;
            args.SetResult(reply.Equals("y", StringComparison.OrdinalIgnoreCase) || reply.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || reply == "1" || reply.Equals(args.Accept, StringComparison.OrdinalIgnoreCase));
        }

        private static async void onActionSheet(ActionSheetArguments args)
        {
            var options = new List<string>();
            if (args.Buttons != null)
            {
                options.AddRange(args.Buttons.Where(b => b != null));
            }
            if (args.Destruction != null)
            {
                options.Add(args.Destruction);
            }
            var prompt = new StringBuilder("[choose] " + (args.Title ?? string.Empty));
            for (int i = 0; i < options.Count; i++)
            {
                prompt.Append("\n  " + (i + 1) + ") " + options[i]);
            }
            prompt.Append("\n  (number; empty = " + (args.Cancel ?? "close") + ")");
            var reply = await Ask(prompt.ToString());
            if (int.TryParse(reply?.Trim(), out int n) && n >= 1 && n <= options.Count)
            {
                args.SetResult(options[n - 1]);
            }
            else
            {
                args.SetResult(args.Cancel);
            }
        }

        private static async void onPrompt(PromptArguments args)
        {
            var reply = await Ask("[prompt] " + join(": ", args.Title, args.Message)
                + (string.IsNullOrEmpty(args.InitialValue) ? string.Empty : " [" + args.InitialValue + "]")
                + " (text; empty line = " + args.Cancel + ")");
            // An empty line, or the end of the input, gives null as Cancel does. No reply accepts
            // an empty field or InitialValue left as it is, which OK on a device returns as the
            // field's text.
            args.SetResult(string.IsNullOrEmpty(reply) ? null : reply);
        }

        #endregion

        #region Pages on top

        private static Page topRoot()
        {
            var main = (_application ?? Application.Current)?.MainPage;
            if (main == null)
            {
                return null;
            }
            return (Page)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault() ?? main.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        /// <summary>
        /// The roots shown now: the top modal (else the main page) and the popups that cover it.
        /// </summary>
        private static List<Page> visibleRoots()
        {
            var roots = new List<Page>();
            var main = (_application ?? Application.Current)?.MainPage;
            if (main == null)
            {
                return roots;
            }
            roots.Add(main.Navigation.ModalStack.LastOrDefault() ?? main);
            roots.AddRange(Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack);
            return roots;
        }

        /// <summary>
        /// From a root to the page whose content shows: current page of navigation and tabbed pages,
        /// the side menu when it is open, else the detail. With bothSides, a side menu page lists both.
        /// </summary>
        private static List<Page> chain(Page root, bool bothSides = false)
        {
            var pages = new List<Page>();
            var page = root;
            while (page != null && !pages.Contains(page))
            {
                pages.Add(page);
                if (page is NavigationPage navigation)
                {
                    page = navigation.CurrentPage;
                }
                else if (page is MultiPage<Page> multi)
                {
                    page = multi.CurrentPage;
                }
                else if (page is FlyoutPage flyout)
                {
                    if (bothSides)
                    {
                        if (flyout.Flyout != null)
                        {
                            pages.AddRange(chain(flyout.Flyout, true));
                        }
                        page = flyout.Detail;
                    }
                    else
                    {
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                    }
                }
                else
                {
                    page = null;
                }
            }
            return pages;
        }

        private static string signature()
        {
            var sb = new StringBuilder();
            foreach (var root in visibleRoots())
            {
                foreach (var page in chain(root))
                {
                    sb.Append(RuntimeHelpers.GetHashCode(page)).Append(',');
                }
                sb.Append('|');
            }
            return sb.ToString();
        }

        /// <summary>
        /// After every work item of the main thread: pages that came into view get Appearing, pages that
        /// left it Disappearing (as the renderers send them), and a new page on top is printed.
        /// </summary>
        private static void onItemDone()
        {
            if (_application == null)
            {
                return;
            }
            updateVisible();
            // A closed activity shows nothing more.
            if (!_inCommand && !MainLooper.Current.HasQuit && signature() != _lastSignature)
            {
                show();
            }
        }

        private static void updateVisible()
        {
            var visible = visibleRoots().SelectMany(r => chain(r, true)).Distinct().ToList();
            var gone = _visible.Where(p => !visible.Contains(p)).Reverse().ToList();
            var come = visible.Where(p => !_visible.Contains(p)).ToList();
            _visible = visible;
            foreach (var page in gone)
            {
                if (_focused != null && isInside(_focused, page))
                {
                    focus(null);
                }
                page.SendDisappearing();
            }
            foreach (var page in come)
            {
                enable(page);
                page.SendAppearing();
                page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            }
        }

        /// <summary>
        /// A page whose renderer exists is platform-enabled: its dialogs and pending actions go out.
        /// Renderers exist for the shown page, the pages under it in its navigation stack, all tabs and
        /// both sides of a side-menu page.
        /// </summary>
        private static void enable(Page page)
        {
            if (page == null)
            {
                return;
            }
            if (!page.IsPlatformEnabled)
            {
                page.IsPlatformEnabled = true;
            }
            switch (page)
            {
                case NavigationPage navigation:
                    foreach (var child in navigation.Navigation.NavigationStack)
                    {
                        enable(child);
                    }
                    break;
                case MultiPage<Page> multi:
                    foreach (var child in multi.Children)
                    {
                        enable(child);
                    }
                    break;
                case FlyoutPage flyout:
                    enable(flyout.Flyout);
                    enable(flyout.Detail);
                    break;
            }
        }

        private static bool isInside(Element element, Element ancestor)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Printing

        private static void show()
        {
            _lastSignature = signature();
            var root = topRoot();
            if (root == null || !global::Android.App.Activity.InForeground)
            {
                _targets = new List<Target>();
                _toolbar = new List<ToolbarItem>();
                Print(root == null ? "=== (no page) ===" : "=== (home screen: the app is in the background) ===");
                return;
            }
            var pages = chain(root);
            var content = pages.Last();
            var w = new Writer();

            // The title bar shows the title of a navigation page's current page; the innermost wins.
            string title = pages.OfType<NavigationPage>().Select(n => n.CurrentPage?.Title).LastOrDefault(t => !string.IsNullOrWhiteSpace(t))
                ?? pages.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrWhiteSpace(t));
            var header = new StringBuilder(string.IsNullOrWhiteSpace(title) ? "=== (" : "=== " + oneLine(title) + " === (");
            header.Append(content.GetType().Name);
            if (root is Rg.Plugins.Popup.Pages.PopupPage)
            {
                header.Append(", popup");
            }
            else if (root != (_application ?? Application.Current).MainPage)
            {
                header.Append(", modal");
            }
            var flyout = pages.OfType<FlyoutPage>().LastOrDefault();
            if (flyout != null)
            {
                header.Append(flyout.IsPresented ? ", menu open" : ", menu closed");
            }
            var navigation = pages.OfType<NavigationPage>().LastOrDefault();
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1)
            {
                header.Append(", back");
            }
            if (pages.Any(p => p.IsBusy))
            {
                header.Append(", busy");
            }
            header.Append(")");
            w.Lines.Add(header.ToString());

            var tabbed = pages.OfType<MultiPage<Page>>().LastOrDefault();
            if (tabbed != null)
            {
                var tabs = new StringBuilder("tabs:");
                for (int i = 0; i < tabbed.Children.Count; i++)
                {
                    var child = tabbed.Children[i];
                    tabs.Append("  (" + (i + 1) + ") " + oneLine(child.Title ?? child.GetType().Name) + (child == tabbed.CurrentPage ? "*" : string.Empty));
                }
                w.Lines.Add(tabs.ToString());
            }

            var items = new List<ToolbarItem>();
            foreach (var page in pages)
            {
                items.AddRange(page.ToolbarItems.Where(i => !items.Contains(i)));
            }
            items = items.OrderBy(i => i.Order == ToolbarItemOrder.Secondary ? 1 : 0).ThenBy(i => i.Priority).ToList();
            if (items.Count > 0)
            {
                var bar = new StringBuilder("toolbar:");
                for (int i = 0; i < items.Count; i++)
                {
                    string text = !string.IsNullOrWhiteSpace(items[i].Text) ? items[i].Text : imageName(items[i].IconImageSource) ?? "(icon)";
                    bar.Append("  (" + (i + 1) + ") " + oneLine(text) + (items[i].IsEnabled ? string.Empty : " (disabled)"));
                }
                w.Lines.Add(bar.ToString());
            }

            if (content is ContentPage contentPage)
            {
                if (contentPage.Content != null)
                {
                    walk(contentPage.Content, "  ", null, w);
                }
            }
            else if (!(content is MultiPage<Page>) && !(content is NavigationPage) && !(content is FlyoutPage))
            {
                foreach (var child in ((IElementController)content).LogicalChildren)
                {
                    walk(child, "  ", null, w);
                }
            }

            _targets = w.Targets;
            _toolbar = items;
            Print(string.Join(Environment.NewLine, w.Lines.Where(l => l != null)));
        }

        private static void walk(Element element, string indent, Collector collector, Writer w)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            hook(element);
            var view = element as View;
            if (view != null && !(view is Button) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                int n = w.Add(new Target { Kind = "tap", Element = view });
                int line = w.Reserve();
                var inner = new Collector();
                walkContent(element, indent + "  ", inner, w);
                string what = inner.Texts.Count > 0 ? string.Join(" | ", inner.Texts)
                    : inner.Images.Count > 0 ? "(" + string.Join(", ", inner.Images) + ")"
                    : "(" + (view.StyleId ?? view.AutomationId ?? view.GetType().Name) + ")";
                w.Lines[line] = indent + "[" + n + "] tap: " + what + disabled(view);
                return;
            }
            walkContent(element, indent, collector, w);
        }

        private static void walkContent(Element element, string indent, Collector collector, Writer w)
        {
            // A text input layout names the field it holds (its hint).
            if (element is Layout && stringProperty(element, "Hint") is string hint && !string.IsNullOrWhiteSpace(hint))
            {
                var outer = _hint;
                _hint = oneLine(hint);
                try
                {
                    foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    {
                        walk(child, indent, collector, w);
                    }
                }
                finally
                {
                    _hint = outer;
                }
                return;
            }
            switch (element)
            {
                case Label label:
                    text(labelText(label), indent, collector, w);
                    return;
                case Button button:
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "button", Element = button }) + "] button: " + oneLine(button.Text ?? imageName(button.ImageSource) ?? string.Empty) + disabled(button));
                    return;
                case ImageButton imageButton:
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "button", Element = imageButton }) + "] button: (" + (imageName(imageButton.Source) ?? imageButton.StyleId ?? "image") + ")" + disabled(imageButton));
                    return;
                case SearchBar search:
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "search", Element = search }) + "] search" + named() + ": " + quote(search.Text) + placeholder(search.Placeholder, search.Text) + disabled(search));
                    return;
                case Entry entry:
                    string value = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text;
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "entry", Element = entry }) + "] entry" + named() + ": " + quote(value) + placeholder(entry.Placeholder, entry.Text) + (entry.IsPassword ? " (password)" : string.Empty) + (entry.IsReadOnly ? " (read-only)" : string.Empty) + disabled(entry));
                    return;
                case Editor editor:
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "editor", Element = editor }) + "] editor" + named() + ": " + quote(editor.Text) + placeholder(editor.Placeholder, editor.Text) + (editor.IsReadOnly ? " (read-only)" : string.Empty) + disabled(editor));
                    return;
                case Switch sw:
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "switch", Element = sw }) + "] switch" + named() + ": " + (sw.IsToggled ? "on" : "off") + disabled(sw));
                    return;
                case CheckBox check:
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "check", Element = check }) + "] check" + named(stringProperty(check, "Text")) + ": " + (check.IsChecked ? "[x]" : "[ ]") + disabled(check));
                    return;
                case Picker picker:
                    var options = new StringBuilder();
                    for (int i = 0; i < picker.Items.Count; i++)
                    {
                        options.Append((i == 0 ? string.Empty : "  ") + (i + 1) + ") " + oneLine(picker.Items[i]));
                    }
                    string selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "picker", Element = picker }) + "] picker" + named(picker.Title) + ": " + quote(selected) + disabled(picker) + (options.Length > 0 ? "  { " + options + " }" : "  { no items }"));
                    return;
                case DatePicker datePicker:
                    // A format that gives no text (a date not set yet) shows no date, as on the device.
                    string shown = string.IsNullOrWhiteSpace(datePicker.Date.ToString(datePicker.Format)) ? quote(null) : datePicker.Date.ToString("yyyy-MM-dd");
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "date", Element = datePicker }) + "] date" + named() + ": " + shown + disabled(datePicker));
                    return;
                case TimePicker timePicker:
                    // A time picker is printed as plain text and gets no number, so no command can
                    // change its time, unlike a device, where tapping it opens a time dialog.
                    text(timePicker.Time.ToString(@"hh\:mm"), indent, collector, w);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        text("(busy)", indent, collector, w);
                    }
                    return;
                case WebView web:
                    if (web.Source is HtmlWebViewSource html)
                    {
                        text(stripHtml(html.Html), indent, collector, w);
                    }
                    else if (web.Source is UrlWebViewSource url)
                    {
                        text("(web: " + url.Url + ")", indent, collector, w);
                    }
                    else if (stringProperty(web, "Uri") is string file && file.Length > 0)
                    {
                        // A document viewer (a web view with the local file in Uri) shows the file.
                        text("(file: " + System.IO.Path.GetFileName(file) + ")", indent, collector, w);
                    }
                    return;
                case Image image:
                    if (collector != null && imageName(image.Source) is string name)
                    {
                        collector.Images.Add(name);
                    }
                    else if (collector == null && image.Source is UriImageSource loaded)
                    {
                        // An image loaded from an address (e.g. a user's photo from the server) shows it.
                        text("(image: " + loaded.Uri + ")", indent, null, w);
                    }
                    return;
                case ListView list:
                    walkList(list, indent, w);
                    return;
                case TableView table:
                    walkTable(table, indent, w);
                    return;
            }
            if (element is View other && !(element is Layout))
            {
                var textProperty = other.GetType().GetProperty("Text", BindingFlags.Instance | BindingFlags.Public);
                if (textProperty != null && textProperty.PropertyType == typeof(string) && textProperty.CanWrite)
                {
                    w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "input", Element = other }) + "] input" + named() + ": " + quote((string)textProperty.GetValue(other)) + disabled(other));
                    return;
                }
                if (collector != null)
                {
                    var sourceProperty = other.GetType().GetProperty("Source", BindingFlags.Instance | BindingFlags.Public);
                    if (sourceProperty != null && imageName(sourceProperty.GetValue(other)) is string name)
                    {
                        collector.Images.Add(name);
                    }
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                walk(child, indent, collector, w);
            }
        }

        private static void walkList(ListView list, string indent, Writer w)
        {
            if (list.HeaderElement is Element header)
            {
                walk(header, indent, null, w);
            }
            var heading = new StringBuilder(indent + "list");
            if (list.IsPullToRefreshEnabled)
            {
                heading.Append(" [" + w.Add(new Target { Kind = "list", List = list }) + "] (pull to refresh)");
            }
            if (list.IsRefreshing)
            {
                heading.Append(" (refreshing)");
            }
            int headingLine = w.Reserve();
            int rows = 0;
            ITemplatedItemsList<Cell> items = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var headerCell = items[g];
                    var texts = new Collector();
                    cellTexts(headerCell, indent + "    ", texts, w);
                    w.Lines.Add(indent + "  -- " + string.Join(" | ", texts.Texts) + " --");
                    var group = items.GetGroup(g);
                    for (int i = 0; i < group.Count; i++)
                    {
                        row(list, g, i, group[i], indent + "  ", w);
                        rows++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                {
                    row(list, -1, i, items[i], indent + "  ", w);
                    rows++;
                }
            }
            heading.Append(rows == 0 ? ": empty" : ": " + rows + (rows == 1 ? " row" : " rows"));
            w.Lines[headingLine] = heading.ToString();
            if (list.FooterElement is Element footer)
            {
                walk(footer, indent, null, w);
            }
        }

        private static void row(ListView list, int group, int index, Cell cell, string indent, Writer w)
        {
            int n = w.Add(new Target { Kind = "row", List = list, Group = group, Index = index, Cell = cell });
            int line = w.Reserve();
            var texts = new Collector();
            appear(cell);
            cellTexts(cell, indent + "  ", texts, w);
            bool selected = list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext);
            w.Lines[line] = indent + "[" + n + "] row: " + string.Join(" | ", texts.Texts) + (selected ? "  *" : string.Empty)
                + (cell.IsEnabled ? string.Empty : " (disabled)");
        }

        private static void walkTable(TableView table, string indent, Writer w)
        {
            foreach (var section in table.Root)
            {
                if (!string.IsNullOrWhiteSpace(section.Title))
                {
                    w.Lines.Add(indent + "-- " + oneLine(section.Title) + " --");
                }
                foreach (var cell in section)
                {
                    appear(cell);
                    switch (cell)
                    {
                        case SwitchCell switchCell:
                            w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "switchcell", Cell = cell }) + "] switch " + oneLine(switchCell.Text ?? string.Empty) + ": " + (switchCell.On ? "on" : "off") + disabled(cell));
                            break;
                        case EntryCell entryCell:
                            w.Lines.Add(indent + "[" + w.Add(new Target { Kind = "entrycell", Cell = cell }) + "] entry " + oneLine(entryCell.Label ?? string.Empty) + ": " + quote(entryCell.Text) + placeholder(entryCell.Placeholder, entryCell.Text) + disabled(cell));
                            break;
                        default:
                            int n = w.Add(new Target { Kind = "cell", Cell = cell });
                            int line = w.Reserve();
                            var texts = new Collector();
                            cellTexts(cell, indent + "  ", texts, w);
                            w.Lines[line] = indent + "[" + n + "] cell: " + string.Join(" | ", texts.Texts) + disabled(cell);
                            break;
                    }
                }
            }
        }

        private static void cellTexts(Cell cell, string indent, Collector texts, Writer w)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    if (viewCell.View != null)
                    {
                        walk(viewCell.View, indent, texts, w);
                    }
                    break;
                case ImageCell imageCell:
                    addText(texts, imageCell.Text);
                    addText(texts, imageCell.Detail);
                    break;
                case TextCell textCell:
                    addText(texts, textCell.Text);
                    addText(texts, textCell.Detail);
                    break;
                case SwitchCell switchCell:
                    addText(texts, switchCell.Text);
                    addText(texts, switchCell.On ? "on" : "off");
                    break;
                case EntryCell entryCell:
                    addText(texts, entryCell.Label);
                    addText(texts, entryCell.Text);
                    break;
            }
        }

        /// <summary>
        /// A cell whose row is shown gets Appearing once, as the list's adapter sends it.
        /// </summary>
        private static void appear(Cell cell)
        {
            if (_appearedCells.TryGetValue(cell, out _))
            {
                return;
            }
            _appearedCells.Add(cell, cell);
            cell.SendAppearing();
        }

        private static void hook(Element element)
        {
            if (element is VisualElement visual && (element is InputView || element is Picker || element is DatePicker) && !_hooked.TryGetValue(element, out _))
            {
                _hooked.Add(element, element);
                visual.FocusChangeRequested += onFocusChangeRequested;
            }
        }

        /// <summary>
        /// " name" for an input: its own label, else the hint of the layout holding it.
        /// </summary>
        private static string named(string own = null)
        {
            var name = (!string.IsNullOrWhiteSpace(own) ? oneLine(own) : _hint)?.TrimEnd(':');
            return string.IsNullOrEmpty(name) ? string.Empty : " " + name;
        }

        private static string stringProperty(object target, string name)
        {
            var property = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            return property != null && property.PropertyType == typeof(string) ? (string)property.GetValue(target) : null;
        }

        private static void text(string value, string indent, Collector collector, Writer w)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            if (collector != null)
            {
                collector.Texts.Add(oneLine(value));
                return;
            }
            foreach (var line in value.Replace("\r\n", "\n").Split('\n'))
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    w.Lines.Add(indent + line.Trim());
                }
            }
        }

        private static void addText(Collector texts, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                texts.Texts.Add(oneLine(value));
            }
        }

        private static string labelText(Label label)
        {
            if (label.FormattedText != null)
            {
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            }
            return label.Text;
        }

        private static string imageName(object source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return shortName(uri.Uri?.ToString());
                case FontImageSource font:
                    return font.Glyph;
                case string name:
                    return string.IsNullOrEmpty(name) ? null : shortName(name);
                case ImageSource _:
                    return "image";
            }
            return null;
        }

        /// <summary>
        /// An embedded resource ("resource://app.resources.name.svg?assembly=...") by its file name.
        /// </summary>
        private static string shortName(string name)
        {
            if (name == null || !name.StartsWith("resource://", StringComparison.OrdinalIgnoreCase))
            {
                return name;
            }
            var id = name.Substring("resource://".Length).Split('?')[0].TrimEnd('/');
            var parts = id.Split('.');
            return parts.Length >= 2 ? parts[parts.Length - 2] + "." + parts[parts.Length - 1] : id;
        }

        private static string stripHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }
            var text = System.Text.RegularExpressions.Regex.Replace(html, "<(br|p|div|tr|li)[^>]*>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", string.Empty);
            return System.Net.WebUtility.HtmlDecode(text);
        }

        private static string oneLine(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return System.Text.RegularExpressions.Regex.Replace(value, @"\s+", " ").Trim();
        }

        private static string quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\n", "\\n") + "\"";
        }

        private static string placeholder(string placeholder, string value)
        {
            return string.IsNullOrEmpty(placeholder) ? string.Empty : " (" + oneLine(placeholder) + ")";
        }

        private static string disabled(VisualElement element)
        {
            return element.IsEnabled ? string.Empty : " (disabled)";
        }

        private static string disabled(Cell cell)
        {
            return cell.IsEnabled ? string.Empty : " (disabled)";
        }

        private static string join(string separator, params string[] parts)
        {
            return string.Join(separator, parts.Where(p => !string.IsNullOrWhiteSpace(p)));
        }

        #endregion
    }
}
