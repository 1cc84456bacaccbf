/*
 * Splits a 16-bit FlashPattern into HighByte and LowByte, and rebuilds FlashPattern when either
 * byte changes. Two flags stop each update path from starting the other. For example, FlashPattern
 * 0x12AB gives LowByte 0xAB and HighByte 0x12. Setting HighByte to 0x34 after that gives 0x34AB.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace UCT
{
    /// <summary>
    /// Interaction logic for SixteenbitWord.xaml
    /// </summary>
    public partial class SixteenbitWord : UserControl
    {
        public static readonly DependencyProperty HighByteProperty = DependencyProperty.Register(
           "HighByte",
           typeof(byte),
           typeof(SixteenbitWord),
           new PropertyMetadata((byte)0, new PropertyChangedCallback(BytesChanged))
        );
        public static readonly DependencyProperty LowByteProperty = DependencyProperty.Register(
           "LowByte",
           typeof(byte),
           typeof(SixteenbitWord),
           new PropertyMetadata((byte)0, new PropertyChangedCallback(BytesChanged))
        );
        public static readonly DependencyProperty FlashPatternProperty = DependencyProperty.Register(
           "FlashPattern",
           typeof(UInt16),
           typeof(SixteenbitWord),
           new PropertyMetadata((UInt16)0, new PropertyChangedCallback(FlashPatternChanged))
        );

        public SixteenbitWord()
        {
            InitializeComponent();
            // Both child byte editors map bit 0 to their rightmost checkbox.
            LowByteBoxes.BitOrdering = WordCheckBoxes.LargestBit.right;
            HighByteBoxes.BitOrdering = WordCheckBoxes.LargestBit.right;
            DisableCheckboxUpdate = false;
            DisableFlashPatternUpdate = false;

            // Bindings inside the two byte editors resolve against this control's HighByte and
            // LowByte.
            LowByteBoxes.DataContext = this;
            HighByteBoxes.DataContext = this;
        }

        /// <summary>
        /// Set while BytesChanged writes FlashPattern, so FlashPatternChanged does not split it
        /// again.
        /// </summary>
        private Boolean DisableFlashPatternUpdate { get; set; }
        /// <summary>
        /// Set while FlashPatternChanged writes the bytes, so BytesChanged does not rebuild
        /// FlashPattern from a half-updated pair.
        /// </summary>
        private Boolean DisableCheckboxUpdate { get; set; }
        public Byte HighByte
        {
            get { return (byte)GetValue(HighByteProperty); }
            set { SetValue(HighByteProperty, value); }
        }

        public Byte LowByte
        {
            get { return (byte)GetValue(LowByteProperty); }
            set { SetValue(LowByteProperty, value); }
        }

        public UInt16 FlashPattern
        {
            get { return (UInt16)GetValue(FlashPatternProperty); }
            set { SetValue(FlashPatternProperty, value); }
        }

        private static void FlashPatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SixteenbitWord sw = (d as SixteenbitWord);

            if (!sw.DisableFlashPatternUpdate)
            {
                sw.DisableCheckboxUpdate = true;
                // The low 8 bits become LowByte, and bits 8 to 15 are shifted down to become
                // HighByte.
                sw.LowByte = (Byte)((UInt16)e.NewValue & 0x00FF);
                sw.HighByte = (Byte)(((UInt16)e.NewValue & 0xFF00) >> 8);
                sw.DisableCheckboxUpdate = false;
            }
        }

        private static void BytesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SixteenbitWord sw = (d as SixteenbitWord);
            if (!sw.DisableCheckboxUpdate)
            {
                sw.DisableFlashPatternUpdate = true;

                int shift = 0;
                // The changed property's name decides the shift: 8 for HighByte and 0 for LowByte.
                if (e.Property.ToString() == "HighByte")
                {
                    shift = 8;
                }
                UInt16 fp = sw.FlashPattern;
                // Clears only the byte being replaced. With shift 8, the mask ~(0xFF << 8) keeps
                // 0x00FF, so 0x12AB becomes 0x00AB.
                fp &= (UInt16)(~(((UInt16)0xFF) << shift));

                UInt16 shiftableByte = Convert.ToUInt16(e.NewValue);
                shiftableByte = (UInt16)(shiftableByte << shift);
                // The new byte is shifted into place and merged with the rest. For example, 0x34
                // << 8 = 0x3400, and 0x3400 | 0x00AB = 0x34AB.
                sw.FlashPattern = (UInt16)(fp | shiftableByte);

                sw.DisableFlashPatternUpdate = false;
            }
        }
    }
}
