using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace FenvaRia.Core.WPF.ViewModels
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// Событие изменения свойства для двухстороннего связывания.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Возбуждение события изменения свойства.
        /// Если событие подписан хотя бы один слушатель.
        /// </summary>
        /// <param name="propertyName">Имя свойства, для которогоо поднимается событие.</param>
        protected void RaisePropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The event is raised only when at least one listener is subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Конвертирует (выражение-лямбда) свойства в его имя и затем возбуждает событие изменения свойства.
        /// </summary>
        /// <typeparam name="TValue">Тип возвращаемого значения выражения-лямбда.</typeparam>
        /// <param name="propertySelector">Выражение-лямбда, в котором выбирается свойство.</param>
        protected void RaisePropertyChanged<TValue>(Expression<Func<TValue>> propertySelector)
        {
            if (propertySelector == null)
                throw new ArgumentNullException("propertySelector");

            // With no listeners, the expression is not parsed at all. A null selector still throws
            // first.
            if (this.PropertyChanged == null)
                return;

            var propertyName = GetPropertyName(propertySelector);
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Задает значение свойства 
        /// </summary>
        protected bool SetProperty<TValue>(Expression<Func<TValue>> propertySelector, ref TValue currentValue, TValue newValue)
        {
            if (propertySelector == null)
                throw new ArgumentNullException("propertySelector");

            // The name is passed explicitly. Otherwise CallerMemberName would supply "SetProperty"
            // instead of the selected property.
            var propertyName = GetPropertyName(propertySelector);
            return this.SetProperty(ref currentValue, newValue, propertyName);            
        }

        /// <summary>
        /// Метод устанавливает значение заднего поля и затем, если значение было изменено,
        /// поднимает событие PropertyChanged
        /// </summary>
        /// <typeparam name="TValue">Тип свойства</typeparam>
        /// <param name="backingField">Ссылка на задний плановый элемент (BackingField) свойства</param>
        /// <param name="newValue">Новое значение свойства</param>
        /// <param name="propertyName">Имя свойства, которое будет установлено</param>
        /// <returns>Значение FALSE, если значение свойства не изменилось</returns>
        protected bool SetProperty<TValue>(ref TValue backingField, TValue newValue, [CallerMemberName]string propertyName = null)
        {
            // object.Equals accepts null on either side, so null to null counts as unchanged. When
            // the values are equal, the field is not written and no event is raised. An equal but
            // distinct instance is therefore never stored.
            if (object.Equals(newValue, backingField))
                return false;

            // The field is assigned before the event, so handlers reading the property already get
            // the new value.
            backingField = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Конвертирует данное (выражение-лямда) в строку, представляющую имя свойства
        /// <typeparam name="TResult">Тип параметра выражения-лямда</typeparam>
        /// <param name="propertyExpression">Выражения-лямда для конвертирования</param>
        /// <returns>Строка, которая выражает имя свойства выражения-лямда</returns>
        /// </summary>
        protected static string GetPropertyName<TResult>(Expression<Func<TResult>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException("propertyExpression");

            // The body must be a plain member access. For example, () => Name gives "Name" and ()
            // => A.B gives "B". A method call or constant throws ArgumentException.
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
                throw new ArgumentException(string.Format("{0} should be a member expression", "propertyExpression"));

            return memberExpression.Member.Name;
        }
    }
}
