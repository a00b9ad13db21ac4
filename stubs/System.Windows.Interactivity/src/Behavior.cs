// Stands in for the Blend behaviours assembly (System.Windows.Interactivity), which no registry here serves:
// a behaviour that attaches to one element and gets its events while attached.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// An object that is attached to one element at a time
    /// </summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    /// <summary>
    /// Base of a behaviour: attached to an element through Interaction.Behaviors, it sets itself up in OnAttached
    /// and undoes that in OnDetaching
    /// </summary>
    public abstract class Behavior : Animatable, IAttachedObject
    {
        private readonly Type associatedType_;

        private DependencyObject associatedObject_;

        internal Behavior(Type associatedType)
        {
            associatedType_ = associatedType;
        }

        protected DependencyObject AssociatedObject
        {
            get { return associatedObject_; }
        }

        DependencyObject IAttachedObject.AssociatedObject
        {
            get { return associatedObject_; }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject_)
            {
                return;
            }
            if (associatedObject_ != null)
            {
                throw new InvalidOperationException("A behavior can be attached to one element only.");
            }
            if (dependencyObject != null && !associatedType_.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(string.Format("{0} cannot be attached to {1}.", GetType().Name, dependencyObject.GetType().Name));
            }
            WritePreamble();
            associatedObject_ = dependencyObject;
            WritePostscript();
            if (dependencyObject != null)
            {
                OnAttached();
            }
        }

        public void Detach()
        {
            if (associatedObject_ == null)
            {
                return;
            }
            OnDetaching();
            WritePreamble();
            associatedObject_ = null;
            WritePostscript();
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// A behaviour for elements of type T
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
