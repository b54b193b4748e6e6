/*
 * Grid base class that lays out one radio button per Data entry in a single row and hands the
 * buttons to a RadioGroup, which owns selection. Value and both events are forwarded to that
 * RadioGroup, so subscribers attach to it directly. Subclasses only decide, through GetButton, how
 * a key and value become a button.
 */
using System;
using System.Collections.Generic;
using Selmerel.UI.Forms;

namespace JaldaLin
{
    public abstract class BaseRadioGroupLayout<TKey, TValue, TView> : Xamarin.Forms.Grid
        where TView : Xamarin.Forms.View, IRadioButton, new()
    {
        readonly RadioGroup<TKey, TView> _radioGroup;
        Dictionary<TKey, TValue> _data;

        protected abstract TView GetButton(TKey key, TValue value);

        /// <summary>
        /// Column width for every button; 0 or less gives equal star-sized columns.
        /// </summary>
        protected double ItemWidth { get; set; }

        public Dictionary<TKey, TValue> Data
        {
            get
            {
                return _data;
            }
            // Each assignment rebuilds the whole row, so ItemWidth must be set before Data to take
            // effect.
            set
            {
                _data = value;
                BuildLayout();
            }
        }

        public event EventHandler<ValueChangingEventArgs> ValueChanging
        {
            add
            {
                _radioGroup.ValueChanging += value;
            }
            remove
            {
                _radioGroup.ValueChanging -= value;
            }
        }

        public event EventHandler<ValueChangedEventArgsT<TKey>> ValueChanged
        {
            add
            {
                _radioGroup.ValueChanged += value;
            }
            remove
            {
                _radioGroup.ValueChanged -= value;
            }
        }

        public TKey Value
        {
            get
            {
                return _radioGroup.Value;
            }
            set
            {
                _radioGroup.Value = value;
            }
        }

        protected BaseRadioGroupLayout()
        {
            HeightRequest = SelmerelSizes.StandardHeight;
            HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

            _radioGroup = new RadioGroup<TKey, TView>();
        }

        /// <summary>
        /// Recreates one column per entry and puts each new button in columns 0, 1, 2 and so on of
        /// row 0, in the dictionary's enumeration order. The resulting key-to-button map then
        /// replaces the RadioGroup's buttons.
        /// </summary>
        void BuildLayout()
        {
            ColumnDefinitions.Clear();
            var column = 0;
            var dictionary = new Dictionary<TKey, TView>();
            foreach (var kvp in _data)
            {
                Xamarin.Forms.GridLength width = Xamarin.Forms.GridLength.Star;
                if(ItemWidth > 0)
                {
                    width = ItemWidth;
                }
                ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition
                {
                    Width = width,
                });

                var button = GetButton(kvp.Key, kvp.Value);

                dictionary.Add(kvp.Key, button);

                Children.Add(button, column++, 0);
            }

            _radioGroup.Buttons = dictionary;
        }
    }
}
