using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Markup;
using System.ComponentModel;



namespace UCT
{
    /// <summary>
    /// Global custom extension to be used in databindings to fill combo boxes with enum values and meaningful names.
    /// </summary>    
    public class EnumerationExtension : MarkupExtension
    {
        /// <summary>
        /// Used as a XAML markup extension to fill combo boxes. A null type throws at once.
        /// </summary>
        public EnumerationExtension(Type enumType)
        {
            if (enumType == null)
                throw new ArgumentNullException("enumType");

            EnumType = enumType;
        }

        public Type EnumType
        {
            get
            {
                return _enumType;
            }

            // Accepts an enum or a nullable enum, and any other type throws. A nullable enum is
            // stored as its enum type, whose values fill the list. Setting the same type again
            // does nothing.
            private set
            {
                if (_enumType == value)
                    return;

                Type enumType = Nullable.GetUnderlyingType(value) ?? value;

                if (enumType.IsEnum == false)
                    throw new ArgumentException("Type must be an Enum.");

                _enumType = enumType;
            }
        }
        public ObservableCollection<Enum> EnumCollection
        {
            get;
            set;
        }
        /// <summary>
        /// Returns an array with one EnumerationMember per value, in Enum.GetValues order. Bindings
        /// read Value and show Description.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var enumValues = from object enumValue in Enum.GetValues(EnumType)
                             select new EnumerationMember
                             {
                                 Value = enumValue,
                                 Description = GetDescription(enumValue),
                             };

            return enumValues.ToArray();
        }
        /// <summary>
        /// Uses the [Description] text when the field has one, otherwise the member name.
        /// </summary>
        protected string GetDescription(object enumValue)
        {
            var descriptionAttribute = EnumType
               .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
               .FirstOrDefault() as DescriptionAttribute;

            return descriptionAttribute != null
                ? descriptionAttribute.Description
                : enumValue.ToString();
        }
        private Type _enumType;
        public class EnumerationMember
        {
            public string Description { get; set; }
            public object Value { get; set; }
        }

    }
}
