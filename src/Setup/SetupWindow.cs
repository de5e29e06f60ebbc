/*
 * Edits five on/off options and a start page stored under one registry key. Names, Labels and
 * Defaults are parallel arrays read with the same index, and m_checks has room for their five
 * entries. Each time the window becomes visible it reloads the stored values, so ticks left
 * unsaved by Cancel are lost. OK writes every value, hides the window and then raises onSetupEnd,
 * and the same instance is reused because closing is turned into hiding.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ASM970.Lib.RegistryAccess;

namespace ASM970.control.GUI.WV_SetupEV_Web
{
    // The face-matching options read by Window1.FM_SetRegData. Closing only hides it.
    public class SetupWindow : Window
    {
        private const string Key = "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching";
        private static readonly string[] Names = { "AutoDisp", "SimilarityDisp", "ReportDisp", "GetLatestAlarm", "ConfirmAlmDel" };
        private static readonly string[] Labels = { "Show new alarms automatically", "Show similarity", "Show the report page", "Get the latest alarms at start", "Confirm before deleting alarms" };
        private static readonly int[] Defaults = { 0, 0, 0, 1, 1 };
        private readonly CheckBox[] m_checks = new CheckBox[5];
        private readonly ComboBox m_startMonitor = new ComboBox();
        public event EventHandler onSetupEnd;

        public SetupWindow()
        {
            Title = "Setup";
            StackPanel root = new StackPanel { Margin = new Thickness(10) };
            for (int i = 0; i < Names.Length; i++)
            {
                m_checks[i] = new CheckBox { Content = Labels[i], Margin = new Thickness(0, 0, 0, 5) };
                root.Children.Add(m_checks[i]);
            }
            root.Children.Add(new Label { Content = "Start page" });
            for (int i = 0; i <= 4; i++)
            {
                m_startMonitor.Items.Add(i);
            }
            root.Children.Add(m_startMonitor);
            Button ok = new Button { Content = "OK", Width = 80, IsDefault = true };
            Button cancel = new Button { Content = "Cancel", Width = 80, IsCancel = true, Margin = new Thickness(5, 0, 0, 0) };
            ok.Click += new RoutedEventHandler(OK_Click);
            cancel.Click += new RoutedEventHandler(Cancel_Click);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 10, 0, 0) };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            root.Children.Add(buttons);
            Content = root;
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(SetupWindow_IsVisibleChanged);
            Closing += new CancelEventHandler(SetupWindow_Closing);
        }

        // Shown: the stored values.
        private void SetupWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                ClsRegAccess reg = new ClsRegAccess();
                for (int i = 0; i < Names.Length; i++)
                {
                    // ClsRegAccessTests expect the default back for a missing value or one outside
                    // the given range, so a stored value other than 0 or 1 falls back to
                    // Defaults[i].
                    m_checks[i].IsChecked = reg.getRegData(Key, Names[i], Defaults[i], 0, 1) == 1;
                }
                // The returned int is boxed and matches the item equal to it, because the items
                // are the numbers 0 to 4.
                m_startMonitor.SelectedItem = reg.getRegData(Key, "StartMonitor", 0, 0, 4);
            }
        }

        private void SetupWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window object alive for the next Show; a WPF window that has
            // closed cannot be shown again.
            e.Cancel = true;
            Hide();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            ClsRegAccess reg = new ClsRegAccess();
            for (int i = 0; i < Names.Length; i++)
            {
                reg.setRegData(Key, Names[i], (m_checks[i].IsChecked == true) ? 1 : 0);
            }
            // SelectedIndex can be saved as the page number because item i holds i; with no
            // selection, 0 is stored.
            reg.setRegData(Key, "StartMonitor", (m_startMonitor.SelectedIndex < 0) ? 0 : m_startMonitor.SelectedIndex);
            Hide();
            // Raised only on OK, after the values are written and the window is hidden; Cancel and
            // closing never raise it. Copying the handler to a local means an unsubscribe in
            // between cannot make it null.
            EventHandler h = onSetupEnd;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }
    }
}
