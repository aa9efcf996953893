/*
 * A WPF validation rule that accepts any string value containing at least one non-whitespace
 * character and rejects null, non-string, empty and blank values with an error message.
 */
namespace DominationAnalytics.AnalyticsServer
{
    using System.Globalization;
    using System.Windows.Controls;

    public class HostRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var host = value as string;

            if (!string.IsNullOrWhiteSpace(host))
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                return new ValidationResult(false, "Поле не может быть пустым");
            }
        }
    }
}
