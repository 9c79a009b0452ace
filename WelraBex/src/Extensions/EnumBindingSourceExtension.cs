/*
 * Markup extension that gives XAML the values of an enum, for binding lists such as ItemsSource; a
 * nullable enum type yields one extra leading element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace WelraBex.Extensions
{
    /// <summary>
    /// Use it like this in a window:
    /// 
    /// xmlns:sys="clr-namespace:System;assembly=mscorlib"
    /// 
    /// ItemsSource="{Binding Source={extensions:EnumBindingSource {x:Type sys:DayOfWeek}}}"
    /// 
    /// </summary>
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private Type _enumType;
        public Type EnumType
        {
            get { return this._enumType; }
            set
            {
                if (value == this._enumType)
                    return;

                if (null != value)
                {
                    // Nullable enum types pass this check; null is accepted here and only rejected
                    // in ProvideValue.
                    Type enumType = Nullable.GetUnderlyingType(value) ?? value;

                    if (!enumType.IsEnum)
                        throw new ArgumentException("Type must be for an Enum.");
                }

                this._enumType = value;
            }
        }

        public EnumBindingSourceExtension()
        { }

        public EnumBindingSourceExtension(Type enumType)
        {
            this.EnumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (null == this._enumType)
                throw new InvalidOperationException("The EnumType must be specified.");

            Type actualEnumType = Nullable.GetUnderlyingType(this._enumType) ?? this._enumType;
            Array enumValues = Enum.GetValues(actualEnumType);

            if (actualEnumType == this._enumType)
                return enumValues;

            // Nullable case: the array is one longer and values are copied from index 1, leaving
            // slot 0 at the enum's zero value; DayOfWeek? gives 8 elements, Sunday (value 0) ahead
            // of all seven days.
            Array tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);
            enumValues.CopyTo(tempArray, 1);
            return tempArray;

        }


    }
}
