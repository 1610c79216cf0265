using System.Globalization;

namespace Torratra.Helpers
{
   /// <summary>
   /// Takes values out of a device reply at known places, without throwing when the reply is shorter than expected.
   /// </summary>
   public class RxValidate : IRxValidate
   {
      /// <summary>
      /// The text from <paramref name="startIndex" />: <paramref name="length" /> characters, or, when
      /// <paramref name="subtractLengthFromTotal" />, all but the last <paramref name="length" /> characters (the prompt).
      /// </summary>
      /// <returns>False, with an empty response, when the reply does not reach that far</returns>
      public bool RxSubstring(string input, int startIndex, int length, out string response,
         bool subtractLengthFromTotal = false)
      {
         response = string.Empty;
         if (input == null || startIndex < 0 || length < 0)
         {
            return false;
         }

         // With "ABC123>" (7 characters), start 3 and length 1 with subtraction give count 7 - 1 -
         // 3 = 3, so "123". Without subtraction, length 3 gives the same text.
         var count = subtractLengthFromTotal ? input.Length - length - startIndex : length;
         // count < 0 catches a prompt longer than what is left after startIndex.
         if (count < 0 || startIndex + count > input.Length)
         {
            return false;
         }

         response = input.Substring(startIndex, count);
         return true;
      }

      public bool RxParseI32(string input, int startIndex, int length, out int int32,
         bool subtractLengthFromTotal = false)
      {
         int32 = 0;
         string text;
         // Trim lets a padded field such as " 42 " parse. The invariant culture keeps parsing
         // independent of the user's settings. On failure int32 is 0.
         return RxSubstring(input, startIndex, length, out text, subtractLengthFromTotal) &&
                int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int32);
      }

      public bool RxParseFloat(string input, int startIndex, int length, out float floatNum)
      {
         // There is no subtraction here, so length is always the field width. "1.5" reads as 1.5
         // in every culture, and on failure floatNum is 0.
         floatNum = 0;
         string text;
         return RxSubstring(input, startIndex, length, out text) &&
                float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out floatNum);
      }
   }
}
