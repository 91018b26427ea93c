/*
 * Declares three enums, for display mode, table refresh mode and indicator preprocessing mode,
 * inside a class whose protected constructor lets only derived classes create instances.
 */
using System.Windows.Forms;
using Ralnovex.Battery;
using System.Security.Cryptography;
using LabelGradient;

namespace BatteryView.Utilities.DataPresentation
{
    public class DataPresentationUnit
    {

        protected DataPresentationUnit()
        {

        }

        public enum DispMode
        {
            Indicator,

            Table,

            Curve

        }
        public enum TableRefreshMode
        {
            accumulation,
            overwrite
        }

        public enum IndictorDSPreprocessMode
        {
            straight,
            bitwise,
            enumrate
        };

    }
}
