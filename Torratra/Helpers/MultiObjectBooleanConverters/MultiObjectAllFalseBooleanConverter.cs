/*
 * Multi-value binding converter that returns true only when a non-empty array holds nothing but
 * false booleans. A null or empty array, any true value or any non-bool value gives false.
 * Exceptions during conversion are passed to SystemLogger.Exception and the current result is
 * returned. ConvertBack passes a new InvalidDataException to SystemLogger.Exception and returns a
 * one-element array holding null.
 */
namespace Torratra.Helpers.MultiObjectBooleanConverters
{
   using System;
   using System.Globalization;
   using System.IO;
   using System.Linq;
   using System.Windows.Data;
   using Common;

   public class MultiObjectAllFalseBooleanConverter : IMultiValueConverter
   {
      private const string _logger = "Torratra.Helpers.MultiObjectBooleanConverters.MultiObjectAllFalseBooleanConverter";

      //*******************************************************

      /// <summary>
      /// Convert method
      /// </summary>
      public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
      {
         bool boolMultiCtlResults = false;

         try
         {
            if (values != null && values.Any())
            {
               // Start true so that an all-false array keeps this value through the loop; any true
               // value clears it.
               boolMultiCtlResults = true;

               foreach (object obj in values)
               {
                  if (obj is bool)
                  {
                     if ((bool)obj == false) continue;
                     boolMultiCtlResults = false;
                     break;
                  }

                  // A non-bool element, null included, also ends the scan with false; e.g. [false,
                  // "x"] gives false.
                  boolMultiCtlResults = false;
                  break;
               }
            }
         }
         catch (Exception ex)
         {
            SystemLogger.Exception(_logger, "Convert", ex);
         }

         return boolMultiCtlResults;
      }
      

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
