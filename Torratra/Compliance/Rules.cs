/*
 * Static validation helpers for user data. They check group numbers, names, full names, CAS
 * registry numbers and password matches. Hash-based comparisons go through Sha1Key, and any
 * exception is logged and reported as false. IsEqualTo compares two SecureStrings byte by byte in
 * unmanaged memory.
 */
using System;
using System.Security;
using System.Text.RegularExpressions;
using Torratra.Common;
using Torratra.Compliance.Resources;

namespace Torratra.Compliance
{
  public static class Rules
  {
    private const string Logger = "Torratra.Compliance.Rules";
    public static readonly int MaximumPasswordLength = 20;
    public static readonly int MaximumFullNameLength = 40;
    public static readonly int MaximumUsernameLength = 20;

    public static bool ValidateGroup(int group)
    {
      // A group is valid only if it lies between 0 and the number of UserGroups names minus one.
      // With 3 names, 0 to 2 pass and 3 fails, which assumes the enum values run from 0 without
      // gaps.
      return group >= 0 && group < Enum.GetNames(typeof(UserGroups)).Length;

    }

    public static bool ValidateUserName(string userName)
    {
      // Applies the generic name check first, then rejects any space and any name over 20
      // characters.
      return ValidateGenericName(userName) && !userName.Contains(" ") && userName.Length <= MaximumUsernameLength;
    }

    public static bool ValidateGenericName(string name)
    {
      return StringTools.ValidateStringAsAnsi(name) && ValidateLineFeed(name);
    }

    public static bool ValidateLineFeed(string str)
    {
      // The searched text is the two-character sequence backslash plus n or r, as the escaped
      // literals spell it.
      return !str.Contains("\\n") && !str.Contains("\\r");
    }
    public static bool ValidateFullName(string fullName)
    {
      // Trimming comes before the length check, so leading and trailing spaces do not count toward
      // the 40-character limit.
      fullName = fullName.Trim();
      return fullName.Length <= MaximumFullNameLength && ValidateLineFeed(fullName);
    }

    /// <summary>
    /// The second argument is compared against the Sha1Key hash of the first, so it must already be
    /// a hash string. An empty value on either side gives false.
    /// </summary>
    public static bool PasswordEquality(SecureString one, string two)
    {
      var returnValue = false;
      try
      {
        var passOne = Sha1Key.GetHash(one);

        returnValue = !string.IsNullOrEmpty(passOne) && !string.IsNullOrEmpty(two) && passOne.Equals(two);
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, "PasswordEquality", ex);
      }
      return returnValue;
    }
    
    /// <summary>
    /// Both SecureStrings are hashed and the hashes compared. An empty hash or any exception gives
    /// false.
    /// </summary>
    public static bool PasswordEquality(SecureString one, SecureString two)
    {
      var returnValue = false;
      try
      {
        var passOne = Sha1Key.GetHash(one);
        var passTwo = Sha1Key.GetHash(two);

        returnValue = !string.IsNullOrEmpty(passOne) && !string.IsNullOrEmpty(passTwo) && passOne.Equals(passTwo);
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, "PasswordEquality", ex);
      }
      return returnValue;
    }
    /// <summary>
    /// Each SecureString is copied into a BSTR. The 4-byte length prefix just before the BSTR
    /// pointer holds its size in bytes, so equal sizes lead to a byte-by-byte comparison over that
    /// many bytes.
    /// </summary>
    public static bool IsEqualTo(this SecureString ss1, SecureString ss2)
    {
      IntPtr bstr1 = IntPtr.Zero;
      IntPtr bstr2 = IntPtr.Zero;
      try
      {
        bool isequal = false;
        bstr1 = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(ss1);
        bstr2 = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(ss2);
        int length1 = System.Runtime.InteropServices.Marshal.ReadInt32(bstr1, -4);
        int length2 = System.Runtime.InteropServices.Marshal.ReadInt32(bstr2, -4);
        if (length1 == length2)
        {
          isequal = true;
          for (int x = 0; x < length1; ++x)
          {
            byte b1 = System.Runtime.InteropServices.Marshal.ReadByte(bstr1, x);
            byte b2 = System.Runtime.InteropServices.Marshal.ReadByte(bstr2, x);
            if (b1 != b2)
            {
              isequal = false;
              break;
            }
          }
        }
        return isequal;
      }
      finally
      {
        // The finally block zeroes and frees each BSTR that was allocated, even when the
        // comparison throws, so plain-text copies do not linger.
        if (bstr2 != IntPtr.Zero)
          System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(bstr2);

        if (bstr1 != IntPtr.Zero)
          System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(bstr1);
      }
    }
    /// <summary>
    /// A null or empty value counts as valid. Otherwise the value must look like 2–7 digits, 2
    /// digits and 1 digit joined by hyphens, and the last digit must match a weighted checksum. For
    /// example, 7732-18-5 gives digits 773218, weighted 1 to 6 from the right: 8+2+6+12+35+42=105,
    /// 105 mod 10 = 5, so it is valid.
    /// </summary>
    public static bool ValidateCasrn(string casrn)
    {
      bool valid = false;
      if (string.IsNullOrEmpty(casrn))
      {
        valid = true;
      }
      else
      {
        Regex Rx = new Regex(@"^[0-9]{2,7}-[0-9]{2}-[0-9]$");
        if (Rx.IsMatch(casrn))
        {
          //Split into 3 groups, e.g. 12345-12-1
          string[] allparts = Regex.Split(casrn, "-+");
          // After the regex match there are always exactly three parts; this check only guards the
          // indexing below.
          if (allparts.Length == 3)
          {
            //Join the first two groups without the hyphen
            char[] stringarray = (allparts[0] + allparts[1]).ToCharArray();

            //Get the length of string
            int setlength = allparts[0].Length + allparts[1].Length;

            int sum = 0;
            // Loop to all characters
            for (int j = setlength - 1; j >= 0; j--)
            {
              if (int.TryParse(stringarray[j].ToString(), out int x))
              {
                // The weight is the position counted from the right, starting at 1.
                sum += x * (setlength - j);
              }
            }
            int remainder = sum % 10;
            if (int.TryParse(allparts[2], out int y))
            {
              valid = remainder == y;
            }
          }
        }
      }
      return valid;
    }
  }
  
}
