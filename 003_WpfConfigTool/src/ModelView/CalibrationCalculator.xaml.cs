/*
 * Dialog that links two slider readings, a PW4 count and the current times 100, to a calibration
 * value by calibration = PW4 * 2000000 / (mA * 2913) - 872. Moving either slider recomputes the
 * value and shows it. If the result would fall outside 0 to 255, the other slider is moved instead
 * to the reading that gives the nearest limit, and that move raises its own change handler. The
 * constructor seeds the sliders before setting _initialized, so the handlers ignore changes made
 * while the window is built. Confirm and Cancel only set DialogResult and close.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for CalibrationCalculator.xaml
    /// </summary>
    public partial class CalibrationCalculator : Window
    {
        #region Private Fields

        private bool _initialized = false;

        #endregion Private Fields

        #region Public Fields

        public static RoutedCommand ConfirmCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();

        #endregion Public Fields

        #region Constructors

        /// <summary>
        /// The sliders are seeded and a result shown only when both pW4 and current are non-zero;
        /// current is scaled by 100 for sldmA, so 1.0 becomes 100.
        /// </summary>
        public CalibrationCalculator(int pW4, double current, int calcValue)
        {
            InitializeComponent();

            lblInfo.Text = ConfigStrings.txtMesureInfo;
            this.Title = ConfigStrings.txtCalibrationValueCalc;
            lblCalcValue.Content = ConfigStrings.txtCalculatedValue;
            txtCancel.Text = ConfigStrings.txtCancel;
            txtConfirm.Text = ConfigStrings.txtConfirm;

            if ((0 != pW4) && (0.0 != current))
            {
                sldPw4.Value = pW4;
                sldmA.Value = current * 100;
                calcValue = CalcCalibration();
                txbCalcValue.Text = calcValue.ToString();
            }

            _initialized = true; // prevent sliders events processing before being fully initialized
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// The double result is cut to an int before 872 is subtracted: PW4 150 with mA slider 100
        /// gives 300000000 / 291300 = 1029.86, so 1029 - 872 = 157.
        /// </summary>
        private int CalcCalibration()
        {
            // calibration=([2M]/([mA]*2913))-872
            int calc = (int)((double)sldPw4.Value * 2000000 / (sldmA.Value * 2913)) - 872;
            return calc;
        }

        /// <summary>
        /// Solves the formula for PW4 at the current mA slider: mA 100 and value 157 give 0.14565 *
        /// 1029 = 149.87, truncated to 149.
        /// </summary>
        private int CalcPW4(int value)
        {
            //[2M]=calibration*[mA]*2913
            int pw4 = (int)(sldmA.Value * 2913 / 2000000 * (value + 872));
            return pw4;
        }

        /// <summary>
        /// Solves the formula for the current at the present PW4: PW4 150 with value 255 gives
        /// 300000000 / 3282951 = 91.38, so 91; with value 0 it gives 118.
        /// </summary>
        private int CalcmA(int value)
        {
            //[mA]=[2M]/(2913*(calibration+872))
            int pw4 = (int)((double)sldPw4.Value * 2000000 / (2913 * (value + 872)));
            return pw4;
        }

        private void sldPw4_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_initialized)
            {
                int value = CalcCalibration();

                // A negative result means the current is too high for this PW4, so the current
                // giving calibration 0 is used, clamped to the mA slider's range.
                if (value < 0)
                {
                    value = CalcmA(0);
                    if (value < sldmA.Minimum)
                    {
                        sldmA.Value = sldmA.Minimum;
                    }
                    else if (value > sldmA.Maximum)
                    {
                        sldmA.Value = sldmA.Maximum;
                    }
                    else
                    {
                        sldmA.Value = value;
                    }
                }
                else if (value > 255)
                {
                    // Above 255 the current is too low, so the current giving 255 is used instead,
                    // clamped the same way.
                    value = CalcmA(255);
                    if (value < sldmA.Minimum)
                    {
                        sldmA.Value = sldmA.Minimum;
                    }
                    else if (value > sldmA.Maximum)
                    {
                        sldmA.Value = sldmA.Maximum;
                    }
                    else
                    {
                        sldmA.Value = value;
                    }
                }
                else
                {
                    // The text is updated only for an in-range value; after a slider move, the
                    // updated slider's own handler runs and recomputes.
                    txbCalcValue.Text = value.ToString();
                }
            }
        }

        private void sldmA_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_initialized)
            {
                int value = CalcCalibration();

                // This mirrors sldPw4_ValueChanged with the roles swapped: negative means PW4 is
                // too low for this current, above 255 too high, and PW4 is moved to the value for
                // 0 or 255 within its slider range.
                if (value < 0)
                {
                    value = CalcPW4(0);
                    if (value < sldPw4.Minimum)
                    {
                        sldPw4.Value = sldPw4.Minimum;
                    }
                    else if (value > sldPw4.Maximum)
                    {
                        sldPw4.Value = sldPw4.Maximum;
                    }
                    else
                    {
                        sldPw4.Value = value;
                    }
                }
                else if (value > 255)
                {
                    value = CalcPW4(255);
                    if (value < sldPw4.Minimum)
                    {
                        sldPw4.Value = sldPw4.Minimum;
                    }
                    else if (value > sldPw4.Maximum)
                    {
                        sldPw4.Value = sldPw4.Maximum;
                    }
                    else
                    {
                        sldPw4.Value = value;
                    }
                }
                else
                {
                    txbCalcValue.Text = value.ToString();
                }
            }
        }

        private void CommandBinding_CanExecuteConfirm(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_ExecutedConfirm(object sender, ExecutedRoutedEventArgs e)
        {
            // Confirm returns no value itself; the last computed value is left in txbCalcValue.
            this.DialogResult = true;
            this.Close();
        }

        private void CommandBinding_CanExecuteCancel(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_ExecutedCancel(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        #endregion Private Methods
    }
}
