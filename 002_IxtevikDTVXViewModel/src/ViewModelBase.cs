/*
 * Base for the view models. It raises PropertyChanged for data binding and implements Dispose as
 * OnDispose(true) followed by GC.SuppressFinalize, leaving all release work to overrides of
 * OnDispose.
 */
using System;
using System.ComponentModel;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ViewModel の基底クラス (プロパティ変更通知と破棄)
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        protected ViewModelBase()
        {
        }

        /// <summary>
        /// 画面に表示する名前
        /// </summary>
        public virtual string DisplayName { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so a handler removed on another thread between
            // the null check and the call cannot make the invocation hit null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Dispose()
        {
            this.OnDispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 派生クラスが持つリソースを解放する
        /// </summary>
        protected virtual void OnDispose(bool disposing)
        {
        }
    }
}
