// Stands in for the Blend behaviours assembly (System.Windows.Interactivity), which no registry here serves:
// the Interaction.Behaviors attached collection, whose behaviours attach to the element that holds it.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/interactivity", "i")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The behaviours of one element: each one added is attached to the element, each one removed is detached
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>, IAttachedObject
    {
        private DependencyObject associatedObject_;

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public DependencyObject AssociatedObject
        {
            get { return associatedObject_; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject_)
            {
                return;
            }
            if (associatedObject_ != null)
            {
                throw new InvalidOperationException("The behaviors are attached to another element already.");
            }
            associatedObject_ = dependencyObject;
            foreach (Behavior behavior in this)
            {
                behavior.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            foreach (Behavior behavior in this)
            {
                behavior.Detach();
            }
            associatedObject_ = null;
        }

        /// <summary>
        /// Clearing the collection raises a Reset whose OldItems is null, so in this stub the
        /// cleared behaviours stay attached. The Blend assembly's collection, unlike this one,
        /// detaches on Reset every behaviour it held before.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (associatedObject_ == null)
            {
                return;
            }
            if (e.OldItems != null)
            {
                foreach (Behavior behavior in e.OldItems)
                {
                    behavior.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (Behavior behavior in e.NewItems)
                {
                    behavior.Attach(associatedObject_);
                }
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    /// <summary>
    /// Holds the Behaviors attached property
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(null, OnBehaviorsChanged));

        /// <summary>
        /// The element's behaviours (made and attached to the element on first use)
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BehaviorCollection oldBehaviors = (BehaviorCollection)args.OldValue;
            BehaviorCollection newBehaviors = (BehaviorCollection)args.NewValue;
            if (oldBehaviors == newBehaviors)
            {
                return;
            }
            if (oldBehaviors != null && oldBehaviors.AssociatedObject != null)
            {
                oldBehaviors.Detach();
            }
            if (newBehaviors != null && obj != null)
            {
                newBehaviors.Attach(obj);
            }
        }
    }
}
