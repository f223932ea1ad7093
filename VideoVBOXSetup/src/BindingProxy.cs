/*
 * Collapsed FrameworkElement that forwards a value from one binding to another: whatever arrives
 * in In is written to Out whenever Out is bound, and Out defaults to two-way, so the value flows
 * on to Out's source. If Out later takes a non-local value that is not the same object as In, a
 * deferred dispatcher call resets Out to In.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Wrapper class to allow between to properties on different parts of the logical tree
    ///    to be binded together
    /// </summary>
    public class BindingProxy : FrameworkElement
    {
        public BindingProxy()
        {
            // Collapsed so the proxy takes no layout space and is never rendered.
            this.Visibility = Visibility.Collapsed;
        }

        static BindingProxy()
        {
            // The In callback reads OutProperty, which is only assigned further down; that works
            // because callbacks run on instances, after this static constructor has finished.
            PropertyChangedCallback inSetOutPropertyChangedCallback = (dependencyObject, args) =>
            {
                // With no binding on Out, changes to In are not copied at all.
                if (BindingOperations.GetBinding(dependencyObject, OutProperty) != null)
                {
                    var proxy = dependencyObject as BindingProxy;
                    proxy.Out = args.NewValue;
                }
            };

            FrameworkPropertyMetadata inSetOutMetadata = new FrameworkPropertyMetadata(inSetOutPropertyChangedCallback);

            // In is one-way by default, so a binding on In only reads its source.
            inSetOutMetadata.BindsTwoWayByDefault = false;
            inSetOutMetadata.DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            InProperty = DependencyProperty.Register("In", typeof(object), typeof(BindingProxy), inSetOutMetadata);

            PropertyChangedCallback outSetInPropertyChangedCallback = (dependencyObject, args) =>
            {
                // Comparison is by reference, so an equal but distinct object still triggers the
                // reset. DataBind priority queues the reset to run after the current property
                // change completes, not inside this callback.
                if (DependencyPropertyHelper.GetValueSource(dependencyObject, args.Property).BaseValueSource != BaseValueSource.Local)
                {
                    var proxy = dependencyObject as BindingProxy;

                    if (!object.ReferenceEquals(args.NewValue, proxy.In))
                    {
                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => proxy.Out = proxy.In), DispatcherPriority.DataBind);
                    }
                }
            };

            FrameworkPropertyMetadata outSetInMetadata = new FrameworkPropertyMetadata(outSetInPropertyChangedCallback);
            outSetInMetadata.BindsTwoWayByDefault = true;
            outSetInMetadata.DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            OutProperty = DependencyProperty.Register("Out", typeof(object), typeof(BindingProxy), outSetInMetadata);
        }

        public static readonly DependencyProperty InProperty;

        public object In
        {
            get
            {
                return base.GetValue(InProperty);
            }
            set
            {
                base.SetValue(InProperty, value);
            }
        }

        public static readonly DependencyProperty OutProperty;

        public object Out
        {
            get
            {
                return base.GetValue(OutProperty);
            }
            set
            {
                base.SetValue(OutProperty, value);
            }
        }
    }
}
