/*
 * Declares an observable collection of validation rules and a rule that accepts null, empty or
 * int-parsable text, otherwise failing with ValidationStrings.INVALIDNUMERICENTRY.
 */
namespace Torratra.Helpers.ValidationRules
{
   using System.Collections.ObjectModel;
   using System.Windows.Controls;
   using System.Windows.Ink;
   using System.Windows.Media.Animation;

   public class NumericValidationRules: ObservableCollection<ValidationRule>
    {
        public NumericValidationRules()
        {
        }
    }

    public class NumericFieldValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
           int tempInt;
           // Empty input is valid, so "" passes, "12" passes, and "12a" or "1.5" fail.
           if (!string.IsNullOrEmpty((string) value)
              && !int.TryParse(value.ToString(), out tempInt))
           {
              return new ValidationResult(false, ValidationStrings.INVALIDNUMERICENTRY);
           }
           return new ValidationResult(true, null);
        }
    }

}
