/*
 * A date picker that can show no date. NullableDate holds the value, and when it is null,
 * UpdateDate replaces the picker's Format with the TextoVazio placeholder and saves the previous
 * format in _format, restoring it once a date is set. Setting NullableDate, a binding-context
 * change, losing focus and a long press all route through UpdateDate.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Componentes
{
    [DesignTimeVisible(true)]
    class ExtendedDatePicker : DatePicker
    {
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(
                "HasBorder",
                typeof(bool),
                typeof(ExtendedDatePicker),
                true, propertyChanged: null);

        public bool HasBorder
        {
            get
            {
                return (bool)GetValue(HasBorderProperty);
            }
            set
            {
                SetValue(HasBorderProperty, value);
            }
        }

        public static readonly BindableProperty TextoVazioProperty =
            BindableProperty.Create(
                "TextoVazio",
                typeof(string),
                typeof(ExtendedDatePicker),
                "Selecione...", propertyChanged: null);
        public string TextoVazio
        {
            get
            {
                return (string)GetValue(TextoVazioProperty);
            }
            set
            {
                SetValue(TextoVazioProperty, value);
            }
        }

        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(
                "NullableDate",
                typeof(DateTime?),
                typeof(ExtendedDatePicker),
                null, propertyChanged: (b, antigo, novo) => ((ExtendedDatePicker)b).UpdateDate());
        /// <summary>
        /// The changed callback covers values set through bindings, so a direct assignment of a new
        /// value runs UpdateDate twice.
        /// </summary>
        public DateTime? NullableDate
        {
            get
            {
                return (DateTime?)GetValue(NullableDateProperty);
            }
            set
            {
                SetValue(NullableDateProperty, value);
                UpdateDate();
            }
        }

        void UpdateDate()
        {
            if (NullableDate != null)
            {
                if (_format != null)
                {
                    Format = _format;
                }
                Date = NullableDate.Value;
            }
            else
            {
                // This guard keeps the placeholder from being saved as the format when the date is
                // cleared twice in a row, which would leave the placeholder showing after a date
                // is set.
                if (Format != TextoVazio)
                    _format = Format;
                Format = TextoVazio;
            }
        }

        /// <summary>
        /// Stays null until the first clear, so Format is left alone when a date arrives first.
        /// </summary>
        private string _format;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateDate();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // When the picker loses focus, the shown Date is copied into NullableDate, so closing
            // it commits that date even if it was not changed.
            if (propertyName == "IsFocused" && !IsFocused)
            {
                NullableDate = Date;
            }
        }

        public virtual void OnLongPressed()
        {
            NullableDate = null;
        }
    }
}
