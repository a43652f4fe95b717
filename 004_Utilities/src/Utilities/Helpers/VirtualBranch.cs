/*
 * Copies a value from the attached Source property into the attached Destination property on the
 * same object. If the object is a FrameworkElement that is not yet initialized, the copy waits
 * until it is. A VirtualBranch instance itself carries only its own DataContext dependency
 * property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Utilities.Helpers
{
    public class VirtualBranch: DependencyObject
    {
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register(_dataContextPropertyName, typeof(object), typeof(VirtualBranch));
        /// <summary>
        /// Only Source has a change callback, so writing Destination directly never flows back to
        /// Source.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached(_sourcePropertyName, typeof(object), typeof(VirtualBranch), new PropertyMetadata(OnSourceChanged));
        public static readonly DependencyProperty DestinationProperty =
            DependencyProperty.RegisterAttached(_destinationPropertyName, typeof(object), typeof(VirtualBranch));

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        /// <summary>
        /// These are const, so they are compile-time values and can be used by the static field
        /// initializers declared above them.
        /// </summary>
        private const string _dataContextPropertyName = "DataContext";
        private const string _sourcePropertyName = "Source";
        private const string _destinationPropertyName = "Destination";

        public static Object GetSource(DependencyObject sender)
        {
            return sender.GetValue(SourceProperty);
        }
        public static void SetSource(DependencyObject sender, Object value)
        {
            sender.SetValue(SourceProperty, value);
        }

        public static Object GetDestination(DependencyObject sender)
        {
            return sender.GetValue(DestinationProperty);
        }
        public static void SetDestination(DependencyObject sender, Object value)
        {
            sender.SetValue(DestinationProperty, value);
        }

        public static void OnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WaitUntilInitializeAndSetDestination(sender, sender.GetValue(SourceProperty));
        }

        private static void WaitUntilInitializeAndSetDestination(DependencyObject sender, object value)
        {
            var element = sender as FrameworkElement;

            // Each change made before initialization adds its own one-shot handler, which captures
            // the value current at that time. Handlers run in subscription order, so the latest
            // value is written last.
            if (element != null && !element.IsInitialized)
            {
                EventHandler callback = null;
                // The variable is declared first so that the lambda can refer to itself and
                // unsubscribe.
                callback = (o, e) =>
                    {
                        element.Initialized -= callback;
                        WaitUntilInitializeAndSetDestination(element, value);
                    };
                element.Initialized += callback;
            }
            else
            {
                // Reached at once for objects that are not FrameworkElements or are already
                // initialized, and later from the callback.
                sender.SetValue(DestinationProperty, value);
            }

        }
    }
}
