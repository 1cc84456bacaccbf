/*
 * Keeps a byte Units value in step with a combo box of InputType values and a numeric box for
 * custom units. A Units value that matches an InputType member selects that item. Any other byte
 * selects Custom, puts the raw byte in the numeric box and shows it. Picking an item in the combo
 * box or leaving the numeric box writes back to Units. Two flags stop these two paths from
 * starting each other and looping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DX80;
using InputType = DX80.InputType;

namespace UCT
{
    /// <summary>
    /// Interaction logic for InputSelector.xaml
    /// </summary>
    public partial class InputSelector : UserControl
    {
        /// <summary>
        /// Bound state that says whether the custom-units box is shown; the handlers below set it.
        /// </summary>
        public static readonly DependencyProperty CustomBoxVisbleProperty = DependencyProperty.Register(
           "CustomBoxVisble",
           typeof(Boolean),
           typeof(InputSelector),
           new PropertyMetadata(false)
        );

        /// <summary>
        /// The value that Units takes whenever Custom is picked or the custom box loses focus.
        /// </summary>
        public static readonly DependencyProperty CustomUnitsProperty = DependencyProperty.Register(
           "CustomUnits",
           typeof(byte),
           typeof(InputSelector),
           new PropertyMetadata((byte)0)
        );

        /// <summary>
        /// Defaults to the byte value of InputType.Volts, and every change runs Unitschanged so the
        /// combo box follows.
        /// </summary>
        public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register(
           "Units",
           typeof(byte),
           typeof(InputSelector),
           new PropertyMetadata((byte)(InputType.Volts), new PropertyChangedCallback(Unitschanged))
        );

        /// <summary>
        /// Caches every InputType member once for all instances, so a Units byte can be checked for
        /// membership in the enum.
        /// </summary>
        static InputSelector()
        {
            InputCollection = new List<InputType>();
            InputCollection.AddRange(Enum.GetValues(typeof(InputType)) as InputType[]);
        }

        private static List<InputType> InputCollection { get; set; }

        public InputSelector()
        {
            InitializeComponent();
            UnitsChangedFromControl = false;
            UnitsChangedFromBinding = false;
        }

        /// <summary>
        /// True while a control handler is writing Units, so Unitschanged does not push the value
        /// back into the controls.
        /// </summary>
        private Boolean UnitsChangedFromControl { get; set; }
        /// <summary>
        /// True while Unitschanged or the Loaded handler is changing the controls, so their event
        /// handlers do not write Units again.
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

        private static void Unitschanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null && d is InputSelector && !((d as InputSelector).UnitsChangedFromControl))
            {
                InputSelector tmp = d as InputSelector;

                // Setting the combo box's SelectedValue below raises SelectionChanged, and this
                // flag makes that handler ignore the change.
                tmp.UnitsChangedFromBinding = true;
                if (e.NewValue != null && InputCollection.Contains((InputType)e.NewValue))
                {
                    tmp.cbLRCUnits.SelectedValue = (InputType)e.NewValue;
                    tmp.CustomBoxVisble = false;
                }
                else if (e.NewValue == null)
                {
                    tmp.cbLRCUnits.SelectedValue = InputType.Volts;
                    tmp.CustomBoxVisble = false;
                }
                else
                {
                    // A byte that matches no InputType member is shown as Custom, with the raw
                    // number kept in the custom box.
                    tmp.cbLRCUnits.SelectedValue = InputType.Custom;
                    tmp.tbLRCCustomUnits.Value = (byte)e.NewValue;
                    tmp.CustomBoxVisble = true;
                }
                tmp.UnitsChangedFromBinding = false;
            }
        }

        /// <summary>
        /// Turns a user's pick into a Units value. Custom takes CustomUnits and shows the custom
        /// box, a known member takes its own byte and hides the box, and no selection falls back to
        /// Volts.
        /// </summary>
        private void cbLRCUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!UnitsChangedFromBinding)
            {
                // Keeps the Units writes below from running Unitschanged back into the combo box.
                UnitsChangedFromControl = true;

                ComboBox tmp = sender as ComboBox;
                if (tmp.SelectedValue != null && ((InputType)tmp.SelectedValue) == InputType.Custom)
                {
                    Units = CustomUnits;
                    CustomBoxVisble = true;
                }
                else if (tmp.SelectedValue != null && InputCollection.Contains((InputType)tmp.SelectedValue))
                {
                    Units = (byte)tmp.SelectedValue;
                    CustomBoxVisble = false;
                }
                else if (tmp.SelectedValue == null)
                    Units = (byte)InputType.Volts;

                UnitsChangedFromControl = false;
            }
        }

        /// <summary>
        /// Commits whatever is in CustomUnits to Units once the custom box loses focus.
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
        /// If nothing is selected once the combo box loads, it selects the first item. Both flags
        /// are set so that neither handler runs, and Units keeps its current value.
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
