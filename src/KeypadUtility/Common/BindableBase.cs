/*
 * Gives view models change notification: SetProperty stores a new value and raises PropertyChanged
 * only when the value differs from the stored one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace KeypadUtility.Common
{
    /// <summary>
    /// プロパティ変更通知を行うViewModelの基底クラス
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 値が変わったときだけ設定して変更を通知する
        /// </summary>
        /// <returns>値を変更したかどうか</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Values that the default comparer finds equal return false with no event, so bindings
            // see no update when a setter repeats the current value.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            // The event carries the caller's property name, filled in by CallerMemberName when a
            // property setter calls this.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
