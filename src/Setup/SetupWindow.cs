using System;
using System.Windows;
using System.Windows.Controls;
using ASM970.Lib.RegistryAccess;

namespace ASM970.control.GUI.WV_SetupEV_Web
{
    // The face-matching options read by Window1.FM_SetRegData. Closing only hides it.
    public class SetupWindow : Window
    {
        private const string Key = "SOFTWARE\\Lorvolin\\ASM970\\FaceMatching";
        private static readonly string[] names = { "AutoDisp", "SimilarityDisp", "ReportDisp", "GetLatestAlarm", "ConfirmAlmDel" };
        private static readonly string[] labels = { "Show new alarms automatically", "Show similarity", "Show the report page", "Get the latest alarms at start", "Confirm before deleting alarms" };
        private static readonly int[] defaults = { 0, 0, 0, 1, 1 };
        private readonly CheckBox[] checks = new CheckBox[5];
        private readonly ComboBox startMonitor = new ComboBox();
        public event EventHandler onSetupEnd;

        public SetupWindow()
        {
            Title = "Setup";
            StackPanel root = new StackPanel { Margin = new Thickness(10) };
            for (int i = 0; i < names.Length; i++)
            {
                checks[i] = new CheckBox { Content = labels[i], Margin = new Thickness(0, 0, 0, 5) };
                root.Children.Add(checks[i]);
            }
            root.Children.Add(new Label { Content = "Start page" });
            for (int i = 0; i <= 4; i++) startMonitor.Items.Add(i);
            root.Children.Add(startMonitor);
            Button ok = new Button { Content = "OK", Width = 80, IsDefault = true };
            Button cancel = new Button { Content = "Cancel", Width = 80, IsCancel = true, Margin = new Thickness(5, 0, 0, 0) };
            ok.Click += (s, e) => Save();
            cancel.Click += (s, e) => Hide();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 10, 0, 0) };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            root.Children.Add(buttons);
            Content = root;
            IsVisibleChanged += (s, e) => { if (IsVisible) Read(); };
            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }

        private void Read()
        {
            ClsRegAccess reg = new ClsRegAccess();
            for (int i = 0; i < names.Length; i++)
                checks[i].IsChecked = reg.getRegData(Key, names[i], defaults[i], 0, 1) == 1;
            startMonitor.SelectedItem = reg.getRegData(Key, "StartMonitor", 0, 0, 4);
        }

        private void Save()
        {
            ClsRegAccess reg = new ClsRegAccess();
            for (int i = 0; i < names.Length; i++)
                reg.setRegData(Key, names[i], checks[i].IsChecked == true ? 1 : 0);
            reg.setRegData(Key, "StartMonitor", startMonitor.SelectedIndex < 0 ? 0 : startMonitor.SelectedIndex);
            Hide();
            onSetupEnd?.Invoke(this, EventArgs.Empty);
        }
    }
}
