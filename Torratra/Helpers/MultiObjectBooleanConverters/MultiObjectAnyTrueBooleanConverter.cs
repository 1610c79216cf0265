namespace Torratra.Helpers.MultiObjectBooleanConverters
{
   using System;
   using System.Globalization;
   using System.IO;
   using System.Linq;
   using System.Windows.Data;
   using Common;

   /// <summary>
   /// True when a true value comes before any non-boolean one: {false, true} gives true, {true,
   /// null} gives true, {false, null, true} gives false, and null or empty gives false.
   /// </summary>
   public class MultiObjectAnyTrueBooleanConverter : IMultiValueConverter
   {
      private const string _logger = "Torratra.Helpers.MultiObjectBooleanConverters.MultiObjectAnyTrueBooleanConverter";

      //*******************************************************

      /// <summary>
      /// Convert the input to an output that checks for any true conditions
      ///    given an array of objects.
      /// </summary>
      /// <param name="values">Collection of objects</param>
      /// <param name="targetType">The type to target, not used</param>
      /// <param name="parameter">Custom Data</param>
      /// <param name="culture">Cultural information, not used</param>
      /// <returns>If any in the list are true, then true. Otherwise false based on the input range of objects</returns>
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         var boolMultiCtlResults = false;

         try
         {
            if (values != null && values.Any())
            {
               foreach (var obj in values)
               {
                  // A non-boolean value ends the scan, and at that point the result is still
                  // false.
                  if (!(obj is bool)) break; // do not continue

                  if ((bool) obj)
                  {
                     boolMultiCtlResults = true;
                     break;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            SystemLogger.Exception(_logger, "Convert", ex);
         }

         return boolMultiCtlResults;
      }

      /// <summary>
      /// Binding back is not supported: it logs and returns a single null whatever the number of
      /// targets.
      /// </summary>
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         var ex = new InvalidDataException();
         SystemLogger.Exception(_logger, "ConvertBack", ex);

         return new object[]
         {
            null
         };
      }

   }
}
