/*
 * A WPF validation rule that accepts only text parsing to an integer from 1 to 65535, the valid
 * range for a port number.
 */
namespace DominationAnalytics.AnalyticsServer
{
    using System.Globalization;
    using System.Windows.Controls;

    public class PortRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int outPort;

            // A null value fails TryParse and is rejected, while a non-string value makes the cast
            // throw; for example "0" fails, "8080" passes and "65536" fails.
            if (!int.TryParse((string)value, out outPort) || outPort <= 0 || outPort > 65535)
            {
                return new ValidationResult(false, "Поле не может быть отрицательным числом или пустым значением или быть выше 65535");
            }

            return ValidationResult.ValidResult;
        }
    }
}
