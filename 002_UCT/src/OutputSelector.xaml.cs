/*
 * Keeps a byte Units value in step with a combo box of OutputType values and a numeric box for
 * custom units. A Units value that matches an OutputType member selects that item. Any other byte
 * selects Custom, shows the raw byte in the numeric box and makes that box visible. Picking in the
 * combo box or leaving the numeric box writes back to Units. Two flags stop the two directions
 * from starting each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DX80;

namespace UCT
{
    /// <summary>
    /// Interaction logic for OutputSelector.xaml
    /// </summary>
    public partial class OutputSelector : UserControl
    {
        /// <summary>
        /// Bound state that says whether the custom-units box is shown.
        /// </summary>
        public static readonly DependencyProperty CustomBoxVisbleProperty = DependencyProperty.Register(
           "CustomBoxVisble",
           typeof(Boolean),
           typeof(OutputSelector),
           new PropertyMetadata(false)
        );

        /// <summary>
        /// The value that Units takes when Custom is picked or the custom box loses focus.
        /// </summary>
        public static readonly DependencyProperty CustomUnitsProperty = DependencyProperty.Register(
           "CustomUnits",
           typeof(byte),
           typeof(OutputSelector),
           new PropertyMetadata((byte)0)
        );

        /// <summary>
        /// Defaults to the byte value of OutputType.RawSample, and every change runs Unitschanged
        /// to update the combo box.
        /// </summary>
        public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register(
           "Units",
           typeof(byte),
           typeof(OutputSelector),
           new PropertyMetadata((byte)(OutputType.RawSample), new PropertyChangedCallback(Unitschanged))
        );

        /// <summary>
        /// Caches every OutputType member once, used to test whether a Units byte is a known
        /// member.
        /// </summary>
        static OutputSelector()
        {
            OutputCollection = new List<OutputType>();
            OutputCollection.AddRange(Enum.GetValues(typeof(OutputType)) as OutputType[]);
        }

        private static List<OutputType> OutputCollection { get; set; }

        public OutputSelector()
        {
            InitializeComponent();
            UnitsChangedFromControl = false;
            UnitsChangedFromBinding = false;
        }

        /// <summary>
        /// True while a control handler writes Units, so Unitschanged leaves the controls alone.
        /// </summary>
        private Boolean UnitsChangedFromControl { get; set; }
        /// <summary>
        /// True while code changes the controls, so their handlers skip writing Units.
        /// </summary>
        private Boolean UnitsChangedFromBinding { get; set; }

        public Boolean CustomBoxVisble
        {
            get { return (Boolean)GetValue(CustomBoxVisbleProperty); }
            set { SetValue(CustomBoxVisbleProperty, value); }
        }

        public byte CustomUnits
        {
            get { return (byte)GetValue(CustomUnitsProperty); }
            set { SetValue(CustomUnitsProperty, value); }
        }

        public Byte Units
        {
            get { return (byte)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }

        /// <summary>
        /// Does nothing when the new value is null, so unlike the input selector there is no
        /// fallback to a default selection here.
        /// </summary>
        private static void Unitschanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null && d is OutputSelector && !((d as OutputSelector).UnitsChangedFromControl) && e.NewValue != null)
            {
                OutputSelector tmp = d as OutputSelector;

                // Keeps the SelectionChanged that the next assignment raises from writing Units
                // back.
                tmp.UnitsChangedFromBinding = true;
                if (OutputCollection.Contains((OutputType)e.NewValue))
                {
                    tmp.cbLRCUnits.SelectedValue = (OutputType)e.NewValue;
                    tmp.CustomBoxVisble = false;
                }
                else
                {
                    // A byte outside the OutputType members is shown as Custom, with the number
                    // placed in the custom box.
                    tmp.cbLRCUnits.SelectedValue = OutputType.Custom;
                    tmp.tbLRCCustomUnits.Value = (byte)e.NewValue;
                    tmp.CustomBoxVisble = true;
                }
                tmp.UnitsChangedFromBinding = false;
            }
        }

        /// <summary>
        /// Custom takes CustomUnits, a known member takes its own byte, and no selection falls back
        /// to RawSample. Only the first two cases change whether the custom box is shown.
        /// </summary>
        private void cbLRCUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!UnitsChangedFromBinding)
            {
                // Keeps the Units writes below from running Unitschanged back into the combo box.
                UnitsChangedFromControl = true;

                ComboBox tmp = sender as ComboBox;
                if (tmp.SelectedValue != null && ((OutputType)tmp.SelectedValue) == OutputType.Custom)
                {
                    Units = CustomUnits;
                    CustomBoxVisble = true;
                }
                else if (tmp.SelectedValue != null && OutputCollection.Contains((OutputType)tmp.SelectedValue))
                {
                    Units = (byte)tmp.SelectedValue;
                    CustomBoxVisble = false;
                }
                else if (tmp.SelectedValue == null)
                    Units = (byte)OutputType.RawSample;

                UnitsChangedFromControl = false;
            }
        }

        /// <summary>
        /// Commits the custom box's value to Units when that box loses focus.
        /// </summary>
        private void tbLRCCustomUnits_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!UnitsChangedFromBinding)
            {
                UnitsChangedFromControl = true;
                Units = CustomUnits;
                UnitsChangedFromControl = false;
            }
        }

        /// <summary>
        /// If nothing is selected once the combo box loads, it selects the first item with both
        /// flags set, so Units is not overwritten.
        /// </summary>
        private void cbLRCUnits_Loaded(object sender, RoutedEventArgs e)
        {
            if (cbLRCUnits.SelectedValue == null)
            {
                UnitsChangedFromControl = true;
                UnitsChangedFromBinding = true;

                if (cbLRCUnits.SelectedItem == null)
                {
                    cbLRCUnits.SelectedItem = cbLRCUnits.Items[0];
                }
                UnitsChangedFromControl = false;
                UnitsChangedFromBinding = false;
            }
        }
    }
}
