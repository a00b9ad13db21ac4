/*
 * Base classes for the app's ViewModels: change notification that fires only on real changes, a
 * Dispose hook for cleanup in derived classes, and a child base that keeps a reference to the root
 * ViewModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// ViewModel の基底クラス (プロパティ変更通知と破棄)
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 値が変わったときだけ設定して通知する
        /// </summary>
        /// <returns>変わった場合 true</returns>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default equality, so lists and other reference types without an
            // Equals override compare by reference; CallerMemberName fills in the name when this
            // is called from a setter.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void Dispose()
        {
            OnDispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 派生クラスが持つリソースを解放する
        /// </summary>
        protected virtual void OnDispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// ルート ViewModel の下にある ViewModel
    /// </summary>
    public abstract class ChildViewModel : ViewModel
    {
        protected ChildViewModel(ContentsManageViewModel rootViewModel)
        {
            // The root is fixed at construction, so children reach their siblings through it.
            RootViewModel = rootViewModel;
        }

        public ContentsManageViewModel RootViewModel { get; private set; }
    }
}
