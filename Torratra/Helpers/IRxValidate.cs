/*
 * Declares slice-based substring, int and float parsing of a string, each reporting success and
 * passing the result out.
 */
namespace Torratra.Helpers
{
   public interface IRxValidate
   {
      bool RxSubstring(string input, int startIndex, int length, out string response,
         bool subtractLengthFromTotal = false);

      bool RxParseI32(string input, int startIndex, int length, out int int32,
         bool subtractLengthFromTotal = false);

      bool RxParseFloat(string input, int startIndex, int length, out float floatNum);
   }
}
