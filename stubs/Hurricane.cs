// Stand-in for the outside library uneX.Hurricane (view model base, commands, resource images and
// extensions), which is not in the repository: only the members that the plug-in uses.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace uneX.Hurricane.Xaml
{
    public abstract class ViewModel<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class UiCommandEventArgs<T> : EventArgs
    {
        public UiCommandEventArgs(T parameter)
        {
            Parameter = parameter;
        }

        public T Parameter { get; }
    }

    /// <summary>
    /// A command that is always enabled and raises OnExecution with its parameter.
    /// </summary>
    public class UiCommand : ICommand
    {
        public event EventHandler<UiCommandEventArgs<object>> OnExecution;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            OnExecution?.Invoke(this, new UiCommandEventArgs<object>(parameter));
        }
    }

    public static class ImageSourceHelper
    {
        /// <summary>
        /// Loads an image built as a WPF resource into the calling assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource GetResourceImage(string path)
        {
            return GetResourceImage(Assembly.GetCallingAssembly(), path);
        }

        public static ImageSource GetResourceImage(Assembly assembly, string path)
        {
            return new BitmapImage(new Uri($"pack://application:,,,/{assembly.GetName().Name};component/{path.TrimStart('/')}"));
        }
    }
}

namespace uneX.Hurricane.Extensions
{
    public static class HurricaneExtensions
    {
        /// <summary>
        /// The text between the first start and the next end after it; empty when either is missing.
        /// </summary>
        public static string Extract(this string text, string start, string end)
        {
            int from = text.IndexOf(start, StringComparison.Ordinal);
            if (from < 0)
                return string.Empty;
            from += start.Length;
            int to = text.IndexOf(end, from, StringComparison.Ordinal);
            return to < 0 ? string.Empty : text.Substring(from, to - from);
        }

        public static bool HasEnumFlag(this int value, Enum flag)
        {
            int bits = Convert.ToInt32(flag);
            return (value & bits) == bits;
        }
    }
}
