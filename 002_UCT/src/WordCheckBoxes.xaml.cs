/*
 * Shows a byte Word as eight checkboxes and keeps the two in step. Checking or clearing a box sets
 * or clears one bit of Word. Changing Word sets all eight boxes through the bit-to-checkbox map
 * that BitOrdering picks. DisableCheckedCallback is raised while Word drives the boxes, so their
 * events do not write Word back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace UCT
{
    /// <summary>
    /// Interaction logic for WordCheckBoxes.xaml
    /// </summary>
    public partial class WordCheckBoxes : UserControl
    {
        /// <summary>
        /// Tells which end of the row holds bit 7. With left, cb0 is bit 0, and with right, cb7 is
        /// bit 0.
        /// </summary>
        public enum LargestBit { right, left };

        /// <summary>
        /// Maps bit index i to checkbox cbi.
        /// </summary>
        private Dictionary <int, CheckBox> _MSBLeft;
        /// <summary>
        /// Maps bit index i to checkbox cb(7 - i), which reverses the row.
        /// </summary>
        private Dictionary <int, CheckBox> _MSBRight;

        public static readonly DependencyProperty WordProperty = DependencyProperty.Register(
            "Word",
            typeof(Byte),
            typeof(WordCheckBoxes), 
            new PropertyMetadata((Byte)0, new PropertyChangedCallback(WordUpdated))
        );

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description",
            typeof(String),
            typeof(WordCheckBoxes),
            new PropertyMetadata("")
        );

        public static readonly DependencyProperty MiddleDescriptionProperty = DependencyProperty.Register(
            "MiddleDescription",
            typeof(String),
            typeof(WordCheckBoxes),
            new PropertyMetadata("")
        );

        public WordCheckBoxes()
        {
            InitializeComponent();

            _MSBLeft = new Dictionary<int, CheckBox>();
            _MSBLeft.Add(0, cb0);
            _MSBLeft.Add(1, cb1);
            _MSBLeft.Add(2, cb2);
            _MSBLeft.Add(3, cb3);
            _MSBLeft.Add(4, cb4);
            _MSBLeft.Add(5, cb5);
            _MSBLeft.Add(6, cb6);
            _MSBLeft.Add(7, cb7);

            _MSBRight = new Dictionary<int, CheckBox>();
            _MSBRight.Add(7, cb0);
            _MSBRight.Add(6, cb1);
            _MSBRight.Add(5, cb2);
            _MSBRight.Add(4, cb3);
            _MSBRight.Add(3, cb4);
            _MSBRight.Add(2, cb5);
            _MSBRight.Add(1, cb6);
            _MSBRight.Add(0, cb7);

            tbDesc.DataContext = this;
            tbMiddleDesc.DataContext = this;

            // Defaults to the left ordering, and the parent can change it after construction.
            BitOrdering = LargestBit.left;
            DisableCheckedCallback = false;
        }

        /// <summary>
        /// The getter decides by checking which map object CurrentOrdering refers to. The setter
        /// only swaps that map.
        /// </summary>
        public LargestBit BitOrdering
        {
            get
            {
                if (CurrentOrdering != _MSBLeft)
                    return LargestBit.right;
                else
                    return LargestBit.left;
            }
            set
            {
                if (value == LargestBit.left)
                    CurrentOrdering = _MSBLeft;
                else
                    CurrentOrdering = _MSBRight;
            }
        }

        /// <summary>
        /// While true, checkbox events do not change Word. SetUnSetBits raises it during its
        /// updates.
        /// </summary>
        public Boolean DisableCheckedCallback { get; set; }

        private Dictionary<int, CheckBox> CurrentOrdering { get; set; }

        public Byte Word
        {
            get { return (Byte)GetValue(WordProperty); }
            set { SetValue(WordProperty, value); }
        }

        public String Description
        {
            get { return (String)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public String MiddleDescription
        {
            get { return (String)GetValue(MiddleDescriptionProperty); }
            set { SetValue(MiddleDescriptionProperty, value); }
        }

        /// <summary>
        /// Reads IsChecked, so the same handler serves both checking and clearing a box. The bit
        /// comes from the checkbox Tag, which must parse as an integer.
        /// </summary>
        private void cb_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender is CheckBox) && (!DisableCheckedCallback))
            {
                CheckBox cb = sender as CheckBox;
                int bit = int.Parse(cb.Tag.ToString());

                if (BitOrdering == LargestBit.right)
                {
                    // With right ordering, the bit is |tag - 7|, so tag 0 becomes bit 7 and tag 2
                    // becomes bit 5.
                    bit = bit - 7;
                    bit = Math.Abs(bit);
                }

                // For example, Word 0x05 with bit 1 checked becomes 0x05 | 0x02 = 0x07, and
                // clearing it again gives 0x07 & ~0x02 = 0x05.
                int update = 1 << bit;
                if (cb.IsChecked == true)
                    Word = (Byte)(Word | update);
                else
                    Word = (Byte)(Word & ~update);
            }
        }

        /// <summary>
        /// Unpacks the new byte into eight flags, where flag i is true if bit i is set. For
        /// example, 0x81 sets flags 0 and 7.
        /// </summary>
        public static void WordUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            int tmp = (Byte)e.NewValue;
            bool[] bits = new bool[8];
            for (int i = 0; i < 8; i++)
            {
                bits[i] = ((tmp & (1 << i)) == 1 << i);
            }
            (d as WordCheckBoxes).SetUnSetBits(bits);
        }

        /// <summary>
        /// Expects exactly eight flags. Through CurrentOrdering, flag i lands on the checkbox that
        /// bit i maps to, and the callback is held off so no box writes Word.
        /// </summary>
        private void SetUnSetBits(bool[] onOff)
        {
            DisableCheckedCallback = true;
            for (int i = 0; i < 8; i++)
            {
                CurrentOrdering[i].IsChecked = onOff[i];
            }
            DisableCheckedCallback = false;
        }
    }
}
