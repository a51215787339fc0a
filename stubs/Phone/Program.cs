// Stands in for the person holding the phone: launches the app's MainLauncher activity on the stand-in device,
// prints each screen shown, and reads the user's actions from standard input, one a line:
//   set <path> <value> | tap <path> [arg] | press <button text> | menu <item text> | back | show [path] | quit
// <path> is a property path, indexers allowed (Categories[0].Show), on the view model of the view shown last;
// a tap's <arg> that is such a path passes the item there, as a list's item click does.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;

namespace FenleVik.Phone
{
    public static class Program
    {
        public static void Main()
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Do(line.Trim());
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[phone] {e.GetBaseException().Message}");
                }
                // A screen that counts down keeps the app busy: the user reads it after a while.
                Device.WaitIdle(5000);
            }
        }

        /// <summary>Launches the app's MainLauncher activity and prints each screen shown.</summary>
        public static void Start()
        {
            Device.Shown -= PrintShown;
            Device.Shown += PrintShown;
            Device.Launch(typeof(FenleVik.Client.Droid.Setup).Assembly);
            Device.WaitIdle();
        }

        private static void PrintShown(object view) => Console.WriteLine($"[screen] {Describe(view)}");

        /// <summary>The view shown last: the top activity's top fragment, else the top activity.</summary>
        public static object TopView => (object)Device.TopFragment ?? Device.TopActivity;

        public static object ViewModel => (TopView as IMvxAndroidView)?.ViewModel;

        public static void Do(string line)
        {
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            switch (parts.FirstOrDefault())
            {
                case null:
                    return;
                case "set":
                    Device.Invoke(() => { Set(ViewModel, parts[1], parts.Length > 2 ? parts[2] : ""); return 0; }).Wait();
                    return;
                case "tap":
                    Tap(parts[1], parts.Length > 2 ? parts[2] : null).Wait();
                    return;
                case "press":
                    if (!Device.Press(line.Substring(6).Trim())) Console.WriteLine("[phone] no such button");
                    return;
                case "menu":
                    if (!Device.Menu(line.Substring(5).Trim())) Console.WriteLine("[phone] no such menu item");
                    return;
                case "back":
                    Device.Back();
                    return;
                case "show" when parts.Length > 1:
                    var target = Device.Invoke(() => Get(ViewModel, parts[1])).Result;
                    if (target is IEnumerable list && !(target is string))
                    {
                        int i = 0;
                        foreach (var item in list)
                            Console.WriteLine($"  [{i++}] " + string.Join(", ", Properties(item).Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => $"{p.Name} = {Format(p.GetValue(item))}")));
                    }
                    else
                        foreach (var p in Properties(target))
                            Console.WriteLine($"  {p.Name} = {Format(p.GetValue(target))}");
                    return;
                case "show":
                    Console.WriteLine($"[screen] {Describe(TopView)}");
                    foreach (var p in Properties(ViewModel))
                        Console.WriteLine($"  {p.Name} = {Format(p.GetValue(ViewModel))}");
                    foreach (var text in Device.Texts())
                        Console.WriteLine($"  #{text}");
                    return;
                default:
                    Console.WriteLine("[phone] commands: set <path> <value>, tap <path> [arg], press <button text>, menu <item text>, back, show [path], quit");
                    return;
            }
        }

        private static async Task Tap(string path, string arg)
        {
            var command = await Device.Invoke(() => Get(ViewModel, path)).ConfigureAwait(false);
            object item = arg;
            if (arg != null)
                try { item = await Device.Invoke(() => Get(ViewModel, arg)).ConfigureAwait(false); }
                catch (Exception) { item = arg; }
            var task = await Device.Invoke(() =>
            {
                if (command is IMvxAsyncCommand async)
                    return async.ExecuteAsync(item);
                ((ICommand)command).Execute(item);
                return Task.CompletedTask;
            }).ConfigureAwait(false);
            await task.ConfigureAwait(false);
        }

        private static string Describe(object view)
        {
            var fragment = view as Android.Support.V4.App.Fragment;
            var activity = fragment?.Activity ?? view;
            var name = activity.GetType().Name + (fragment != null ? " > " + fragment.GetType().Name : "");
            var viewModel = (view as IMvxAndroidView)?.ViewModel;
            return viewModel == null ? name : $"{name} ({viewModel.GetType().Name})";
        }

        private static PropertyInfo[] Properties(object target) =>
            target?.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToArray() ?? new PropertyInfo[0];

        private static string Format(object value)
        {
            if (value is string || value == null || !(value is IEnumerable items))
                return value == null ? "null" : value.ToString();
            return "[" + string.Join(", ", items.Cast<object>().Select(i => i?.ToString())) + "]";
        }

        private static object Get(object target, string path)
        {
            foreach (Match m in Regex.Matches(path, @"(\w+)|\[(\d+)\]"))
            {
                if (m.Groups[1].Success)
                    target = (target.GetType().GetProperty(m.Groups[1].Value) ?? throw new MissingMemberException(target.GetType().Name, m.Groups[1].Value)).GetValue(target);
                else
                    target = ((IEnumerable)target).Cast<object>().ElementAt(int.Parse(m.Groups[2].Value));
            }
            return target;
        }

        private static void Set(object target, string path, string value)
        {
            int dot = path.LastIndexOf('.');
            if (dot >= 0)
            {
                target = Get(target, path.Substring(0, dot));
                path = path.Substring(dot + 1);
            }
            var property = target.GetType().GetProperty(path);
            property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
        }
    }
}
